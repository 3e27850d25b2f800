/*
 * Gives the Restore base SQL Server lexing: "database" in any letter case counts as the database
 * synonym, and text is split using MsSqlLexem's symbols and keywords.
 */
namespace Devart.SytaTor.SqlServer
{
    using System;
    using Devart.Common;
    using Devart.Data.SqlServer;

    internal class SqlRestore : Restore
    {
        protected override bool IsDatabaseSynonym(string lexem)
        {
            return string.Equals(lexem, "database", StringComparison.InvariantCultureIgnoreCase);
        }

        internal override Lexer GetLexer(string text)
        {
            return new Lexer(text, MsSqlLexem.symbols, MsSqlLexem.keywords, LexerBehavior.OptionLexems); 
        }
    }
}
