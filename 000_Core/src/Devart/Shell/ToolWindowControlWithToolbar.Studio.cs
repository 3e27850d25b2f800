namespace Devart.Shell
{
  /// <summary>
  /// The studio's tool windows fill their toolbar once, when the control loads (InitializeToolbar), and bring
  /// its items up to date when their state changes (UpdateControls).
  /// </summary>
  public partial class ToolWindowControlWithToolbar
  {
    private bool toolbarInitialized;

    protected virtual void InitializeToolbar()
    {
    }

    protected virtual void UpdateControls()
    {
      UpdateBoundItems();
    }

    private void EnsureToolbarInitialized()
    {
      if (toolbarInitialized)
        return;
      toolbarInitialized = true;
      InitializeToolbar();
    }
  }
}
