using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;

namespace Devart.SytaTor.ZalbeLia.Core
{
	/// <summary>
	/// A keyword made of several words; Text joins them with single spaces, while the base item
	/// keeps only the first word.
	/// </summary>
	internal class MultiKeywordItem : KeywordItem
	{
		private readonly string keyword;

		public MultiKeywordItem(int token, string[] words, TokenCategory category)
			: base(token, words[0], category)
		{
			keyword = string.Join(" ", words);
		}

		public override string Text
		{
			get
			{
				return keyword;
			}
		}

		/// <summary>
		/// Returns a new item each time that shows only the first word.
		/// </summary>
		public ICompletionItem OneWordKeyword
		{
			get
			{
				return new KeywordItem(Token, base.Text, Category);
			}
		}

		/// <summary>
		/// The last word alone, as a keyword of the same token and category.
		/// </summary>
		public KeywordItem GetLastKeyword()
		{
			return new KeywordItem(Token, keyword.Substring(keyword.LastIndexOf(' ') + 1), Category);
		}
	}
}
