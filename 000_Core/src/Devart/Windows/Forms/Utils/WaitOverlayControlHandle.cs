using System;
using System.Windows.Forms;

namespace Devart.Windows.Forms.Utils
{
  /// <summary>
  /// A wait overlay that WaitOverlayControl.Show put over a control: the overlay, and the timer that shows it
  /// once the delay has passed. WaitOverlayControl.Close takes it away.
  /// </summary>
  public sealed class WaitOverlayControlHandle : IDisposable
  {
    internal WaitOverlayControlHandle(Control owner, Control overlay, Timer delayTimer)
    {
      Owner = owner;
      Overlay = overlay;
      DelayTimer = delayTimer;
    }

    internal Control Owner { get; }

    internal Control Overlay { get; }

    internal Timer DelayTimer { get; }

    /// <summary>Whether the overlay is shown over its control now.</summary>
    public bool IsShown => Overlay.Parent != null;

    public void Dispose()
    {
      if (DelayTimer != null)
        DelayTimer.Dispose();
      if (Overlay.Parent != null)
        Overlay.Parent.Controls.Remove(Overlay);
      Overlay.Dispose();
    }
  }
}
