/*
 * Supplies spans that highlight every occurrence of the name at the caret. GetSpans first asks the
 * refactoring engine for the locations of the symbol at the context position and uses them when
 * there are two or more. Otherwise it scans the script's tokens and matches text compared after
 * ClearQuotes, ignoring case. The duration of each search is written to the trace log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.LanguageService;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Contexts;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Utils;
using Devart.SytaTor.ZalbeLia.Core.Features.Highlight;
using Devart.SytaTor.ZalbeLia.Core.Features.Refactoring;

namespace Devart.SytaTor.ZalbeLia.Core.Internal
{
	internal class HighlightOccurrencesDataProvider : IHighlightOccurrencesDataProvider
	{
		public HighlightOccurrencesDataProvider(IIocContainer container, IZalbeLiaEnvironmentDescriptor descriptor, IDbEditorSource dbEditorSource)
		{
			this.dbEditorSource = dbEditorSource;
			this.refactoringEngine = container.Resolve<IRefactoringEngine>(new object[]
			{
				container,
				descriptor
			});
			this.syntaxSchema = container.Resolve<ISyntaxSchema>(new object[0]);
			this.nameConverter = container.Resolve<ISchemaObjectNameConverter>(new object[0]);
		}

		/// <summary>
		/// This is an iterator, so nothing runs until it is enumerated. The finally block logs the
		/// elapsed time when enumeration ends or is disposed early.
		/// </summary>
		public IEnumerable<HighlightSpan> GetSpans(HighlightContext context)
		{
			long start = MiscUtils.StartTiming();
			Tracer.WriteInfoLine("Start search occurrencies");
			try
			{
				RefactoringViewModel refactoringViewModel = this.refactoringEngine.Find(context.Position, this.dbEditorSource.Moniker);
				// A single location is not treated as a result, so the token scan runs instead.
				if (refactoringViewModel != null && refactoringViewModel.Locations.Count > 1)
				{
					foreach (IScriptLocation scriptLocation in refactoringViewModel.Locations)
					{
						yield return new HighlightSpan(scriptLocation.Span, HighlightIntensity.High, SpanPosition.WholeSpan, NavigationTarget.ToFrontEdge);
					}
					yield break;
				}
				// The fallback needs non-empty unquoted text and a first token type that
				// CanHighlightOccurrences accepts under the current ANSI-quotes setting. With no
				// tokens, the type is 0.
				string text = this.nameConverter.ClearQuotes(context.Text);
				int relType = context.Tokens.FirstOrDefault<int>();
				if (string.IsNullOrEmpty(text) || !Devart.SytaTor.ZalbeLia.Core.Features.Common.Utils.ZalbeLiaExtensionUtils.CanHighlightOccurrences(relType, this.syntaxSchema, this.dbEditorSource.ScriptState.AnsiQuotes))
				{
					yield break;
				}
				ISqlTokenSource tokenSource = this.dbEditorSource.GetTokenSource();
				while (tokenSource.NextToken())
				{
					IToken currentToken = (IToken)tokenSource.CurrentToken;
					// A token qualifies when its real type passes the same check and its text
					// equals the target after ClearQuotes on both sides, compared with
					// invariant-culture, case-insensitive rules.
					if (Devart.SytaTor.ZalbeLia.Core.Features.Common.Utils.ZalbeLiaExtensionUtils.CanHighlightOccurrences(currentToken.RealType, this.syntaxSchema, this.dbEditorSource.ScriptState.AnsiQuotes) && text.Equals(this.nameConverter.ClearQuotes(((ICodeToken)currentToken).Text), StringComparison.InvariantCultureIgnoreCase))
					{
						yield return new HighlightSpan(((ICodeToken)currentToken).TextSpan, HighlightIntensity.High, SpanPosition.WholeSpan, NavigationTarget.ToFrontEdge);
					}
				}
			}
			finally
			{
				this.LogFinish(start);
			}
		}

		private void LogFinish(long start)
		{
			Tracer.WriteInfoLine("Finish search occurrencies. Search time: {0}", new object[]
			{
				MiscUtils.FinishTiming(start)
			});
		}

		private readonly IRefactoringEngine refactoringEngine;

		private readonly IDbEditorSource dbEditorSource;

		private readonly ISyntaxSchema syntaxSchema;

		private readonly ISchemaObjectNameConverter nameConverter;
	}
}
