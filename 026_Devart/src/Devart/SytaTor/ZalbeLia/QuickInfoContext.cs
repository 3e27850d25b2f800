/*
 * Builds the quick-info context for a dotted identifier. It picks the name part that the filter
 * points at, sets the span to that token and turns every remaining name part into a search
 * criterion. A trailing asterisk is removed from the parts and decides the prompt type.
 */
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.Shell.LanguageService;
using System;
using System.Drawing;
using Devart.SytaTor.LanguageService.Lexer;

namespace Devart.SytaTor.ZalbeLia
{
    internal class QuickInfoContext : SyntaxContext, IQuickInfoContext
    {
        private int activeNamePartIndex;
        private QuickInfoPromptType type;
        private bool possibleFunction;

        public QuickInfoContext(LookAheadComplexIdentifierState identifierState, SqlSyntaxSchema syntaxSchema, ISchemaObjectNameConverter nameConverter, Point position)
            : base(null, position)
        {
                ConstructExactly(identifierState, syntaxSchema, nameConverter);
        }

        private void ConstructExactly(LookAheadComplexIdentifierState identifierState, SqlSyntaxSchema schema, ISchemaObjectNameConverter nameConverter)
        {
            // Without a filter nothing is set, so Type keeps its default value and no criteria are
            // added.
            if (!identifierState.IsFilterExists)
                return;

            var tokens = identifierState.Tokens;
            int lastIndex = tokens.Count - 1;
            // Clamps the filter index to the last part, e.g. three tokens with FilterIndex 5 give
            // index 2; activeNamePartIndex below still stores the unclamped value.
            int activeTokenIndex = identifierState.FilterIndex <= lastIndex
                ? identifierState.FilterIndex
                : lastIndex;

            var activeToken = tokens[activeTokenIndex].Item1;
            var lastToken = identifierState.LastToken;

            type = QuickInfoPromptType.Table;
            if (lastToken != null && schema.IsAsterisk(lastToken))
            {
                tokens.RemoveAt(lastIndex);
                // Array when the caret part is the asterisk itself; otherwise Table if name parts
                // remain before it, or Database if it was the only part.
                type = ReferenceEquals(activeToken, lastToken)
                    ? QuickInfoPromptType.Array
                    : (tokens.Count > 0 ? QuickInfoPromptType.Table : QuickInfoPromptType.Database);
            }

            DisplayStart = Start = activeToken.Start;
            End = activeToken.End;
            activeNamePartIndex = identifierState.FilterIndex;
            PossibleFunction = identifierState.PossibleFunction;

            foreach (var item in tokens)
            {
                string text = nameConverter.ClearQuotes(((ICodeToken)item.Item1).Text);
                // Token type 19 loses its last character after its quotes are cleared.
                if (((ICodeToken)item.Item1).Type == 19)
                {
                    text = text.Substring(0, text.Length - 1);
                }
                SearchCriteria.Add(new CriteriaInfo(text, item.Item2));
            }
        }

        public int ActiveNamePartIndex
        {
            get { return activeNamePartIndex; }
        }

        public bool PossibleFunction
        {
            get { return possibleFunction;  }
            private set { possibleFunction = value; }
        }

        public QuickInfoPromptType Type
        {
            get { return type;  }
        }
    }
}
