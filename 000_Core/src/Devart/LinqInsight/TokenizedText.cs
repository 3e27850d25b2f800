using System.Collections.Generic;

namespace Devart.LinqInsight
{
	/// <summary>
	/// A text with its tokens, the detail row that the profiler's grids show coloured.
	/// </summary>
	internal sealed class TokenizedText
	{
		internal TokenizedText(string text, List<TokenEntry> tokens)
		{
			Text = text;
			Tokens = tokens;
		}

		public string Text { get; private set; }
		public List<TokenEntry> Tokens { get; private set; }
	}
}
