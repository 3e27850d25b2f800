/*
 * Finds the pair of matching parenthesis tokens around the caret so both can be highlighted. The
 * constructor reads the token numbers of "(" and ")" from the resolved syntax schema.
 * GetHighlights then walks tokens from the caret, forward to the end of the script when the given
 * brace is the left one and backward otherwise, keeping a nesting balance. It returns null without
 * a script context, and otherwise a list of at most two spans ordered left to right.
 */
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features.Highlight;
using Devart.Shell;
using Devart.Shell.LanguageService;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace yIqT {
    internal class BraceHighlighter {
        public readonly int LeftBraceToken;
        public readonly int RightBraceToken;
        
        private readonly IDbEditorSource _source;

        public BraceHighlighter(IIocContainer shell, IDbEditorSource source) {
            _source = source;
            var schema = shell.Resolve<ISyntaxSchema>();

            LeftBraceToken = schema.GetTokenNumber("(");
            RightBraceToken = schema.GetTokenNumber(")");
        }

        public List<HighlightSpan> GetHighlights(Point caretPos, int leftBraceToken) {
            var scriptContext = _source?.GetScriptContext(caretPos, TextAction.Parse);

            if (scriptContext == null)
                return null;

            // Any brace token other than the left one is treated as a closing brace, so the search
            // runs backward.
            var isFwd = leftBraceToken == LeftBraceToken;
            var tokenSource = isFwd ? _source.GetTokenSource(caretPos, scriptContext.TextSpan.End) : _source.GetReverseTokens(caretPos);
            int balance = 0;
            var spans = new List<HighlightSpan>(2);

            while (spans.Count < 2 && tokenSource.NextToken()) {
                var token = tokenSource.CurrentToken;

                // The balance counts from the starting brace's side: going backward a ")" opens a
                // level and a "(" closes it.
                if (token.Type == LeftBraceToken)
                    balance += isFwd ? 1 : -1;
                else if (token.Type == RightBraceToken)
                    balance += isFwd ? -1 : 1;

                // The first span is taken where the balance first reaches 1, and the second where
                // it falls back to 0. For example, forward over "(a(b))" the balance runs 1, 2, 1,
                // 0, so the outer braces are taken.
                if ((spans.Count == 0 && balance == 1) || (spans.Count == 1 && balance == 0)) {
                    var span = new HighlightSpan(token.TextSpan, HighlightIntensity.Full,
                        token.Type == RightBraceToken ? SpanPosition.BackEdge : SpanPosition.FrontEdge,
                        token.Type == RightBraceToken ? NavigationTarget.ToBackEdge : NavigationTarget.ToFrontEdge);

                    // Backward matches are found right brace first, so they are inserted at the
                    // front to keep the list in text order.
                    if (isFwd)
                        spans.Add(span);
                    else
                        spans.Insert(0, span);
                }

                // The backward walk ends at the token that overlaps the start of the script
                // context, so the search does not leave the current script.
                if (!isFwd && token.TextSpan.GetIntersect(scriptContext.TextSpan.Start) > 0)
                    break;
            }

            return spans;
        }
    }
}
