/*
 * A keyword completion item spanning several words. The base item holds only the first word, while
 * Text joins all words with single spaces. words must contain at least one entry.
 */
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;

namespace KeywordItems
{
    internal class MultiWordKeywordItem : KeywordItem
    {
        private string text;

        public MultiWordKeywordItem(int token, string[] words, TokenCategory category)
            : base(token, words[0], category)
        {
            text = string.Join(" ", words);
        }

        public override string Text
        {
            get { return text; }
        }

        public ICompletionItem GetFirstWordItem()
        {
            // base.Text is just the first word, so this gives a single-word item with the same
            // token and category.
            return new KeywordItem(Token, base.Text, Category);
        }
    }
}
