/*
 * Records one character with its index and flags for underscore, space, a caller-given boundary
 * and the I98p.p98Q test; IsBreak reports whether any flag holds or the character comes first.
 */
using System;

namespace FoDi
{
	internal class CharacterInfo
	{
		public int Index;
		public Boolean IsUnderscore;
		public Boolean IsSpace;
		public Boolean IsBoundary;
		public Boolean IsSpecial;
		public Char Character;

		public CharacterInfo(Char character, int index, Boolean isBoundary)
		{
			Index = index;
			this.Character = character;

			// Underscore and space return early, so for them IsBoundary and IsSpecial stay false
			// even when isBoundary is true.
			if (character == '_')
			{
				this.IsUnderscore = true;
				return;
			}
			if (character == ' ')
			{
				this.IsSpace = true;
				return;
			}
			if (isBoundary)
			{
				this.IsBoundary = true;
			}
			if (I98p.p98Q(character))
			{
				this.IsSpecial = true;
			}
		}

		public Boolean IsBreak()
		{
			return this.IsUnderscore || this.IsSpace || this.IsBoundary || this.IsSpecial || this.Index == 0;
		}
	}
}
