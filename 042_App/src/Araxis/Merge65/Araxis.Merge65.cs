namespace Araxis.Merge65
{
	/// <summary>
	/// Same values as the other versions' result enums, kept per version for its interop.
	/// </summary>
	internal enum FileComparisonResult
	{
		fcrSame,
		fcrDifferent,
		fcrError
	}
}
