using System;
using System.Drawing;

namespace Devart.Shell
{
  /// <summary>The selection of a text editor changed: its new start and end, (column, line) points.</summary>
  public class TextSelectionChangedEventArgs : EventArgs
  {
    private readonly Point start;
    private readonly Point end;

    public TextSelectionChangedEventArgs(Point start, Point end)
    {
      this.start = start;
      this.end = end;
    }

    public Point Start
    {
      get { return start; }
    }

    public Point End
    {
      get { return end; }
    }

    /// <summary>True when nothing is selected: the start is the end.</summary>
    public bool IsEmpty
    {
      get { return start == end; }
    }
  }
}
