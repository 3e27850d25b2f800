using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// A separator: a label without text that draws an etched horizontal line through its middle
  /// (a caption, when given, is drawn on the left with the line after it).
  /// </summary>
  public class LineControl : LabelControl
  {
    public LineControl()
    {
      AutoSizeMode = LabelAutoSizeMode.None;
      LineVisible = true;
      LineLocation = LineLocation.Center;
      TabStop = false;
      Size = new Size(100, 2);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      if (!string.IsNullOrEmpty(Text))
      {
        base.OnPaint(e);
        return;
      }
      if (!LineVisible)
        return;
      int y = LineLocation == LineLocation.Bottom ? Height - 2 : LineLocation == LineLocation.Top ? 0 : (Height - 2) / 2;
      if (y < 0)
        y = 0;
      e.Graphics.DrawLine(SystemPens.ControlDark, 0, y, Width, y);
      if (Height > 1)
        e.Graphics.DrawLine(SystemPens.ControlLightLight, 0, y + 1, Width, y + 1);
    }
  }
}
