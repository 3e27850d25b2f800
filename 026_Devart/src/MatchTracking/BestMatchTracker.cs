/*
 * Keeps the best result seen across repeated match attempts. Callers fill the public Current
 * fields for an attempt, call Save to keep that attempt if it beats the best so far, and call
 * ResetCurrent before the next attempt.
 */
using System.Runtime.CompilerServices;

using Devart.SytaTor.ZalbeLia;

namespace MatchTracking
{
	internal class BestMatchTracker
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public BestMatchTracker()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MatchType GetBestMatchType()
		{
			return bestMatchType;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetBestMatchCount()
		{
			return bestMatchCount;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetBestPriority()
		{
			return bestPriority;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void Save()
		{
			// The comparison is strictly greater, so a tie keeps the earlier best: with a best
			// count of 2, a current count of 2 changes nothing, while 3 replaces type, count and
			// priority.
			if (CurrentMatchCount > bestMatchCount)
			{
				bestMatchType = CurrentMatchType;
				bestMatchCount = CurrentMatchCount;
				bestPriority = CurrentPriority;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ResetCurrent()
		{
			Reset(false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Reset(bool resetBest)
		{
			CurrentMatchType = MatchType.None;
			CurrentMatchCount = 0;
			if (resetBest)
			{
				bestMatchType = MatchType.None;
				bestMatchCount = 0;
			}
		}

		private MatchType bestMatchType;
		private int bestMatchCount;
		private int bestPriority = -1;

		public MatchType CurrentMatchType;
		public int CurrentMatchCount;
		public int CurrentPriority = -1;
	}
}
