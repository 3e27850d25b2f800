/*
 * Defines an internal callback signature that takes AsyncExceptionEventArgs and returns nothing.
 */
using Devart.Shell;
 

namespace AsyncErrors
{
    internal delegate void AsyncExceptionHandler(AsyncExceptionEventArgs e);
}
