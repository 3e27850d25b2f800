namespace ComparedBlocks
{
	using Devart.Shell;
	using Devart.Shell.TextCompare;
	using z0BVX7rawHPymFGqwy;

	/// <summary>
	/// Compared block.
	/// </summary>
	/// <seealso cref="Devart.Shell.TextCompare.ComparedBlock" />
	/// <seealso cref="Devart.Shell.IModifiedComparedBlock" />
	internal class ModifiedBlock : ComparedBlock, IModifiedComparedBlock
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ModifiedBlock"/> class.
		/// </summary>
		/// <param name="a">The block scope.</param>
		/// <param name="b">The block result.</param>
		/// <param name="e">The symbol state source.</param>
		public ModifiedBlock(IBlockScope a, IComparedBlockResult b,
			SymbolStateSource e)
			: base(a, b)
		{
			// The setter is private, so the source stays fixed for the block's lifetime after
			// construction.
			StateSource = e;
		}

		/// <summary>
		/// Gets the symbol state source.
		/// </summary>
		public SymbolStateSource StateSource { get; private set; }

		/// <summary>
		/// Gets the symbol state.
		/// </summary>
		public ComparisonState GetSymbolState(int a, int b)
		{
			// Every per-character query is delegated unchanged to the supplied source, so the
			// reported state depends entirely on it; a null source passed at construction fails
			// here rather than in the constructor.
			return StateSource.Jg4kgDm9iJ(a, b);
		}
	}
}

namespace BlockRanges
{
	/// <summary>
	/// Span of lines.
	/// </summary>
	internal struct LineSpan
	{
		/// <summary>
		/// The start.
		/// </summary>
		public int Start;

		/// <summary>
		/// The end.
		/// </summary>
		public int End;
	}
}
