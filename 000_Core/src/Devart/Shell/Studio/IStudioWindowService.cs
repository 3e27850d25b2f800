namespace Devart.Shell.Studio
{
  /// <summary>
  /// The studio's window service: the main form, its dock and document managers, and batching of
  /// layout changes.
  /// </summary>
  public interface IStudioWindowService : IWindowService
  {
    IMainForm MainForm { get; }

    /// <summary>The dock manager of the main form.</summary>
    object DockingManager { get; }

    /// <summary>The document manager of the main form.</summary>
    object DocumentManager { get; }

    void BeginLayout();

    void EndLayout();

    /// <summary>Brings the windows to the state in which the layout is saved.</summary>
    void PrepareToSave();
  }
}
