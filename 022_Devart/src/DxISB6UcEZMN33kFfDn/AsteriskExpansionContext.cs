/*
 * Builds a syntax context for an SQL identifier whose last token is an asterisk, recording the
 * earlier identifier parts as search criteria and where the identifier starts. The constructor
 * passes null and the position to SyntaxContext, then fills the rest from the identifier's tokens.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.Utils;
using Environment = System.Environment;
using Devart.SytaTor.ZalbeLia.Core;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using ComplexIdentifierStateBase = Devart.SytaTor.ZalbeLia.ComplexIdentifierStateBase;
namespace DxISB6UcEZMN33kFfDn
{
    internal class AsteriskExpansionContext : SyntaxContext, ISmartTagContext, ISyntaxContext, ICloneable
    {
        /// <summary>
        /// Stays 0 unless InitializeFromIdentifier's check passes, in which case it becomes 1.
        /// </summary>
        private int allowedType;

        [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public AsteriskExpansionContext(ComplexIdentifierStateBase identifierState, Point position, SqlSyntaxSchema syntaxSchema, ISchemaObjectNameConverter nameConverter) : base (null, position)
        {
            InitializeFromIdentifier ( identifierState, syntaxSchema, nameConverter );
        }
        
        public int AllowedType
        {
            [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            get
            {
                return allowedType;
            }
        }
        
        /// <summary>
        /// Acts only when the identifier state reports a filter and its last token is an asterisk.
        /// Then it adds the text of every token before the last one, with quotes cleared, to
        /// SearchCriteria, and moves Start to the first token. Otherwise the context keeps its
        /// defaults. When IsFilterExists is true, at least one token is expected, because the last
        /// token is read first.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        private void InitializeFromIdentifier ( ComplexIdentifierStateBase identifierState, SqlSyntaxSchema syntaxSchema, ISchemaObjectNameConverter nameConverter )
        {
            IList<IToken> tokens = identifierState.Tokens;
            if (identifierState.IsFilterExists && syntaxSchema.IsAsterisk(tokens[tokens.Count - 1]))
            {
                allowedType = 1;
                for (int index = 0; index < tokens.Count - 1; index++)
                {
                    SearchCriteria.Add ( nameConverter.ClearQuotes(tokens[index].Text) );
                }
                Start = tokens[0].Start;
            }
        }
    }
}
