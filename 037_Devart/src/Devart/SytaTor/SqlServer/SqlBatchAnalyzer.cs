/*
 * Decides whether a SQL batch yields exactly one result set by scanning its lexemes. An empty
 * batch and a batch that starts with DBCC are rejected from the first token alone. Any other batch
 * goes to a keyword scan. That scan rejects a second SELECT, and procedure calls, COMPUTE, FETCH,
 * WHILE and GOTO. Set operators between SELECTs are allowed.
 */
namespace Devart.SytaTor.SqlServer
{
    using System;
    using Devart.Common;
    using Devart.SytaTor.Utils;

    public static class SqlBatchAnalyzer
    {
        public static bool ContainsSingleResult(string batch)
        {
            Lexer lexer = new Lexer(batch, MsSqlLexem.symbols, MsSqlLexem.keywords,
                LexerBehavior.ParseUnicodeStrings | LexerBehavior.ParseSqlServerBrackets | LexerBehavior.ParseDelimitedIdentifier | LexerBehavior.ParseNumerics);
            // The lexer is only used to look at the first token. The keyword scan below runs on
            // the raw text again.
            if (lexer.GetNextToken().Type == TokenType.EOS ||
                (lexer.Current.Type == TokenType.Identifier && lexer.Current.ToString().ToUpper() == "DBCC"))
                return false;

            return ContainsSingleResultInternal(batch);
        }

        /// <summary>
        /// The callback sets the captured result flag, and the method returns that flag after the
        /// scan. For "SELECT a UNION SELECT b" the count goes 1, then 0 at UNION, then 1, so the
        /// result stays true. For "SELECT 1; SELECT 2" the second SELECT finds the count at 1 and
        /// sets the result to false.
        /// </summary>
        private static bool ContainsSingleResultInternal(string source)
        {
            int selectCount = 0;
            bool selectFound = false;
            bool result = true;
            var lexemChecker = new LexicStatementAnalyzer.LexemAnalyzer(checker =>
            {
                if (checker('s', 'S', "select"))
                {
                    // A SELECT while one is already counted means a second result set, so the
                    // batch is rejected.
                    if (selectCount > 0)
                    {
                        result = false;
                        return false;
                    }
                    selectFound = true;
                    selectCount++;
                    return true;
                }
                // Calls, COMPUTE, FETCH and loop or jump keywords can produce a number of results
                // that cannot be known here, so any of them makes the result false.
                if (checker('e', 'E', "exec") || checker('e', 'E', "execute"))
                {
                    result = false;
                    return false;
                }

                if (checker('c', 'C', "compute"))
                {
                    result = false;
                    return false;
                }
                if (checker('f', 'F', "fetch"))
                {
                    result = false;
                    return false;
                }
                if (checker('w', 'W', "while"))
                {
                    result = false;
                    return false;
                }
                if (checker('g', 'G', "goto"))
                {
                    result = false;
                    return false;
                }

                // UNION, INTERSECT and EXCEPT merge the SELECTs on either side into one result, so
                // they free the count for the next SELECT. Before the first SELECT they are
                // ignored.
                if (selectFound)
                {
                    if (checker('u', 'U', "union"))
                    {
                        selectCount--;
                        return true;
                    }
                    if (checker('i', 'I', "intersect"))
                    {
                        selectCount--;
                        return true;
                    }
                    if (checker('e', 'E', "except"))
                    {
                        selectCount--;
                        return true;
                    }
                }
                return true;
            });
            LexicStatementAnalyzer.AnalyzeStatement(source, lexemChecker);
            return result;
        }

    }
}
