/*
 * Turns a member-list view model into a flat, ordered list of completion items. Declarations are
 * split by whether their declaration is an ICompletionItem flagged ForInteractiveOnly. Flagged
 * ones always come first as InteractiveDeclaration items, followed by join suggestions.
 * PlaceKeywordsFirst then decides whether keywords and snippets come before or after the remaining
 * declarations.
 */
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.Shell;
using System;
using System.Collections.Generic;
using System.Linq;

#nullable enable
namespace Devart.SytaTor.ZalbeLia.Internal
{
  internal static class CompletionItemsBuilder
  {
    public static System.Collections.Generic.IEnumerable<ICompletionItem> CreateItems(MemberListViewModel viewModel, Devart.SytaTor.ZalbeLia.CompletionMode mode)
    {
      List<ICompletionItem> iCompletionItemList = new List<ICompletionItem>();
      // A null view model yields an empty list rather than null, and each null collection on the
      // model is skipped.
      if (viewModel == null)
        return (IEnumerable<ICompletionItem>) iCompletionItemList;
      if (viewModel.Declarations != null)
        iCompletionItemList.AddRange(viewModel.Declarations.Where<DeclarationModel>((Func<DeclarationModel, bool>) (m => IsForInteractiveOnly(m))).Select<DeclarationModel, SqlCompletionItem>((Func<DeclarationModel, SqlCompletionItem>) (m => CreateInteractiveDeclarationItem(m))));
      if (viewModel.JoinSuggestions != null)
        iCompletionItemList.AddRange(viewModel.JoinSuggestions.Select<JoinSuggestionModel, JoinSuggestionCompletionItem>((Func<JoinSuggestionModel, JoinSuggestionCompletionItem>) (suggestion => new JoinSuggestionCompletionItem(suggestion.Text, suggestion.FilterParts, suggestion.TextColors, suggestion.Image))));
      // Example: with PlaceKeywordsFirst the order is interactive declarations, joins, keywords,
      // snippets, declarations. Without it the order is interactive declarations, joins,
      // declarations, keywords, snippets.
      if (viewModel.PlaceKeywordsFirst)
      {
        if (viewModel.Keywords != null)
          iCompletionItemList.AddRange(viewModel.Keywords.Select<KeywordModel, SqlCompletionItem>((Func<KeywordModel, SqlCompletionItem>) (m => CreateKeywordItem(m))));
        iCompletionItemList.AddRange(GetCodeSnippetItems(viewModel.ProviderId, mode, viewModel.Feature));
        if (viewModel.Declarations != null)
          iCompletionItemList.AddRange(viewModel.Declarations.Where<DeclarationModel>((Func<DeclarationModel, bool>) (m => !IsForInteractiveOnly(m))).Select<DeclarationModel, DeclarationCompletionItem>((Func<DeclarationModel, DeclarationCompletionItem>) (m => new DeclarationCompletionItem(m))));
      }
      else
      {
        if (viewModel.Declarations != null)
          iCompletionItemList.AddRange(viewModel.Declarations.Where<DeclarationModel>((Func<DeclarationModel, bool>) (m => !IsForInteractiveOnly(m))).Select<DeclarationModel, DeclarationCompletionItem>((Func<DeclarationModel, DeclarationCompletionItem>) (m => new DeclarationCompletionItem(m))));
        if (viewModel.Keywords != null)
          iCompletionItemList.AddRange(viewModel.Keywords.Select<KeywordModel, SqlCompletionItem>((Func<KeywordModel, SqlCompletionItem>) (m => CreateKeywordItem(m))));
        iCompletionItemList.AddRange(GetCodeSnippetItems(viewModel.ProviderId, mode, viewModel.Feature));
      }
      return (IEnumerable<ICompletionItem>) iCompletionItemList;
    }

    private static SqlCompletionItem CreateKeywordItem(KeywordModel keyword)
    {
      // The start text comes from the keyword only when it is a PhraseModel and is null otherwise.
      // The keyword's text is its single filter part, and the item has no overlay.
      return new SqlCompletionItem(keyword.Text, (keyword as PhraseModel)?.Start, CompletionItemKind.Keyword, KeywordItem.KeywordImage, (Devart.Windows.Forms.Drawing.ImageResource) null);
    }

    private static IEnumerable<ICompletionItem> GetCodeSnippetItems(Guid providerId, CompletionMode mode, ZalbeLiaFeature feature)
    {
      // Snippets appear only in default completion mode while the CodeSnippets feature is
      // available; a null provider result adds nothing.
      if (mode == CompletionMode.Default && ServiceManager.Features.IsAvailable("CodeSnippets"))
      {
        IList<ICompletionItem> codeSnippetItems = new Devart.SytaTor.ZalbeLia.MemberList.CodeSnippetListProvider(providerId).CreateList(feature);
        if (codeSnippetItems != null)
          return (IEnumerable<ICompletionItem>) codeSnippetItems;
      }
      return Enumerable.Empty<ICompletionItem>();
    }

    private static SqlCompletionItem CreateInteractiveDeclarationItem(DeclarationModel declaration)
    {
      // The item also carries the ForInteractiveOnly option, so a later IsForInteractiveOnly check
      // on it returns true.
      SqlCompletionItem item = (SqlCompletionItem) new DeclarationCompletionItem(declaration, CompletionItemKind.InteractiveDeclaration);
      item.Options = Devart.SytaTor.DeclarationRepository.CompletionTextOptions.ForInteractiveOnly;
      return item;
    }

    private static bool IsForInteractiveOnly(DeclarationModel declaration)
    {
      // Returns false when the path is null or its declaration is not an ICompletionItem.
      ICompletionItem? item = declaration.Path?.Declaration as ICompletionItem;
      return item != null && item.Options.HasFlag((Enum) Devart.SytaTor.DeclarationRepository.CompletionTextOptions.ForInteractiveOnly);
    }
  }
}
