/*
 * Holds the state of one member list: found declarations, join suggestions, keywords, the filter
 * and its span, incompleteness data and display flags. Every property is a plain read-write field.
 * MemberListViewModelProvider fills all of them in GetViewModel, and its UpdateModel later
 * replaces the context, declarations, incompleteness and join suggestions. GetSearchParameters
 * turns the stored context and the filter's start into search strategy parameters.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.SytaTor.ZalbeLia.Core.Search;

namespace Devart.SytaTor.ZalbeLia.Core.Features.MemberList
{
    public class MemberListViewModel
    {
        private string activeScope;
        private bool columnPickingStarted;
        private MemberListContextModel contextInfo;
        private IList<DeclarationModel> declarations;
        private ZalbeLiaFeature feature;
        private string filter;
        private TextSpan filterSpan;
        /// <summary>
        /// The provider passes one storage object to both the declaration search and the join
        /// search, so this reports incompleteness from both.
        /// </summary>
        private IIncompletesStorage incompleteInfo;
        private bool isOwnersAppended;
        private IList<JoinSuggestionModel> joinSuggestions;
        /// <summary>
        /// The provider fills this only when there are no qualifier criteria and no opening quote
        /// was typed; otherwise it holds an empty list, not null.
        /// </summary>
        private IList<KeywordModel> keywords;
        private Guid providerId;
        private TextSpan statementSpan;
        private bool suppressedByUser;
        private bool placeKeywordsFirst;
        /// <summary>
        /// The request's buffer version at the time GetViewModel built the model.
        /// </summary>
        private int bufferVersion;

        public string ActiveScope
        {
            get { return activeScope; }
            set { activeScope = value; }
        }

        public bool ColumnPickingStarted
        {
            get { return columnPickingStarted; }
            set { columnPickingStarted = value; }
        }

        public MemberListContextModel ContextInfo
        {
            get { return contextInfo; }
            set { contextInfo = value; }
        }

        public IList<DeclarationModel> Declarations
        {
            get { return declarations; }
            set { declarations = value; }
        }

        public ZalbeLiaFeature Feature
        {
            get { return feature; }
            set { feature = value; }
        }

        public string Filter
        {
            get { return filter; }
            set { filter = value; }
        }

        public TextSpan FilterSpan
        {
            get { return filterSpan; }
            set { filterSpan = value; }
        }

        public IIncompletesStorage IncompleteInfo
        {
            get { return incompleteInfo; }
            set { incompleteInfo = value; }
        }

        public bool IsOwnersAppended
        {
            get { return isOwnersAppended; }
            set { isOwnersAppended = value; }
        }

        public IList<JoinSuggestionModel> JoinSuggestions
        {
            get { return joinSuggestions; }
            set { joinSuggestions = value; }
        }

        public IList<KeywordModel> Keywords
        {
            get { return keywords; }
            set { keywords = value; }
        }

        public Guid ProviderId
        {
            get { return providerId; }
            set { providerId = value; }
        }

        public TextSpan StatementSpan
        {
            get { return statementSpan; }
            set { statementSpan = value; }
        }

        public bool SuppressedByUser
        {
            get { return suppressedByUser; }
            set { suppressedByUser = value; }
        }

        public bool PlaceKeywordsFirst
        {
            get { return placeKeywordsFirst; }
            set { placeKeywordsFirst = value; }
        }

        public int BufferVersion
        {
            get { return bufferVersion; }
            set { bufferVersion = value; }
        }

        /// <summary>
        /// Requires ContextInfo to be set, since its context and environment are read directly; the
        /// location is the start of the filter span.
        /// </summary>
        public ISearchStrategyParameters GetSearchParameters()
        {
            return new MemberListSearchParameters
            {
                CodeContext = ContextInfo.Context.CodeContext,
                Environment = ContextInfo.Environment,
                Location = FilterSpan.Start,
                SyntaxContext = ContextInfo.Context.SyntaxContext
            };
        }

        /// <summary>
        /// DefaultOwners is not stored: each read asks Environment for the default owners at
        /// Location, so Environment must be set before it is read.
        /// </summary>
        private class MemberListSearchParameters : ISearchStrategyParameters
        {
            public ICodeContext CodeContext { get; set; }
            public IDefaultNameMap DefaultOwners => Environment.GetDefaultOwners(Location);
            public Point Location { get; set; }
            public ISyntaxContext SyntaxContext { get; set; }
            public IZalbeLiaEnvironmentDescriptor Environment { get; set; }
        }
    }
}
