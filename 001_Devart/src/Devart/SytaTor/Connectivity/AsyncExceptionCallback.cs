/*
 * Declares a callback that receives AsyncExceptionEventArgs and returns nothing.
 */
using Devart.Shell;
namespace Devart.SytaTor.Connectivity
{
	internal delegate void AsyncExceptionCallback(AsyncExceptionEventArgs e);
}
