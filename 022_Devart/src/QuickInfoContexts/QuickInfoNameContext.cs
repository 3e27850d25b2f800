/*
 * Builds a quick-info syntax context from a look-ahead identifier state. It sets the prompt type,
 * takes its span from the filter token, records the active name part index and adds each token's
 * unquoted text to the search criteria. If the state has no filter, Initialize returns early and
 * these keep their default values.
 */
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using Devart.SytaTor.ZalbeLia.Core;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using LookAheadComplexIdentifierState = Devart.SytaTor.ZalbeLia.LookAheadComplexIdentifierState;

namespace QuickInfoContexts{
    internal class QuickInfoNameContext : SyntaxContext, IQuickInfoContext, ISyntaxContext, ICloneable{
        private int activeNamePartIndex;
        private QuickInfoPromptType promptType;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuickInfoNameContext(LookAheadComplexIdentifierState state, SqlSyntaxSchema syntaxSchema, ISchemaObjectNameConverter nameConverter, Point mousePosition)
            : base(null, mousePosition){
            this.Initialize(state, syntaxSchema, nameConverter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Initialize(LookAheadComplexIdentifierState state, SqlSyntaxSchema syntaxSchema, ISchemaObjectNameConverter nameConverter){
            if (!state.IsFilterExists){
                return;
            }
            IList<IToken> tokens = state.Tokens;
            // token is the filter token and token2 the last token, both read before any removal.
            IToken token = tokens[state.FilterIndex];
            IToken token2 = tokens[tokens.Count - 1];
            this.promptType = QuickInfoPromptType.NamePart;
            if (syntaxSchema.IsAsterisk(token2)){
                // A trailing asterisk is removed from the list taken from the state, so it never
                // enters the search criteria. If the filter token was that asterisk the prompt
                // becomes Dot; otherwise it is NamePart while tokens remain and Unknown when none
                // do.
                tokens.Remove(token2);
                this.promptType = ((token == token2) ? QuickInfoPromptType.Dot : ((tokens.Count > 0) ? QuickInfoPromptType.NamePart : QuickInfoPromptType.Unknown));
            }
            // The span comes from the filter token even when that token was the removed asterisk.
            base.DisplayStart = (base.Start = token.Start);
            base.End = token.End;
            this.activeNamePartIndex = state.FilterIndex;
            foreach (IToken token3 in tokens){
                string str = nameConverter.ClearQuotes(token3.Text);
                if (token3.TokenInfo == TokenInfo.SystemString){
                    // For a SystemString token the last character is cut off after the quotes are
                    // cleared.
                    str = str.Substring(0, str.Length - 1);
                }
                base.SearchCriteria.Add(str);
            }
        }

        public int ActiveNamePartIndex{
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.activeNamePartIndex; }
        }

        public QuickInfoPromptType Type{
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.promptType; }
        }
    }
}
