using System.Drawing;

namespace VelneNo.Common
{
  /// <summary>
  /// A text range given by its start and end points (X is the column, Y the line), as the hex
  /// view and the text markers hand it to a source's line styles (ITextSource.LineStyles.SetLineStyle).
  /// </summary>
  public class Range : MutableTextSpan
  {
    public Range()
    {
    }

    public Range(Point start, Point end)
      : base(start, end)
    {
    }
  }
}
