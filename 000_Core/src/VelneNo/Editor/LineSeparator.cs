using System.Drawing;
using System.Windows.Forms;

namespace VelneNo.Editor
{
  /// <summary>
  /// The current-line mark of an edit (SyntaxEdit.LineSeparator): which display line is
  /// highlighted (the caret line, or TempLine when it is set), in which colours; derived
  /// separators (the text comparer's) choose the lines themselves.
  /// </summary>
  internal class LineSeparator
  {
    private readonly ISyntaxEdit owner;
    private SeparatorOptions options = SeparatorOptions.LinesIndent;
    private Color lineColor = SystemColors.ControlDark;
    private Color highlightBackColor = SystemColors.Info;
    private int tempLine = -1;

    public LineSeparator(ISyntaxEdit owner)
    {
      this.owner = owner;
    }

    public ISyntaxEdit Owner
    {
      get { return owner; }
    }

    public SeparatorOptions Options
    {
      get { return options; }
      set
      {
        if (options != value)
        {
          options = value;
          Changed();
        }
      }
    }

    public Color LineColor
    {
      get { return lineColor; }
      set
      {
        lineColor = value;
        Changed();
      }
    }

    public Color HighlightBackColor
    {
      get { return highlightBackColor; }
      set
      {
        highlightBackColor = value;
        Changed();
      }
    }

    /// <summary>A line marked instead of the caret line; -1 when none.</summary>
    public int TempLine
    {
      get { return tempLine; }
      set
      {
        tempLine = value;
        Changed();
      }
    }

    /// <summary>True when the display line <paramref name="displayLine"/> gets the current-line mark.</summary>
    public virtual bool NeedHighlightDisplayLine(int displayLine)
    {
      if (owner == null || ((options & SeparatorOptions.HighlightCurrentLine) == 0 && tempLine < 0))
        return false;
      int line = tempLine >= 0 ? tempLine : owner.Position.Y;
      if (line != displayLine)
        return false;
      Control control = owner as Control;
      return (options & SeparatorOptions.ShowOnFocusedEditorOnly) == 0 || (control != null && control.Focused);
    }

    private void Changed()
    {
      Control control = owner as Control;
      if (control != null)
        control.Invalidate();
    }
  }
}
