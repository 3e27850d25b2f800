/*
 * Declares an assembly-internal callback type that takes one event-arguments object and returns
 * nothing.
 */
using Devart.Shell;

namespace AsyncExceptions
{

	internal delegate void AsyncExceptionHandler(AsyncExceptionEventArgs e);

}
