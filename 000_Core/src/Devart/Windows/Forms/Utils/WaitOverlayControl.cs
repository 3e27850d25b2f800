using System;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Windows.Forms.Utils
{
  /// <summary>
  /// Covers a control with a "please wait" overlay while a long operation runs on it: Show puts the overlay
  /// over the whole control (after a delay in milliseconds, so that short operations show none), Close takes it
  /// away and clears the handle.
  /// </summary>
  public class WaitOverlayControl : Control
  {
    private WaitOverlayControl()
    {
      SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
      BackColor = SystemColors.Window;
      ForeColor = SystemColors.GrayText;
      Text = "Please wait...";
      Dock = DockStyle.Fill;
    }

    public static WaitOverlayControlHandle Show(Control owner)
    {
      return Show(owner, 0);
    }

    public static WaitOverlayControlHandle Show(Control owner, int delay)
    {
      if (owner == null)
        throw new ArgumentNullException(nameof(owner));
      var overlay = new WaitOverlayControl();
      Timer timer = null;
      if (delay > 0)
      {
        timer = new Timer { Interval = delay };
        timer.Tick += delegate
        {
          timer.Stop();
          Attach(owner, overlay);
        };
        timer.Start();
      }
      else
        Attach(owner, overlay);
      return new WaitOverlayControlHandle(owner, overlay, timer);
    }

    public static void Close(ref WaitOverlayControlHandle handle)
    {
      if (handle == null)
        return;
      handle.Dispose();
      handle = null;
    }

    private static void Attach(Control owner, Control overlay)
    {
      if (owner.IsDisposed || overlay.IsDisposed)
        return;
      owner.Controls.Add(overlay);
      overlay.BringToFront();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
    }
  }
}
