/*
 * Completion item for a multi-word phrase whose text joins the parts with spaces, so ["ORDER",
 * "BY"] gives "ORDER BY". Start builds a plain keyword item from the base item's text.
 */
using Devart.SytaTor.ZalbeLia.Core.Features.Common;

namespace Devart.SytaTor.ZalbeLia
{
	internal class PhraseItem : KeywordItem
	{
		private string text;

		public PhraseItem(int token, string[] parts, TokenCategory category)
			: base(token, parts[0], category)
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

		public ICompletionItem Start
		{
			get 
			{
				return new KeywordItem(this.Token, base.Text, this.Category);
			}
		}
	}
}
