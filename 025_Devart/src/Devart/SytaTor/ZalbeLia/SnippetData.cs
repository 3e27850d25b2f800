/*
 * Holds the state of one inserted snippet and a wrap-around cursor over its navigable markers,
 * which are fetched from the highlighter by marker type name on every access.
 */
using System.Collections.Generic;
using System.Linq;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
  internal class SnippetData
  {
    CodeSnippet snippet;
    ITextHighlighter highlighter;
    public System.Drawing.Point CursorPosition;
    public List<SnippetMacros> MacrosList;
    public TextSpan Span;
    public NavigableSnippetMarker EditedMarker;
    
    public SnippetData(CodeSnippet snippet, ITextHighlighter highlighter)
    {
      this.snippet = snippet;
      this.highlighter = highlighter;
    }

    public CodeSnippet Snippet
    {
      get { return snippet; }
    }

    public ITextHighlighter Highlighter
    {
      get { return highlighter; }
    }

    public IList<IHighlightTextMarker> NavigableMarkers
    {
      get { return (highlighter.GetMarkers(typeof(NavigableSnippetMarker).Name) ?? new List<IHighlightTextMarker>(0)); }
    }

    /// <summary>
    /// Starts at -1, so CurrentMarker is null until the first MoveNext or MovePrev; MovePrev from
    /// there goes to the last marker.
    /// </summary>
    private int currentIndex = -1;
    public NavigableSnippetMarker CurrentMarker
    {
      get
      {
        var list = NavigableMarkers;
        // Also guards against an index left past the end when the list shrinks.
        if (currentIndex < 0 || currentIndex > list.Count - 1)
          return null;
        return list[currentIndex] as NavigableSnippetMarker;
      }
    }

    public void MoveNext()
    {
      if (++currentIndex >= NavigableMarkers.Count)
        currentIndex = 0;
    }
    public void MovePrev()
    {
      if (--currentIndex < 0)
        currentIndex = NavigableMarkers.Count - 1;
    }
  }
}
