/*
 * Builds a tree node for one code refactor item. The node shows the source line that holds the
 * match and the text that would be replaced. Both are read from a text editor if one is found for
 * the item's document; otherwise the line comes from the file on disk and the original text falls
 * back to the old name. PerformRenaming reads and writes the item's own flag, so ticking the node
 * changes the item itself.
 */
using Devart.SytaTor.ZalbeLia.Refactor.Rename.Models;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia.Refactor;

namespace Devart.SytaTor.ZalbeLia.Refactor.Models
{
    internal class CodeRefactorTreeNode : ContentProvidingRefactorTreeNode, Devart.SytaTor.IRefactorItem
    {
        /// <summary>
        /// ReadMatchLine runs before the base constructor, so it must be static and work only from
        /// refactorItem.
        /// </summary>
        public CodeRefactorTreeNode(CodeRefactorItem refactorItem, Devart.SytaTor.RenameOptions renameOptions, RefactorTreeNode parent = null) : base(ReadMatchLine(refactorItem), refactorItem.Address, parent)
        {
            RefactorItem = refactorItem;
            OriginalText = GetOriginalText(RefactorItem, renameOptions.OldName);
            RenameWithText = renameOptions.NewName;
        }

        public Devart.SytaTor.ZalbeLia.Refactor.CodeRefactorItem RefactorItem { get; }

        public override string Moniker { get { return Address.Moniker; } }

        public ITextMarker TextMarker { get; set; }

        public string OriginalText { get; set; }

        public bool PerformRenaming { get { return RefactorItem.PerformRenaming; } set { RefactorItem.PerformRenaming = value; } }

        public string MatchTextLine { get; set; }

        public string RenameWithText { get; set; }

        public ITextAddress Address { get { return RefactorItem.Address; } }

        private static string GetOriginalText(Devart.SytaTor.ZalbeLia.Refactor.CodeRefactorItem item, string defaultString)
        {
            // With no editor found, this gives renameOptions.OldName rather than text read from
            // disk.
            return FindTextEditor(item)?.GetSpanText(item.Address.TextSpan) ?? defaultString;
        }
        
        private static string ReadMatchLine(Devart.SytaTor.ZalbeLia.Refactor.CodeRefactorItem refactorItem)
        {
            var address = refactorItem.Address;
            var moniker = address.Moniker;

            var editor = FindTextEditor(refactorItem);
	        if (editor != null)
		        return editor.GetLine(address.TextSpan.Top);

            if (System.IO.File.Exists(moniker))
            {
				using (System.IO.StreamReader sr = new System.IO.StreamReader(moniker, Devart.Shell.Common.Utils.FileUtils.GetFileEncoding(moniker)))
				{
					// Skips Top lines so that the next read returns the line with zero-based index
					// Top. For example, Top = 3 skips three lines and returns the fourth.
					for (var i = 0; i < address.TextSpan.Top && !sr.EndOfStream; i++)
						sr.ReadLine();
					// A file shorter than Top lines yields null.
					if (!sr.EndOfStream)
						return sr.ReadLine();
				}
            }

            return null;
        }

        private static ITextEditor FindTextEditor(Devart.SytaTor.IRefactorItem refactorItem)
        {
            var address = refactorItem.Address as Devart.Shell.ISearchResult;
            // Addresses that are not search results are looked up in the "Code" view.
            var view = address != null ? address.DocumentView : "Code";
            return GetTextEditor(refactorItem.Address.Moniker, view);
        }
    }
}
