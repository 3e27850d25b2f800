/*
 * Yields the spans to highlight as occurrences of the item at the caret. It first asks the
 * refactoring engine for a model at the caret position and highlights each location when the model
 * has more than one. Otherwise it scans the editor's token stream and matches identifier and
 * variable tokens by their quote-cleared text. Every span is weak, covers the whole span, and
 * navigates to its front edge. The start and finish of the search are traced together with the
 * elapsed time.
 */
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.Features.Highlight;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.Features.Refactoring;
using Devart.SytaTor.LanguageService.Lexer;

namespace Devart.SytaTor.ZalbeLia.Core
{
    internal class OccurrencesHighlightDataProvider : IHighlightOccurrencesDataProvider
    {
        #region Fields

        private const int VariableTokenType = 22;

        private readonly IRefactoringEngine refactoringEngine;

        private readonly IDbEditorSource dbEditorSource;

        private readonly ISyntaxSchema syntaxSchema;

        private readonly ISchemaObjectNameConverter schemaObjectNameConverter;

        #endregion Fields

        #region Constructors

        public OccurrencesHighlightDataProvider(IIocContainer container, IZalbeLiaEnvironmentDescriptor zalbeLiaEnvironmentDescriptor, IDbEditorSource dbEditorSource)
        {
            this.dbEditorSource = dbEditorSource;
            this.refactoringEngine = container.Resolve<IRefactoringEngine>(container, zalbeLiaEnvironmentDescriptor);
            this.syntaxSchema = container.Resolve<ISyntaxSchema>();
            this.schemaObjectNameConverter = container.Resolve<ISchemaObjectNameConverter>();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// This is an iterator, so nothing runs, not even the start trace, until enumeration
        /// begins. The finally block runs when enumeration ends or the enumerator is disposed.
        /// </summary>
        public IEnumerable<HighlightSpan> GetSpans(HighlightContext context)
        {
            long startTime = MiscUtils.StartTiming();
            Tracer.WriteInfoLine("Start search occurrencies");

            try
            {
                var refactoringModel = this.refactoringEngine.Find(context.Position);
                // A model with only one location falls through to the token scan, just as a
                // missing model does.
                if (refactoringModel != null && refactoringModel.Locations.Count > 1)
                {
                    foreach (var location in refactoringModel.Locations)
                    {
                        yield return new HighlightSpan(
                            location.Span,
                            HighlightIntensity.Weak,
                            SpanPosition.WholeSpan,
                            NavigationTarget.ToFrontEdge);
                    }
                }
                else
                {
                    // The scan runs only when the first context token is an identifier and the
                    // text left after ClearQuotes is non-empty.
                    var tokenText = this.schemaObjectNameConverter.ClearQuotes(context.Text);
                    if (this.syntaxSchema.IsIdentifier(context.Tokens.FirstOrDefault(), true) && !string.IsNullOrEmpty(tokenText))
                    {
                        var tokenSource = this.dbEditorSource.GetTokenSource();
                        while (tokenSource.NextToken())
                        {
                            var token = (IToken)tokenSource.CurrentToken;

                            // A token is kept only if it is an identifier or a VariableTokenType
                            // token whose quote-cleared text equals tokenText, ignoring case under
                            // the invariant culture, so spellings that differ only in letter case
                            // match.
                            if (!(this.syntaxSchema.IsIdentifier(token.RealType, true) || token.RealType == VariableTokenType) ||
                                !tokenText.Equals(this.schemaObjectNameConverter.ClearQuotes(((ICodeToken)token).Text), System.StringComparison.InvariantCultureIgnoreCase))
                            {
                                continue;
                            }

                            yield return new HighlightSpan(
                            ((ICodeToken)token).TextSpan,
                            HighlightIntensity.Weak,
                            SpanPosition.WholeSpan,
                            NavigationTarget.ToFrontEdge);
                        }
                    }
                }
            }
            finally
            {
                Tracer.WriteInfoLine("Finish search occurrencies. Search time: {0}", MiscUtils.FinishTiming(startTime));
            }
        }

        #endregion Methods
    }
}
