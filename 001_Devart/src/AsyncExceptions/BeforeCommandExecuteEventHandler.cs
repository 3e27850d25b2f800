/*
 * Declares a callback that receives asynchronous exception event arguments and returns nothing.
 */
using Devart.Shell;

namespace AsyncExceptions
{
	internal delegate void AsyncExceptionHandler(AsyncExceptionEventArgs e);
}
