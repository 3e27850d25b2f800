using System.Collections;
using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// The markers of the collection in the order they were added, as a copy taken under the
  /// list's lock, so a marker deleted while the caller walks them does not break the walk.
  /// </summary>
  partial class TextMarkerCollection
  {
    public IEnumerator<ITextMarker> GetEnumerator()
    {
      List<ITextMarker> markers;
      lock (markerList)
      {
        markers = new List<ITextMarker>(markerList);
      }
      return markers.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
