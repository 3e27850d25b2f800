/*
 * Holds the trailing row-limit/offset clause of a SQL statement as two positioned values, and can
 * read it from a token stream or write it back as text. Parse consumes the tokens after the
 * clause's first keyword and returns a clause whose spans match the source text, with change
 * tracking reset. The Offset and Limit setters mark the clause changed. ReplaceIn is called while
 * the statement text is patched: an unchanged clause only moves its spans by the running shift,
 * and a changed one swaps its old text for ToString() and adds the length difference to that
 * shift.
 */
namespace Devart.Data.PostgreSql
{
    using System.Text;
    using Devart.Common;

    /// <summary>
    /// Start and End, inherited from PositionedClause, cover the whole clause text, and each nested
    /// value keeps its own span inside it.
    /// </summary>
    internal sealed class LimitOffsetClause : PositionedClause
    {
        private ClauseValue offset;
        private ClauseValue limit;

        /// <summary>
        /// Both values start out empty, so ToString() returns an empty string until one of them is
        /// set.
        /// </summary>
        public LimitOffsetClause()
        {
            this.offset = new ClauseValue();
            this.limit = new ClauseValue();
        }

        public LimitOffsetClause(int offset, int limit) : this()
        {
            this.offset.Value(offset);
            this.limit.Value(limit);
        }

        public LimitOffsetClause(string offset, string limit) : this()
        {
            this.offset.Value(offset);
            this.limit.Value(limit);
        }

        /// <summary>
        /// Only Parse uses this constructor. AcceptChanges on both values and on the clause marks
        /// the parsed state as matching the source text, so ReplaceIn leaves that text alone until
        /// a setter changes something.
        /// </summary>
        private LimitOffsetClause(int start, int end, ClauseValue offset, ClauseValue limit)
        {
            this.Start = start;
            this.End = end;
            this.offset = offset;
            this.limit = limit;
            this.offset.AcceptChanges();
            this.limit.AcceptChanges();
            this.AcceptChanges();
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public object Offset()
        {
            return this.offset.Value();
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public void Offset(object value)
        {
            if (this.offset.Value() != value)
            {
                this.offset.Value(value);
                this.Invalidate();
            }
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public object Limit()
        {
            return this.limit.Value();
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public void Limit(object value)
        {
            if (this.limit.Value() != value)
            {
                this.limit.Value(value);
                this.Invalidate();
            }
        }

        /// <summary>
        /// `shift` is the total length change made by earlier replacements in the same text.
        /// Positions recorded against the original text are moved by it before use, and a rewritten
        /// clause adds its own change for any parts that come after it.
        /// </summary>
        internal void ReplaceIn(StringBuilder text, ref int shift)
        {
            if (this.IsUnchanged())
            {
                this.Shift(shift);
                this.limit.Shift(shift);
                this.offset.Shift(shift);
                return;
            }

            this.Shift(shift);
            // oldLength is measured after Shift, and End is inclusive, hence the +1. For example,
            // old text "LIMIT 10" at 20..27 gives 8, and replacing it with "LIMIT 5 OFFSET 10" (17
            // characters) adds 9 to shift.
            int oldLength = this.End - this.Start + 1;
            string replacement = this.ToString();
            text.Remove(this.Start, oldLength);
            text.Insert(this.Start, replacement);
            shift += replacement.Length - oldLength;
        }

        /// <summary>
        /// LIMIT comes first and OFFSET second, with one space between them only when both are
        /// present. A null value or a blank string drops its part. Limit 10 with a null offset
        /// gives "LIMIT 10", limit "" with offset 5 gives "OFFSET 5", and neither gives an empty
        /// string.
        /// </summary>
        public override string ToString()
        {
            string result = string.Empty;
            if (this.limit != null && this.limit.Value() != null)
            {
                if (!(this.limit.Value() is string) || !ConnectionStringHelper.IsBlank(this.limit.Value() as string))
                {
                    result = result + "LIMIT " + this.limit.ToString();
                }
            }

            if (this.offset != null && this.offset.Value() != null)
            {
                if (!(this.offset.Value() is string) || !ConnectionStringHelper.IsBlank(this.offset.Value() as string))
                {
                    if (result != string.Empty)
                    {
                        result = result + " ";
                    }

                    result = result + "OFFSET " + this.offset.ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// A value may start with a number, a ":" symbol, or an unknown-kind "@", "?" or "$" token.
        /// ReadValue depends on this check having passed.
        /// </summary>
        private static bool IsValueToken(Token token)
        {
            if (token.Kind != SqlTokenKind.Number && (token.Kind != SqlTokenKind.Symbol || !(token.Value.ToString() == ":")))
            {
                if (token.Kind == SqlTokenKind.Unknown)
                {
                    if (!(token.Value.ToString() == "@") && !(token.Value.ToString() == "?"))
                    {
                        return token.Value.ToString() == "$";
                    }

                    return true;
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads one value starting at the current token and stores it, with its span, in target;
        /// token is left on the last token consumed. A number is stored as an int, and a lone "?"
        /// is stored as "?". Any other prefix must be followed by an identifier and is stored
        /// joined to it, so ":id" becomes the string ":id". End stays -1 when the method returns
        /// false.
        /// </summary>
        private static bool ReadValue(Tokenizer tokenizer, ref Token token, ClauseValue target)
        {
            target.Start = token.End;
            target.End = -1;
            if (token.Kind == SqlTokenKind.Number)
            {
                target.Value(int.Parse(token.Value.ToString()));
            }
            else
            {
                string prefix = string.Empty;
                if (token.Value.ToString() != "?")
                {
                    prefix = token.Value.ToString();
                    token = tokenizer.NextToken();
                    if (token.Kind != SqlTokenKind.Identifier)
                    {
                        return false;
                    }
                }

                target.Value(prefix + token.Value.ToString());
            }

            target.End = token.Bound;
            return true;
        }

        /// <summary>
        /// Expects the tokenizer to be on the keyword that opened the clause. Returns null when the
        /// text does not fit the clause, and ReadStatementEnd stores that null as it is.
        /// </summary>
        internal static LimitOffsetClause Parse(Tokenizer tokenizer)
        {
            int start = tokenizer.CurrentToken().End;
            int end = 0;
            Token token = tokenizer.NextToken();
            ClauseValue offset = new ClauseValue();
            ClauseValue limit = new ClauseValue();
            if (!IsValueToken(token) && token.ToString().ToUpper() != "ALL")
            {
                return null;
            }

            // When the keyword just before the value has code 3017, the first value is the limit,
            // and "ALL" leaves the limit empty. Otherwise the first value is the offset.
            if (tokenizer.GetPreviousToken().Start == 3017)
            {
                if (token.ToString().ToUpper() != "ALL" && !ReadValue(tokenizer, ref token, limit))
                {
                    return null;
                }
            }
            else if (!ReadValue(tokenizer, ref token, offset))
            {
                return null;
            }

            token = tokenizer.NextToken();
            // A keyword with code 3014 after the first value brings in a second value, which is
            // always stored as the offset. So the 3017 keyword, 10, the 3014 keyword and 5 give
            // limit 10 and offset 5.
            if (token.Kind == SqlTokenKind.Keyword && token.Start == 3014)
            {
                token = tokenizer.NextToken();
                if (!IsValueToken(token))
                {
                    return null;
                }

                if (!ReadValue(tokenizer, ref token, offset))
                {
                    return null;
                }

                end = token.Bound - 1;
            }
            else if (token.Kind != SqlTokenKind.EndOfText && (token.Kind != SqlTokenKind.Identifier || (token.Start != 3003 && token.Start != 3015 && token.Start != 3016)))
            {
                return null;
            }
            else
            {
                end = token.Bound - 1;
            }

            return new LimitOffsetClause(start, end, offset, limit);
        }

        /// <summary>
        /// Holds one value of the clause together with its text span; change tracking comes from
        /// PositionedClause.
        /// </summary>
        private sealed class ClauseValue : PositionedClause
        {
            private object value;

            [global::System.Runtime.CompilerServices.SpecialName]
            public object Value()
            {
                return this.value;
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            public void Value(object newValue)
            {
                if ((this.value == null && newValue != null) || (this.value != null && !this.value.Equals(newValue)))
                {
                    this.value = newValue;
                    this.Invalidate();
                }
            }

            public override string ToString()
            {
                if (this.value != null)
                {
                    return this.value.ToString();
                }

                return string.Empty;
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            public bool IsEmpty()
            {
                return this.value == null;
            }
        }
    }
}
