using System;
using System.Windows.Forms;

namespace Devart.SytaTor
{
  /// <summary>
  /// The studio's table layout panel: its rows and columns are set up in one call each.
  /// </summary>
  public class DTableLayoutPanel : TableLayoutPanel
  {
    /// <summary>Makes <paramref name="count"/> columns, each sized to its content but those given a style by index.</summary>
    public void InitColumnStyles(int count, params (int index, ColumnStyle style)[] styles)
    {
      ColumnCount = count;
      ColumnStyles.Clear();
      for (int i = 0; i < count; i++)
        ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
      foreach ((int index, ColumnStyle style) in styles)
        ColumnStyles[index] = style;
    }

    /// <summary>Makes <paramref name="count"/> rows, each sized to its content but those given a style by index.</summary>
    public void InitRowStyles(int count, params (int index, RowStyle style)[] styles)
    {
      RowCount = count;
      RowStyles.Clear();
      for (int i = 0; i < count; i++)
        RowStyles.Add(new RowStyle(SizeType.AutoSize));
      foreach ((int index, RowStyle style) in styles)
        RowStyles[index] = style;
    }
  }
}
