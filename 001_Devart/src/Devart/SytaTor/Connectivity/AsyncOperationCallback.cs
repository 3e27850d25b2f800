/*
 * Declares a callback that receives AsyncOperationEventArgs and returns nothing.
 */
using Devart.Shell;
namespace Devart.SytaTor.Connectivity
{
	internal delegate void AsyncOperationCallback(AsyncOperationEventArgs e);
}
