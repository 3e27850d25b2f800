/*
 * A token of a compared line, reduced to a hash, a length, a type and flags; the token's text is
 * not kept. Equality compares only these four parts, so two tokens whose text differs but whose
 * hashes collide, with the same type, length and flags, count as equal. Separate constructors
 * build word tokens, single-character tokens and the Eof marker, and one constructor changes a
 * token's type while keeping its text hash.
 */
using System;
using System.Runtime.CompilerServices;

namespace Devart.Shell.TextCompare
{
    public struct LexemItem : IEquatable<LexemItem>
    {
        /// <summary>
        /// The '\0' character token with the Eof flag added. Since '\0' is neither a letter nor a
        /// digit, this token is never significant.
        /// </summary>
        public static readonly LexemItem Eof = new LexemItem(LexemFlags.Eof);

        /// <summary>
        /// Combines the type, shifted to bits 16–23, with the text's hash by XOR, so the same text
        /// under two types usually hashes differently.
        /// </summary>
        private readonly int hash;

        private readonly ushort length;

        private LexemType type;
        private LexemFlags flags;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LexemItem(string word, LexemType type)
        {
            // The length is stored in a ushort. TextLexicalParser.AddLexemsSafely therefore cuts
            // longer words into pieces before they reach this constructor.
            if (word.Length > UInt16.MaxValue)
            {
                throw new ArgumentException("string is too long");
            }

            this.type = type;

            hash = (((byte) type) << 16) ^ word.GetHashCode();
            length = (ushort) word.Length;

            flags = LexemFlags.Word; // always word here;

            // A word is significant as soon as one character is a letter, digit or underscore, and
            // the scan stops there. A word with none of these, such as "--", carries only the Word
            // flag.
            foreach (var character in word)
            {
                if (!IsInsignificant(character))
                {
                    flags |= LexemFlags.Significant;
                    break;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LexemItem(char symbol) : this(symbol, LexemType.Chars)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LexemItem(char symbol, LexemType type)
        {
            this.type = type;

            // The character code fills bits 0–15 and the type fills bits 16–23, so the two never
            // overlap. Each character-and-type pair therefore gets its own hash; for example, 'a'
            // (97) of type t hashes to (t<<16)^97.
            hash = (((byte) type) << 16) ^ symbol;
            length = 1;

            // Whitespace inside a String-typed token is not flagged as whitespace.
            if (Char.IsWhiteSpace(symbol) && type != LexemType.String)
            {
                flags = LexemFlags.WhiteSpace;
            }
            else
            {
                flags = default(LexemFlags);
            }

            if (!IsInsignificant(symbol))
            {
                flags |= LexemFlags.Significant;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LexemItem(LexemItem item, LexemType type)
        {
            // The first XOR removes the old type bits and the second adds the new ones. The result
            // is the hash the token would have had if built with the new type: for a character c,
            // (old<<16 ^ c) ^ old<<16 ^ new<<16 = new<<16 ^ c. Length and flags carry over
            // unchanged.
            hash =
                item.hash ^ ((byte) item.type << 16) ^ (((byte) type) << 16)
                ;
            length = item.length;
            this.type = type;
            flags = item.flags;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private LexemItem(LexemFlags flags) : this('\0')
        {
            // Adds the given flags to whatever flags the '\0' character constructor already set.
            this.flags |= flags;
        }

        public int Length
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return length;
            }
        }

        public LexemType Type
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return type;
            }
        }

        public bool IsWord
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (flags & LexemFlags.Word) == LexemFlags.Word;
            }
        }

        public bool IsWhitespace
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (flags & LexemFlags.WhiteSpace) == LexemFlags.WhiteSpace;
            }
        }

        public bool IsEof
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (flags & LexemFlags.Eof) == LexemFlags.Eof;
            }
        }

        public bool IsSignificant
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (flags & LexemFlags.Significant) == LexemFlags.Significant;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator ==(LexemItem first, LexemItem second)
        {
            return first.Equals(second);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator !=(LexemItem first, LexemItem second)
        {
            return !first.Equals(second);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String ToString()
        {
            return String.Format("{0} - ({1})", Type, length);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            return hash;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsInsignificant(char a)
        {
            // Only letters, digits and the underscore are significant; whitespace, punctuation and
            // '\0' are not.
            return !(Char.IsLetterOrDigit(a) || (a == '_'));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(LexemItem other)
        {
            return
                other.hash == hash && other.type == type &&
                other.length == length &&
                other.flags == flags;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object obj)
        {
            if (!(obj is LexemItem))
            {
                return false;
            }
            return this.Equals((LexemItem) obj);
        }

        [Flags]
        private enum LexemFlags : byte
        {
            None = 0,
            Word = 1,
            WhiteSpace = 2,
            Eof = 4,
            Significant = 8
        }
    }
}
