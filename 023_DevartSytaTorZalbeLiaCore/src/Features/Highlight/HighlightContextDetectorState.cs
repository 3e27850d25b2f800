/*
 * Collects, token by token, which kinds of highlighting apply at the caret. Each token that Update
 * accepts can add flags to Type: syntax pairs for a keyword that belongs to a highlight block,
 * occurrences for a token whose type allows it, brackets for a parenthesis on the caret's inner
 * side, and insert values after the insert or "merge" token. Accepted tokens are appended to
 * Tokens, and the occurrence case also sets Text. Flags are only ever added and never cleared, so
 * one instance serves one detection pass; whitespace is ignored.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Utils;
using Devart.Shell;
using Devart.Shell.LanguageService;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Highlight {

    internal sealed class HighlightContextDetectorState : IContextDetectorState {
        /// <summary>
        /// Token number the schema gives for "merge", looked up once; it is compared with the first
        /// token seen, like the schema's insert token.
        /// </summary>
        private readonly int _mergeToken;
        private readonly IHighlightBlocksContainer _highlightBlocksContainer;
        private readonly ISchemaObjectNameConverter _schemaObjectNameConverter;
        private readonly List<IToken> _tokens = new List<IToken>(2);
        private readonly SqlSyntaxSchema _syntaxSchema;
        /// <summary>
        /// Assigned only by the first Update call and never changed afterwards, so it always holds
        /// the first token passed in.
        /// </summary>
        private IToken _prevToken;
        private HighlightType _type;
        private string _text;

        public HighlightContextDetectorState(IIocContainer container) {
            _highlightBlocksContainer = container.Resolve<IHighlightBlocksContainer>();
            _schemaObjectNameConverter = container.Resolve<ISchemaObjectNameConverter>();
            _syntaxSchema = (SqlSyntaxSchema)container.Resolve<ISyntaxSchema>();
            _mergeToken = _syntaxSchema.GetTokenNumber("merge");
        }

        public HighlightType Type {
            get { return _type; }
            private set { _type = value; }
        }

        public string Text {
            get { return _text; }
            private set { _text = value; }
        }

        public IEnumerable<IToken> Tokens {
            get { return _tokens; }
        }

        /// <summary>
        /// Returns true both for positions that are skipped and for a caret at the token's end; a
        /// caret at the token's start or inside it returns false.
        /// </summary>
        public bool Update(IToken token, RelativePosition relativePosition, Point absolutePosition) {
            if (_prevToken == null)
                _prevToken = token;

            // Skipped positions leave Type, Text and Tokens untouched, but the first token has
            // already been recorded above.
            if (!IsValidRelativePosition(relativePosition))
                return true;

            // A keyword found in a highlight block gets SyntaxPairs only; because of the else
            // branch it never also sets Occurrences or changes Text.
            if (_syntaxSchema.IsKeyword(((ICodeToken)token).Type) && _highlightBlocksContainer.GetContainingItems(((ICodeToken)token).Type).Any())
                Type |= HighlightType.SyntaxPairs;
            else if (((ICodeToken)token).Type.CanHighlightOccurrences(_syntaxSchema, true))
            {
                Type |= HighlightType.Occurrences;
                // Each qualifying token overwrites Text, so the last one accepted wins.
                Text = GetText(token);
            }

            if (IsParenthesis(((ICodeToken)token).Type, relativePosition))
                Type |= HighlightType.Brackets;
            // Compares the first token ever passed to Update, not the current one, with the insert
            // and merge tokens.
            if (((ICodeToken)_prevToken)?.Type == _syntaxSchema.InsertToken || ((ICodeToken)_prevToken)?.Type == _mergeToken)
                Type |= HighlightType.InsertValues;
            _tokens.Add(token);
            return relativePosition == RelativePosition.OnTokenEnd;
        }

        public void UpdateOnWhitespace(IToken token, RelativePosition relativePosition) {
        }

        /// <summary>
        /// An opening parenthesis counts only with the caret at its start, a closing one only at
        /// its end: in "(a)" the caret before "(" or after ")" qualifies.
        /// </summary>
        private bool IsParenthesis(int type, RelativePosition relativePosition)
        {
            return (_syntaxSchema.IsOpenParenthesis(type) && relativePosition == RelativePosition.OnTokenStart) ||
                   (_syntaxSchema.IsCloseParenthesis(type) && relativePosition == RelativePosition.OnTokenEnd);
        }

        /// <summary>
        /// Strips at most one left-quote string from the start and one right-quote string from the
        /// end, each only if it is present and non-empty; with "[" and "]" as the quotes, "[Name]"
        /// and "[Name" both become "Name".
        /// </summary>
        private string ClearQuotedIdentifierQuotes(string text) {
            var leftQuote = _syntaxSchema.GetSignifierString(18);
            if (!string.IsNullOrEmpty(leftQuote) && text.StartsWith(leftQuote))
                text = text.Substring(leftQuote.Length, text.Length - leftQuote.Length);

            var rightQuote = _syntaxSchema.GetSignifierString(17);
            if (!string.IsNullOrEmpty(rightQuote) && text.EndsWith(rightQuote))
                text = text.Substring(0, text.Length - rightQuote.Length);

            return text;
        }

        /// <summary>
        /// Token types 19 and 16 are unquoted by the name converter, type 23 by the schema's quote
        /// strings, and all other types keep their raw text.
        /// </summary>
        private string GetText(IToken token) {
            if (((ICodeToken)token).Type == 19 || ((ICodeToken)token).Type == 16)
                return _schemaObjectNameConverter.ClearQuotes(((ICodeToken)token).Text);

            if (((ICodeToken)token).Type == 23)
                return ClearQuotedIdentifierQuotes(((ICodeToken)token).Text);

            return ((ICodeToken)token).Text;
        }

        private bool IsValidRelativePosition(RelativePosition relativePosition) {
            return relativePosition == RelativePosition.OnTokenStart ||
                   relativePosition == RelativePosition.OnToken ||
                   relativePosition == RelativePosition.OnTokenEnd;
        }
    }
}
