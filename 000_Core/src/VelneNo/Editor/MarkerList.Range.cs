using System.Collections;
using System.Drawing;

namespace VelneNo.Editor
{
  internal partial class MarkerList
  {
    /// <summary>Adds the markers between two positions to <paramref name="list"/>; returns how many.</summary>
    public int CollectInRange(Point start, Point end, IList list)
    {
      return IndexOfRangeIn(start, end, list);
    }
  }
}
