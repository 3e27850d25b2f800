/*
 * Builds the items for the snippet popup list. It wraps the snippet service's cached snippets for
 * one factory id as CodeSnippetListItem objects and sorts them by their text.
 */
namespace FoDi
{
    #region Using Directives
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Wintellect.PowerCollections;

    using Devart.Shell;
    using Devart.SytaTor;
    using Devart.SytaTor.ZalbeLia;
    #endregion

    /// <summary>
    /// Provides sorted code snippet items for the snippets list.
    /// </summary>
    internal class SnippetListProvider
    {
        public SnippetListProvider()
        {
        }

        public IList GetSnippetItems(Guid factoryId)
        {
            // An unknown id gets an empty list from the service, which gives an empty result.
            IList<ICodeFragment> snippets = ServiceManager.GetService<ICodeSnippetService>().GetSnippets(factoryId);
            List<CodeSnippetListItem> items = new List<CodeSnippetListItem>();
            foreach (ICodeFragment snippet in snippets)
            {
                // Each fragment must be a CodeSnippet, or the cast throws.
                items.Add(new CodeSnippetListItem((CodeSnippet)snippet));
            }
            // A stable, case-insensitive sort by display text, so items with equal text keep the
            // service's shortcut order.
            Algorithms.StableSortInPlace<CodeSnippetListItem>(items,
                (listBoxItem1, listBoxItem2) => string.Compare(listBoxItem1.Text, listBoxItem2.Text, true));
            return items;
        }
    }
}
