namespace Devart.Shell.TextCompare
{
	/// <summary>The colours of a diff palette.</summary>
	public enum DiffPaletteColors
	{
		ModifiedBlock,
		NewBlock,
		MissingBlock,
		MovedBlock,
		LinkNotCoveredBorder,
		ConflictLinkNotCoveredBorder,
		InvalidBlock
	}
}
