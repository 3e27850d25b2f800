/*
 * Finds the pair of round brackets matching the bracket at the caret, inside the current script
 * context. The bracket token numbers come from the syntax schema. An opening-bracket key scans
 * forward to the context end; any other key scans tokens backward from the position. A depth
 * counter records the bracket that first reaches depth 1 and the one that brings it back to 0,
 * giving at most two spans in text order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.Shell;
using Devart.Shell.LanguageService;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Highlight
{
	internal class HighlightBracketsService
	{
		public readonly int OpenBracketTokenType;
		public readonly int CloseBracketTokenType;
		private readonly IDbEditorSource editorSource;

		public HighlightBracketsService(IIocContainer container, IDbEditorSource editorSource)
		{
			this.editorSource = editorSource;
			ISyntaxSchema syntax = container.Resolve<ISyntaxSchema>();
			OpenBracketTokenType = syntax.GetTokenNumber("(");
			CloseBracketTokenType = syntax.GetTokenNumber(")");
		}

		public List<HighlightSpan> GetBracketSpans(Point position, int keyType)
		{
			IScriptContext context = editorSource?.GetScriptContext(position);
			if (context == null)
				return null;

			// Every key other than the open bracket, the close bracket included, scans backward.
			bool forwardDirection = keyType == OpenBracketTokenType;
			ISqlTokenSource tokens = forwardDirection ? editorSource.GetTokenSource(position, context.TextSpan.End) : editorSource.GetReverseTokens(position);
			int counter = 0;

			List<HighlightSpan> result = new List<HighlightSpan>(2);
			// Forward example on "(a(b))": ( gives 1 and is recorded, ( gives 2, ) gives 1, )
			// gives 0 and is recorded, and the loop ends with two spans.
			while (result.Count < 2 && tokens.NextToken())
			{
				ICodeToken token = tokens.CurrentToken;
				if (token.Type == OpenBracketTokenType)
					counter += forwardDirection ? 1 : -1;
				else if (token.Type == CloseBracketTokenType)
					counter += forwardDirection ? -1 : 1;

				if ((result.Count == 0 && counter == 1 || result.Count == 1 && counter == 0))
				{
					HighlightSpan span = new HighlightSpan(token.TextSpan, HighlightIntensity.Bold, token.Type == CloseBracketTokenType ? SpanPosition.BackEdge : SpanPosition.FrontEdge, token.Type == CloseBracketTokenType ? NavigationTarget.ToBackEdge : NavigationTarget.ToFrontEdge);

					// A backward scan meets the pair right to left, so inserting at 0 keeps the
					// list in text order.
					if (forwardDirection)
						result.Add(span);
					else
						result.Insert(0, span);
				}

				// The reverse token source is given no end bound, so a backward scan stops after
				// the token that intersects the context start.
				if (!forwardDirection && token.TextSpan.GetIntersect(context.TextSpan.Start) > 0)
					break;
			}
			// Holds fewer than two spans when no match closes within the scanned range.
			return result;
		}
	}
}
