/*
 * Tracks the current candidate's match type, score and index, and keeps the best values seen so
 * far each time Save is called.
 */
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia;
namespace G6
{
	internal class MatchState
	{
		public MatchType GetBestMatchType()
		{
			return this.bestMatchType;
		}

		public int GetBestScore()
		{
			return this.bestScore;
		}

		public int GetBestIndex()
		{
			return this.bestIndex;
		}

		public virtual void Save()
		{
			// The comparison is strictly greater, so on a tie the earlier candidate stays best.
			if (this.CurrentScore > this.bestScore)
			{
				this.bestMatchType = this.CurrentMatchType;
				this.bestScore = this.CurrentScore;
				this.bestIndex = this.CurrentIndex;
			}
		}

		public void ResetCurrent()
		{
			this.Reset(false);
		}

		/// <summary>
		/// Indices are not changed here, and ResetCurrent keeps the best values.
		/// </summary>
		public void Reset(bool resetBest)
		{
			this.CurrentMatchType = MatchType.None;
			this.CurrentScore = 0;
			if (resetBest)
			{
				this.bestMatchType = MatchType.None;
				this.bestScore = 0;
			}
		}

		private MatchType bestMatchType;

		private int bestScore;

		private int bestIndex = -1;

		public MatchType CurrentMatchType;

		public int CurrentScore;

		public int CurrentIndex = -1;
	}
}
