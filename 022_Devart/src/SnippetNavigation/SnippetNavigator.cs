/*
 * Steps through the navigable markers of an inserted snippet. The marker list is fetched again
 * from the highlighter on every call, so the index always applies to the current markers. The
 * index starts at -1, so GetCurrentMarker returns null until MoveNext or MovePrevious runs. Both
 * moves wrap around; with three markers, MoveNext from index 2 goes to 0, and MovePrevious from 0
 * goes to 2.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.DeclarationRepository;
using uJMI4icRyUVSGKp1Io6;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;

namespace SnippetNavigation
{
  internal class SnippetNavigator
  {
    public Point Location;
    public List<SnippetMacros> Macros;
    public TextSpan CurrentSpan;
    public SnippetTextMarker Marker;

    int traversedMarkerIndex = -1;
    CodeSnippet snippet;
    ITextHighlighter highlighter;

    public SnippetNavigator(CodeSnippet snippet, ITextHighlighter highlighter)
    {
      this.snippet = snippet;
      this.highlighter = highlighter;
    }

    public CodeSnippet Snippet
    {
      get { return snippet; }
    }

    public ITextHighlighter GetHighlighter()
    {
      return highlighter;
    }

    public IList<IHighlightTextMarker> GetMarkers()
    {
      // A null result from the highlighter becomes an empty list, so callers can always read
      // Count.
      return highlighter.GetMarkers("NavigableSnippetMarker") ?? new List<IHighlightTextMarker>(0);
    }

    public SnippetTextMarker GetCurrentMarker()
    {
      IList<IHighlightTextMarker> markers = GetMarkers();
      // Out-of-range indexes give null, as does a marker that is not a SnippetTextMarker; with no
      // markers, MoveNext leaves the index at 0, which still gives null.
      if (traversedMarkerIndex < 0 || traversedMarkerIndex > markers.Count - 1)
        return null;
      return markers[traversedMarkerIndex] as SnippetTextMarker;
    }

    public void MoveNext()
    {
      if (++traversedMarkerIndex >= GetMarkers().Count)
        traversedMarkerIndex = 0;
    }

    public void MovePrevious()
    {
      if (--traversedMarkerIndex < 0)
        traversedMarkerIndex = GetMarkers().Count - 1;
    }
  }
}
