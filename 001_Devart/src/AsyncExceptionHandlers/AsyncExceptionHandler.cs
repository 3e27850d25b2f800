/*
 * Declares a callback type that takes an AsyncExceptionEventArgs and returns nothing.
 */
using Devart.Shell;

namespace AsyncExceptionHandlers
{
    internal delegate void AsyncExceptionHandler(AsyncExceptionEventArgs e);
}
