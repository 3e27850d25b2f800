/*
 * Adapts a CodeSnippet for the completion list. Text and icons come from the snippet, filtering
 * matches the title only, and the item can always be the best match.
 */
namespace Devart.SytaTor.ZalbeLia
{
	using Devart.SytaTor;

	internal class CodeSnippetWrapper 
		: ICompletionItem, IFilterableItem
	{
		private CodeSnippet snippet;
		private string[] filterParts;

		public CodeSnippetWrapper(CodeSnippet snippet)
		{
			this.snippet = snippet;
			// The title is captured here, so a later title change updates Text but not filtering.
			this.filterParts = new string[] { snippet.Title };
		}

		public CodeSnippet Snippet
		{
			get
			{
				return this.snippet;
			}
		}

		public int ImageIndex
		{
			get
			{
				return snippet.ImageIndex;
			}
		}

		public int OverlayIndex
		{
			get
			{
				return snippet.OverlayIndex;
			}
		}

		public string Text
		{
			get
			{
				return snippet.Title;
			}
		}

		public bool CanSelectAsBestMatch
		{
			get
			{
				return true;
			}
		}

		public string[] FilterParts
		{
			get { return this.filterParts; }
		}
	}
}
