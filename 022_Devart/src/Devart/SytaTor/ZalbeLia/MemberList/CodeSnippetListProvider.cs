/*
 * Turns one provider's snippets from the snippet service into completion items. For the member
 * list, it returns only snippets with a shortcut, in the shortcut order GetSnippets gives. Other
 * features get every CodeSnippet wrapped in a CodeSnippetWrapper.
 */
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.SytaTor.ZalbeLia.MemberList;
using Devart.Shell;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.ZalbeLia.MemberList
{
  internal class CodeSnippetListProvider
  {
    readonly System.Guid factoryId;

    public CodeSnippetListProvider(System.Guid factoryId)
    {
      this.factoryId = factoryId;
    }

    public IList<ICompletionItem> CreateList(ZalbeLiaFeature feature)
    {
      IEnumerable<ICodeFragment> snippets = ServiceManager.GetService<ICodeSnippetService>().GetSnippets(factoryId);
      if (feature == ZalbeLiaFeature.MemberList)
      {
        return snippets?.Where(s => !string.IsNullOrEmpty(s.Shortcut)).OfType<ICompletionItem>().ToList();
      }
      List<ICompletionItem> list = snippets.OfType<CodeSnippet>().Select(s => new CodeSnippetWrapper(s)).OfType<ICompletionItem>().ToList();

      // Re-sorts by display text, case-insensitive; the stable sort keeps the shortcut order for
      // equal texts.
      Algorithms.StableSortInPlace(list, (snippet1, snippet2)=>string.Compare(snippet1.Text, snippet2.Text, true));

      return list;
    }
  }
}
