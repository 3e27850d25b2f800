namespace Devart.Shell.TextCompare
{
	/// <summary>The result that the blocks of the compared texts which correspond to each other share.</summary>
	public interface IComparedBlockResult
	{
		ComparisonState State { get; }

		bool IsConflicted { get; set; }
	}
}
