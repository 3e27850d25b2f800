using System.Drawing;

namespace VelneNo.Common
{
  /// <summary>
  /// A range of text from a start position to an end position (X is the column, Y the line).
  /// The files read and set the two ends under several names: bt()/GetStart()/LeftTop/Start and
  /// bv()/GetEnd()/RightBottom/End are the start and the end; bu()/SetLocation() and
  /// bw()/SetRightBottom() set them.
  /// </summary>
  public interface CellRange
  {
    Point Start { get; }

    Point End { get; }

    Point LeftTop { get; }

    Point RightBottom { get; }

    Point bt();

    void bu(Point value);

    Point bv();

    void bw(Point value);

    /// <summary>True when the range holds no text (its start is its end).</summary>
    bool bz();

    Point GetStart();

    Point GetEnd();

    void SetLocation(Point value);

    void SetRightBottom(Point value);

    /// <summary>What the range stands for (SourceEditor compares and copies highlighted tokens' tags).</summary>
    object GetTag();

    void SetTag(object value);
  }
}
