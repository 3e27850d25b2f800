/*
 * Turns text into one LexemsString per line for comparison. Parse reads lines with LineReader and
 * lower-cases each one when IgnoreCase is set. By the SymbolComparison option it then either makes
 * one lexem per character (ByLine and Semantically) or groups runs of letters, digits and
 * underscores into single word lexems (ByWords). Options are created once, on first use, through
 * the overridable CreateOptions.
 */
using System;
using System.Collections.Generic;
using Devart.Shell.Utils;

namespace Devart.Shell.TextCompare
{
  public class TextLexicalParser : ILexicalParser
  {
    #region Fields
    private ILexicalParserOptions options;
    #endregion

    /// <summary>
    /// Called once, by the Options getter. An override must return TextLexicalParserOptions, or
    /// every parse method throws InvalidOperationException.
    /// </summary>
    protected virtual ILexicalParserOptions CreateOptions()
    {
      return new TextLexicalParserOptions();
    }

    protected void ParseStringByWords(string text, IList<LexemItem> lexems, LexemType lexemType)
    {
      TextLexicalParserOptions localOptions = Options as TextLexicalParserOptions;
      if (localOptions == null)
        throw new InvalidOperationException("Options should conform to TextLexicalParserOptions.");

      // startInx marks the start of the pending word, or -1 when no word is open. A word is
      // emitted when a non-word character ends it, or after the loop. Example: "ab_1+c" gives
      // "ab_1", '+', "c".
      int startInx = -1;
      for (var i = 0; i < text.Length; i++)
      {
        if (char.IsLetterOrDigit(text[i]) || text[i] == '_')
        {
          if (startInx == -1)
            startInx = i;
        }
        else
        {
          if (startInx != -1)
          {
            lexems.Add(new LexemItem(text.Substring(startInx, i - startInx), lexemType));
            startInx = -1;
          }
          // A '\0' character produces no lexem, except that Eof is added when the list is still
          // empty. The list may come from the caller, so this checks its total count.
          if (text[i] != '\0')
            lexems.Add(CharToLexem(text[i], localOptions, lexemType));
          else if (lexems.Count == 0)
            lexems.Add(LexemItem.Eof);
        }
      }
      if (startInx != -1)
      {
        lexems.Add(new LexemItem(text.Substring(startInx), lexemType));
      }
    }

    private LexemsString ParseString(string text)
    {
      List<LexemItem> lexems = new List<LexemItem>();

      TextLexicalParserOptions localOptions = Options as TextLexicalParserOptions;
      if (localOptions == null)
        throw new InvalidOperationException("Options should conform to TextLexicalParserOptions.");

      for (var i = 0; i < text.Length; i++)
      {
        if (text[i] != '\0')
          lexems.Add(this.CharToLexem(text[i], localOptions, LexemType.Word));
        else if (lexems.Count == 0)
          lexems.Add(LexemItem.Eof);
      }

      return new LexemsString(lexems.ToArray());
    }

    private LexemsString SplitByWords(string text)
    {
      List<LexemItem> lexems = new List<LexemItem>();
      ParseStringByWords(text, lexems, LexemType.Chars);

      return new LexemsString(lexems.ToArray());
    }

    private LexemItem CharToLexem(char dt, TextLexicalParserOptions parsingOptions, LexemType type)
    {
      // Whitespace becomes an Ignore lexem only when IgnoreSpaces is set; otherwise it keeps the
      // given type.
      return new LexemItem(dt,
        (parsingOptions.IgnoreSpaces && char.IsWhiteSpace(dt)) ? LexemType.Ignore : type);
    }

    #region Implementation of ILexicalParser

    public ILexicalParserOptions Options
    {
      get 
      {
        if (options == null)
          options = CreateOptions();
        return options; 
      }
    }

    public virtual List<LexemsString> Parse(string text)
    {
      TextLexicalParserOptions localOptions = Options as TextLexicalParserOptions;
      if (localOptions == null)
        throw new InvalidOperationException("Options should conform to TextLexicalParserOptions.");

      List<LexemsString> result = new List<LexemsString>();

      LineReader lineReader = new LineReader(text);
      string s;
      while ((s = lineReader.ReadLine()) != null)
      {
        if (localOptions.IgnoreCase)
          s = s.ToLowerInvariant();
        switch (localOptions.SymbolComparison)
        {
          case SymbolComparisonType.ByLine:
          case SymbolComparisonType.Semantically:
            result.Add(ParseString(s));
            break;
          case SymbolComparisonType.ByWords:
            result.Add(SplitByWords(s));
            break;
        }
      }

      return result;
    }
    #endregion
  }
}
