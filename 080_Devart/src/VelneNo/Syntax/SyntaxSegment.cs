/*
 * A text span carrying a label, an enabled flag and a column; DisplayText and Enabled are virtual,
 * so RangeMarker can hide the label or rebuild its list when Enabled changes.
 */
using System.Drawing;
using VelneNo.Common;

namespace VelneNo.Syntax
{
  internal partial class SyntaxSegment : MutableTextSpan, IMarker, CellRange
  {
    private string label;
    private bool enabled;
    private int column;

    /// <summary>
    /// Leaves the label null, enabled false and the column 0.
    /// </summary>
    public SyntaxSegment()
    {
    }

    /// <summary>
    /// This overload starts enabled; the other one takes the flag.
    /// </summary>
    public SyntaxSegment(Point start, Point end, int column, string label)
      : base(start, end)
    {
      this.label = label;
      this.column = column;
      this.enabled = true;
    }

    public SyntaxSegment(Point start, Point end, int column, string label, bool enabled)
      : base(start, end)
    {
      this.label = label;
      this.column = column;
      this.enabled = enabled;
    }

    public string Label
    {
      get
      {
        return this.label;
      }
      set
      {
        this.label = value;
      }
    }

    public virtual string DisplayText
    {
      get
      {
        return this.label;
      }
    }

    public virtual bool Enabled
    {
      get
      {
        return this.enabled;
      }
      set
      {
        this.enabled = value;
      }
    }

    public int Column
    {
      get
      {
        return this.column;
      }
      set
      {
        this.column = value;
      }
    }
  }
}
