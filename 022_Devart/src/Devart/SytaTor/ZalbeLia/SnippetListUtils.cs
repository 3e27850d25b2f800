/*
 * Turns the snippet service's fragments for one factory id into completion items ordered
 * case-insensitively by display text. The sort is stable, so items with equal text keep the
 * service's order. An unknown id yields an empty list.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;
using Wintellect.PowerCollections;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;

namespace Devart.SytaTor.ZalbeLia
{
	#region SnippetListUtils

	internal class SnippetListUtils
	{
		#region Public Methods

		public IList<ICompletionItem> GetSnippets(Guid factoryId)
		{
			IList<ICodeFragment> snippets = ServiceManager.GetService<ICodeSnippetService>().GetSnippets(factoryId);
			List<ICompletionItem> result = new List<ICompletionItem>();

			foreach (ICodeFragment snippet in snippets)
			{
				// The cast requires every fragment to be a CodeSnippet.
				result.Add(new CodeSnippetWrapper((CodeSnippet)snippet));
			}

			Algorithms.StableSortInPlace<ICompletionItem>(result, (listBoxItem1, listBoxItem2) => String.Compare(listBoxItem1.Text, listBoxItem2.Text, true));

			return result;
		}

		#endregion Public Methods
	}

	#endregion SnippetListUtils
}
