/*
 * Keyword item whose displayed text joins several words with spaces while the base item gets only
 * the first word.
 */
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;

namespace FoDi
{
    internal class MultiWordKeywordItem : KeywordItem
    {
        private string text;
        public MultiWordKeywordItem(int token, string[] words, TokenCategory category) :
            base(token, words[0], category)
        {
            text = string.Join(" ", words);
        }

        public override string Text => text;

        /// <summary>
        /// For words ORDER and BY, Text here gives "ORDER BY", while the copy is built from
        /// base.Text rather than the joined text; words must be non-empty.
        /// </summary>
        public ICompletionItem ToKeywordItem()
        {
            return new KeywordItem(Token, base.Text, Category);
        }
    }
}
