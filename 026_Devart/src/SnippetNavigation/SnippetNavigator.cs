/*
 * Tracks which navigable marker of an inserted snippet is selected, cycling through the markers
 * the highlighter keeps under "NavigableSnippetMarker".
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using NavigableSnippets;

namespace SnippetNavigation
{
	internal class SnippetNavigator
	{
		private CodeSnippet snippet;
		private ITextHighlighter navigator;

		/// <summary>
		/// -1 means nothing selected; the index is checked against the marker list on every read,
		/// because GetAddresses fetches it anew each time.
		/// </summary>
		private int selectedAddressIndex = -1;

		public System.Drawing.Point Location;
		public List<SnippetMacros> Macros;
		public TextSpan Span;
		public NavigableSnippetMarker CurrentMarker;

		public SnippetNavigator(CodeSnippet snippet, ITextHighlighter navigator)
		{
			this.snippet = snippet;
			this.navigator = navigator;
		}

		public CodeSnippet Snippet
		{
			get { return snippet; }
		}

		public ITextHighlighter GetTextHighlighter()
		{
			return navigator;
		}

		public IList<IHighlightTextMarker> GetAddresses()
		{
			return navigator.GetMarkers("NavigableSnippetMarker") ?? new List<IHighlightTextMarker>(0);
		}

		public NavigableSnippetMarker GetCurrentMarker()
		{
			IList<IHighlightTextMarker> addresses = GetAddresses();

			if (selectedAddressIndex < 0 || selectedAddressIndex > addresses.Count - 1)
				return null;

			return addresses[selectedAddressIndex] as NavigableSnippetMarker;
		}

		/// <summary>
		/// Wraps around: with 3 markers, index 2 moves to 0, and the first call from -1 selects 0;
		/// with none it stays 0 and GetCurrentMarker returns null.
		/// </summary>
		public void SelectNext()
		{
			if (++selectedAddressIndex >= GetAddresses().Count)
				selectedAddressIndex = 0;
		}

		/// <summary>
		/// From 0 or -1 it wraps to the last marker; with no markers it becomes -1.
		/// </summary>
		public void SelectPrevious()
		{
			if (--selectedAddressIndex < 0)
				selectedAddressIndex = GetAddresses().Count - 1;
		}
	}
}
