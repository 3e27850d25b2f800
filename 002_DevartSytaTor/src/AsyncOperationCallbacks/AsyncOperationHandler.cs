/*
 * Declares a callback type that takes the event arguments of an asynchronous operation.
 */
using Devart.Shell;
namespace AsyncOperationCallbacks {
    internal delegate void AsyncOperationHandler(AsyncOperationEventArgs e);
}
