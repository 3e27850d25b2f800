/*
 * Parses a PostgreSQL SELECT statement into its parts through the QuoteOptions analysis, adding
 * handling for the statement end, a trailing limit/offset clause, condition skipping and the ONLY
 * keyword. Analyze drives the overridden hooks over a Tokenizer, and ReadStatementEnd passes the
 * tokenizer to LimitOffsetClause.Parse and keeps the result. BuildQuery writes the text back in
 * one of two ways: by patching the original Text, moving later positions by an accumulated shift,
 * or by rebuilding it from the parsed lists. The LimitClause setter edits Text directly and sets
 * the clause's positions within it.
 */
namespace Devart.Data.PostgreSql
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.Text;
    using Devart.Common;

    internal sealed class SelectStatement : QuoteOptions
    {
        private LimitOffsetClause limitClause;
        private ParseOptions parseOptions;
        /// <summary>
        /// Keyword 3017 is listed once. SkipToken accepts it a single time and removes it, and
        /// after that defers to the base class for it.
        /// </summary>
        private ArrayList pendingKeywords = new ArrayList(new int[] { 3017 });

        public SelectStatement() : base("\"", "\"")
        {
        }

        /// <summary>
        /// Lenient parse that reports failure by returning false rather than throwing.
        /// </summary>
        public static bool TryParse(string text, SqlDialect dialect, out SelectStatement statement)
        {
            return TryParseCore(text, dialect, ParseOptions.QuotedNames | ParseOptions.NamedParameters | ParseOptions.Lenient | ParseOptions.DollarQuoting | ParseOptions.Keywords, false, out statement);
        }

        private static bool TryParseCore(string text, SqlDialect dialect, ParseOptions options, bool throwOnError, out SelectStatement statement)
        {
            statement = new SelectStatement();
            statement.parseOptions = options;
            statement.Text = text;
            statement.ThrowOnError = throwOnError;
            return statement.Analyze(dialect);
        }

        /// <summary>
        /// Strict parse without the Lenient option, with errors thrown. A false result that comes
        /// without an exception is turned into an InvalidOperationException.
        /// </summary>
        public static SelectStatement Parse(string text, SqlDialect dialect)
        {
            return ParseWithOptions(text, dialect, ParseOptions.QuotedNames | ParseOptions.NamedParameters | ParseOptions.DollarQuoting | ParseOptions.Keywords);
        }

        internal static SelectStatement ParseWithOptions(string text, SqlDialect dialect, ParseOptions options)
        {
            SelectStatement statement;
            if (TryParseCore(text, dialect, options, true, out statement))
            {
                return statement;
            }

            throw new InvalidOperationException("Result can not be false");
        }

        protected override object CreateTokenReader()
        {
            var tokenizer = new Tokenizer(this.Text, PgSqlConnectionDefaults.Keywords, PgSqlConnectionDefaults.Symbols, this.parseOptions);
            // The invariant decimal separator makes numbers tokenize the same way under any
            // current culture.
            tokenizer.SetDecimalSeparator(NumberFormatInfo.InvariantInfo.NumberDecimalSeparator);
            return tokenizer;
        }

        /// <summary>
        /// Accepts an optional ";". If text still remains, it must start with one of a few keyword
        /// codes: 2006, 2022, 3003, 3005, 3018 and 3019 are stepped over, and 3014 or 3017 starts
        /// the limit clause, which is stored as null when it does not parse. Any other token sets
        /// the "SelectStatement_EndExpected" error.
        /// </summary>
        protected override bool ReadStatementEnd(object reader)
        {
            var tokenizer = (Tokenizer)reader;
            if (tokenizer.CurrentToken().Kind == SqlTokenKind.Symbol && tokenizer.CurrentToken().ToString() == ";")
            {
                tokenizer.NextToken();
            }

            if (tokenizer.CurrentToken().ToString() != "")
            {
                switch (tokenizer.CurrentToken().Start)
                {
                    case 2006:
                    case 2022:
                    case 3003:
                    case 3005:
                    case 3018:
                    case 3019:
                        {
                            tokenizer.NextToken();
                            break;
                        }

                    case 3014:
                    case 3017:
                        {
                            this.limitClause = LimitOffsetClause.Parse(tokenizer);
                            tokenizer.NextToken();
                            break;
                        }

                    default:
                        {
                            return this.SetError("SelectStatement_EndExpected");
                        }
                }
            }

            return true;
        }

        /// <summary>
        /// Skips the condition that starts at keyword 2002 when whereClause is true, or at 2022
        /// otherwise, tracking nesting with symbols 1009 (+1) and 1008 (-1). At depth 0 the scan
        /// stops on keywords 2022, 3003, 3014 or 3017. After a 2003 or 2005 keyword it also stops
        /// just before a following "BY", compared case-insensitively. End of text ends the scan,
        /// and a depth below zero sets an error.
        /// </summary>
        protected override bool SkipCondition(object reader, bool whereClause)
        {
            bool continueReading = true;
            var tokenizer = (Tokenizer)reader;
            Token token = tokenizer.CurrentToken();
            if (token.Start == (whereClause ? 2002 : 2022))
            {
                int depth = 0;
                string stopWord = string.Empty;
                token = tokenizer.NextToken();
                while (continueReading)
                {
                    if (token.Kind == SqlTokenKind.EndOfText)
                    {
                        return true;
                    }

                    var kind = token.Kind;
                    switch (kind)
                    {
                        case SqlTokenKind.Symbol:
                            {
                                if (token.Start == 1009)
                                {
                                    ++depth;
                                }
                                else if (token.Start == 1008 && --depth < 0)
                                {
                                    return this.SetError("Error occurred while parsing condition: invalid parentheses count.");
                                }

                                break;
                            }

                        case SqlTokenKind.Keyword:
                            {
                                if (depth == 0)
                                {
                                    switch (token.Start)
                                    {
                                        case 2022:
                                        case 3003:
                                        case 3014:
                                        case 3017:
                                            {
                                                return true;
                                            }

                                        case 2003:
                                        case 2005:
                                            {
                                                stopWord = "BY";
                                                break;
                                            }
                                    }
                                }

                                break;
                            }
                    }

                    // The check looks at the next token without consuming it, so the scan stops
                    // with "BY" still unread.
                    if (stopWord.Length != 0 && tokenizer.PeekToken().Value is string && String.Compare(stopWord, (string)tokenizer.PeekToken().Value, true) == 0)
                    {
                        return true;
                    }

                    token = tokenizer.NextToken();
                }
            }

            return true;
        }

        /// <summary>
        /// Keywords 3017 and 3003 never count as clause starts; ReadStatementEnd deals with both of
        /// them.
        /// </summary>
        protected override bool CanStartClause(int keyword)
        {
            return keyword != 3017 && keyword != 3003;
        }

        /// <summary>
        /// If the next token is "ONLY", in any case, it is consumed before the base check runs.
        /// </summary>
        protected override bool SkipOnlyKeyword(object reader, bool required)
        {
            var tokenizer = (Tokenizer)reader;
            if (tokenizer.PeekToken().Value.ToString().ToUpper() == "ONLY")
            {
                tokenizer.NextToken();
            }

            return base.SkipOnlyKeyword(reader, required);
        }

        /// <summary>
        /// Rebuilds Text from the parsed parts in SQL order. Each list is written with a trailing
        /// comma that is removed afterwards, so with an empty column or table list the removal
        /// takes the preceding space instead. The limit clause is appended only when it exists and
        /// its Length() is nonzero.
        /// </summary>
        private void RebuildQuery()
        {
            var query = new StringBuilder();
            query.Append("SELECT ");
            if (this.IsDistinct())
            {
                query.Append(" DISTINCT ");
            }

            if (this.IsAll())
            {
                query.Append(" ALL ");
            }

            foreach (NamePart column in this.Columns())
            {
                query.Append(column.Render(this.AliasKeyword()) + ",");
            }

            query.Remove(query.Length - 1, 1);
            query.Append(" FROM ");
            foreach (QualifiedName table in this.Tables())
            {
                query.Append(table.ToString() + ",");
            }

            query.Remove(query.Length - 1, 1);
            if (this.WhereClause() != null && this.WhereClause().Length != 0)
            {
                query.Append(" WHERE " + this.WhereClause());
            }

            if (this.GroupBy().Count > 0)
            {
                query.Append(" GROUP BY ");
                foreach (NamePart item in this.GroupBy())
                {
                    query.Append(item.Render(null) + ",");
                }

                query.Remove(query.Length - 1, 1);
            }

            if (this.HavingText != null && this.HavingText.Length != 0)
            {
                query.Append(" HAVING " + this.HavingText);
            }

            if (this.OrderBy().Count > 0)
            {
                query.Append(" ORDER BY ");
                foreach (NamePart item in this.OrderBy())
                {
                    query.Append(item.Render(null) + ",");
                }

                query.Remove(query.Length - 1, 1);
            }

            if (this.LimitClause() != null && this.LimitClause().Length() > 0)
            {
                query.Append(" " + this.LimitClause().ToString());
            }

            this.Text = query.ToString();
        }

        /// <summary>
        /// Applies each part's edits to the original text in text order. shift carries the length
        /// change from earlier edits, so the positions recorded for later parts still land on their
        /// text. The limit clause is handled last, after ORDER BY.
        /// </summary>
        private void PatchQuery()
        {
            var query = new StringBuilder(this.Text);
            int shift = 0;
            int index = 0;
            this.ReplaceParts(this.Columns().Metadata(), query, ref shift, ref index, this.AliasKeyword());
            this.ReplaceParts(this.Tables().Helper, query, ref shift, ref index, " ");
            QuoteOptions.ReplaceClause(this.WhereStart, this.WhereEnd, this.WhereText, query, ref shift, ref index, "WHERE");
            this.ReplaceParts(this.GroupBy().Metadata(), query, ref shift, ref index, null);
            QuoteOptions.ReplaceClause(this.HavingStart, this.HavingEnd, this.HavingText, query, ref shift, ref index, "HAVING");
            this.ReplaceParts(this.OrderBy().Metadata(), query, ref shift, ref index, null);
            if (this.LimitClause() != null)
            {
                this.LimitClause().ReplaceIn(query, ref shift);
            }

            this.Text = query.ToString();
        }

        /// <summary>
        /// When IsTextPreserved() is true, PatchQuery edits the existing Text; otherwise
        /// RebuildQuery replaces it entirely.
        /// </summary>
        protected override bool BuildQuery()
        {
            if (this.IsTextPreserved())
            {
                this.PatchQuery();
            }
            else
            {
                this.RebuildQuery();
            }

            return true;
        }

        protected override bool SkipToken(int keyword)
        {
            if (this.pendingKeywords.IndexOf(keyword) != -1)
            {
                this.pendingKeywords.Remove(keyword);
                return true;
            }

            return base.SkipToken(keyword);
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public LimitOffsetClause LimitClause()
        {
            return this.limitClause;
        }

        /// <summary>
        /// Compares by reference. Removes the old clause span (Start..End inclusive), then inserts
        /// " " plus the new clause at that position, or at the end of Text when there was no
        /// clause, and sets Start just past the space. "SELECT a FROM t" (15 characters) with no
        /// clause and value "LIMIT 5" becomes "SELECT a FROM t LIMIT 5", with Start 16 and End 22.
        /// A null value only removes the old clause.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        public void LimitClause(LimitOffsetClause value)
        {
            if (this.limitClause != value)
            {
                if (this.Text == null)
                {
                    this.Text = string.Empty;
                }

                int position;
                if (this.limitClause != null)
                {
                    position = this.limitClause.Start;
                    this.Text = this.Text.Remove(this.limitClause.Start, this.limitClause.End - this.limitClause.Start + 1);
                }
                else if (this.Text != string.Empty)
                {
                    position = this.Text.Length;
                }
                else
                {
                    position = 0;
                }

                if (value != null)
                {
                    this.Text = this.Text.Insert(position, " " + value.ToString());
                }

                this.limitClause = value;
                if (this.limitClause != null)
                {
                    this.limitClause.Start = position + 1;
                    this.limitClause.End = position + value.ToString().Length;
                }
            }
        }

        /// <summary>
        /// Only the base state is reset; limitClause and pendingKeywords keep their current values.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
        }

        /// <summary>
        /// Columns are rendered with " AS " between name and alias.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        protected override string AliasKeyword()
        {
            return " AS ";
        }
    }
}
