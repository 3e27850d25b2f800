using System.IO;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia.Refactor.Rename.Models;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.SytaTor.ZalbeLia.Refactor;

namespace Devart.SytaTor.ZalbeLia.Refactor.Rename.Views
{
	internal class RenameItem : ContentProvidingRefactorTreeNode, IRefactorItem
	{
		private readonly CodeRefactorItem codeRefactorItem;
		private ITextMarker textMarker;
		private string originalText;
		private string matchedTextLine;
		private string renamedWith;

		public RenameItem(CodeRefactorItem refactorItem, RenameOptions options, RefactorTreeNode parent = null)
			: base(GetDocumentLine(refactorItem), refactorItem.Address, parent)
		{
			codeRefactorItem = refactorItem;
			// The text is read from an open editor if one exists; otherwise the old name is used
			// as the original text.
			OriginalText = GetOriginalText(refactorItem, options.OldName);
			RenameWithText = options.NewName;
		}

		public CodeRefactorItem GetCodeRefactorItem()
		{
			return codeRefactorItem;
		}

		public override string Moniker => Address.Moniker;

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
			get { return GetCodeRefactorItem().PerformRenaming; }
			set { GetCodeRefactorItem().PerformRenaming = value; }
		}

		/// <summary>
		/// Holds the content of the whole line, in which the match was found.
		/// </summary>
		public string MatchTextLine
		{
			get { return matchedTextLine; }
			set { matchedTextLine = value; }
		}

		public string RenameWithText
		{
			get { return renamedWith; }
			set { renamedWith = value; }
		}

		public ITextAddress Address => GetCodeRefactorItem().Address;

		/// <summary>
		/// Gets the text of the item's span from an open editor, or the default text when no editor is open.
		/// </summary>
		private static string GetOriginalText(CodeRefactorItem refactorItem, string defaultText)
		{
			return FindTextEditor(refactorItem)?.GetSpanText(refactorItem.Address.TextSpan) ?? defaultText;
		}

		/// <summary>
		/// Gets the line of the document, in which the item is located, from an open editor or from the file.
		/// </summary>
		private static string GetDocumentLine(CodeRefactorItem refactorItem)
		{
			ITextAddress address = refactorItem.Address;
			string fileName = address.Moniker;

			ITextEditor textEditor = FindTextEditor(refactorItem);
			if (textEditor != null)
			{
				// TextSpan.Top is a zero-based line index, both here and in the file loop below.
				return textEditor.GetLine(address.TextSpan.Top);
			}

			if (File.Exists(fileName))
			{
				// The file encoding is detected so that lines read from disk match what the editor
				// would show.
				using (var reader = new StreamReader(fileName, FileUtils.GetFileEncoding(fileName)))
				{
					// Skips Top lines; a file shorter than that yields null instead of throwing.
					for (int line = 0; line < address.TextSpan.Top && !reader.EndOfStream; line++)
					{
						reader.ReadLine();
					}

					if (!reader.EndOfStream)
					{
						return reader.ReadLine();
					}
				}
			}

			return null;
		}

		private static ITextEditor FindTextEditor(IRefactorItem refactorItem)
		{
			ITextAddress address = refactorItem.Address;
			var searchResult = address as ISearchResult;
			// Addresses that are not search results are looked up in the "Code" view of the
			// document.
			string documentView = searchResult != null ? searchResult.DocumentView : "Code";

			return ContentProvidingRefactorTreeNode.GetTextEditor(address.Moniker, documentView);
		}
	}
}
