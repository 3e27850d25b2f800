/*
 * Match record for identifier matching that adds per-position start offsets, counters and the
 * current name character, and remembers CTemp whenever a longer temporary match is saved.
 */
namespace FoDi
{
	internal class IdMatchInfo : MatchInfo
	{
		int m_savedC;
		public int [] Starts;
		public int CTemp;
		public int CMax;
		public CharInfo CurrentName;

		public IdMatchInfo(int count, CharInfo ci)
		{
			Starts = new int[count];
			CurrentName = ci;
		}

		public int SavedC
		{
			get { return m_savedC; }
		}

		public override void Save()
		{
			// Checked before base.Save, which raises MatchLength to TempLength; afterwards this
			// comparison would be false.
			if (TempLength > MatchLength)
			{
				m_savedC = CTemp;
			}
			base.Save();
		}
	}
}
