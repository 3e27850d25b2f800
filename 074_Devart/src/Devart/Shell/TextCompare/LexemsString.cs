/*
 * One line of compared text, held as an array of LexemItem tokens. Lengths, hashes and a sorted
 * sample of token hashes are computed on first use and cached; no member resets the caches or
 * writes to the array after construction. Equality goes through the cached hash, which skips Eof
 * tokens. The significant hash and the sorted sample give cheaper ways to match lines that differ
 * only in insignificant tokens.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Text;

namespace Devart.Shell.TextCompare
{
    public class LexemsString : IEnumerable<LexemItem>
    {
        /// <summary>
        /// The constructor stores the caller's array itself, not a copy of it.
        /// </summary>
        LexemItem[] lexemsString;
        /// <summary>
        /// -1 marks AllLength as not yet computed.
        /// </summary>
        int untrimmedLength = -1;

        int? hashcode = null;
        int? significantHashcode = null;

        /// <summary>
        /// signifLexemCount and sortedLexemsHashes are both filled by PrepareSortedArray, so read
        /// them only through the properties that call it.
        /// </summary>
        int signifLexemCount;
        int[] sortedLexemsHashes = null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LexemsString()
            : this(new LexemItem[0])
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LexemsString(LexemItem[] lexemsString)
        {
            this.lexemsString = lexemsString;
        }

        /// <summary>
        /// Holds at most eight token hashes in ascending order. They come from the significant
        /// tokens, or from the other tokens when the line has no significant ones.
        /// </summary>
        public int[] SortedLexemHashes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                PrepareSortedArray();
                return sortedLexemsHashes;
            }
        }

        public int SignificantLexemCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                PrepareSortedArray();
                return signifLexemCount;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator ==(LexemsString elem1, LexemsString elem2)
        {
            if ((object)elem1 == null && (object)elem2 == null)
            {
                return true;
            }
            if ((object)elem1 == null || (object)elem2 == null)
            {
                return false;
            }
            return elem1.Equals(elem2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator !=(LexemsString elem1, LexemsString elem2)
        {
            return !(elem1 == elem2);
        }

        public int Length
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Counts tokens, not characters; AllLength sums the characters.
                return LexemsStringField.Length;
            }
        }

        public int AllLength
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Example: tokens of lengths 3, 1 and 4 give 8.
                if (untrimmedLength == -1)
                {
                    untrimmedLength = 0;

                    for (var i = 0; i < Length; i++)
                    {
                        untrimmedLength += LexemsStringField[i].Length;
                    }
                }

                return untrimmedLength;
            }
        }

        private LexemItem[] LexemsStringField
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return lexemsString;
            }
        }

        public LexemItem this[int index]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (index < 0 || index >= Length)
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                return LexemsStringField[index];
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LexemsString Substring(int startIndex, int length)
        {
            // When length equals Length, this same instance is returned rather than a copy.
            // Otherwise the range is copied into a new LexemsString, and a range that runs past
            // the end throws from the array access.
            if (Length == length)
            {
                return this;
            }

            var newString = new LexemItem[length];
            for (var i = 0; i < length; i++)
            {
                newString[i] = LexemsStringField[i + startIndex];
            }
            return new LexemsString(newString);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        IEnumerator<LexemItem> IEnumerable<LexemItem>.GetEnumerator()
        {
            // The generic enumerator walks a List copy of the tokens, while the non-generic one
            // walks the array itself.
            var collection = new List<LexemItem>(LexemsStringField);
            return collection.GetEnumerator();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        IEnumerator IEnumerable.GetEnumerator()
        {
            return lexemsString.GetEnumerator();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object obj)
        {
            if (obj is LexemsString)
            {
                // Two LexemsString instances are equal whenever their hashes match; the tokens are
                // not compared one by one. Any other object falls back to reference equality.
                return this.GetHashCode() == obj.GetHashCode();
            }

            return base.Equals(obj);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            var result = new StringBuilder();
            // Joins the token descriptions with ';', for example "Chars - (1);Chars - (3)".
            for (var i = 0; i < Length; i++)
            {
                result.Append(LexemsStringField[i].ToString());
                if (i != Length - 1)
                {
                    result.Append(';');
                }
            }

            return result.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetSignificantHashCode()
        {
            if (!significantHashcode.HasValue)
            {
                // Passes HashUtils a filter that keeps only significant tokens, and caches the
                // value after the first call.
                significantHashcode = HashUtils.GetHashCode(LexemsStringField, l => l.IsSignificant);
            }
            return significantHashcode.Value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            if (!hashcode.HasValue)
            {
                // The filter leaves out Eof tokens. The value is cached, so Equals costs one hash
                // lookup after the first call.
                hashcode = HashUtils.GetHashCode(LexemsStringField, (lexem) => !lexem.IsEof);
            }
            return hashcode.Value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PrepareSortedArray()
        {
            if (sortedLexemsHashes == null)
            {
                var significantLexems = new List<int>(lexemsString.Length);
                var notSignificantLexems = new List<int>(lexemsString.Length);
                foreach (var lexem in lexemsString)
                {
                    if (lexem.IsSignificant)
                    {
                        significantLexems.Add(lexem.GetHashCode());
                    }
                    else
                    {
                        notSignificantLexems.Add(lexem.GetHashCode());
                    }
                }
                signifLexemCount = significantLexems.Count;
                // When the line has significant tokens, the insignificant ones are dropped. With
                // no significant tokens, the sample uses the others and signifLexemCount stays 0.
                List<int> targetCollection = signifLexemCount != 0 ? significantLexems : notSignificantLexems;
                // Keeps only the first four and last four hashes in line order. Example: with 11
                // hashes, extraCount is 3 and RemoveRange(4, 3) drops indices 4–6, leaving 0–3 and
                // 7–10, which are then sorted.
                var extraCount = targetCollection.Count - 8;
                if (extraCount > 0)
                {
                    targetCollection.RemoveRange(4, extraCount);
                }
                targetCollection.Sort();
                sortedLexemsHashes = targetCollection.ToArray();
            }
        }
    }
}
