/*
 * Keyword completion item that spans several words. Its text is the whole phrase joined with
 * spaces, while the base item holds only the first word.
 */
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;

namespace Devart.SytaTor.ZalbeLia.Core.Internal
{
	internal class CompoundKeywordItem : KeywordItem
	{
		public CompoundKeywordItem(int tokenType, string[] parts, TokenCategory category) : base(tokenType, parts[0], category)
		{
			this.text = string.Join(" ", parts);
		}

		public override string Text
		{
			get
			{
				return this.text;
			}
		}

		/// <summary>
		/// Builds a plain keyword item from the first word, token and category.
		/// </summary>
		public ICompletionItem CreateFirstWordItem()
		{
			return new KeywordItem(base.Token, base.Text, base.Category);
		}

		private readonly string text;
	}
}
