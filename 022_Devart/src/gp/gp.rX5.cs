/*
 * Tracks one inserted code snippet: the snippet, the highlighter holding its
 * "NavigableSnippetMarker" markers, and a position, span, macro list and marker. MoveNext and
 * MovePrevious cycle a current index through those markers and wrap at both ends. The marker list
 * is fetched from the highlighter on every call, so its count can change between moves.
 */
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
using Devart.Shell;
using CodeSnippet = Devart.SytaTor.ZalbeLia.CodeSnippet;

namespace gp;

internal class SnippetSession
{
	/// <summary>
	/// A value of -1 means no marker is selected. The first MoveNext makes it 0.
	/// </summary>
	private int currentMarkerIndex = -1;

	private readonly CodeSnippet snippet;

	private readonly ITextHighlighter highlighter;

	private readonly int markersCount;

	public CodeSnippet Snippet => snippet;

	public IList<IHighlightTextMarker> GetMarkers()
	{
		return GetHighlighter().GetMarkers("NavigableSnippetMarker") ?? new List<IHighlightTextMarker>(0);
	}

	public rUu GetCurrentMarker()
	{
		IList<IHighlightTextMarker> list = GetMarkers();
		// An out-of-range index yields null rather than throwing, and so does a marker of another
		// type through the as-cast.
		if (currentMarkerIndex < 0 || currentMarkerIndex > list.Count - 1)
		{
			return null;
		}
		return list[currentMarkerIndex] as rUu;
	}

	public void MoveNext()
	{
		// With 3 markers, index 2 steps to 3 and wraps to 0. With no markers, the index becomes 0
		// and GetCurrentMarker returns null.
		if (++currentMarkerIndex >= GetMarkers().Count)
		{
			currentMarkerIndex = 0;
		}
	}

	public void MovePrevious()
	{
		// From 0 or -1 the index wraps to the last marker. With no markers it becomes -1.
		if (--currentMarkerIndex < 0)
		{
			currentMarkerIndex = GetMarkers().Count - 1;
		}
	}

	public Point GetPosition()
	{
		return position;
	}

	public void SetPosition(Point value)
	{
		position = value;
	}

	public List<SnippetMacros> GetMacros()
	{
		return macros;
	}

	public void SetMacros(List<SnippetMacros> value)
	{
		macros = value;
	}

	public TextSpan GetSpan()
	{
		return span;
	}

	public void SetSpan(TextSpan value)
	{
		span = value;
	}

	public rUu GetMarker()
	{
		return marker;
	}

	public void SetMarker(rUu value)
	{
		marker = value;
	}

	private Point position;

	private List<SnippetMacros> macros;

	private TextSpan span;

	private rUu marker;

	public SnippetSession(CodeSnippet snippet, ITextHighlighter highlighter, int markersCount)
	{
		this.snippet = snippet;
		this.highlighter = highlighter;
		// Stored as given and never compared with the live marker list.
		this.markersCount = markersCount;
	}

	public ITextHighlighter GetHighlighter()
	{
		return highlighter;
	}

	public int GetMarkersCount()
	{
		return markersCount;
	}
}
