namespace Devart.LinqInsight
{
	/// <summary>
	/// Splits a text into tokens: Reset takes the text, each Advance moves to the next token, whose
	/// kind, offsets (end exclusive) and lines are then read.
	/// </summary>
	public interface ITokenizer
	{
		void Reset(string text);
		bool Advance();
		Token CurrentToken { get; }
		int StartPos { get; }
		int EndPos { get; }
		int StartLine { get; }
		int EndLine { get; }
		string GetCurrentValue();
	}
}
