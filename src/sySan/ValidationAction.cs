/*
 * Declares the ValidationAction callback, which receives a list of SystemInfo items.
 */
namespace VELSATO.Application
{
    public delegate void ValidationAction(System.Collections.Generic.List<SystemInfo> args);
}
