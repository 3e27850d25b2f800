using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Devart.Common
{
  /// <summary>
  /// A SELECT statement taken apart (SelectStatement derives from it, with its dialect's tokenizer, conditions and
  /// statement end): DISTINCT or ALL, the select list (names, "*", "t.*" and expressions, with their aliases), the
  /// FROM list (tables, with their aliases and joins), the WHERE and HAVING conditions, GROUP BY and ORDER BY; each
  /// piece keeps where it stands in the text, so that a changed statement is patched in place (BuildQuery).
  /// Keyword and symbol codes are those of the tokenizer's tables (Token.Start).
  /// </summary>
  internal abstract partial class QuoteOptions
  {
    private const int From = 2001, Where = 2002, Order = 2003, By = 2004, Group = 2005, Union = 2006, As = 2007,
      All = 2008, Distinct = 2009, On = 2011, Inner = 2012, Left = 2013, Right = 2014, Outer = 2015, Join = 2016,
      Cross = 2017, Having = 2022, Full = 2023, Using = 2024, Select = 2028;
    private const int Comma = 1004, Dot = 1006, RightParenthesis = 1008, LeftParenthesis = 1009, Semicolon = 1010, Asterisk = 1001;

    private string text;
    private bool parsed;
    private bool distinct;
    private bool all;
    private PartCollection columns;
    private QualifiedNameCollection tables;
    private PartCollection groupBy;
    private PartCollection orderBy;
    private string error;

    protected QuoteOptions(string leftQuote, string rightQuote)
    {
      LeftQuote = leftQuote;
      RightQuote = rightQuote;
      Reset();
    }

    public string LeftQuote { get; private set; }
    public string RightQuote { get; private set; }

    /// <summary>The statement's text.</summary>
    public string Text
    {
      get { return text; }
      set
      {
        text = value;
        parsed = false;
      }
    }

    /// <summary>Whether a statement that cannot be taken apart throws (else Analyze answers false).</summary>
    public bool ThrowOnError { get; set; }

    /// <summary>Why the last Analyze failed (null when it did not).</summary>
    public string Error
    {
      get { return error; }
    }

    public int WhereStart { get; private set; }
    public int WhereEnd { get; private set; }
    public string WhereText { get; private set; }
    public int HavingStart { get; private set; }
    public int HavingEnd { get; private set; }
    public string HavingText { get; private set; }

    public bool IsDistinct() { return distinct; }
    public bool IsAll() { return all; }
    public PartCollection Columns() { return columns; }
    public PartCollection SelectList() { return columns; }
    public QualifiedNameCollection Tables() { return tables; }
    public QualifiedNameCollection FromList() { return tables; }
    public PartCollection GroupBy() { return groupBy; }
    public PartCollection OrderBy() { return orderBy; }
    public string WhereClause() { return WhereText; }

    /// <summary>Whether the pieces still stand in the text they were read from (a change is patched into it).</summary>
    public bool IsTextPreserved()
    {
      return parsed && text != null;
    }

    public virtual void Reset()
    {
      distinct = all = false;
      columns = new PartCollection(this, "SELECT", true);
      tables = new QualifiedNameCollection(this, "FROM");
      groupBy = new PartCollection(this, "GROUP BY", false);
      orderBy = new PartCollection(this, "ORDER BY", false);
      WhereStart = WhereEnd = HavingStart = HavingEnd = -1;
      WhereText = HavingText = null;
      error = null;
      parsed = false;
    }

    protected bool SetError(string message)
    {
      error = message;
      if (ThrowOnError)
        throw new InvalidOperationException(message);
      return false;
    }

    /// <summary>Takes the text apart; false (or an exception, with ThrowOnError) when it is no SELECT this reads.</summary>
    public bool Analyze(object dialect)
    {
      Reset();
      if (string.IsNullOrEmpty(text))
        return SetError("SelectStatement_Empty");
      Tokenizer reader = (Tokenizer)CreateTokenReader();
      Token token = Next(reader);
      if (!IsKeyword(token, Select))
        return SetError("SelectStatement_SelectExpected");
      token = Next(reader);
      if (IsKeyword(token, Distinct))
      {
        distinct = true;
        token = Next(reader);
        if (IsKeyword(token, On))
          token = SkipParentheses(reader, Next(reader));
      }
      else if (IsKeyword(token, All))
      {
        all = true;
        token = Next(reader);
      }
      if (!ReadNames(reader, columns, true, From))
        return false;
      token = Current(reader);
      if (IsKeyword(token, From))
      {
        Next(reader);
        if (!ReadTables(reader))
          return false;
      }
      token = Current(reader);
      if (IsKeyword(token, Where))
      {
        int start = token.End;
        if (!SkipCondition(reader, true))
          return false;
        SetCondition(true, start, Current(reader));
      }
      token = Current(reader);
      if (IsKeyword(token, Group))
      {
        if (!IsKeyword(Next(reader), By))
          return SetError("SelectStatement_ByExpected");
        Next(reader);
        if (!ReadNames(reader, groupBy, false, Having, Order))
          return false;
      }
      token = Current(reader);
      if (IsKeyword(token, Having))
      {
        int start = token.End;
        if (!SkipCondition(reader, false))
          return false;
        SetCondition(false, start, Current(reader));
      }
      token = Current(reader);
      if (IsKeyword(token, Order))
      {
        if (!IsKeyword(Next(reader), By))
          return SetError("SelectStatement_ByExpected");
        Next(reader);
        if (!ReadNames(reader, orderBy, false))
          return false;
      }
      if (!ReadStatementEnd(reader))
        return false;
      foreach (PositionedClause piece in Pieces())
        piece.AcceptChanges();
      parsed = true;
      return true;
    }

    private IEnumerable<PositionedClause> Pieces()
    {
      foreach (PositionedClause piece in columns) yield return piece;
      foreach (PositionedClause piece in tables) yield return piece;
      foreach (PositionedClause piece in groupBy) yield return piece;
      foreach (PositionedClause piece in orderBy) yield return piece;
    }

    private void SetCondition(bool where, int start, Token stop)
    {
      int end = IsEnd(stop) ? text.Length : stop.Origin;
      string condition = text.Substring(start, end - start).Trim();
      if (where)
      {
        WhereStart = start;
        WhereEnd = end - 1;
        WhereText = condition;
      }
      else
      {
        HavingStart = start;
        HavingEnd = end - 1;
        HavingText = condition;
      }
    }

    private static bool IsEnd(Token token)
    {
      return token.Kind == SqlTokenKind.EndOfFile || (token.Kind == SqlTokenKind.Symbol && token.Start == Semicolon);
    }

    private static bool IsKeyword(Token token, int code)
    {
      return token.Kind == SqlTokenKind.Keyword && token.Start == code;
    }

    private static bool IsSymbol(Token token, int code)
    {
      return token.Kind == SqlTokenKind.Symbol && token.Start == code;
    }

    /// <summary>Whether the token ends a list: the end, a keyword that starts a clause, or one of the stops.</summary>
    private bool IsListEnd(Token token, int[] stops)
    {
      if (IsEnd(token) || IsSymbol(token, RightParenthesis))
        return true;
      if (token.Kind != SqlTokenKind.Keyword)
        return false;
      if (Array.IndexOf(stops, token.Start) >= 0)
        return true;
      switch (token.Start)
      {
        case From: case Where: case Group: case Having: case Order: case Union:
          return true;
      }
      return token.Start >= 3000;
    }

    /// <summary>The next token that is no white space or comment (the statement's tokenizer hands those on).</summary>
    private static Token Next(Tokenizer reader)
    {
      Token token = reader.NextToken();
      while (token.Kind == SqlTokenKind.WhiteSpace || token.Kind == SqlTokenKind.Comment)
        token = reader.NextToken();
      return token;
    }

    private static Token Current(Tokenizer reader)
    {
      Token token = reader.CurrentToken();
      return token.Kind == SqlTokenKind.WhiteSpace || token.Kind == SqlTokenKind.Comment ? Next(reader) : token;
    }

    private int lastEnd;

    /// <summary>Reads to the closing parenthesis of the one the token opens; answers the token after it (lastEnd: where it ends).</summary>
    private Token SkipParentheses(Tokenizer reader, Token token)
    {
      int depth = 0;
      do
      {
        if (IsSymbol(token, LeftParenthesis))
          depth++;
        else if (IsSymbol(token, RightParenthesis))
          depth--;
        else if (IsEnd(token))
          return token;
        lastEnd = token.End;
        token = Next(reader);
      }
      while (depth > 0);
      return token;
    }

    private static string Name(Token token)
    {
      return token.ToString();
    }

    /// <summary>Reads a list of names or expressions separated by commas (the select list, GROUP BY, ORDER BY).</summary>
    private bool ReadNames(Tokenizer reader, PartCollection list, bool aliases, params int[] stops)
    {
      Token token = Current(reader);
      while (!IsListEnd(token, stops))
      {
        int start = token.Origin;
        List<string> names = new List<string>();
        bool simple = true;
        int end = token.End;
        int count = 0;
        while (!IsListEnd(token, stops) && !IsSymbol(token, Comma))
        {
          if (aliases && IsKeyword(token, As))
            break;
          bool name = token.Kind == SqlTokenKind.Identifier || token.Kind == SqlTokenKind.Quoted || IsSymbol(token, Asterisk);
          if (count % 2 == 0 ? !name : !IsSymbol(token, Dot))
          {
            if (aliases && count > 0 && count % 2 == 1 && simple && token.Kind == SqlTokenKind.Identifier)
              break;
            simple = false;
          }
          if (count % 2 == 0 && name)
            names.Add(Name(token));
          count++;
          if (IsSymbol(token, LeftParenthesis))
          {
            token = SkipParentheses(reader, token);
            simple = false;
            end = lastEnd;
            continue;
          }
          end = token.End;
          token = Next(reader);
        }
        string alias = string.Empty;
        if (aliases && IsKeyword(token, As))
          token = Next(reader);
        if (aliases && (token.Kind == SqlTokenKind.Identifier || token.Kind == SqlTokenKind.Quoted) && !IsListEnd(token, stops))
        {
          alias = Name(token);
          token = Next(reader);
        }
        NamePart part;
        if (simple && count % 2 == 1 && names.Count <= 4)
        {
          string[] levels = new string[4];
          for (int i = 0; i < 4; i++)
            levels[i] = string.Empty;
          for (int i = 0; i < names.Count; i++)
            levels[4 - names.Count + i] = names[i];
          part = new NamePart(levels[0], levels[1], levels[2], levels[3], alias, null, start, end - 1);
        }
        else
          part = new NamePart(string.Empty, string.Empty, string.Empty, string.Empty, alias, text.Substring(start, end - start).Trim(), start, end - 1);
        list.AddPart(part);
        if (IsSymbol(token, Comma))
          token = Next(reader);
      }
      return true;
    }

    /// <summary>Reads the FROM list: tables with their aliases, joined by commas or JOINs (ON and USING conditions skipped).</summary>
    private bool ReadTables(Tokenizer reader)
    {
      Token token = Current(reader);
      while (!IsListEnd(token, new int[0]))
      {
        if (IsSymbol(token, Comma) || IsJoinWord(token))
        {
          token = Next(reader);
          continue;
        }
        if (IsKeyword(token, On) || IsKeyword(token, Using))
        {
          token = Next(reader);
          while (!IsListEnd(token, new int[0]) && !IsSymbol(token, Comma) && !IsJoinWord(token))
            token = IsSymbol(token, LeftParenthesis) ? SkipParentheses(reader, token) : Next(reader);
          continue;
        }
        SkipOnlyKeyword(reader, false);
        token = Current(reader);
        int start = token.Origin;
        int end = token.End;
        List<string> names = new List<string>();
        string expression = null;
        if (IsSymbol(token, LeftParenthesis))
        {
          token = SkipParentheses(reader, token);
          end = lastEnd;
          expression = text.Substring(start, end - start);
        }
        else
        {
          names.Add(Name(token));
          token = Next(reader);
          while (IsSymbol(token, Dot))
          {
            token = Next(reader);
            names.Add(Name(token));
            end = token.End;
            token = Next(reader);
          }
        }
        string alias = string.Empty;
        if (IsKeyword(token, As))
          token = Next(reader);
        if ((token.Kind == SqlTokenKind.Identifier || token.Kind == SqlTokenKind.Quoted) && !IsListEnd(token, new int[0]))
        {
          alias = Name(token);
          token = Next(reader);
        }
        QualifiedName table = expression != null
          ? new QualifiedName(string.Empty, string.Empty, string.Empty, alias, expression, start, end - 1)
          : new QualifiedName(names.Count > 2 ? names[names.Count - 3] : string.Empty, names.Count > 1 ? names[names.Count - 2] : string.Empty, names[names.Count - 1], alias, null, start, end - 1);
        tables.AddItem(table);
      }
      return true;
    }

    private static bool IsJoinWord(Token token)
    {
      if (token.Kind != SqlTokenKind.Keyword)
        return false;
      switch (token.Start)
      {
        case Inner: case Left: case Right: case Outer: case Join: case Cross: case Full:
          return true;
      }
      return false;
    }

    /// <summary>Skips a keyword that may stand before a table name (the dialect's ONLY); the base has none.</summary>
    protected virtual bool SkipOnlyKeyword(object reader, bool required)
    {
      return true;
    }

    /// <summary>Whether a keyword of the dialect is passed over where a clause could start; the base passes none.</summary>
    protected virtual bool SkipToken(int keyword)
    {
      return false;
    }

    /// <summary>Patches the changed pieces of a list into the text (shift: what the earlier patches added).</summary>
    protected void ReplaceParts(PartList list, StringBuilder query, ref int shift, ref int index, string separator)
    {
      foreach (PositionedClause piece in list.Items())
      {
        if (!piece.IsPositioned())
          continue;
        if (!piece.IsUnchanged())
        {
          string rendered = piece.Render(separator);
          int start = piece.StartIndex + shift;
          int length = piece.EndIndex - piece.StartIndex + 1;
          query.Remove(start, length);
          query.Insert(start, rendered);
          shift += rendered.Length - length;
        }
        index = piece.EndIndex + shift;
      }
    }

    /// <summary>Patches a changed condition (WHERE, HAVING) into the text: replaced, added after index, or removed.</summary>
    protected static void ReplaceClause(int start, int end, string condition, StringBuilder query, ref int shift, ref int index, string keyword)
    {
      if (start < 0)
      {
        if (string.IsNullOrEmpty(condition))
          return;
        string added = " " + keyword + " " + condition;
        query.Insert(index + 1, added);
        shift += added.Length;
        index += added.Length;
        return;
      }
      string replacement = " " + (condition ?? string.Empty);
      int length = end - start + 1;
      query.Remove(start + shift, length);
      query.Insert(start + shift, replacement);
      shift += replacement.Length - length;
      index = end + shift;
    }

    protected abstract bool SkipCondition(object reader, bool whereClause);

    protected abstract bool CanStartClause(int keyword);

    protected abstract bool BuildQuery();

    protected abstract string AliasKeyword();

    protected abstract object CreateTokenReader();

    protected abstract bool ReadStatementEnd(object reader);
  }
}
