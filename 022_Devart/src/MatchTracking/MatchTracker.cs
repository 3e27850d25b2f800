/*
 * Keeps the best match seen: callers fill the Current fields and call Save, which stores them only
 * when CurrentCount strictly beats the stored count, so ties keep the earlier match.
 */
namespace MatchTracking
{
	internal class MatchTracker
	{
		private Devart.SytaTor.ZalbeLia.MatchType match;

		private int maleLenght;

		public Devart.SytaTor.ZalbeLia.MatchType CurrentMatchType;

		public int CurrentCount;

		private int firstColumnMaleLenght = -1;

		public int CurrentPosition = -1;

		public Devart.SytaTor.ZalbeLia.MatchType GetBestMatchType()
		{
			return match;
		}

		public int GetBestCount()
		{
			return maleLenght;
		}

		public int GetBestPosition()
		{
			return this.firstColumnMaleLenght;
		}

		public virtual void Save()
		{
			if (this.CurrentCount > maleLenght)
			{
				match = CurrentMatchType;
				maleLenght = CurrentCount;
				firstColumnMaleLenght = CurrentPosition;
			}
		}

		public void ResetCurrent()
		{
			this.Reset(false);
		}

		/// <summary>
		/// A full reset also clears the best type and count, but not the best position.
		/// </summary>
		public void Reset(bool full)
		{
			CurrentMatchType = Devart.SytaTor.ZalbeLia.MatchType.None;
			CurrentCount = 0;
			if (full)
			{
				match = Devart.SytaTor.ZalbeLia.MatchType.None;
				maleLenght = 0;
			}
		}
	}
}
