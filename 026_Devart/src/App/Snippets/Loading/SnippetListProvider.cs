/*
 * Builds a project's snippet completion list: the code snippet service supplies the fragments,
 * each becomes a completion item, and the list is sorted by item text.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Wintellect.PowerCollections;
using SnippetCompletion;

namespace App.Snippets.Loading
{
  internal class SnippetListProvider
  {
    public IList GetSnippetList(Guid projectId)
    {
      IList<ICodeFragment> codeSnippets =
        ServiceManager.GetService<ICodeSnippetService>().GetSnippets(projectId);

      List<SnippetCompletionItem> sortedList = new List<SnippetCompletionItem>();

      foreach (CodeSnippet snippet in codeSnippets)
      {
        sortedList.Add(new SnippetCompletionItem(snippet));
      }

      // A stable sort keeps items whose text is equal, ignoring case, in the order the service
      // returned them.
      Algorithms.StableSortInPlace(sortedList, delegate(SnippetCompletionItem listBoxItem1, SnippetCompletionItem listBoxItem2)
      {
        return string.Compare(listBoxItem1.Text, listBoxItem2.Text, true);
      });

      return sortedList;
    }
  }
}
