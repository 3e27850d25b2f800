using System;
using System.Globalization;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
  #region Casing Character Evaluator

  /// <summary>
  /// The structure which handles character and answer is required to change case. 
  /// </summary>
  internal struct CasingCharacter
  {
    /// <summary>
    /// Holds both case forms of one typed character and the column range to check for case changes.
    /// </summary>
    public char LowerChar;
    public char UpperChar;
    public int StartColumn;
    public int EndColumn;
    private bool isUpper;

    public CasingCharacter(char eventChar, int column)
    {
      isUpper = IsUppercase(eventChar);
      if (isUpper)
      {
        UpperChar = eventChar;
        LowerChar = ToLower(eventChar);
      }
      else
      {
        LowerChar = eventChar;
        UpperChar = ToUper(eventChar);
      }
      StartColumn = column;
      EndColumn = column;
    }

    public bool IsEqual(char ch)
    {
      return ch == LowerChar || ch == UpperChar;
    }

    public static bool IsUppercase(char c)
    {
      // ASCII letters are checked directly, and only other characters go to char.IsUpper.
      if ('A' <= c && c <= 'Z') // 'a' - 'z' vs 'A' - 'Z'
        return true;
      if ('a' <= c && c <= 'z') // 'a' - 'z' vs 'A' - 'Z'
        return false;
      return char.IsUpper(c);
    }

    private static char ToUper(char c)
    {
      // An ASCII shift avoids culture rules. Other characters use the invariant culture, so the
      // result does not depend on the user's locale.
      if ('a' <= c && c <= 'z') //'a' - 'z'
        return (char) (c - 'a' + 'A'); //Make upper
      return char.ToUpper(c, CultureInfo.InvariantCulture);
    }

    private static char ToLower(char c)
    {
      if ('A' <= c && c <= 'Z') // 'A' - 'Z'
        return (char) (c - 'A' + 'a'); //Make lower
      return char.ToLower(c, CultureInfo.InvariantCulture);
    }
  }

  #endregion
}
