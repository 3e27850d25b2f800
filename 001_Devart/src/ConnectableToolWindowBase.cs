/// <summary>
/// Base class for <see cref="System.Windows.Forms.Control"/> implementation of tool windows which are <see cref="Devart.SytaTor.IConnectable"/> services.
/// </summary>
public abstract class ConnectableToolWindowBase : ConnectableToolWindowControl {
    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    protected ConnectableToolWindowBase() {
    }
}
