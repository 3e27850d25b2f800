/*
 * Represents a multi-word keyword. Text joins all parts with single spaces (for example {"A","B"}
 * gives "A B"), while the base item and Clone keep only the first part. An empty array throws when
 * the first part is read.
 */
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;

namespace Devart.SytaTor.ZalbeLia.Core.Internal
{
    internal class FixedItem : KeywordItem
    {
        private readonly string text;

        public FixedItem(int token, string[] text, TokenCategory tokenCategory)
            : base(token, text[0], tokenCategory)
        {
            this.text = string.Join(" ", text);
        }

        public override string Text
        {
            get
            {
                return text;
            }
        }

        public ICompletionItem Clone()
        {
            return new KeywordItem(Token, base.Text, Category);
        }
    }
}
