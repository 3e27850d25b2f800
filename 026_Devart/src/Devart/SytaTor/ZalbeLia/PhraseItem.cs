/*
 * Represents a multi-word keyword as one completion entry. The base KeywordItem is built from the
 * first word, Text returns all words joined by single spaces, and Start yields a new KeywordItem
 * for the first word alone.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Devart.SytaTor;

namespace Devart.SytaTor.ZalbeLia
{
    internal class PhraseItem : KeywordItem
    {
        private readonly string text;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PhraseItem(int token, string[] parts, TokenCategory category)
            : base(token, parts[0], category)
        {
            // For parts { "ORDER", "BY" } this gives "ORDER BY".
            text = String.Join(" ", parts);
        }

        public override string Text
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return text; }
        }

        public ICompletionItem Start
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new KeywordItem(Token, base.Text, Category); }
        }
    }
}
