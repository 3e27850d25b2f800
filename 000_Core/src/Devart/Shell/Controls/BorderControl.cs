using System.Drawing;
using System.Windows.Forms;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// A container that draws a one-pixel frame in the border colour around its children; made one
  /// pixel high or wide it is a plain separating line.
  /// </summary>
  public class BorderControl : ScalableControl
  {
    private Color borderColor = Color.Empty;

    public BorderControl()
    {
      SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
      Padding = new Padding(1);
    }

    /// <summary>The colour of the frame; Color.Empty takes the system's dark control colour.</summary>
    public Color BorderColor
    {
      get { return this.borderColor; }
      set
      {
        this.borderColor = value;
        Invalidate();
      }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      Color color = this.borderColor.IsEmpty ? SystemColors.ControlDark : this.borderColor;
      Rectangle bounds = ClientRectangle;
      if (bounds.Width <= 0 || bounds.Height <= 0)
        return;
      if (bounds.Width <= 2 || bounds.Height <= 2)
      {
        using (Brush brush = new SolidBrush(color))
          e.Graphics.FillRectangle(brush, bounds);
        return;
      }
      using (Pen pen = new Pen(color))
        e.Graphics.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
    }
  }
}
