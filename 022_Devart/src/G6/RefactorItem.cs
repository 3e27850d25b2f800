/*
 * Wraps a code refactoring item with a text marker and the original, match-line and replacement
 * texts. PerformRenaming reads and writes through to the wrapped item, and Address reads from it.
 */
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia.Refactor;
using Devart.Shell;
namespace G6
{
	internal class RefactorItem : IRefactorItem
	{
		public RefactorItem(CodeRefactorItem item)
		{
			this.SetItem(item);
		}

		public CodeRefactorItem GetItem()
		{
			return this.item;
		}

		/// <summary>
		/// Only the constructor calls this method, so the wrapped item stays fixed after
		/// construction.
		/// </summary>
		private void SetItem(CodeRefactorItem value)
		{
			this.item = value;
		}

		/// <summary>
		/// TextMarker and the three text properties stay null until they are set.
		/// </summary>
		public ITextMarker TextMarker
		{
			get
			{
				return this.textMarker;
			}
			set
			{
				this.textMarker = value;
			}
		}

		public string OriginalText
		{
			get
			{
				return this.originalText;
			}
			set
			{
				this.originalText = value;
			}
		}

		public bool PerformRenaming
		{
			get
			{
				return this.GetItem().PerformRenaming;
			}
			set
			{
				this.GetItem().PerformRenaming = value;
			}
		}

		public string MatchTextLine
		{
			get
			{
				return this.matchTextLine;
			}
			set
			{
				this.matchTextLine = value;
			}
		}

		public string RenameWithText
		{
			get
			{
				return this.renameWithText;
			}
			set
			{
				this.renameWithText = value;
			}
		}

		public ITextAddress Address
		{
			get
			{
				return this.GetItem().Address;
			}
		}

		private CodeRefactorItem item;

		private ITextMarker textMarker;

		private string originalText;

		private string matchTextLine;

		private string renameWithText;
	}
}
