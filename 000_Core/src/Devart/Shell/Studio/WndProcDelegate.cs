using System.Windows.Forms;

namespace Devart.Shell.Studio
{
  /// <summary>
  /// Sees a window message before the window does; returning true consumes it.
  /// </summary>
  internal delegate bool WndProcDelegate(ref Message m);
}
