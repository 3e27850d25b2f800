using Devart.Shell;
using Devart.Shell.TextCompare;
using SymbolStateTables;

namespace ModifiedBlocks
{
	/// <summary>
	/// Represents changeable block of compared data.
	/// </summary>
	internal class ModifiedComparedBlock : ComparedBlock, IModifiedComparedBlock
	{
		private SymbolStateTable sourceLineState;

		[System.Diagnostics.DebuggerStepThrough]
		public ModifiedComparedBlock(IBlockScope scope, IComparedBlockResult result, SymbolStateTable sourceLineState)
			: base(scope, result)
		{
			this.SetSymbolStates(sourceLineState);
		}

		/// <summary>
		/// Source of information about lines of block.
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough]
		public SymbolStateTable GetSymbolStates()
		{
			return this.sourceLineState;
		}

		[System.Diagnostics.DebuggerStepThrough]
		private void SetSymbolStates(SymbolStateTable value)
		{
			this.sourceLineState = value;
		}

		/// <summary>
        /// Returns state of symbol from block.
		/// </summary>
		/// <param name="absoluteLineIndex">Absolute line index from the beginning of file being compared.</param>
		/// <param name="columnIndex">Column index from the beginning of the line.</param>
		/// <returns>State of symbol.</returns>
		public ComparisonState GetSymbolState(int absoluteLineIndex, int columnIndex)
		{
			return this.GetSymbolStates().GetState(absoluteLineIndex, columnIndex);
		}
	}
}
