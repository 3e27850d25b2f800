/*
 * Decides whether a SQL batch should yield exactly one result set. ContainsSingleResult first
 * reads the batch's opening token with a case-insensitive lexer and rejects a batch that starts
 * with a comparison operator or with the keyword DBCC. It then hands the whole text to
 * ContainsSingleResultInternal, whose callback is fed keywords by
 * LexicStatementAnalyzer.AnalyzeStatement. That callback counts SELECTs and rejects the batch on
 * the keywords that can produce several or unpredictable result sets.
 */
using Devart.Common;
using Devart.SytaTor.Utils;

namespace Devart.SytaTor.SqlServer
{
    public static class SqlBatchAnalyzer
    {
        /// <summary>
        /// The purpose of this method is determine whether statement returns single result set
        /// </summary>
        /// <param name="batch">SQL query text</param>
        /// <returns>true if statement returns single result set; false in other case</returns>
        public static bool ContainsSingleResult(string batch)
        {
            Lexer lex = new Lexer(batch, LexerTables.LexerSymbols.Keywords, LexerTables.LexerSymbols.SpecialCharacters,
                LexerBehavior.CaseInsensitive | LexerBehavior.VariableToken | LexerBehavior.StringLiteralToken);
            // Only the first token is read, so the two checks below look at the start of the batch
            // and nothing else.
            Token first = lex.GetNextToken();
            if (first.Type == TokenType.ComparisonOperator)
                return false;
            // The DBCC keyword is compared after ToUpper, so "dbcc" and "DBCC" are both rejected.
            if (lex.Current.Type == TokenType.Keyword &&
                lex.Current.ToString().ToUpper() == "DBCC")
                return false;

            return ContainsSingleResultInternal(batch);
        }

        /// <summary>
        /// The three locals are captured by the lambda, and result is read only after
        /// AnalyzeStatement has returned. Example: "SELECT a UNION SELECT b" raises selectCount to
        /// 1, UNION lowers it to 0, and the second SELECT finds 0, so the result is true. "SELECT
        /// 1; SELECT 2" finds selectCount 1 at the second SELECT, so the result is false.
        /// </summary>
        private static bool ContainsSingleResultInternal(string source)
        {
            int selectCount = 0;
            bool selectFound = false;
            bool result = true;
            LexicStatementAnalyzer.LexemAnalyzer analyzer = new LexicStatementAnalyzer.LexemAnalyzer((checker) =>
            {
                // Each decisive keyword sets result to false and returns false from the callback.
                if (checker('s', 'S', "select"))
                {
                    if (selectCount > 0)
                    {
                        result = false;
                        return false;
                    }
                    selectFound = true;
                    selectCount++;
                    return true;
                }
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

                // selectFound stays true after the first SELECT. A set operator seen before any
                // SELECT leaves the count unchanged.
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
            LexicStatementAnalyzer.AnalyzeStatement(source, analyzer);

            return result;
        }
    }
}
