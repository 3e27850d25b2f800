/*
 * Classifies one character of a name by its kind and position, so callers can find where a word
 * inside the name starts.
 */
using System;

namespace Devart.SytaTor.ZalbeLia
{
	internal class NameCharacter
	{
		public int Index;
		public bool IsUnderline;
		public bool IsSpace;
		public bool IsFirstChar;
		public bool IsUpperChar;
		public char Character;

		public NameCharacter(char character, int index, bool prevIsDelimeter)
		{
			Index = index;
			Character = character;

			if (character == '_')
			{
				IsUnderline = true;
				return;
			}
			if (character == ' ')
			{
				IsSpace = true;
				return;
			}
			// The checks stop at the first match. An uppercase letter that follows a delimiter
			// sets only IsFirstChar and not IsUpperChar.
			if (prevIsDelimeter)
			{
				IsFirstChar = true;
				return;
			}

			if (LetterInfo.IsUpper(character))
				IsUpperChar = true;
		}

		/// <summary>
		/// True for underscores and spaces themselves, for a character after a delimiter, for
		/// uppercase letters, and for index 0.
		/// </summary>
		public bool IsStartChar
		{
			get { return IsUnderline || IsSpace || IsFirstChar || IsUpperChar || Index == 0; }
		}
	}
}
