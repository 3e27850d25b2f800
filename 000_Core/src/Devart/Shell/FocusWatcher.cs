using System;
using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>
  /// Tells the text editor service (078 TextEditorService) when the focused control of the program
  /// changed: on each idle pass it looks up the focused control of the active form and raises its
  /// handlers, added through b, when that control is another than the last time.
  /// </summary>
  internal sealed class FocusWatcher : IDisposable
  {
    private EventHandler changed;
    private Control focused;
    private bool disposed;

    public FocusWatcher()
    {
      Application.Idle += this.OnIdle;
    }

    public void b(EventHandler handler)
    {
      this.changed += handler;
    }

    public void Dispose()
    {
      if (this.disposed)
        return;
      this.disposed = true;
      Application.Idle -= this.OnIdle;
      this.changed = null;
      this.focused = null;
    }

    private static Control FindFocused()
    {
      Control control = Form.ActiveForm;
      ContainerControl container = control as ContainerControl;
      while (container != null && container.ActiveControl != null)
      {
        control = container.ActiveControl;
        container = control as ContainerControl;
      }
      return control;
    }

    private void OnIdle(object sender, EventArgs e)
    {
      Control current = FindFocused();
      if (current == this.focused)
        return;
      this.focused = current;
      EventHandler handler = this.changed;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }
  }
}
