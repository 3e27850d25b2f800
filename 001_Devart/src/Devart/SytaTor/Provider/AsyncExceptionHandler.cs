/*
 * Declares the callback type for handlers that receive AsyncExceptionEventArgs.
 */
using Devart.Shell;

namespace Devart.SytaTor.Provider
{
    internal delegate void AsyncExceptionHandler(AsyncExceptionEventArgs e);
}
