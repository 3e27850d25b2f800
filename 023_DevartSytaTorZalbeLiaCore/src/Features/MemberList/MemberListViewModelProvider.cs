/*
 * Both GetViewModel and UpdateModel first ask MemberListDataProvider for declarations and local
 * owners. They then request join suggestions with those owners, merging any incompleteness into
 * the list result's storage. Finally they derive the context model, whose activation rule and list
 * layout come from code context flags and the options group. Only GetViewModel sets the filter,
 * spans, keywords and display flags, and UpdateModel leaves them as they were.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Interfaces;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Utils;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.Core.Features.MemberList
{
    /// <summary>
    /// Builds and refreshes the member list view model from the data provider and the ZalbeLia
    /// options.
    /// </summary>
    public class MemberListViewModelProvider : IZalbeLiaViewModelProvider
    {
        private readonly MemberListDataProvider dataProvider;
        private readonly ZalbeLiaOptionGroup options;
        private readonly IZalbeLiaEnvironmentDescriptor environment;

        public MemberListViewModelProvider(IIocContainer container, IZalbeLiaEnvironmentDescriptor environment)
        {
            this.environment = environment;
            dataProvider = new MemberListDataProvider(container, environment);
            // The option group is looked up once and cast; CanActivateItem reads
            // SelectItemsWhenUserInputExpected from it on every call.
            options = (ZalbeLiaOptionGroup)ServiceManager.Options.GetOptionGroup("ZalbeLiaOptions");
        }

        public object GetViewModel(ContextProcessData contextData)
        {
            // The cast yields null only when the syntax context is null, which is the case checked
            // next; a context of another type makes the cast throw.
            var memberListContext = (MemberListContext)contextData.Context.SyntaxContext;
            if (memberListContext == null)
            {
                return null;
            }
            var listResult = dataProvider.GetList(contextData.Context);
            IList<JoinSuggestionModel> joinSuggestions = GetJoinSuggestions(listResult.LocalOwners, contextData.Context, listResult.IncompleteInfo);
            // Keywords are offered only when there are no qualifier criteria and no opening quote.
            // The filter span runs from the context's display start to its end, which
            // FillSearchCriteria moves to the filter token when one exists.
            return new MemberListViewModel
            {
                ActiveScope = environment.ActiveScope,
                ContextInfo = CreateContextModel(contextData.Context, listResult),
                Declarations = listResult.Result,
                Filter = memberListContext.Filter,
                FilterSpan = new TextSpan(memberListContext.DisplayStart, memberListContext.End),
                IncompleteInfo = listResult.IncompleteInfo,
                JoinSuggestions = joinSuggestions,
                Keywords = memberListContext.SearchCriteria.Count == 0 && !memberListContext.IsStartQuoteTyped ? CreateKeywordModels(contextData.Context.CodeContext.Keywords) : new List<KeywordModel>(0),
                ProviderId = environment.FactoryId,
                StatementSpan = contextData.Context.StatementSpan,
                BufferVersion = contextData.Request.BufferVersion,
                PlaceKeywordsFirst = ZalbeLiaExtensionUtils.GetFlag(contextData.Context.CodeContext, "PlaceKeywordsFirst")
            };
        }

        /// <summary>
        /// Reruns both searches for the stored context and replaces only the context model,
        /// declarations, incompleteness and join suggestions. Filter, spans, keywords and buffer
        /// version keep their earlier values.
        /// </summary>
        public void UpdateModel(MemberListViewModel viewModel)
        {
            DeclarationModelListResult listResult = dataProvider.GetList(viewModel.ContextInfo.Context);
            IList<JoinSuggestionModel> joinSuggestions = GetJoinSuggestions(listResult.LocalOwners, viewModel.ContextInfo.Context, listResult.IncompleteInfo);
            viewModel.ContextInfo = CreateContextModel(viewModel.ContextInfo.Context, listResult);
            viewModel.Declarations = listResult.Result;
            viewModel.IncompleteInfo = listResult.IncompleteInfo;
            viewModel.JoinSuggestions = joinSuggestions;
        }

        private MemberListContextModel CreateContextModel(EntireContext context, DeclarationModelListResult listResult)
        {
            MemberListContext memberListContext = (MemberListContext)context.SyntaxContext;
            return new MemberListContextModel
            {
                AvailableContextTypes = context.CodeContext.GetAvaliableTypes(),
                Context = context,
                CanActivateItem = CanActivateItem(context.CodeContext, memberListContext, listResult.LocalOwners),
                Environment = environment,
                IsQuoted = memberListContext.IsStartQuoteTyped,
                LocalOwners = listResult.LocalOwners?.BuildModel(environment, listResult.Version),
                ViewKind = GetViewKind(context, listResult.LocalOwners)
            };
        }

        /// <summary>
        /// Items can always be activated when the DeclarationExpected flag is absent. Otherwise the
        /// SelectItemsWhenUserInputExpected option must be on, the context must allow auto-commit,
        /// and the list must not be an empty select. For example, a select statement with no
        /// qualifier and local owners known to be empty returns false even with the option on.
        /// </summary>
        private bool CanActivateItem(ICodeContext codeContext, IMemberListContext memberListContext, LocalOwners localOwners)
        {
            bool declarationExpected = ZalbeLiaExtensionUtils.GetFlag(codeContext, "DeclarationExpected");
            bool emptySelect = localOwners?.IsEmpty == true && codeContext.GetProperty<bool>("IsSelectStatement") && memberListContext.SearchCriteria.Count == 0;
            return !declarationExpected || (options.SelectItemsWhenUserInputExpected && memberListContext.CanAutoCommit && !emptySelect);
        }

        /// <summary>
        /// Only lists without qualifier criteria can leave the flat view. Check columns give a
        /// hierarchical check view when scope owners exist and a simple check view otherwise.
        /// Grouped-only check columns give the simple check view. Multiple owners with
        /// GroupColumnsByTables, or correlated owners that are not multiple with
        /// CorrelatedLocalOwners, give the expanded view. Select statements then upgrade check
        /// views. Example: no criteria, AllowCheckColumns set, no scope owners and
        /// IsSelectStatement set give SimpleCheckView, which becomes CheckHierarchicalView.
        /// </summary>
        private ListViewKind GetViewKind(EntireContext context, LocalOwners localOwners)
        {
            IMemberListContext memberListContext = (IMemberListContext)context.SyntaxContext;
            ListViewKind viewKind = ListViewKind.FlatView;
            if (memberListContext.SearchCriteria.Count == 0)
            {
                if (GetFlag(context, "AllowCheckColumns"))
                {
                    viewKind = (localOwners?.HasScopeOwners == true) ? ListViewKind.CheckHierarchicalView : ListViewKind.SimpleCheckView;
                }
                else if (GetFlag(context, "AllowCheckGroupedColumnsOnly"))
                {
                    viewKind = ListViewKind.SimpleCheckView;
                }
                else if (((localOwners?.HasMultipleOwners() == true) && GetFlag(context, "GroupColumnsByTables")) || ((localOwners?.HasMultipleOwners() == false) && localOwners.HasCorrelatedOwners && GetFlag(context, "CorrelatedLocalOwners")))
                {
                    viewKind = ListViewKind.ExpandedView;
                }
            }
            if (GetFlag(context, "IsSelectStatement"))
            {
                if (viewKind == ListViewKind.SimpleCheckView)
                {
                    return ListViewKind.CheckHierarchicalView;
                }
                if (viewKind == ListViewKind.SimpleExpandedCheckView)
                {
                    return ListViewKind.CheckExpandedView;
                }
            }
            return viewKind;
        }

        /// <summary>
        /// A null context counts as every flag being unset.
        /// </summary>
        private bool GetFlag(EntireContext context, string flag)
        {
            if (context == null)
            {
                return false;
            }
            return ZalbeLiaExtensionUtils.GetFlag(context.CodeContext, flag);
        }

        private List<KeywordModel> CreateKeywordModels(IKeywordList keywords)
        {
            var models = new List<KeywordModel>(keywords.Count);
            foreach (KeywordItem keyword in keywords)
            {
                models.Add(CreateKeywordModel(keyword));
            }
            return models;
        }

        /// <summary>
        /// Multi-word keywords become phrase models that also carry the text of their last keyword;
        /// every other keyword becomes a plain model.
        /// </summary>
        private KeywordModel CreateKeywordModel(KeywordItem keyword)
        {
            var phrase = keyword as MultiKeywordItem;
            if (phrase == null)
            {
                return new KeywordModel(keyword.Text);
            }
            return new PhraseModel(phrase.Text, phrase.GetLastKeyword().Text);
        }

        /// <summary>
        /// Folds any incompleteness of the join search into the storage passed in, which is the
        /// list result's, so the view model reports it. Never returns null: a missing or empty
        /// search result gives an empty list.
        /// </summary>
        private IList<JoinSuggestionModel> GetJoinSuggestions(LocalOwners localOwners, EntireContext context, IIncompletesStorage incompleteInfo)
        {
            IRepositorySearchResult<IList<IDeclaration>> searchResult = dataProvider.GetJoinSuggestionsSearchResult(localOwners, context.SyntaxContext, context.CodeContext);
            if (searchResult != null && searchResult.IncompleteInfo.IsIncomplete)
            {
                incompleteInfo.CombineIncomplete(searchResult.IncompleteInfo);
            }
            if (searchResult == null || searchResult.Result.Count == 0)
            {
                return new List<JoinSuggestionModel>();
            }
            var models = new List<JoinSuggestionModel>(searchResult.Result.Count);
            foreach (IDeclaration declaration in searchResult.Result)
            {
                models.Add(CreateJoinSuggestionModel(declaration));
            }
            return models;
        }

        private JoinSuggestionModel CreateJoinSuggestionModel(IDeclaration declaration)
        {
            // Each join declaration must implement IColorTextDeclaration, IFilterableItem and
            // ICompletionItem, or these casts throw.
            IColorTextDeclaration colorText = (IColorTextDeclaration)declaration;
            IFilterableItem filterable = (IFilterableItem)declaration;
            ICompletionItem completionItem = (ICompletionItem)declaration;
            return new JoinSuggestionModel
            {
                Image = completionItem.Image,
                Text = declaration.Name,
                FilterParts = filterable.FilterParts,
                TextColors = colorText.TextColors
            };
        }
    }
}
