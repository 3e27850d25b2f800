using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// Lays the visible child controls of a container out like words of a centred paragraph: each row
  /// takes as many controls as fit the container's width, the controls of a row are the given
  /// spacing apart, every row is centred, and the whole block is centred vertically.
  /// </summary>
  public static class ControlsPlacer
  {
    public static void PlaceControls(Control container, int wordSpacing)
    {
      if (container == null)
        return;
      Rectangle area = container.DisplayRectangle;
      List<List<Control>> rows = new List<List<Control>>();
      List<Control> row = null;
      int rowWidth = 0;
      for (int i = container.Controls.Count - 1; i >= 0; i--)
      {
        Control control = container.Controls[i];
        if (!control.Visible && container.Visible)
          continue;
        int width = control.Width;
        if (row == null || (row.Count > 0 && rowWidth + wordSpacing + width > area.Width))
        {
          row = new List<Control>();
          rows.Add(row);
          rowWidth = 0;
        }
        rowWidth += (row.Count > 0 ? wordSpacing : 0) + width;
        row.Add(control);
      }
      int total = 0;
      foreach (List<Control> r in rows)
        total += RowHeight(r);
      int top = area.Top + System.Math.Max(0, (area.Height - total) / 2);
      foreach (List<Control> r in rows)
      {
        int width = -wordSpacing;
        foreach (Control control in r)
          width += control.Width + wordSpacing;
        int left = area.Left + System.Math.Max(0, (area.Width - width) / 2);
        int height = RowHeight(r);
        foreach (Control control in r)
        {
          control.Location = new Point(left, top + (height - control.Height) / 2);
          left += control.Width + wordSpacing;
        }
        top += height;
      }
    }

    private static int RowHeight(List<Control> row)
    {
      int height = 0;
      foreach (Control control in row)
        height = System.Math.Max(height, control.Height);
      return height;
    }
  }
}
