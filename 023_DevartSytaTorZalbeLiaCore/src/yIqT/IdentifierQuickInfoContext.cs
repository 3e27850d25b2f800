/*
 * Builds the quick-info context for the identifier part at the state's FilterIndex. It chooses a
 * prompt type (keyword, name, asterisk name or none) and sets the context span to the hovered
 * token. It then turns the name parts into search criteria, adding the call text as extra
 * information for function-call tokens. If the state has no filter, nothing is set and the
 * criteria stay empty.
 */
using System;
using System.Drawing;
using System.Linq;

using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using Devart.Shell.LanguageService;
using Devart.SytaTor.ZalbeLia.Core;
using Devart.Shell;
using LookAheadComplexIdentifierState = Devart.SytaTor.ZalbeLia.Core.SyntaxContexts.LookAheadComplexIdentifierState;

namespace yIqT {
    internal class IdentifierQuickInfoContext : SyntaxContext, IQuickInfoContext {
        // * QuickInfo
        public IdentifierQuickInfoContext(LookAheadComplexIdentifierState identifierState, SqlSyntaxSchema schema, ISchemaObjectNameConverter sqlNameConverter, Point scriptStart) : base(null, scriptStart) {
            InitializeCriteria(identifierState, schema, sqlNameConverter);
        }

        private void InitializeCriteria(LookAheadComplexIdentifierState identifierState, SqlSyntaxSchema schema, ISchemaObjectNameConverter iselNameConverter) {
            if (!identifierState.IsFilterExists) return;

            var preTokens = identifierState.Tokens;
            var actualTokenCount = preTokens.Count;
            var filterIndex = identifierState.FilterIndex;
            var currentToken = preTokens[filterIndex].Item1;
            var lastToken = identifierState.LastToken;

            // For a keyword, GetPromptTypeForKeyword decides whether a tooltip is shown at all.
            if (schema.IsKeyword(currentToken.RealType))
                Type = GetPromptTypeForKeyword(schema, currentToken);
            else if (lastToken != null && schema.IsAsterisk(lastToken)) {
                // A trailing asterisk is left out of the criteria. For example, for "t.*" with "t"
                // hovered, the count drops from 2 to 1 and the type is Name.
                actualTokenCount--;

                Type = 
                    (currentToken == lastToken) ? QuickInfoPromptType.AsteriskName :
                    (actualTokenCount > 0) ? QuickInfoPromptType.Name :
                    QuickInfoPromptType.None;
            }
            else
                Type = QuickInfoPromptType.Name;

            DisplayStart = Start = currentToken.Start;
            End = currentToken.End;
            // This is the index of the hovered part within the criteria list.
            ActiveNamePartIndex = identifierState.FilterIndex;
            PossibleFunction = identifierState.PossibleFunction;

            foreach (var item in preTokens.Take(actualTokenCount)) {
                string name;
                string extraInfo = null;
                var fcoToken = item.Item1 as FunctionCallOperatorToken;

                // For a function-call token, the name is the token text without quote clearing,
                // and the extra information is the source text that the call covers.
                if (fcoToken != null && currentToken is SqlToken) {
                    extraInfo = ((SqlToken)currentToken).TextSource.GetTextFragment(fcoToken.Start, fcoToken.End);
                    name = fcoToken.Text;
                }
                else {
                    name = iselNameConverter.ClearQuotes(item.Item1.Text);

                    // For token type 22, the last character of the cleared name is dropped.
                    if (item.Item1.Type == 22)
                        name = name.Substring(0, name.Length - 1);
                }

                SearchCriteria.Add(new CriteriaInfo(name, item.Item2, extraInfo));
            }
        }

        private QuickInfoPromptType GetPromptTypeForKeyword(SqlSyntaxSchema schema, IToken keyword) {
            // A reserved word that is neither a data type, a function, nor a function in brackets
            // gets no tooltip. Any other keyword gets the Keyword prompt.
            bool isFullReserved = 
                schema.IsReserved(keyword.RealType)
                && !schema.IsDataType(keyword.RealType)
                && !schema.IsFunction(keyword.RealType)
                && !schema.GetTokenCategories(keyword.RealType).HasFlag(TokenCategory.FunctionInBrackets);

            return isFullReserved
                ? QuickInfoPromptType.None
                : QuickInfoPromptType.Keyword;
        }

        public int ActiveNamePartIndex { get; private set; }

        public bool PossibleFunction { get; private set; }

        public QuickInfoPromptType Type { get; private set; }
    }
}
