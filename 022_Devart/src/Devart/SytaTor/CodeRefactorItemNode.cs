using System.IO;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia.Refactor.Rename.Models;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.SytaTor.ZalbeLia.Refactor;

namespace Devart.SytaTor
{
	/// <summary>
	/// Represents a <see cref="RefactorTreeNode"/> containing <see cref="CodeRefactorItem"/>.
	/// </summary>
	internal class CodeRefactorItemNode : ContentProvidingRefactorTreeNode, IRefactorItem
	{
		private readonly CodeRefactorItem refactorItem;

		/// <summary>
		/// Initializes a new instance of the <see cref="CodeRefactorItemNode"/> class using the specified code refactor item, 
		/// and the name of the entity being refactored.
		/// </summary>
		/// <param name="codeRefactorItem">The code refactor item to represent.</param>
		/// <param name="refactorParams">The refactoring parameters.</param>
		/// <param name="parent">The parent node of this node.</param>
		public CodeRefactorItemNode(CodeRefactorItem codeRefactorItem, RenameOptions refactorParams, RefactorTreeNode parent = null)
			: base(GetLineText(codeRefactorItem), codeRefactorItem.Address, parent)
		{
			refactorItem = codeRefactorItem;

			OriginalText = GetOriginalText(codeRefactorItem, refactorParams.OldName);
			RenameWithText = refactorParams.NewName;
		}

		/// <summary>
		/// Gets the code refactor item represented by this node.
		/// </summary>
		public CodeRefactorItem GetRefactorItem()
		{
			return refactorItem;
		}

		/// <summary>
		/// Gets the moniker of the item that is the parent of the content of this node.
		/// Usually, the value of this property is the same as for the <see cref="ContentProvidingRefactorTreeNode.Address"/> property.
		/// So, the base implementation returns the moniker contained in the <see cref="ContentProvidingRefactorTreeNode.Address"/> property.
		/// </summary>
		public override string Moniker
		{
			get { return Address.Moniker; }
		}

		/// <summary>
		/// Gets or sets the text marker placed in the preview window that was used in the code refactoring preview mode.
		/// </summary>
		public ITextMarker TextMarker
		{
			get { return textMarker; }
			set { textMarker = value; }
		}
		private ITextMarker textMarker;

		/// <summary>
		/// Gets the original text of the refactor item.
		/// </summary>
		public string OriginalText
		{
			get { return originalText; }
			set { originalText = value; }
		}
		private string originalText;

		/// <summary>
		/// Gets or sets a value indicating whether the refactoring should perform or not.
		/// </summary>
		public bool PerformRenaming {
			// The check state lives on the underlying item, so the tree and the applied rename
			// always agree.
			get { return GetRefactorItem().PerformRenaming; }
			set { GetRefactorItem().PerformRenaming = value; }
		}

		/// <summary>
		/// Gets and sets the text that depicts the entity to be refactored in the preview.
		/// </summary>
		public string MatchTextLine
		{
			get { return matchTextLine; }
			set { matchTextLine = value; }
		}
		private string matchTextLine;

		/// <summary>
		/// Gets or sets the name with which the entity has to be refactored.
		/// </summary>
		public string RenameWithText
		{
			get { return renameWithText; }
			set { renameWithText = value; }
		}
		private string renameWithText;

		/// <summary>
		/// Gets the instance of <see cref="ITextAddress"/> that represents the resulting item.
		/// </summary>
		/// <remarks>
		/// Cannot be <c>null</c>.
		/// </remarks>
		public ITextAddress Address
		{
			get { return GetRefactorItem().Address; }
		}
		private static string GetOriginalText(CodeRefactorItem codeRefactorItem, string oldName)
		{
			// get the text from the Preview editor
			ITextEditor textEditor = FindTextEditor(codeRefactorItem);
			// The span text is read from an open preview editor; when no editor holds the
			// document, the old name stands in for the original text.
			string lineText = textEditor?.GetSpanText(codeRefactorItem.Address.TextSpan);

			// if there is a line with the clause that interests us
			return lineText ?? oldName;
		}

		/// <summary>
		/// Returns the line that contains the item, to be shown as the node caption. An open editor
		/// is preferred over the file on disk, so unsaved edits show; null when neither gives the
		/// line.
		/// </summary>
		private static string GetLineText(CodeRefactorItem codeRefactorItem)
		{
			// get the line from the Preview editor
			ITextAddress address = codeRefactorItem.Address;
			string moniker = address.Moniker;
			ITextEditor textEditor = FindTextEditor(codeRefactorItem);
			if (textEditor != null)
				return textEditor.GetLine(address.TextSpan.Top);

			// extract the line from the specified file
			if (File.Exists(moniker))
			{
				// The file is decoded with its detected encoding, so non-ASCII identifiers in the
				// caption match what the editor shows.
				using (StreamReader reader = new StreamReader(moniker, FileUtils.GetFileEncoding(moniker)))
				{
					// TextSpan.Top is taken as a zero-based line index: for Top = 3 the loop skips
					// three lines and the fourth is returned. A file shorter than that ends the
					// loop early and falls through to null.
					for (int i = 0; i < address.TextSpan.Top && !reader.EndOfStream; i++)
						reader.ReadLine();

					if (!reader.EndOfStream)
						return reader.ReadLine();
				}
			}

			// if there is no line for the clause
			return null;
		}

		#region FindTextEditor
		/// <summary>
		/// Search results carry their own document view; any other address falls back to the "Code"
		/// view.
		/// </summary>
		private static ITextEditor FindTextEditor(IRefactorItem codeRefactorItem)
		{
			// find a text editor to get the line of code from it
			ITextAddress textRange = codeRefactorItem.Address;
			ISearchResult searchResult = textRange as ISearchResult;
			string documentView = searchResult != null ? searchResult.DocumentView : "Code";
			return GetTextEditor(textRange.Moniker, documentView);
		}


		#endregion
	}
}
