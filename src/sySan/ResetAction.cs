/*
 * Declares the ResetAction callback, which receives a single string argument.
 */
using System;

namespace VELSATO.Application
{
    public delegate void ResetAction(String arg);
}
