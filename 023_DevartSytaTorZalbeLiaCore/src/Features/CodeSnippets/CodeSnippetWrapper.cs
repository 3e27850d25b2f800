/*
 * Shows a CodeSnippet in completion lists under its title rather than its shortcut. Text and the
 * filter parts come from Title, and image, overlay, formatting, actions and the code-item flag are
 * passed on from the wrapped snippet. The wrapper holds its own Options, separate from the
 * snippet's.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.Windows.Forms.Drawing;

namespace Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets
{
	public class CodeSnippetWrapper : ICompletionItem, IFilterableItem
	{
		
		public CodeSnippetWrapper(CodeSnippet snippet)
		{
			this._snippet = snippet;
			// The title is captured once here, so a later change to the snippet's Title changes
			// Text but not filtering.
			this.filterParts = new string[]
			{
				snippet.Title
			};
		}

		
		public CodeSnippet Snippet
		{
			get
			{
				return this._snippet;
			}
		}

		public ImageResource Image
		{
			get
			{
				return this.Snippet.Image;
			}
		}

		public ImageResource Overlay
		{
			get
			{
				return this.Snippet.Overlay;
			}
		}

		public string Text
		{
			get
			{
				return this.Snippet.Title;
			}
		}

		public bool IsFormattingAllowed
		{
			get
			{
				return this.Snippet.IsFormattingAllowed;
			}
		}

		public CompletionTextOptions Options
		{
			get
			{
				return this._textOptions;
			}
			set
			{
				this._textOptions = value;
			}
		}

		public TreeCellAction GetAction(int key)
		{
			return this.Snippet.GetAction(key);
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
			get
			{
				return this.filterParts;
			}
		}

		public bool IsCodeItem
		{
			get
			{
				return this.Snippet.IsCodeItem;
			}
		}

		
		private readonly CodeSnippet _snippet;

		
		private CompletionTextOptions _textOptions;

		
		private readonly string[] filterParts;
	}
}
