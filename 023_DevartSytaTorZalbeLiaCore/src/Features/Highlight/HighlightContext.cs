/*
 * Carries one highlight request from detection to the view model: the highlight kinds found, the
 * text to search for, and the type numbers of the tokens under the caret. The text is stored as
 * the single search criterion of the base context, and Text reads it back from index 0.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using Devart.Shell.LanguageService;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Highlight {

    public sealed class HighlightContext : SyntaxContext {
        private readonly IEnumerable<int> _tokens;
        private readonly HighlightType _type;

        public HighlightContext(HighlightType type, string text, IEnumerable<IToken> tokens, Point position)
            : base(position, new List<string>(1) { text }) {
            // The projection is lazy, so each token is cast to ICodeToken only when Tokens is
            // enumerated; a null token list leaves Tokens null.
            _tokens = tokens?.Select(t => ((ICodeToken)t).Type);
            _type = type;
        }

        public string Text {
            get { return SearchCriteria[0].Text; }
        }

        public IEnumerable<int> Tokens {
            get { return _tokens; }
        }

        public HighlightType Type {
            get { return _type; }
        }
    }
}
