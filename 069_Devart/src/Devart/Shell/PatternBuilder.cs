/*
 * Converts the editor's wildcard-style search syntax into .NET regular expression text and builds
 * matching replacement strings. The static constructor fills two tables keyed by the ID constants:
 * regexStrings gives the source token for each ID, and realPatterns the regex text that replaces
 * it. MakeRegexPattern walks the input, asks GetMatchedPattern which token starts at each
 * position, and appends either the translation or the character unchanged, so unrecognized
 * characters pass through as ordinary regex syntax. MakeReplacePattern rewrites back-references to
 * .NET group syntax, and EncloseByWholeWord wraps each top-level alternative in word boundaries.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

using Devart.Shell.Utils;
using Devart.Shell.CommonRes;

namespace Devart.Shell
{
  // Translates wildcard and tagged patterns to the regular expressions.
  // Here are the supported wildcard patterns:
  //    < - beginning of a word
  //    > - end of a word
  //    { - open tagged expression
  //    } - close tagged expression
  //    \n - line break
  //    \t - tab
  //    \' - single quote
  //    \" - double quote
  //    \\ - backslash
  //    [ - open a interval of characters and a sets of characters
  //    [^ - open a set of characters not within
  //    ] - close an interval or a set of characters
  //    ( - open subexpression
  //    | - or
  //    \ - escape, single backslash
  //    :z - integer
  //    :q - string enclosed in single or double quotes
  //    :i - identifier
  //    :b - space or tab
  //
  // Features:
  //    Tagged Expressions - is a way to create references to results of expression using {, }, and \[1-9].

  internal static class PatternBuilder
  {
    #region Fields

    #region Constants

    // Pattern IDs.
    //
    public const int ComplexCharacterFlag = 0x8000;

    /// <summary>
    /// Each ID is an index into regexStrings, so the array in the static constructor must list
    /// tokens in this same order.
    /// </summary>
    public const int AnyCharacterWildcard = 0; // character sequence
    public const int AnySingleCharacterRegex = 1; 
    public const int AnySingleCharacterWildcard = 2; // any character but line separators
    public const int AnySingleDigit = 3;
    public const int BeginningOfLine = 4;
    public const int BeginningOfWord = 5;
    public const int CloseSequence = 6;
    public const int CloseSet = 7;
    public const int CloseTag = 8;
    public const int EndOfLine = 9;
    public const int EndOfWord = 10;
    public const int ESC = 11;
    public const int Identifier = 12;
    public const int Integer = 13;
    public const int LineBreak = 14; // <- \r\n
    public const int OneOrMoreRegex = 15;
    public const int OpenInSet = 16; // <- [a-z]
    public const int OpenNotInSetRegex = 17; // <- [^  <- Regex string
    public const int OpenNotInSetWildcard = 18; // <- [!  <- Wildcard string
    public const int OpenSequence = 19; // <- capture disabled ( "(?:" )
    public const int OpenTag = 20; // <- {
    public const int Or = 21; // <- |
    public const int QuotedString = 22;
    public const int SpaceOrTab = 23;
    public const int ZeroOrMoreRegex = 24;

    /// <summary>
    /// Matches MakeReplacePattern, which reads only one digit after a backslash, so \1 to \9 can
    /// reach every tag.
    /// </summary>
    const int MaxTaggedExpressionsCount = 9;
    #endregion

    /// <summary>
    /// OpenTag and CloseTag have no entry and are translated inline in MakeRegexPattern; every
    /// other ID GetMatchedPattern returns needs one.
    /// </summary>
    static Dictionary<int, string> realPatterns;
    static string[] regexStrings;
    static string specialEscapes;
    static string specialCharacters;

    #endregion

    #region Constructors

    static PatternBuilder()
    {
      regexStrings = new string[] 
      {
				"*",		// AnyCharacterWildcard = 0
				".",		// Regex: "any character" = 1
				"?",		// AnySingleCharacterWildcard
				"#",		// AnySingleDigit
				"^",		// BeginningOfLine
				"<",		// BeginningOfWord
				")",		// CloseSequence
				"]",		// CloseSet
				"}",		// CloseTag
				"$",		// EndOfLine
				">",		// EndOfWord
				"\\",		// ESC
				":i",		// Identifier
				":z",		// Integer
        "\\n",	//LineBreak
				"+",		// OneOrMoreRegex = 15
				"[",		// OpenInSet
				"[^",		// OpenNotInSetRegex
				"[!",		// OpenNotInSetWildcard
				"(",		// OpenSequence
				"{",		// OpenTag
				"|",		// Or
				":q",		// QuotedString
				":b",		// SpaceOrTab
				"*"		// ZeroOrMoreRegex
      };

      // After a backslash, these letters keep their backslash and act as regex classes, for
      // example \d stays \d.
      specialEscapes = "pPwWsSdD"; // -> standard RE escapes
      // Also kept escaped after a backslash; the final backslash and t let \\ and \t pass through
      // unchanged.
      specialCharacters = ".$^{[(|)*+?\\t"; //-> special characters
      realPatterns = new Dictionary<int, string>();
      realPatterns.Add(BeginningOfWord, "\\b");
      // A match can end at a CRLF, a bare LF or the end of input.
      realPatterns.Add(EndOfLine, "(?:\\r\\n|\\n|$)");
      realPatterns.Add(EndOfWord, "\\b");
      realPatterns.Add(LineBreak, "\\r\\n");
      realPatterns.Add(Identifier, "[a-zA-Z_$][a-zA-Z0-9_$]*");
      realPatterns.Add(QuotedString, "(?:\"[^\"]*\"|'[^']*')");
      realPatterns.Add(SpaceOrTab, "(?:\\x20|\\t)");
      realPatterns.Add(Integer, "[0-9]+");
      // Its Length of 1 is what MakeRegexPattern adds to reach the escaped character.
      realPatterns.Add(ESC, "\\");
    }

    #endregion

    #region Properties

    public static string[] RegexStrings
    {
      get { return PatternBuilder.regexStrings; }
    }

    #endregion

    #region Methods

		/// <summary>
		/// Splits a regex at '|' outside parentheses, skipping the character after any backslash,
		/// and passes each alternative through ApplyWholeWordOption. For example, "foo|(a|b)"
		/// becomes "\bfoo\b|\b(a|b)\b", and a trailing '|' is kept as an empty last alternative.
		/// </summary>
		public static string EncloseByWholeWord(string expression)
    {
      int bracketCount = 0;
      int lastOrStart = 0;
      string result = string.Empty;
      for (int i = 0; i < expression.Length; i++)
      {
        char ch = expression[i];
        if (ch == '(')
          bracketCount++;
        else if (ch == ')')
          bracketCount--;
        else if (ch == '\\')
          i++;
        else if (ch == '|' && bracketCount == 0)
        {
          if (!string.IsNullOrEmpty(result)) result += regexStrings[PatternBuilder.Or];
          result += ApplyWholeWordOption(expression.Substring(lastOrStart, i - lastOrStart));
          lastOrStart = i + 1;
          if (lastOrStart == expression.Length)
            result += regexStrings[PatternBuilder.Or];
        }
      }
      if (lastOrStart < expression.Length)
      {
        if (!string.IsNullOrEmpty(result)) result += regexStrings[PatternBuilder.Or];
        result += ApplyWholeWordOption(expression.Substring(lastOrStart, expression.Length - lastOrStart));
      }
      return result;
    }

    /// <summary>
    /// tagExpCount returns the number of { tags, which MakeReplacePattern needs to accept
    /// back-references. Each case moves i past the rest of a multi-character token.
    /// </summary>
    public static string MakeRegexPattern(string inputString, out int tagExpCount)
    {
      int found;
      int tagPosId = 0;
      tagExpCount = 0;
      StringBuilder result = new StringBuilder(string.Empty);
      for (int i = 0; i < inputString.Length; i++)
      {
        if ((found = GetMatchedPattern(inputString.Substring(i))) != -1)
        {
          switch (found)
          {
            // "\d" and "\." are emitted unchanged. For "\q" nothing is emitted here and q is
            // copied on the next pass, so the backslash is dropped, and a trailing backslash adds
            // nothing.
            case ESC:
              int idx = i + realPatterns[found].Length;
              if (idx < inputString.Length)
              {
                if (specialEscapes.IndexOf(inputString[idx]) >= 0)
                {
                  result.Append(realPatterns[found] + inputString[idx]);
                  i = idx;
                }
                else if (specialCharacters.IndexOf(inputString[idx]) >= 0)
                {
                  result.Append(realPatterns[found] + inputString[idx]);
                  i = idx;
                }
              }
              break;

            // A lone < at the very end becomes \b\S, so the boundary must be followed by a
            // non-space character.
            case BeginningOfWord:
              result.Append(realPatterns[found]);
              if ((i + regexStrings[found].Length) == inputString.Length)
                result.Append("\\S");
              i += regexStrings[found].Length - 1;
              break;

            case EndOfLine:
              result.Append(realPatterns[found]);
              i += regexStrings[found].Length - 1;
              break;

            // A > at the start of the input is preceded by \S.
            case EndOfWord:
              if (i == 0) result.Append("\\S");
              result.Append(realPatterns[found]);
              i += regexStrings[found].Length - 1;
              break;

            case OpenSequence:
              result.Append(regexStrings[OpenSequence] + "?:"); //capture disabled
              i += regexStrings[found].Length - 1;
              break;

            // Braces become plain capturing parentheses, and tagPosId tracks nesting so unbalanced
            // tags are caught after the loop; "{a}" yields "(a)" with tagExpCount 1.
            case CloseTag:
              result.Append(regexStrings[CloseSequence]);
              tagPosId--;
              break;

            case OpenTag:
              tagExpCount++;
              result.Append(regexStrings[OpenSequence]);
              tagPosId++;
              break;

            // For example, :i becomes the identifier class and \n becomes \r\n.
            default:
              result.Append(realPatterns[found]);
              i += regexStrings[found].Length - 1;
              break;
          }
        }
        else
          result.Append(inputString[i]);
      }
      // Unbalanced braces such as "{a", an empty translation (empty input or a lone backslash) or
      // more than nine tags show an error and throw OperationAbortedException.
      if (tagPosId != 0 || result.Length <= 0 || tagExpCount > MaxTaggedExpressionsCount)
      {
        ServiceManager.Messages.ShowError(null, ErrorsRes.InvalidRegex);
        throw new OperationAbortedException();
      }
      return result.ToString();
    }

    //convert tagged expressions
    public static string MakeReplacePattern(string text, int tagExpCount)
    {
      // Turns \N into ${N} when N is at most tagExpCount and drops both characters otherwise; with
      // tagExpCount 2, "\1-\3" becomes "${1}-". \0 always passes as ${0}, and a backslash before a
      // non-digit is copied.
      StringBuilder newText = new StringBuilder(text.Length);
      for (int i = 0; i < text.Length; i++)
      {
        if (text[i] == '\\' && i + 1 < text.Length && char.IsDigit(text[i + 1]))
        {
          int value = int.Parse(text[++i].ToString(), CultureInfo.CurrentCulture);
          if (value <= tagExpCount)
            newText.Append(string.Format(CultureInfo.CurrentCulture, "${{{0}}}", text[i]));
        }
        else
          newText.Append(text[i]);
      }
      return newText.ToString();
    }

    /// <summary>
    /// Returns the first token in this fixed order that starts the input, or -1. \n is tested
    /// before the bare backslash, so it reads as a line break rather than an escape, and tokens
    /// such as * ? ( are never reported.
    /// </summary>
    static int GetMatchedPattern(string inputString)
    {
      if (inputString.StartsWith(regexStrings[BeginningOfWord]))
        return BeginningOfWord;

      if (inputString.StartsWith(regexStrings[EndOfLine]))
        return EndOfLine;

      if (inputString.StartsWith(regexStrings[EndOfWord]))
        return EndOfWord;

      if (inputString.StartsWith(regexStrings[LineBreak]))
        return PatternBuilder.LineBreak;

      if (inputString.StartsWith(regexStrings[Identifier]))
        return PatternBuilder.Identifier;

      if (inputString.StartsWith(regexStrings[Integer]))
        return PatternBuilder.Integer;

      if (inputString.StartsWith(regexStrings[QuotedString]))
        return PatternBuilder.QuotedString;

      if (inputString.StartsWith(regexStrings[SpaceOrTab]))
        return PatternBuilder.SpaceOrTab;

      if (inputString.StartsWith(regexStrings[ESC]))
        return PatternBuilder.ESC;

      if (inputString.StartsWith(regexStrings[OpenTag]))
        return PatternBuilder.OpenTag;

      if (inputString.StartsWith(regexStrings[CloseTag]))
        return PatternBuilder.CloseTag;

      return -1;
    }

    /// <summary>
    /// Adds \b before the pattern unless it starts with ^, and after it unless it ends with the
    /// end-of-line text emitted for $, so "^ab" becomes "^ab\b".
    /// </summary>
    static string ApplyWholeWordOption(string pattern)
    {
      string result = string.Empty;
      if (!pattern.StartsWith(regexStrings[BeginningOfLine]))
        result = realPatterns[BeginningOfWord];
      result += pattern;
      if (pattern.EndsWith(realPatterns[EndOfLine]))
        return result;
      return result + realPatterns[BeginningOfWord];
    }

    #endregion
  }
}
