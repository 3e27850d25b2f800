/*
 * Holds one block's comparison state, Same unless one is given, plus a settable conflict flag.
 * ComparedBlocks keys a dictionary on instances, and since no equality members are overridden,
 * matching is by reference.
 */
using Devart.Shell;

namespace Devart.Shell.TextCompare
{
	public class ComparedBlockResult : IComparedBlockResult
	{
		#region Constructors

		[System.Diagnostics.DebuggerStepThrough]
		public ComparedBlockResult() : this(ComparisonState.Same)
		{ }

		[System.Diagnostics.DebuggerStepThrough]
		public ComparedBlockResult(ComparisonState state)
		{
			this.State = state;
		}

		#endregion

		#region IComparedBlockResult Members

		public ComparisonState State { [System.Diagnostics.DebuggerStepThrough] get; [System.Diagnostics.DebuggerStepThrough] private set; }
		public bool IsConflicted { [System.Diagnostics.DebuggerStepThrough] get; [System.Diagnostics.DebuggerStepThrough] set; }

		#endregion
	}
}
