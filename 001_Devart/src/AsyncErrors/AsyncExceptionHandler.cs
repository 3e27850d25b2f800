/*
 * Declares a void delegate type that receives asynchronous exception event arguments.
 */
namespace AsyncErrors
{
	internal delegate void AsyncExceptionHandler(Devart.Shell.AsyncExceptionEventArgs e);
}
