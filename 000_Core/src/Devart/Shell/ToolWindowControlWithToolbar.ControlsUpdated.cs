using System;

namespace Devart.Shell
{
  /// <summary>Tells the window that hosts the control that its toolbar's state was brought up to date.</summary>
  public partial class ToolWindowControlWithToolbar
  {
    public event EventHandler ControlsUpdated;

    protected void OnControlsUpdated()
    {
      EventHandler handler = ControlsUpdated;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }
  }
}
