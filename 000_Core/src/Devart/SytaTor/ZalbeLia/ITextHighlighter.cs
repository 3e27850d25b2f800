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

    /// <summary>Removes one marker from its group and raises MarkerRemoved.</summary>
    void Remove(IHighlightTextMarker marker);

    /// <summary>A marker was removed (by Remove, or by the editor when its text is deleted).</summary>
    event EventHandler<Devart.Shell.EventArgs<IHighlightTextMarker>> MarkerRemoved;

    /// <summary>A marker's span grew with text typed at its end (raised by the editor's highlighter).</summary>
    event EventHandler<Devart.Shell.EventArgs<IHighlightTextMarker>> MarkerIncreased;

    List<IHighlightTextMarker> GetMarkers(string group);

    IList<IHighlightTextMarker> GetVisibleMarkers(string group);
  }
}
