/*
 * Holds one character of a name with its position and a flag for its kind, from which IsStartChar
 * tells whether a word can begin there.
 */
using System;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// Defines each character in object name
  /// </summary>
  internal class NameCharacter
  {
    public bool IsStartChar
    {
      get
      {
        return IsUnderline || IsSpace || IsFirstChar || IsUpperChar || Index == 0;
      }
    }

    public int Index;
    public bool IsUnderline;
    public bool IsSpace;
    public bool IsFirstChar;
    public bool IsUpperChar;
    public char Character;

    public NameCharacter(char character, int index, bool prevIsDelimeter)
    {
      Index = index;
      this.Character = character;

      // The checks run in priority order, so at most one flag is set: a character after a
      // delimiter counts as first even when uppercase, and an underscore or space ignores
      // prevIsDelimeter.
      if (character == '_')
      {
        IsUnderline = true;
      }      
      else if (character == ' ')
      {
        IsSpace = true;
      }
      else if (prevIsDelimeter)
      {
        IsFirstChar = true;
      }
      else
      {
        if (LetterInfo.IsUpper(character))
        {
          IsUpperChar = true;          
        }
      }
    }
  }
}
