using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Devart.Data.MySql
{
  /// <summary>
  /// Splits a routine's parameter list or RETURNS clause into tokens for the command
  /// (MySqlCommand.FetchRoutineParameters): words found in the direction table (IN, OUT, INOUT)
  /// or the type table are keywords with that table's code, other words and quoted names are
  /// identifiers, then numbers and symbols (',' 1004, ')' 1008, '(' 1009); white space and, with
  /// TokenizeOptions.Comments, comments are passed over. Increment reads the next token, which
  /// is then Current; at the end of the text the token is EOF.
  /// </summary>
  internal class SqlTokenizer
  {
    private const int CommaCode = 1004;
    private const int RightParenCode = 1008;
    private const int LeftParenCode = 1009;

    private readonly Hashtable keywords;
    private readonly Hashtable directions;
    private readonly TokenizeOptions options;
    private readonly List<string> openQuotes = new List<string>();
    private readonly List<string> closeQuotes = new List<string>();
    private string decimalSeparator = ".";
    private string text;
    private int position;
    private StatementToken current;

    public SqlTokenizer(string text, Hashtable keywords, Hashtable directions, TokenizeOptions options)
    {
      this.keywords = keywords;
      this.directions = directions;
      this.options = options;
      SetCode(text);
    }

    public StatementToken Current
    {
      get { return current; }
    }

    public Hashtable GetKeywords()
    {
      return keywords;
    }

    /// <summary>Starts again on another text.</summary>
    public void SetCode(string value)
    {
      text = value ?? string.Empty;
      position = 0;
      current = new StatementToken(TokenKind.EOF, null, -1, 0, 0, -1, -1);
    }

    public void SetDecimalSeparator(CultureInfo culture)
    {
      decimalSeparator = culture.NumberFormat.NumberDecimalSeparator;
    }

    /// <summary>A character that both opens and closes a quoted name.</summary>
    public void AddQuoteChar(string quote)
    {
      openQuotes.Add(quote);
      closeQuotes.Add(quote);
    }

    public void AddOpenQuoteChar(string quote)
    {
      openQuotes.Add(quote);
    }

    /// <summary>The closing character of the opening one added last without its own close.</summary>
    public void AddCloseQuoteChar(string quote)
    {
      closeQuotes.Add(quote);
    }

    public StatementToken Increment()
    {
      current = Read();
      return current;
    }

    private bool At(string value)
    {
      return string.CompareOrdinal(text, position, value, 0, value.Length) == 0;
    }

    private void SkipSpaceAndComments()
    {
      while (position < text.Length)
      {
        if (char.IsWhiteSpace(text[position]))
          position++;
        else if ((options & TokenizeOptions.Comments) != 0 && (At("--") || At("#")))
        {
          int end = text.IndexOf('\n', position);
          position = end < 0 ? text.Length : end + 1;
        }
        else if ((options & TokenizeOptions.Comments) != 0 && At("/*"))
        {
          int end = text.IndexOf("*/", position + 2, StringComparison.Ordinal);
          position = end < 0 ? text.Length : end + 2;
        }
        else
          return;
      }
    }

    private StatementToken Read()
    {
      SkipSpaceAndComments();
      int start = position;
      if (position >= text.Length)
        return new StatementToken(TokenKind.EOF, null, -1, start, start, -1, -1);

      char c = text[position];
      if ((options & TokenizeOptions.Quoted) != 0)
      {
        for (int i = 0; i < openQuotes.Count; i++)
        {
          if (!At(openQuotes[i]))
            continue;
          string close = i < closeQuotes.Count ? closeQuotes[i] : openQuotes[i];
          int from = position + openQuotes[i].Length;
          int end = text.IndexOf(close, from, StringComparison.Ordinal);
          if (end < 0)
            end = text.Length;
          position = Math.Min(text.Length, end + close.Length);
          return new StatementToken(TokenKind.Id, text.Substring(from, end - from), -1, start, position, -1, -1);
        }
        if (c == '\'')
        {
          int end = text.IndexOf('\'', position + 1);
          if (end < 0)
            end = text.Length;
          position = Math.Min(text.Length, end + 1);
          return new StatementToken(TokenKind.Id, text.Substring(start + 1, end - start - 1), -1, start, position, -1, -1);
        }
      }

      if (char.IsLetter(c) || c == '_' || c == '$' || c == '@')
      {
        while (position < text.Length && (char.IsLetterOrDigit(text[position]) || text[position] == '_' || text[position] == '$' || text[position] == '@'))
          position++;
        string word = text.Substring(start, position - start);
        string key = word.ToUpperInvariant();
        object code = directions != null ? directions[key] : null;
        if (code == null && keywords != null)
          code = keywords[key];
        if (code != null)
          return new StatementToken(TokenKind.Keyword, word, Convert.ToInt32(code, CultureInfo.InvariantCulture), start, position, -1, -1);
        return new StatementToken(TokenKind.Id, word, -1, start, position, -1, -1);
      }

      if (char.IsDigit(c))
      {
        StringBuilder number = new StringBuilder();
        while (position < text.Length && (char.IsDigit(text[position]) || At(decimalSeparator)))
        {
          if (char.IsDigit(text[position]))
            number.Append(text[position++]);
          else
          {
            number.Append('.');
            position += decimalSeparator.Length;
          }
        }
        return new StatementToken(TokenKind.Number, number.ToString(), -1, start, position, -1, -1);
      }

      int length = 1;
      if ((options & TokenizeOptions.BinaryOperator) != 0 && position + 1 < text.Length)
      {
        string pair = text.Substring(position, 2);
        if (pair == "<=" || pair == ">=" || pair == "<>" || pair == "!=" || pair == ":=")
          length = 2;
      }
      position += length;
      int symbolCode = c == ',' ? CommaCode : c == ')' ? RightParenCode : c == '(' ? LeftParenCode : -1;
      return new StatementToken(TokenKind.Symbol, text.Substring(start, length), symbolCode, start, position, -1, -1);
    }
  }
}
