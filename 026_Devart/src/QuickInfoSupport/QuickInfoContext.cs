/*
 * Builds a quick-info context from a look-ahead state, and only when that state has a filter
 * token. In that case the range is the filter token's span and the active part index is the filter
 * index. The possible-function flag is copied, and every remaining token becomes a criterion. A
 * trailing asterisk is removed from the token list, and the prompt type records whether the
 * asterisk was the active part. Without a filter the criteria stay empty and the prompt type keeps
 * its default value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.DeclarationRepository.ResultElements;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell.LanguageService;
using Devart.SytaTor.LanguageService;
using System.Runtime.CompilerServices;

namespace QuickInfoSupport
{
    class QuickInfoContext : SyntaxContext, IQuickInfoContext
    {
        const int VariableTokenType = 19;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuickInfoContext(LookAheadComplexIdentifierState lookAheadState, SqlSyntaxSchema syntaxSchema, ISchemaObjectNameConverter nameConverter, Point position)
            : base(null, position)
        {
            Process(lookAheadState, syntaxSchema, nameConverter);
        }



        /// <summary>
        /// Processes the state and fills all necessary fields.
        /// </summary>
        /// <param name="lookAheadState">The state to process</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Process(LookAheadComplexIdentifierState lookAheadState, SqlSyntaxSchema syntaxSchema, ISchemaObjectNameConverter nameConverter)
        {
            // With no filter, nothing is filled and Type keeps the enum's default value.
            if (!lookAheadState.IsFilterExists)
                return;

            IList<Tuple<IToken, MemberModifier>> tokens = lookAheadState.Tokens;
            // The active token is taken before any asterisk is removed, so it stays valid for the
            // range below.
            IToken activeNamePartField = tokens[lookAheadState.FilterIndex].Item1;
            IToken lastToken = lookAheadState.LastToken;
            typeField = QuickInfoPromptType.Valid;

            if (lastToken != null && syntaxSchema.IsAsterisk(lastToken))
            {
                tokens.RemoveAt(tokens.Count - 1);
                
                // The type is Edit when the asterisk itself is the active part; otherwise it is
                // Valid if tokens remain after removal and Wrong if none do. Example: for tokens
                // [t, *] with the filter on t, one token remains, so the type is Valid.
                typeField = ReferenceEquals(activeNamePartField, lastToken)
                    ? QuickInfoPromptType.Edit
                    : tokens.Count > 0 ? QuickInfoPromptType.Valid : QuickInfoPromptType.Wrong;
            }

            // The range comes from the active token even when that token was the removed asterisk.
            DisplayStart = Start = activeNamePartField.Start;
            End = activeNamePartField.End;
            activeNamePartIndex = lookAheadState.FilterIndex;
            PossibleFunction = lookAheadState.PossibleFunction;

            foreach (Tuple<IToken, MemberModifier> item in tokens)
            {
                string memberName = nameConverter.ClearQuotes(item.Item1.Text);
                // After unquoting, tokens of this type lose their last character, so a 5-character
                // name becomes its first 4.
                if (item.Item1.Type == VariableTokenType)
                    memberName = memberName.Substring(0, memberName.Length - 1);
                SearchCriteria.Add(new CriteriaInfo(memberName, item.Item2));
            }
        }

        int activeNamePartIndex;
        public int ActiveNamePartIndex
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return activeNamePartIndex; }
        }

        bool possibleFunctionInternal;
        public bool PossibleFunction
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return possibleFunctionInternal; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { possibleFunctionInternal = value; }
        }

        #region IQuickInfoContext Members

        QuickInfoPromptType typeField;
        public QuickInfoPromptType Type
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return typeField; }
        }
        #endregion
    }
}
