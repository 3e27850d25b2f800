/*
 * Turns a HighlightContext into the view model that marks spans in the editor. GetViewModel checks
 * the context's flags in a fixed order: brackets, insert values, occurrences, then syntax pairs.
 * Each handler that applies appends HighlightViewModel entries to a list. A single entry is
 * returned as is; otherwise the list is wrapped in one composite model. Bracket and block services
 * are built once per provider, a HighlightDmlService is made on each insert-values call, and
 * subclasses can replace the occurrences data provider through
 * CreateHighlightOccurrencesDataProvider.
 */
using System.Collections.Generic;
using System.Linq;

using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Interfaces;
using Devart.SytaTor.ZalbeLia.Core.Features.Refactoring;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Highlight {

    public class HighlightViewModelProvider : IZalbeLiaViewModelProvider {
        private readonly IIocContainer container;
        private readonly IDbEditorSource source;
        private readonly HighlightBracketsService _firstSyntaxHighlighter;
        private readonly HighlightBlocksService _firstOccurencesHighlighter;
        private readonly IHighlightOccurrencesDataProvider _highlightOccurrencesDataProvider;

        public HighlightViewModelProvider(IIocContainer container, IZalbeLiaEnvironmentDescriptor environment, IDbEditorSource source) {
            this.container = container;
            this.source = source;
            _firstSyntaxHighlighter = new HighlightBracketsService(container, source);
            _firstOccurencesHighlighter = new HighlightBlocksService(container, source);
            // A virtual call from the constructor runs an override before the subclass's own
            // constructor body, so overrides must not rely on their own fields.
            _highlightOccurrencesDataProvider = CreateHighlightOccurrencesDataProvider(container, environment, source);
        }

        public object GetViewModel(ContextProcessData result) {
            // A context of another type throws on this cast; a null context passes through and is
            // handled below.
            var context = (HighlightContext)result.Context.SyntaxContext;
            if (context == null || context.Type == HighlightType.None) {
                return null;
            }

            var viewModelList = new List<HighlightViewModel>();
            if (context.Type.HasFlag(HighlightType.Brackets))
                HandleBrackets(viewModelList, context.Tokens, context.Position);
            if (context.Type.HasFlag(HighlightType.InsertValues))
                HandleInsertValues(viewModelList, result.RelativePosition);
            if (context.Type.HasFlag(HighlightType.Occurrences))
                viewModelList.Add(HighlightViewModel.FromSpans(_highlightOccurrencesDataProvider.GetSpans(context), HighlightType.Occurrences));
            // Brackets and SyntaxPairs both go through HandleBrackets with the same tokens;
            // checking Brackets here keeps the tokens from being handled twice.
            if (context.Type.HasFlag(HighlightType.SyntaxPairs) && !context.Type.HasFlag(HighlightType.Brackets))
                HandleBrackets(viewModelList, context.Tokens, context.Position);

            // An empty list, when flags were set but no handler added anything, is still wrapped
            // in a composite rather than returned as null.
            return viewModelList.Count == 1 ? viewModelList[0] : new HighlightViewModel(viewModelList);
        }

        protected virtual IHighlightOccurrencesDataProvider CreateHighlightOccurrencesDataProvider(IIocContainer container, IZalbeLiaEnvironmentDescriptor environment, IDbEditorSource source) {
            return new HighlightOccurrencesDataProvider(container, environment, source);
        }

        /// <summary>
        /// Uses the position from the processing result, not the context's own position, and adds
        /// one view model per value row; a null block adds nothing.
        /// </summary>
        private void HandleInsertValues(List<HighlightViewModel> viewModelList, System.Drawing.Point relativePoint) {
            var declarationsContext = new HighlightDmlService(container);
            var blockContext = declarationsContext.GetData(source, relativePoint);

            if (blockContext != null)
                viewModelList.AddRange(blockContext.ValueRows.Select(vm => HandleKeyword(vm)));
        }

        /// <summary>
        /// Yields one view model per token: the bracket service's spans for open or close bracket
        /// types, and the block service's syntax-pair spans for every other type.
        /// </summary>
        private void HandleBrackets(List<HighlightViewModel> viewModelList, IEnumerable<int> tokens, System.Drawing.Point point) {
            foreach (var token in tokens) {
                if (token == _firstSyntaxHighlighter.OpenBracketTokenType ||
                    token == _firstSyntaxHighlighter.CloseBracketTokenType) {
                    viewModelList.Add(HighlightViewModel.FromSpans(_firstSyntaxHighlighter.GetBracketSpans(point, token), HighlightType.Brackets));
                    continue;
                }
                viewModelList.Add(HighlightViewModel.FromSpans(_firstOccurencesHighlighter.GetContextSpans(point, token),
                                                          HighlightType.SyntaxPairs));
            }
        }

        /// <summary>
        /// The first span is Primary and every later one Secondary; three spans come out as
        /// Primary, Secondary, Secondary.
        /// </summary>
        private IEnumerable<HighlightSpan> ConvertSpans(HighlightBracketsRow block) {
            HighlightIntensity spanIntensity = HighlightIntensity.Primary;
            var spans = block.GetAllSpans().Select(s => {
                var highlightSpan = new HighlightSpan(s, spanIntensity, SpanPosition.WholeSpan, NavigationTarget.ToFrontEdge);
                spanIntensity = HighlightIntensity.Secondary;
                return highlightSpan;
            });
            return spans;
        }

        /// <summary>
        /// Wraps one value row's spans as a single InsertValues view model.
        /// </summary>
        private HighlightViewModel HandleKeyword(HighlightBracketsRow block) {
            return HighlightViewModel.FromSpans(ConvertSpans(block), HighlightType.InsertValues);
        }
    }
}
