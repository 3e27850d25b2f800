/*
 * Contract for reading and replacing the shell's currently active window.
 */
using Devart.Shell;

internal interface IActiveWindowProvider
{
    IWindow ActiveWindow { get; set; }
}
