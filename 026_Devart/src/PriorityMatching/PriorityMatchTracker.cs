/*
 * Adds a priority value and an enabled flag to the best-match tracker as public fields.
 */
using System.Runtime.CompilerServices;

using MatchTracking;

namespace PriorityMatching
{
	internal class PriorityMatchTracker : BestMatchTracker
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public PriorityMatchTracker()
		{
		}

		public int Priority;
		public bool IsEnabled;
	}
}
