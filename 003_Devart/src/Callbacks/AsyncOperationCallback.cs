/*
 * Declares a callback that receives the event arguments of an asynchronous operation.
 */
using Devart.Shell;

namespace Callbacks
{
   internal delegate void AsyncOperationCallback(AsyncOperationEventArgs e);
}
