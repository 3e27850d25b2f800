/*
 * Builds a smart-tag context for an identifier that has a filter and ends in an asterisk. In that
 * case AllowedType becomes 1, every token except the last becomes a criterion, and the range
 * starts at the first token. In any other case AllowedType stays 0 and the criteria stay empty.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService.Statements;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.DeclarationRepository.ResultElements;
using Devart.SytaTor.DeclarationRepository.Declarations;
using Devart.Shell.LanguageService;
using Devart.SytaTor.Compatibility;
using System.Runtime.CompilerServices;

namespace SmartTagSupport
{
    class SmartTagContext : SyntaxContext, ISmartTagContext
    {
        /// <summary>
        /// The value AllowedType reports when the identifier ends in an asterisk.
        /// </summary>
        const int SelectAllColumnsFromTable = 1;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SmartTagContext(ComplexIdentifierStateBase lookAheadState, Point position, SqlSyntaxSchema syntaxSchema, ISchemaObjectNameConverter nameConverter)
            : base(null, position)
        {
            Process(lookAheadState, syntaxSchema, nameConverter);
        }

        /// <summary>
        /// Processes the state and fills all necessary fields.
        /// </summary>
        /// <param name="lookAheadState">The state to process</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Process(ComplexIdentifierStateBase lookAheadState, SqlSyntaxSchema syntaxSchema, ISchemaObjectNameConverter nameConverter)
        {
            IList<Tuple<IToken, MemberModifier>> lookAheadTokens = lookAheadState.Tokens;

            // Both a filter and a trailing asterisk are required.
            if (!lookAheadState.IsFilterExists || !syntaxSchema.IsAsterisk(lookAheadState.LastToken))
                return;

            typeField = SelectAllColumnsFromTable;
            // The last token is skipped; for "dbo.Orders.*" the criteria are dbo and Orders.
            for (int i = 0; i < lookAheadTokens.Count - 1; i++)
                SearchCriteria.Add(new CriteriaInfo(nameConverter.ClearQuotes(lookAheadTokens[i].Item1.Text), lookAheadTokens[i].Item2));

            // Only Start moves, so the range runs from the first name part to the caret position
            // set by the base constructor.
            Start = lookAheadTokens[0].Item1.Start;
        }

        int typeField;
        public int AllowedType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return typeField; }
        }
    }
}
