/*
 * Tracks the best match found so far: callers fill the public Temp fields for a candidate and call
 * Save, which keeps it only when it is longer than the stored match.
 */
using Devart.SytaTor.ZalbeLia;

namespace FoDi
{
	internal class MatchInfo
	{
		MatchType m_matchType;
		int m_matchLength;
		public MatchType TempType;
		public int TempLength;
		private int m_index = -1;
		public int TempIndex = -1;

		public MatchType MatchType
		{
			get { return m_matchType; }
		}

		public int MatchLength
		{
			get { return m_matchLength; }
		}

		public int Index
		{
			get { return m_index; }
		}

		public virtual void Save()
		{
			// Strictly longer only, so an equally long later candidate leaves the earlier one in
			// place.
			if (TempLength > m_matchLength)
			{
				m_matchType = TempType;
				m_matchLength = TempLength;
				m_index = TempIndex;
			}
		}

		public void Clear()
		{
			Clear(false);
		}

		/// <summary>
		/// Clear(true) also resets Index, so no stale index remains after a full clear.
		/// </summary>
		public void Clear(bool clearAll)
		{
			// Clear() resets only the temporary candidate and keeps the saved best match.
			TempType = MatchType.None;
			TempLength = 0;

			if (clearAll)
			{
				m_matchType = MatchType.None;
				m_matchLength = 0;
				m_index = -1;
			}
		}
	}
}
