namespace Araxis.Merge60
{
	/// <summary>
	/// Result of a file comparison in the external merge tool's COM model; values keep their
	/// declared order, 0 to 2.
	/// </summary>
	internal enum FileComparisonResult
	{
		fcrSame,
		fcrDifferent,
		fcrError
	}
}
