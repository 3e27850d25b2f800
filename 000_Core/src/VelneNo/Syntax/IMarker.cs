using VelneNo.Common;

namespace VelneNo.Syntax
{
  /// <summary>
  /// An outline marker: a text range that can be collapsed (Enabled false) to its display text.
  /// Column is the marker's nesting level. SyntaxSegment (and RangeMarker, the editor's) implements it.
  /// </summary>
  public interface IMarker : CellRange, VelneNo.Editor.IOutlineRange
  {
    bool Enabled { get; set; }

    string DisplayText { get; }

    string Label { get; set; }

    int Column { get; set; }
  }
}
