using System;

namespace Devart.SytaTor.Utils
{
  /// <summary>
  /// Walks the words of a SQL statement (strings, quoted and bracketed names and comments skipped) and hands each
  /// to an analyzer, which asks through its checker whether the word is a given one and says whether to go on.
  /// </summary>
  public static class LexicStatementAnalyzer
  {
    /// <summary>Whether the current word is <c>word</c> (any case), <c>lower</c> and <c>upper</c> being its first letter.</summary>
    public delegate bool LexemChecker(char lower, char upper, string word);

    /// <summary>Looks at the current word through the checker; false stops the walk.</summary>
    public delegate bool LexemAnalyzer(LexemChecker checker);

    public static void AnalyzeStatement(string source, LexemAnalyzer analyzer)
    {
      source = source ?? string.Empty;
      int i = 0, n = source.Length;
      while (i < n)
      {
        char c = source[i];
        if (c == '\'' || c == '"' || c == '[')
        {
          char close = c == '[' ? ']' : c;
          i++;
          while (i < n && !(source[i] == close && (i + 1 >= n || source[i + 1] != close)))
            i += source[i] == close ? 2 : 1;
          i++;
        }
        else if (c == '-' && i + 1 < n && source[i + 1] == '-')
        {
          while (i < n && source[i] != '\n')
            i++;
        }
        else if (c == '/' && i + 1 < n && source[i + 1] == '*')
        {
          int end = source.IndexOf("*/", i + 2, StringComparison.Ordinal);
          i = end < 0 ? n : end + 2;
        }
        else if (char.IsLetter(c) || c == '_' || c == '@' || c == '#')
        {
          int start = i;
          while (i < n && (char.IsLetterOrDigit(source[i]) || source[i] == '_' || source[i] == '@' || source[i] == '#' || source[i] == '$'))
            i++;
          int length = i - start;
          LexemChecker checker = (lower, upper, word) =>
            (source[start] == lower || source[start] == upper) && word.Length == length
            && string.Compare(source, start, word, 0, length, StringComparison.OrdinalIgnoreCase) == 0;
          if (!analyzer(checker))
            return;
        }
        else
          i++;
      }
    }
  }
}
