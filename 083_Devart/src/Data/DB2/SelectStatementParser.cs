/*
 * Parses DB2 SELECT text and regenerates it, plugging DB2-specific behaviour into SqlParserBase.
 * Each static entry point creates a new parser, stores the text in byr and the error flag in r,
 * then runs a(options). TryParse passes raiseErrors false, while Parse passes true and throws if
 * the result is still false. The protected overrides supply the Lexer built from byr and
 * lexerOptions, the end-of-statement check and the scan over a condition clause. h4 writes the
 * rewritten statement back into byr, either by patching it in place or by rebuilding it.
 */
using System;
using System.Data.Common;
using System.Collections;
using System.Text;
using System.Globalization;

using Devart.Data.DB2.Devart.Data.Utilities;
using Devart.Common;

namespace Devart.Data.DB2
{
  internal sealed class SelectStatementParser : SqlParserBase
  {
    private LexerOptions lexerOptions;
    /// <summary>
    /// Starts empty, and h5 takes codes out of it one occurrence at a time. Because the list holds
    /// boxed ints, IndexOf and Remove match them by value.
    /// </summary>
    private ArrayList skippedCodes = new ArrayList((ICollection) new int[0]);

    public SelectStatementParser()
      : base("\"", "\"")
    {
    }

    public static bool TryParse(string text, DbOptions options, out SelectStatementParser parser)
    {
      // Unlike Parse, this entry point adds LexerOptions.c and passes raiseErrors false, so the
      // caller learns of a failure from the returned bool.
      return TryParseCore(text, options, LexerOptions.a | LexerOptions.b | LexerOptions.c | LexerOptions.d | LexerOptions.g, false, out parser);
    }

    private static bool TryParseCore(string text, DbOptions options, LexerOptions lexerOptions, bool raiseErrors, out SelectStatementParser parser)
    {
      // These fields are set before a(options) runs because hz reads byr and lexerOptions when it
      // builds the lexer.
      parser = new SelectStatementParser();
      parser.lexerOptions = lexerOptions;
      parser.byr = text;
      parser.r = raiseErrors;
      return parser.a(options);
    }

    public static SelectStatementParser Parse(string text, DbOptions options)
    {
      return SelectStatementParser.ParseWithOptions(text, options, LexerOptions.a | LexerOptions.b | LexerOptions.d | LexerOptions.g);
    }

    internal static SelectStatementParser ParseWithOptions(string text, DbOptions options, LexerOptions lexerOptions)
    {
      SelectStatementParser parser;
      if (SelectStatementParser.TryParseCore(text, options, lexerOptions, true, out parser))
        return parser;
      // Reached only if parsing with raiseErrors true still returns false.
      throw new InvalidOperationException("Result can not be false");
    }

    protected override object hz()
    {
      Lexer lexer = new Lexer(this.byr, LexerTables.SettingCodes, LexerTables.KeywordCodes, this.lexerOptions);
      // The invariant culture's separator keeps numeric lexing independent of the current thread
      // culture.
      lexer.SetDecimalSeparator(NumberFormatInfo.InvariantInfo.NumberDecimalSeparator);
      return lexer;
    }

    protected override bool h0(object state)
    {
      Lexer lexer = (Lexer) state;

      // A trailing semicolon is optional and is consumed before the end check.
      if ((TokenKind.b == lexer.CurrentToken().Kind) && (lexer.CurrentToken().ToString() == ";"))
        lexer.NextToken();

      // An empty token text is accepted as the end. Any other token must carry one of the listed
      // codes and is consumed; otherwise the result of a with key SelectStatement_EndExpected is
      // returned.
      if (lexer.CurrentToken().ToString() != "")
      {
        switch (lexer.CurrentToken().IntValue)
        {
          case 2022:
          case 2006:
          case 3003:
          case 3005:
          case 3018:
          case 3019:
            lexer.NextToken();
            break;
          default:
            return a("SelectStatement_EndExpected");
        }
      }
      return true;
    }

    protected override bool h1(object state, bool whereClause)
    {
      Lexer lexer = (Lexer) state;
      Token token = lexer.CurrentToken();
      // The scan runs only when the current token is code 2002 (whereClause true) or 2022 (false).
      // Otherwise nothing is consumed and the call returns true.
      if (token.IntValue == (whereClause ? 2002 : 2022))
      {
        bool scanning = true;
        int depth = 0;
        string stopWord = string.Empty;
        token = lexer.NextToken();
        // scanning is never cleared, so the loop ends only through a return: a token of kind j,
        // code 2022 or 3003 at depth zero, a negative depth, or a peeked BY once a stop word is
        // set.
        while (scanning)
        {
          if (token.Kind == TokenKind.j)
          { 
            return true;
          }
          switch (token.Kind)
          {
            case TokenKind.c:
              if (depth == 0)
              {
                switch (token.IntValue)
                {
                  case 2022:
                  case 3003:
                    return true;
                  // Codes 2003 and 2005 at depth zero set the stop word. The scan then ends as
                  // soon as the next token peeks as BY, compared case-insensitively, before that
                  // token is consumed; for example, after 2003 a following "by" stops it.
                  case 2003:
                    stopWord = "BY";
                    break;
                  case 2005:
                    stopWord = "BY";
                    break;
                }
              }
              break;
            case TokenKind.b:
              // Code 1009 adds one level and 1008 removes one, and keywords inside nested levels
              // never end the scan. For example, depth goes 0, 1, 0, while a 1008 at depth 0 would
              // make it -1 and fail.
              if (token.IntValue == 1009) 
              {
                depth = depth + 1;
              }
              else if (token.IntValue == 1008)
              {
                depth = depth - 1;
                if (depth < 0)
                {
                  return a("Error occurred while parsing condition: invalid parentheses count.");
                }
              }
              break;
          }
          if ((stopWord.Length != 0) && (lexer.PeekToken().Value is string) && (string.Compare(stopWord, (string) lexer.PeekToken().Value, true) == 0))
          {
            return true;
          }
          token = lexer.NextToken();
        }
      }
      return true;
    }

    protected override bool h2(int code)
    {
      // Every code except 3003 yields true.
      return code != 3003;
    }

    protected override bool h3(object state, bool flag)
    {
      Lexer lexer = (Lexer) state;

      Token next = lexer.PeekToken();
      // A following ONLY, compared in upper case, is consumed before the base handling runs.
      if (next.Value.ToString().ToUpper() == "ONLY")
        lexer.NextToken();

      return base.h3(state, flag);
    }

    /// <summary>
    /// Rebuilds the statement in the fixed order SELECT, DISTINCT, ALL, items, FROM, WHERE, GROUP
    /// BY, HAVING, ORDER BY. Each list is comma-joined, and the last comma is trimmed with Remove.
    /// </summary>
    private void BuildText()
    {
      StringBuilder text = new StringBuilder();
      text.Append("SELECT ");
      if (this.j())
        text.Append(" DISTINCT ");
      if (this.k())
        text.Append(" ALL ");
      foreach (SelectItem item in this.d())
        text.Append(item.jj(this.h7()) + ",");
      text.Remove(text.Length - 1, 1);
      text.Append(" FROM ");
      foreach (QualifiedName source in this.e())
        text.Append(source.ToString() + ",");
      text.Remove(text.Length - 1, 1);
      if (this.f() != null && this.f().Length != 0)
        text.Append(" WHERE " + this.f());
      if (this.h().Count > 0)
      {
        text.Append(" GROUP BY ");
        foreach (SelectItem groupItem in this.h())
          text.Append(groupItem.jj((string) null) + ",");
        text.Remove(text.Length - 1, 1);
      }
      // byt is appended as the HAVING text only when it renders as non-empty.
      if (byt != null && byt.ToString().Length != 0)
        text.Append(" HAVING " + byt);
      if (this.g().Count > 0)
      {
        text.Append(" ORDER BY ");
        foreach (SelectItem orderItem in this.g())
          text.Append(orderItem.jj((string) null) + ",");
        text.Remove(text.Length - 1, 1);
      }
      this.byr = text.ToString();
    }

    private void UpdateText()
    {
      StringBuilder text = new StringBuilder(this.byr);
      int start = 0;
      int end = 0;
      // start and end are passed by reference through each call in clause order. Select items use
      // the h7 separator and sources use a space.
      this.b(this.d().a(), text, ref start, ref end, this.h7());
      this.b(this.e().a(), text, ref start, ref end, " ");
      SqlParserBase.a(byu, byv, bys, text, ref start, ref end, "WHERE");
      this.b(this.h().a(), text, ref start, ref end, (string) null);
      SqlParserBase.a(byw, byx, byt, text, ref start, ref end, "HAVING");
      this.b(this.g().a(), text, ref start, ref end, (string) null);
      this.byr = text.ToString();
    }

    protected override bool h4()
    {
      // The existing text is patched in place when this condition holds; otherwise the whole
      // statement is regenerated, dropping any clause BuildText does not emit.
      if (this.d().a().b().l())
      {
        this.UpdateText();
      }
      else
      {
        this.BuildText();
      }
      return true;
    }

    protected override bool h5(int code)
    {
      // A code found in skippedCodes is accepted once: one occurrence is removed and true is
      // returned without calling the base.
      if (this.skippedCodes.IndexOf(code) != -1)
      {
        this.skippedCodes.Remove(code);
        return true;
      }
      return base.h5(code);
    }

    public override void h6()
    {
      base.h6();
    }

    protected override string h7()
    {
      // Alias separator used for select items in both BuildText and UpdateText.
      return " AS ";
    }
  }
}
