/*
 * Carries one compared block's ComparisonState, set only by a constructor (the parameterless one
 * uses the enum default), plus a settable conflict flag.
 */
using Devart.Shell.Interfaces.Compare;
namespace Devart.Shell.TextCompare {
	public class ComparedBlockResult : IComparedBlockResult {
		public ComparedBlockResult() : this(default(ComparisonState)) { }
		public ComparedBlockResult(ComparisonState state) {
			State = state;
		}
		public ComparisonState State { get; private set; }
		public bool IsConflicted { get; set; }
	}
}
