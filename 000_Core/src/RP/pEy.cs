using System;
using System.Windows.Forms;
using Devart.Shell;

namespace RP
{
  /// <summary>
  /// Ties a dock panel to the shell window it hosts: while the panel or one of its controls has
  /// focus, the window is the active one of the enclosing escape handler (IEscapeHandler).
  /// </summary>
  internal sealed class pEy : IDisposable
  {
    private Control panel;
    private EscapeHandlerWrapper wrapper;

    public pEy(Control panel, IWindow window)
    {
      this.panel = panel;
      this.wrapper = new EscapeHandlerWrapper(panel, window);
    }

    public void Dispose()
    {
      if (wrapper != null)
      {
        wrapper.Dispose();
        wrapper = null;
      }
      panel = null;
    }
  }
}
