using System;
using System.Collections;
using System.Collections.Generic;
using Wintellect.PowerCollections;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Code snippet item for list boxes.
	/// </summary>
	internal class CodeSnippetWrapper : ICompletionItem, IFilterableItem
	{
		private CodeSnippet snippet;
		private string[] filterParts;

		public CodeSnippetWrapper(CodeSnippet snippet)
		{
			this.snippet = snippet;
			// Filtering uses only the title, not the shortcut.
			this.filterParts = new string[] { snippet.Title };
		}

		public CodeSnippet Snippet
		{
			get { return snippet; }
		}

		/// <summary>
		/// Gets the index of the image.
		/// </summary>
		/// <value>The index of the image.</value>
		public int ImageIndex
		{
			get { return snippet.ImageIndex; }
		}

		/// <summary>
		/// Gets the index of the overlay.
		/// </summary>
		/// <value>The index of the overlay.</value>
		public int OverlayIndex
		{
			get { return snippet.OverlayIndex; }
		}

		/// <summary>
		/// Gets the list text.
		/// </summary>
		/// <value>The list text.</value>
		public string Text
		{
			get { return snippet.Title; }
		}

		public bool CanSelectAsBestMatch
		{
			get { return true; }
		}

		public string[] FilterParts
		{
			get { return filterParts; }
		}
	}

	internal class CodeSnippetDataProvider
	{
		/// <summary>
		/// Lists the sniffets.
		/// </summary>
		/// <returns></returns>
		public IList GetList(Guid providerId)
		{
			IList<ICodeFragment> snippets = ServiceManager.GetService<ICodeSnippetService>().GetSnippets(providerId);

			List<CodeSnippetWrapper> wrapperList = new List<CodeSnippetWrapper>();
			foreach (ICodeFragment item in snippets)
				wrapperList.Add(new CodeSnippetWrapper((CodeSnippet)item));

			// Sorted by title, ignoring case, for display, while the service list is ordered by
			// shortcut. The stable sort keeps the service order for equal titles.
			Algorithms.StableSortInPlace<CodeSnippetWrapper>(wrapperList, (listBoxItem1, listBoxItem2) => string.Compare(listBoxItem1.Text, listBoxItem2.Text, true));

			return wrapperList;
		}
	}
}
