using System.Collections;

namespace VelneNo.Editor
{
  /// <summary>
  /// The marker cell layer of a source (TrackedCellGrid): its cells (LinkedSegment) are read
  /// when another source's layer is copied (TrackedCellGrid.LoadCells), and the renderer collects
  /// the cells that cover a line.
  /// </summary>
  internal interface az : IList, ICollection, IEnumerable
  {
    /// <summary>Fills <paramref name="cells"/> with the cells whose range covers <paramref name="row"/>; answers their count.</summary>
    int CollectCellsAtRow(int row, IList cells);
  }
}
