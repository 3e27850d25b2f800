using System;
using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>The markers of a text editor: added over a span of its text, removed one by one or all at once; enumerated by the scroll-bar annotations.</summary>
  public interface ITextMarkerCollection : IEnumerable<ITextMarker>
  {
    int Count { get; }

    ITextMarker this[int index] { get; }

    /// <summary>The markers over the line.</summary>
    IList<ITextMarker> GetMarkers(int line);

    /// <summary>Adds a marker of the type over the span and returns it.</summary>
    ITextMarker Add(TextMarkerType markerType, TextSpan textSpan);

    /// <summary>Holds back repainting until the matching EndUpdate.</summary>
    void BeginUpdate();

    void EndUpdate();

    void RemoveAll();

    event EventHandler<TextMarkerEventArgs> TextMarkerAdded;

    event EventHandler<TextMarkerEventArgs> TextMarkerDeleted;

    /// <summary>A marker moved; the arguments hold the span it had before.</summary>
    event EventHandler<TextMarkerChangedEventArgs> TextMarkerChanged;
  }
}
