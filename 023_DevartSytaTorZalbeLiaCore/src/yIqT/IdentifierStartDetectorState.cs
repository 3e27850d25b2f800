/*
 * A context-detector state that remembers the latest token, with the caret at its end, that can
 * begin an identifier: token types 15 and 18 or any keyword. Update returns true only when the
 * position is after a token. Otherwise LastToken keeps its earlier value, and whitespace is
 * ignored.
 */
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.Shell.LanguageService;
using System;
using System.Drawing;

namespace yIqT {
    internal class IdentifierStartDetectorState : IContextDetectorState {
        private readonly ISyntaxSchema _schema;

        public IdentifierStartDetectorState(ISyntaxSchema schema) {
            _schema = schema;
        }

        public IToken LastToken { get; private set; }

        public bool Update(IToken newToken, RelativePosition position, Point curPos) {
            if (position == RelativePosition.OnTokenEnd && IsIdentifierBeginning(newToken, _schema)) {
                LastToken = newToken;
            }

            return position == RelativePosition.AfterToken;
        }

        public void UpdateOnWhitespace(IToken currentToken, RelativePosition position) {
            return;
        }

        private bool IsIdentifierBeginning(IToken token, ISyntaxSchema schema) {
            return token.Type == 15 || token.Type == 18 || schema.IsKeyword(token.Type);
        }
    }
}
