/*
 * Builds the flat list of completion items from a member-list view model. Plain-text declarations
 * always come first, then join suggestions. Keywords, snippets and the other declarations follow
 * in an order chosen by PlaceKeywordsFirst. A null view model gives an empty list, and null
 * sections are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.Shell;

namespace gp;

internal static class CompletionItemsBuilder
{
	public static IEnumerable<ICompletionItem> CreateItems(MemberListViewModel viewModel, CompletionMode completionMode)
	{
		List<ICompletionItem> list = new List<ICompletionItem>();
		if (viewModel == null)
		{
			return list;
		}
		if (viewModel.Declarations != null)
		{
			// A declaration counts as plain text when its declaration is itself a completion item
			// whose Options include PlainText. Such declarations are listed here and filtered out
			// of the later declaration pass, so none appears twice.
			list.AddRange(viewModel.Declarations.Where(IsPlainText).Select(CreatePlainTextItem));
		}
		if (viewModel.JoinSuggestions != null)
		{
			list.AddRange(from f in viewModel.JoinSuggestions
				select new JoinSuggestionItem(f.Text, f.FilterParts, f.TextColors, f.Image));
		}
		// With keywords first, the order is keywords, snippets, then declarations. Otherwise it is
		// declarations, keywords, then snippets.
		if (viewModel.PlaceKeywordsFirst)
		{
			if (viewModel.Keywords != null)
			{
				list.AddRange(viewModel.Keywords.Select(CreateKeywordItem));
			}
			list.AddRange(GetSnippetItems(viewModel.ProviderId, completionMode, viewModel.Feature));
			if (viewModel.Declarations != null)
			{
				list.AddRange(from m in viewModel.Declarations
					where !IsPlainText(m)
					select new DeclarationCompletionItem(m));
			}
		}
		else
		{
			if (viewModel.Declarations != null)
			{
				list.AddRange(from m in viewModel.Declarations
					where !IsPlainText(m)
					select new DeclarationCompletionItem(m));
			}
			if (viewModel.Keywords != null)
			{
				list.AddRange(viewModel.Keywords.Select(CreateKeywordItem));
			}
			list.AddRange(GetSnippetItems(viewModel.ProviderId, completionMode, viewModel.Feature));
		}
		return list;
	}

	private static TextCompletionItem CreateKeywordItem(KeywordModel k)
	{
		// Only a phrase model supplies content, namely its Start. Other keywords get null content.
		return new TextCompletionItem(k.Text, (k as PhraseModel)?.Start, Ksk.Text, KeywordItem.KeywordImage, null);
	}

	private static IEnumerable<ICompletionItem> GetSnippetItems(Guid providerId, CompletionMode completionMode, ZalbeLiaFeature feature)
	{
		// Snippets are offered only in Default completion mode and when the "CodeSnippets" feature
		// is available. A null result from OpJ becomes an empty sequence.
		if (completionMode == CompletionMode.Default && ServiceManager.Features.IsAvailable("CodeSnippets"))
		{
			return new VpV(providerId).OpJ(feature) ?? Enumerable.Empty<ICompletionItem>();
		}
		return Enumerable.Empty<ICompletionItem>();
	}

	private static TextCompletionItem CreatePlainTextItem(DeclarationModel m)
	{
		return new DeclarationCompletionItem(m, Ksk.PlainText)
		{
			Options = CompletionTextOptions.PlainText
		};
	}

	private static bool IsPlainText(DeclarationModel m)
	{
		// A null path, or a declaration that is not a completion item, counts as not plain text.
		return (m.Path?.Declaration as ICompletionItem)?.Options.HasFlag(CompletionTextOptions.PlainText) ?? false;
	}
}
