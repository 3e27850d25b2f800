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
		InvalidBlock,
		/// <summary>A changed block: the modified block's colour under the name the compare view reads.</summary>
		Changed = ModifiedBlock,
		/// <summary>The colours that the studio's colour providers set; the palette keeps only the colours it starts with, so setting these changes nothing.</summary>
		Conflict = 7,
		Background,
		BackgroundDark,
		CurrentLineBorder
	}
}
