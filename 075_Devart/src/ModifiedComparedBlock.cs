using Devart.Shell;
using Devart.Shell.TextCompare;

/// <summary>
/// Represents a compared block contain lines results.
/// </summary>
internal class ModifiedComparedBlock : ComparedBlock, IModifiedComparedBlock
{
	/// <summary>
	/// Per-symbol states for the block's lines.
	/// </summary>
	private SymbolStateMap lineResults;

	public ModifiedComparedBlock(IBlockScope scope, IComparedBlockResult result, SymbolStateMap lineResults)
		: base(scope, result)
	{
		this.SymbolStates = lineResults;
	}

	/// <summary>
	/// <see cref="IModifiedComparedBlock.GetSymbolState"/>
	/// </summary>
	public ComparisonState GetSymbolState(int lineIndex, int symbolIndex)
	{
		return this.SymbolStates.GetState(lineIndex, symbolIndex);
	}

	/// <summary>
	/// Gets or sets a line compare results.
	/// </summary>
	public SymbolStateMap SymbolStates
	{
		get { return lineResults; }
		private set { lineResults = value; }
	}
}
