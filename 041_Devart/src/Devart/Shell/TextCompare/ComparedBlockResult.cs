/*
 * Carries a comparison state that is fixed at construction, defaulting to None, plus a settable
 * conflict flag. Blocks in two collections can share one instance to pair up.
 */
namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// Represents a result of the comparison
	/// </summary>
	public class ComparedBlockResult : IComparedBlockResult
	{
		public ComparedBlockResult()
			: this(ComparisonState.None)
		{
		}
		public ComparedBlockResult(ComparisonState state)
		{
			this.State = state;
		}

		public ComparisonState State
		{
			get;
			private set;
		}
		public bool IsConflicted
		{
			get;
			set;
		}
	}
}
