/*
 * Builds quick-info view models for completion items. Declaration items are passed, with their
 * path and the position, to an IQuickInfoDataProvider resolved from the container for the given
 * environment. Code snippets, bare or wrapped, are described locally, but only when the
 * CodeSnippets feature is available. Every other item, and any snippet without the feature, yields
 * null.
 */
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
using Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.MemberList
{
	internal class QuickInfoHelper
	{
		private readonly IQuickInfoDataProvider dataProvider;

		public QuickInfoHelper(IIocContainer container, IZalbeLiaEnvironmentDescriptor environment)
		{
			dataProvider = container.Resolve<IQuickInfoDataProvider>(environment);
		}

		public QuickInfoViewModel BuildData(ICompletionItem item, Point position)
		{
			var itemDescriptor = item as DeclarationCompletionItem;
			if (itemDescriptor != null)
				return dataProvider.GetData(itemDescriptor.Path, position);

			return GetMemberlistQuickInfo(item);
		}

		private QuickInfoViewModel GetMemberlistQuickInfo(object item)
		{
			bool hasCodeSnippets = ServiceManager.Features.IsAvailable("CodeSnippets");
			QuickInfoViewModel viewModel = null;
			if (hasCodeSnippets && item is CodeSnippet)
				viewModel = GetCodeSnippetQuickInfo((CodeSnippet)item);
			else if (hasCodeSnippets && item is CodeSnippetWrapper)
				viewModel = GetCodeSnippetQuickInfo((CodeSnippetWrapper)item);

			return viewModel;
		}

		private QuickInfoViewModel GetCodeSnippetQuickInfo(CodeSnippet snippet)
		{
			return new QuickInfoViewModel()
			{
				ImageIndex = snippet.ImageIndex,
				OverlayIndex = snippet.OverlayIndex,
				Caption = snippet.Shortcut,
				Description = snippet.Description,
				DataTable = GetCodeSnippetContent(snippet, GetForeColor())
			};
		}

		/// <summary>
		/// The wrapped form takes its caption from the snippet's Title, whereas a bare snippet
		/// shows its Shortcut.
		/// </summary>
		private QuickInfoViewModel GetCodeSnippetQuickInfo(CodeSnippetWrapper snippetWrapper)
		{
			return new QuickInfoViewModel()
			{
				ImageIndex = snippetWrapper.Snippet.ImageIndex,
				OverlayIndex = snippetWrapper.Snippet.OverlayIndex,
				Caption = snippetWrapper.Snippet.Title,
				Description = snippetWrapper.Snippet.Description,
				DataTable = GetCodeSnippetContent(snippetWrapper.Snippet, GetForeColor())
			};
		}

		private List<Row> GetCodeSnippetContent(CodeSnippet snippet, Color color)
		{
			List<Row> rows = new List<Row>();
			// Carriage returns are dropped before splitting, so both CRLF and LF line endings
			// work. For example, "a\r\n\r\nb" becomes "a", "", "b", and the empty line is then
			// skipped.
			string[] lines = snippet.Code.Replace("\r", "").Split('\n');

			foreach (string line in lines)
			{
				if (string.IsNullOrEmpty(line))
					continue;

				// Each line becomes one row with a single cell that has image index -1 and the
				// code fore color.
				Row row = new Row() { Cells = new List<Cell>() { new Cell(line, -1, color) } };
				rows.Add(row);
			}

			return rows;
		}

		private Color GetForeColor()
		{
			// Reads the same font colors option MemberListWindow uses, taking the "Code" entry's
			// fore color.
			return ((SortedList<string, ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions"))["Code"].ForeColor;
		}
	}
}
