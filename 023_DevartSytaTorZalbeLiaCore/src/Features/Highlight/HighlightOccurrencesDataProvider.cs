/*
 * Finds the spans to mark as occurrences of the symbol at the caret. It first asks the refactoring
 * engine for the symbol's locations in this source's document; with more than one, those are
 * yielded and the search ends. Otherwise it falls back to text matching: each token in the source
 * whose type allows occurrence highlighting and whose unquoted text equals the context text,
 * ignoring case, is yielded. Because this is an iterator, no work runs until the caller
 * enumerates. The finally block logs the elapsed time when enumeration completes or the enumerator
 * is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Utils;
using Devart.SytaTor.ZalbeLia.Core.Features.Refactoring;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.LanguageService;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Highlight {
    internal class HighlightOccurrencesDataProvider : IHighlightOccurrencesDataProvider {
        private readonly IRefactoringEngine _refactoringEngine;
        private readonly IDbEditorSource _source;
        private readonly ISyntaxSchema _syntaxSchema;
        private readonly ISchemaObjectNameConverter _schemaObjectNameConverter;

        public HighlightOccurrencesDataProvider(IIocContainer container, IZalbeLiaEnvironmentDescriptor environment, IDbEditorSource source) {
            _source = source;
            _refactoringEngine = container.Resolve<IRefactoringEngine>(container, environment);
            _syntaxSchema = container.Resolve<ISyntaxSchema>();
            _schemaObjectNameConverter = container.Resolve<ISchemaObjectNameConverter>();
        }

        public IEnumerable<HighlightSpan> GetSpans(HighlightContext context) {
            var startTime = MiscUtils.StartTiming();
            Tracer.WriteInfoLine("Start search occurrencies");
            try {
                var refactoring = _refactoringEngine.Find(context.Position, ((IIdentifiedByMoniker)_source).Moniker);
                // A null result, or one with zero or one location, falls through to the text
                // search below.
                if (refactoring != null && refactoring.Locations.Count > 1) {
                    foreach (var location in refactoring.Locations) {
                        var locationSpan = new
                        HighlightSpan(location.Span, HighlightIntensity.Primary, SpanPosition.WholeSpan, NavigationTarget.ToFrontEdge);
                        yield return locationSpan;
                    }
                    yield break;
                }

                string text;
                ISqlTokenSource tokenSource;
                // The context text and each scanned token go through the same ClearQuotes, so
                // quoted and unquoted spellings compare equal.
                text = _schemaObjectNameConverter.ClearQuotes(context.Text);
                // Only the first token's type decides whether the text search runs at all.
                var tokenType = context.Tokens.FirstOrDefault();
                // Empty text or a type that doesn't allow occurrence highlighting yields no spans.
                if (string.IsNullOrEmpty(text) || !tokenType.CanHighlightOccurrences(_syntaxSchema, _source.ScriptState.AnsiQuotes)) {
                    yield break;
                }

                tokenSource = _source.GetTokenSource();
                while (tokenSource.NextToken()) {
                    var token = tokenSource.CurrentToken;

                    // Scanned tokens are tested by RealType and the script's AnsiQuotes setting;
                    // the invariant, case-insensitive match lets a context text of "Id" match both
                    // "ID" and "id".
                    if (!token.RealType.CanHighlightOccurrences(_syntaxSchema, _source.ScriptState.AnsiQuotes) || !text.Equals(_schemaObjectNameConverter.ClearQuotes(((ICodeToken)token).Text), StringComparison.InvariantCultureIgnoreCase))
                        continue;

                    var tokenSpan = new HighlightSpan(((ICodeToken)token).TextSpan, HighlightIntensity.Primary, SpanPosition.WholeSpan, NavigationTarget.ToFrontEdge);
                    yield return tokenSpan;
                }

            }
            finally {
                Tracer.WriteInfoLine("Finish search occurrencies. Search time: {0}", MiscUtils.FinishTiming(startTime));
            }
        }
    }
}
