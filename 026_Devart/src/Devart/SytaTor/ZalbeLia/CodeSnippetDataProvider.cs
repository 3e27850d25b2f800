/*
 * Fetches a provider's snippets from the shared ICodeSnippetService and wraps each for the
 * completion list. Returns them stably sorted by title, ignoring case.
 */
namespace Devart.SytaTor.ZalbeLia
{
	using Devart.Shell;
	using System;
	using System.Collections.Generic;
	using Devart.SytaTor;
	using System.Collections;

	internal class CodeSnippetDataProvider
	{
		public IList GetList(Guid providerId)
		{
			IList<ICodeFragment> snippets = ServiceManager.GetService<ICodeSnippetService>()
				.GetSnippets(providerId);

			List<CodeSnippetWrapper> data = new List<CodeSnippetWrapper>();

			foreach (ICodeFragment snippet in snippets)
			{
				// Every fragment must be a CodeSnippet, or the cast throws.
				data.Add(new CodeSnippetWrapper((CodeSnippet)snippet));
			}

			Wintellect.PowerCollections.Algorithms.StableSortInPlace(data,
				(listBoxItem1, listBoxItem2) => string.Compare(listBoxItem1.Text, listBoxItem2.Text, true));

			return data;
		}
	}
}
