/*
 * Declares the LicenseAction callback, which receives a list of string arguments.
 */
using System;

namespace VELSATO.Application
{
    public delegate void LicenseAction(System.Collections.Generic.List<String> args);
}
