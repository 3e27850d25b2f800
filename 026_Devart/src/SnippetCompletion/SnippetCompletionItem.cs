/*
 * Wraps a CodeSnippet as a completion-list entry. The text and icon indices are read from the
 * snippet on each access, and the snippet title is the only filter part, built once in the
 * constructor.
 */
using System;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;

namespace SnippetCompletion
{
	internal class SnippetCompletionItem : ICompletionItem, IFilterableItem
	{
		public SnippetCompletionItem(CodeSnippet snippet)
		{
			codeSnippet = snippet;
			filterPerts = new String[] { snippet.Title };
		}

		public CodeSnippet Snippet
		{
			get { return codeSnippet; }
		}

		public Int32 ImageIndex
		{
			get { return codeSnippet.ImageIndex; }
		}

		public Int32 OverlayIndex
		{
			get { return codeSnippet.OverlayIndex; }
		}

		public String Text
		{
			get { return codeSnippet.Title; }
		}

		public Boolean CanSelectAsBestMatch
		{
			get { return true; }
		}

		public String[] FilterParts
		{
			get { return filterPerts; }
		}

		private CodeSnippet codeSnippet = null;
		private String[] filterPerts = null;
	}
}
