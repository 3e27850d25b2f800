using System;
using System.Collections.Generic;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// The highlight markers of a text view, kept by group; changes between BeginUpdate and EndUpdate are shown once.
  /// </summary>
  public interface ITextHighlighter
  {
    void BeginUpdate();

    void EndUpdate();

    void AddMarker(IHighlightTextMarker marker);

    void RemoveMarkers(string group);

    List<IHighlightTextMarker> GetMarkers(string group);

    IList<IHighlightTextMarker> GetVisibleMarkers(string group);
  }
}
