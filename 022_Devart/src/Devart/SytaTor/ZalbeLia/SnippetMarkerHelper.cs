/*
 * Holds the state of one inserted code snippet: the snippet, its highlighter, a default marker
 * span length, and a cursor over the highlighter's navigable snippet markers. Next and previous
 * navigation wrap the cursor around the marker list. The list is fetched again on every read and
 * every move, so markers added or removed between calls are taken into account.
 */
using System.Drawing;
using System.Collections.Generic;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;

namespace Devart.SytaTor.ZalbeLia
{
	internal class SnippetMarkerHelper
	{
		public Point LocationPoint { get; set; }
		public List<SnippetMacros> NoMatchingMacrosList { get; set; }
		public TextSpan MarkerTextSpan { get; set; }
		public ISnippetMarker ActiveMarker { get; set; }
		private readonly CodeSnippet snippet;
		private readonly ITextHighlighter textHighlighter;
		private readonly int defaultMarkerSpanLen;

		/// <summary>
		/// -1 means no marker is selected yet: the first Next moves to index 0 and the first Prev
		/// moves to the last marker.
		/// </summary>
		private int currentNavigableMarkerIndex = -1;
		public CodeSnippet Snippet { get { return snippet; } }
		public ITextHighlighter TextHighlighter { get { return textHighlighter; } }
		public int DefaultMarkerSpanLen { get { return defaultMarkerSpanLen; } }
		public IList<IHighlightTextMarker> NavigableMarkers
		{
			// Never returns null; when the highlighter has no such markers, an empty list is
			// returned.
			get { return TextHighlighter.GetMarkers("NavigableSnippetMarker") ?? new List<IHighlightTextMarker>(0); }
		}
		public ISnippetMarker CurrentNavigableSnippetMarker
		{
			get
			{
				IList<IHighlightTextMarker> markers = NavigableMarkers;
				// An index outside the current list, for example after markers were removed,
				// yields null instead of throwing; a marker that is not an ISnippetMarker also
				// yields null.
				if (currentNavigableMarkerIndex < 0 || currentNavigableMarkerIndex > markers.Count - 1)
					return null;

				return markers[currentNavigableMarkerIndex] as ISnippetMarker;
			}
		}

		public SnippetMarkerHelper(CodeSnippet snippet, ITextHighlighter textHighlighter, int defaultMarkerSpanLen)
		{
			this.snippet = snippet;
			this.textHighlighter = textHighlighter;
			this.defaultMarkerSpanLen = defaultMarkerSpanLen;
		}

		// handles navigation to next snippet marker
		public void NavigateNextNavigableMarker()
		{
			// With three markers, index 2 becomes 3 and wraps to 0. With no markers the index
			// becomes 0, and the current marker is then null.
			if (++currentNavigableMarkerIndex >= NavigableMarkers.Count)
				currentNavigableMarkerIndex = 0;
		}
		// handles navigation to prev snippet marker
		public void NavigatePrevNavigableMarker()
		{
			// With no markers, Count - 1 is -1, so the cursor goes back to the unselected state.
			if (--currentNavigableMarkerIndex < 0)
				currentNavigableMarkerIndex = NavigableMarkers.Count - 1;
		}
	}
}
