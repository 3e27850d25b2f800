/*
 * Extends the best-match tracker for a single pattern character. It adds a buffer of match
 * positions sized to the maximum match count and remembers the position of the best attempt.
 */
using System.Runtime.CompilerServices;

using Devart.Shell.Common;
using MatchTracking;
using CaseMatching;

namespace PositionalMatching
{
	internal class PositionalMatchTracker : BestMatchTracker
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public PositionalMatchTracker(int maxMatchCount, CaseInsensitiveChar character)
		{
			MatchPositions = new int[maxMatchCount];
			Character = character;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Save()
		{
			// Must run before base.Save, which raises the best count and would make this
			// comparison fail.
			if (CurrentMatchCount > GetBestMatchCount())
			{
				bestPosition = CurrentPosition;
			}

			base.Save();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetBestPosition()
		{
			return bestPosition;
		}

		private int bestPosition;

		public int[] MatchPositions;
		public int CurrentPosition;
		public int SearchOffset;
		public CaseInsensitiveChar Character;
	}
}
