namespace Devart.Shell.TextCompare
{
	/// <summary>A changed block that knows the state of each symbol of its lines.</summary>
	public interface IModifiedComparedBlock : IComparedBlock
	{
		ComparisonState GetSymbolState(int lineIndex, int symIndex);
	}
}
