/*
 * Wraps a CodeRefactorItem and adds state for a rename. The text marker, original text, matching
 * line and replacement text are stored in this object. PerformRenaming and Address read through to
 * the wrapped item.
 */
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia.Refactor;
using Devart.Shell;

namespace RefactorItems {
	class RenameItem : IRefactorItem
	{
		CodeRefactorItem item;
		ITextMarker textMarker;
		string originalText;
		string matchTextLine;
		string renameWithText;
		public RenameItem(CodeRefactorItem item)
		{
			SetItem(item);
		}
		public CodeRefactorItem GetItem()
		{
			return item;
		}
		void SetItem(CodeRefactorItem value)
		{
			item = value;
		}
		public ITextMarker TextMarker
		{
			get { return textMarker; }
			set { textMarker = value; }
		}
		public string OriginalText
		{
			get { return originalText; }
			set { originalText = value; }
		}
		public bool PerformRenaming
		{
			// Reads and writes go to the wrapped item, so a change is seen by every holder of that
			// item.
			get { return GetItem().PerformRenaming; }
			set { GetItem().PerformRenaming = value; }
		}
		public string MatchTextLine
		{
			get { return matchTextLine; }
			set { matchTextLine = value; }
		}
		public string RenameWithText
		{
			get { return renameWithText; }
			set { renameWithText = value; }
		}
		public ITextAddress Address
		{
			get { return GetItem().Address; }
		}
	}
}
