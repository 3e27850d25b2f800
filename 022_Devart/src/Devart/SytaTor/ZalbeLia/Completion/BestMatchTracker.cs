/*
 * Tracks the highest-weighted candidate seen so far. Callers fill the public Current fields, call
 * Save to promote them when their weight beats the best, and call ResetCurrent between candidates.
 */
namespace Devart.SytaTor.ZalbeLia.Completion
{
	using Devart.SytaTor.ZalbeLia;
	internal class BestMatchTracker
	{
		private MatchType bestMatchType;
		private int bestWeight;
		public MatchType CurrentMatchType;
		public int CurrentWeight;
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public MatchType GetBestMatchType()
		{
			return this.bestMatchType;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int GetBestWeight()
		{
			return this.bestWeight;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int GetBestIndex()
		{
			return this.bestIndex;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual void Save()
		{
			// A tie keeps the earlier candidate, and because bestWeight starts at 0, a weight of 0
			// or less is never saved.
			if (this.CurrentWeight > this.bestWeight)
			{
				this.bestMatchType = this.CurrentMatchType;
				this.bestWeight = this.CurrentWeight;
				this.bestIndex = this.CurrentIndex;
			}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ResetCurrent()
		{
			this.Reset(false);
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Reset(bool resetBest)
		{
			// CurrentIndex is not cleared here. Only passing true also clears the best, returning
			// bestIndex to -1.
			this.CurrentMatchType = MatchType.None;
			this.CurrentWeight = 0;
			if (resetBest)
			{
				this.bestMatchType = MatchType.None;
				this.bestWeight = 0;
				this.bestIndex = -1;
			}
		}

		/// <summary>
		/// Stays -1 until a Save succeeds.
		/// </summary>
		private int bestIndex = -1;
		public int CurrentIndex = -1;
	}
}
