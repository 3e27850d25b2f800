using Devart.Shell;

namespace Devart.SytaTor.Provider
{
    /// <summary>
    /// Receives the arguments of an async operation event.
    /// </summary>
    internal delegate void AsyncOperationHandler(AsyncOperationEventArgs e);
}
