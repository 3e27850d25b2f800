namespace Devart.Shell
{
	/// <summary>A changed block that knows the state of each symbol of its lines.</summary>
	public interface IModifiedTextBlock : ITextBlock
	{
		ComparisonState GetSourceSymbolState(int lineIndex, int symIndex);

		ComparisonState GetTargetSymbolState(int lineIndex, int symIndex);
	}
}
