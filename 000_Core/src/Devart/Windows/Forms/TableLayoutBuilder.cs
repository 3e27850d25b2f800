using System.Windows.Forms;

namespace Devart.Windows.Forms
{
  /// <summary>
  /// Fills a table layout panel in one chain: Add places a control in a cell, and the calls after it set that
  /// control's cell (its column's or row's share, its span, the sides it sticks to, its indent) until EndLayout.
  /// A control stretches across its cell and is centred in its row, unless it sticks to the top or bottom.
  /// </summary>
  public class TableLayoutBuilder
  {
    /// <summary>The indent's step in pixels.</summary>
    private const int IndentStep = 16;
    private readonly TableLayoutPanel panel;
    private Control current;

    public TableLayoutBuilder(TableLayoutPanel panel)
    {
      this.panel = panel;
      panel.SuspendLayout();
    }

    public TableLayoutBuilder Add(Control control, int column, int row)
    {
      if (panel.ColumnCount <= column)
        panel.ColumnCount = column + 1;
      if (panel.RowCount <= row)
        panel.RowCount = row + 1;
      control.Anchor = AnchorStyles.Left | AnchorStyles.Right;
      panel.Controls.Add(control, column, row);
      current = control;
      return this;
    }

    /// <summary>The current control's column takes this percent of the width left.</summary>
    public TableLayoutBuilder FillHorizontally(float percent)
    {
      int column = panel.GetColumn(current);
      while (panel.ColumnStyles.Count <= column)
        panel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
      panel.ColumnStyles[column] = new ColumnStyle(SizeType.Percent, percent);
      return this;
    }

    /// <summary>The given row takes this percent of the height left, and the current control fills it.</summary>
    public TableLayoutBuilder FillVertically(int row, float percent)
    {
      if (panel.RowCount <= row)
        panel.RowCount = row + 1;
      while (panel.RowStyles.Count <= row)
        panel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
      panel.RowStyles[row] = new RowStyle(SizeType.Percent, percent);
      current.Anchor |= AnchorStyles.Top | AnchorStyles.Bottom;
      return this;
    }

    public TableLayoutBuilder RowSpan(int rows)
    {
      panel.SetRowSpan(current, rows);
      return this;
    }

    public TableLayoutBuilder StickTop()
    {
      current.Anchor |= AnchorStyles.Top;
      return this;
    }

    public TableLayoutBuilder StickBottom()
    {
      current.Anchor |= AnchorStyles.Bottom;
      return this;
    }

    /// <summary>Moves the current control right by steps of 16 pixels.</summary>
    public TableLayoutBuilder IndentLeft(int steps)
    {
      Padding margin = current.Margin;
      current.Margin = new Padding(margin.Left + steps * IndentStep, margin.Top, margin.Right, margin.Bottom);
      return this;
    }

    /// <summary>Moves the current control down by steps of 16 pixels.</summary>
    public TableLayoutBuilder IndentTop(int steps)
    {
      Padding margin = current.Margin;
      current.Margin = new Padding(margin.Left, margin.Top + steps * IndentStep, margin.Right, margin.Bottom);
      return this;
    }

    public void EndLayout()
    {
      panel.ResumeLayout(true);
    }
  }
}
