/*
 * Splits text into lines and turns each line into one LexemsString, holding either one lexem per
 * character or one lexem per word, with each separator as its own single-character lexem. Parse
 * drives the work: it reads lines through LineReader, lowercases them when IgnoreCase is set, and
 * picks the character or word path from SymbolComparison. Options are created lazily by the
 * overridable CreateOptions and must be a TextLexicalParserOptions, or each parsing method throws
 * InvalidOperationException.
 */
using System.Collections.Generic;

using Devart.Shell;

#pragma warning disable 0618
namespace Devart.SytaTor.TextComparer
{
  public class TextLexicalParser : ILexicalParser
  {
    private ILexicalParserOptions fOptions;
    protected virtual ILexicalParserOptions CreateOptions()
    {
      return new TextLexicalParserOptions();
    }

    /// <summary>
    /// A word is a run of letters, digits or underscores, and any other character ends the pending
    /// word and becomes a lexem of its own, so "ab+c" gives "ab", '+', "c".
    /// </summary>
    protected void ParseStringByWords(string text, IList<LexemItem> lexems, LexemType lexemType)
    {
      TextLexicalParserOptions fOpts = Options as TextLexicalParserOptions;
      if (fOpts == null)
        throw new System.InvalidOperationException("Options should conform to TextLexicalParserOptions.");

      int startWord = -1;
      for (int i = 0; i < text.Length; i++)
      {
        if (char.IsLetterOrDigit(text[i]) || text[i] == '_')
        {
          if (startWord == -1)
            startWord = i;
        }
        else
        {
          if (startWord != -1)
          {
            AddLexemsSafely(lexems, text.Substring(startWord, i - startWord), lexemType);
            startWord = -1;
          }

          // A '\0' character yields no lexem of its own; it adds Eof only while the list is still
          // empty.
          if (text[i] != 0)
            lexems.Add(GetLexemItem(text[i], fOpts, lexemType));
          else if (lexems.Count == 0) // I.e. an empty string, add an end-of-file lexem.
            lexems.Add(LexemItem.Eof);
        }
      }

      // A word that runs to the end of the line has no separator after it, so it is flushed here.
      if (startWord != -1)
      {
        AddLexemsSafely(lexems, text.Substring(startWord), lexemType);
        startWord = -1;
      }
    }

    /// <summary>
    /// Splits a word into pieces of at most 65535 characters, so a 140000-character word becomes
    /// lexems of 65535, 65535 and 8930, while a word of exactly 65535 stays whole.
    /// </summary>
    protected void AddLexemsSafely(IList<LexemItem> lexems, string word, LexemType lexemType)
    {
      int currentOffset = 0;
      while (word.Length > currentOffset + 65535)
      {
        lexems.Add(new LexemItem(word.Substring(currentOffset, 65535), lexemType));
        currentOffset += 65535;
      }

      if (currentOffset > 0)
        word = word.Substring(currentOffset, word.Length - currentOffset); // last block
      lexems.Add(new LexemItem(word, lexemType));

    }

    private LexemsString ParseCharByChar(string text)
    {
      TextLexicalParserOptions fOpts = Options as TextLexicalParserOptions;
      if (fOpts == null)
        throw new System.InvalidOperationException("Options should conform to TextLexicalParserOptions.");

      List<LexemItem> ar = new List<LexemItem>();
      for (int i = 0; i < text.Length; i++)
      {
        if (text[i] != 0)
          ar.Add(GetLexemItem(text[i], fOpts, LexemType.Chars));
        else if (ar.Count == 0) // I.e. an empty string, add an end-of-file lexem.
          ar.Add(LexemItem.Eof);
      }

      return new LexemsString(ar.ToArray());
    }

    private LexemsString ParseStringByWords(string text)
    {
      List<LexemItem> ar = new List<LexemItem>();
      ParseStringByWords(text, ar, LexemType.Chars);
      return new LexemsString(ar.ToArray());
    }

    private LexemItem GetLexemItem(char ch, TextLexicalParserOptions option, LexemType lexemType)
    {
      // Whitespace gets the Ignore type only when IgnoreSpaces is on; every other character keeps
      // the type passed in.
      return new LexemItem(ch, (option.IgnoreSpaces && char.IsWhiteSpace(ch)) ? LexemType.Ignore : lexemType);
    }

    public ILexicalParserOptions Options
    {
      get
      {
        // Built on first access, so a subclass's CreateOptions decides the options type.
        if (fOptions == null)
          fOptions = CreateOptions();
        return fOptions;
      }
    }

    public virtual List<LexemsString> Parse(string text)
    {
      TextLexicalParserOptions fOpts = Options as TextLexicalParserOptions;
      if (fOpts == null)
        throw new System.InvalidOperationException("Options should conform to TextLexicalParserOptions.");

      List<LexemsString> list = new List<LexemsString>();

      LineReader rd = new LineReader(text);
      string strLine = null;
      do
      {
        strLine = rd.ReadLine();
        if (strLine == null)
          break;

        if (fOpts.IgnoreCase)
          strLine = strLine.ToLowerInvariant();

        // A SymbolComparison that is neither Char nor Word adds nothing for this line.
        switch (fOpts.SymbolComparison)
        {
          case SymbolComparisonType.Char:
            list.Add(ParseCharByChar(strLine));
            break;
          case SymbolComparisonType.Word:
            list.Add(ParseStringByWords(strLine));
            break;
        }
      }
      while (true);
      return list;
    }
  }
}
