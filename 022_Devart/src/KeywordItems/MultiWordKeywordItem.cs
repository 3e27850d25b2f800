/*
 * Represents a multi-word keyword: Text joins all the words with spaces, while the base item and
 * ToCompletionItem keep only the first word.
 */
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;

namespace KeywordItems
{
    class MultiWordKeywordItem : KeywordItem
    {
        string fullText;

        /// <summary>
        /// words must be non-null and hold at least one element, since words[0] is read.
        /// </summary>
        public MultiWordKeywordItem(int token, string[] words, TokenCategory category) : base(token, words[0], category)
        {
            fullText = string.Join(" ", words);
        }

        public override string Text => fullText;

        public ICompletionItem ToCompletionItem()
        {
            return new KeywordItem(Token, base.Text, Category);
        }
    }
}
