using System.Collections;

namespace VelneNo.Syntax
{
  /// <summary>
  /// The markers of a snippet (MarkerCollection implements it).
  /// </summary>
  internal interface IMarkerList : IList, ICollection, IEnumerable
  {
    IMarker2 AddMarker();

    IMarker2 InsertMarker(int index);

    IMarker2 MarkerAt(int index);
  }
}
