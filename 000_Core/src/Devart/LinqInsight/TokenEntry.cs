namespace Devart.LinqInsight
{
	/// <summary>
	/// One token of a tokenized text; Value is not kept for a comment over several lines.
	/// </summary>
	internal sealed class TokenEntry
	{
		public Token Token { get; set; }
		public bool IsMultiline { get; set; }
		public string Value { get; set; }
	}
}
