/*
 * Per-character match state that adds a positions array sized by the given length, a counter and
 * the position of the best-scoring match to the score tracking in MatchState.
 */
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;
namespace G6
{
	internal class CharMatchState : MatchState
	{
		public CharMatchState(int length, PatternChar pattern)
		{
			this.Positions = new int[length];
			this.Pattern = pattern;
		}

		public int GetBestPosition()
		{
			return this.bestPosition;
		}

		public override void Save()
		{
			// This check runs before base.Save because base.Save raises the best score, after
			// which the current score could never exceed it.
			if (this.CurrentScore > base.GetBestScore())
			{
				this.bestPosition = this.CurrentPosition;
			}
			base.Save();
		}

		private int bestPosition;

		public int[] Positions;

		public int CurrentPosition;

		public int Counter;

		public PatternChar Pattern;
	}
}
