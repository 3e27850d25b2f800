using System;
using System.Collections;
using System.Text;

namespace Devart.Common
{
  /// <summary>
  /// Base of an editable SELECT statement under the obfuscated names that SQLite's
  /// SelectStatement2 uses (101's PostgreSQL SelectStatement derives from the same base under
  /// readable names: Text, ThrowOnError, Analyze, CreateTokenReader, ReadStatementEnd,
  /// SkipCondition, CanStartClause, BuildQuery, SkipToken, AliasKeyword, SetError, Columns, Tables,
  /// WhereClause, GroupBy, OrderBy, ReplaceParts, ReplaceClause).
  /// a(options) parses dqi: the select list (f()), the FROM list (g()), WHERE (dql..dqm, text dqj =
  /// h()), GROUP BY (j()), HAVING (dqn..dqo, text dqk) and ORDER BY (i()), each part with its
  /// position in the text; the derived class reads the statement's end (bke) and skips the
  /// conditions (bkf) with its own lexer (bkd), and rewrites the text from the parts (bkh).
  /// ToString() answers the rewritten text.
  /// </summary>
  internal abstract class cu
  {
    private readonly string quotePrefix;
    private readonly string quoteSuffix;

    /// <summary>The statement text.</summary>
    internal string dqi;

    /// <summary>Strict parse: a parse error throws instead of making a(options) answer false.</summary>
    internal bool r;

    private readonly IdentifierCollection columns;
    private readonly ObjectNameCollection tables;
    private readonly IdentifierCollection groupBy;
    private readonly IdentifierCollection orderBy;
    private readonly SelectEnd selectEnd = new SelectEnd();
        private bool distinct;
    
    /// <summary>WHERE clause: first and last (inclusive) offset of "WHERE condition", -1 when absent.</summary>
    protected int dql = -1;
    protected int dqm = -1;
    /// <summary>WHERE condition text.</summary>
    protected string dqj;

    /// <summary>HAVING clause: first and last (inclusive) offset of "HAVING condition", -1 when absent.</summary>
    protected int dqn = -1;
    protected int dqo = -1;
    /// <summary>HAVING condition text.</summary>
    protected string dqk;

    protected cu(string quotePrefix, string quoteSuffix)
    {
      this.quotePrefix = quotePrefix;
      this.quoteSuffix = quoteSuffix;
      columns = new IdentifierCollection(this, string.Empty, false);
      tables = new ObjectNameCollection(this, "FROM");
      groupBy = new IdentifierCollection(this, "GROUP BY", false);
      orderBy = new IdentifierCollection(this, "ORDER BY", false);
    }

    #region Overridables

    /// <summary>The lexer that reads dqi (a Devart.Common.Lexer).</summary>
    protected abstract object bkd();

    /// <summary>Reads what may follow the statement's last clause; false (or a throw) on anything else.</summary>
    protected abstract bool bke(object state);

    /// <summary>Skips a WHERE (isWhere) or HAVING condition, stopping at the keyword that ends it.</summary>
    protected abstract bool bkf(object state, bool isWhere);

    /// <summary>Whether the keyword may stand inside a list; false ends the list.</summary>
    protected virtual bool bkg(int keyword)
    {
      return true;
    }

    /// <summary>Rewrites dqi from the parts.</summary>
    protected abstract bool bkh();

    /// <summary>Takes a token after SELECT as a modifier (ALL/DISTINCT); true consumes it.</summary>
    protected virtual bool bki(object token)
    {
      return false;
    }

    /// <summary>Whether an otherwise unknown keyword ends the current list.</summary>
    protected virtual bool bkj(int keyword)
    {
      return false;
    }

    /// <summary>Forgets the parsed parts (the text stays).</summary>
    public virtual void bkk()
    {
      distinct = false;
      dql = dqm = dqn = dqo = -1;
      dqj = dqk = null;
      columns.InnerListClear();
      tables.InnerListClear();
      groupBy.InnerListClear();
      orderBy.InnerListClear();
      foreach (TextSpan span in new TextSpan[] { columns.a().b(), tables.a().b(), groupBy.a().b(), orderBy.a().b() })
      {
        span.Start = span.End = -1;
        span.i();
      }
    }

    /// <summary>What stands between a select-list item and its alias.</summary>
    protected virtual string bkl()
    {
      return " ";
    }

    #endregion

    #region Parts

    internal string p()
    {
      return quotePrefix;
    }

    internal string o()
    {
      return quoteSuffix;
    }

    public IdentifierCollection f()
    {
      return columns;
    }

    public ObjectNameCollection g()
    {
      return tables;
    }

    public string h()
    {
      return dqj;
    }

    public IdentifierCollection i()
    {
      return orderBy;
    }

    public IdentifierCollection j()
    {
      return groupBy;
    }

    /// <summary>Where the text after the SELECT keyword begins.</summary>
    internal SelectEnd n()
    {
      return selectEnd;
    }

    protected void a(bool value)
    {
      distinct = value;
    }

    /// <summary>The distinct tables of the FROM list, in their order.</summary>
    public TableMap GetTableHashtable()
    {
      TableMap map = new TableMap();
      foreach (ObjectName2 table in tables)
      {
        if (table.Expression != null)
          continue;
        map.Add(Unquote(table.Schema), Unquote(table.Name));
      }
      return map;
    }

    public override string ToString()
    {
      if (dqi == null)
        return string.Empty;
      bkh();
      return dqi;
    }

    #endregion

    #region Parsing

    /// <summary>Reports a parse error: throws in strict mode, else answers false.</summary>
    protected bool a(string message)
    {
      if (r)
        throw new InvalidOperationException(Messages.GetString(message));
      return false;
    }

    /// <summary>Parses dqi into the parts.</summary>
    internal bool a(ConnectionOptions options)
    {
      bkk();

      object state = bkd();
      Lexer lexer = (Lexer)state;
      TokenInfo token = lexer.NextToken();
      if (token.Category != TokenType.Keyword || token.Line != SqlTokens.Select)
        return a("SelectStatement_SelectExpected");
      selectEnd.e = token.LastIndex;

      token = lexer.NextToken();
      while (token.Category != TokenType.EndOfFile && bki(token))
        token = lexer.NextToken();
      if (token.Category == TokenType.Keyword && (token.Line == SqlTokens.All || token.Line == SqlTokens.Distinct))
      {
        distinct = token.Line == SqlTokens.Distinct;
        token = lexer.NextToken();
      }

      if (!ReadList(lexer, columns, true))
        return false;
      token = lexer.GetCurrentToken();
      if (token.Category == TokenType.Keyword && token.Line == SqlTokens.From)
      {
        lexer.NextToken();
        if (!ReadTables(lexer))
          return false;
      }

      token = lexer.GetCurrentToken();
      if (IsKeyword(token, SqlTokens.Where))
      {
        int start = token.EndColumn;
        if (!bkf(state, true))
          return false;
        SetClause(lexer, start, true);
      }

      token = lexer.GetCurrentToken();
      if (IsKeyword(token, SqlTokens.Group) && IsKeyword(lexer.PeekToken(), SqlTokens.By))
      {
        lexer.NextToken();
        lexer.NextToken();
        if (!ReadList(lexer, groupBy, false))
          return false;
      }

      token = lexer.GetCurrentToken();
      if (IsKeyword(token, SqlTokens.Having))
      {
        int start = token.EndColumn;
        if (!bkf(state, false))
          return false;
        SetClause(lexer, start, false);
      }

      token = lexer.GetCurrentToken();
      if (IsKeyword(token, SqlTokens.Order) && IsKeyword(lexer.PeekToken(), SqlTokens.By))
      {
        lexer.NextToken();
        lexer.NextToken();
        if (!ReadList(lexer, orderBy, false))
          return false;
      }

      return bke(state);
    }

    private static bool IsKeyword(TokenInfo token, int keyword)
    {
      return token.Category == TokenType.Keyword && token.Line == keyword;
    }

    /// <summary>Whether the token ends a list at parenthesis depth zero.</summary>
    private bool EndsList(TokenInfo token)
    {
      if (token.Category == TokenType.EndOfFile)
        return true;
      if (token.Category == TokenType.Operator && token.Line == SqlTokens.Semicolon)
        return true;
      if (token.Category != TokenType.Keyword)
        return false;
      switch (token.Line)
      {
        case SqlTokens.From:
        case SqlTokens.Where:
        case SqlTokens.Group:
        case SqlTokens.Order:
        case SqlTokens.Having:
        case SqlTokens.Union:
          return true;
      }
      return !bkg(token.Line) || bkj(token.Line);
    }

    /// <summary>Records a WHERE/HAVING clause that runs from start to the token before the current one.</summary>
    private void SetClause(Lexer lexer, int start, bool isWhere)
    {
      TokenInfo end = lexer.GetCurrentToken();
      int stop = end.Category == TokenType.EndOfFile ? dqi.Length : end.EndColumn;
      string clause = dqi.Substring(start, stop - start).TrimEnd();
      int last = start + clause.Length - 1;
      string keyword = isWhere ? "WHERE" : "HAVING";
      string condition = clause.Length > keyword.Length ? clause.Substring(keyword.Length).Trim() : string.Empty;
      if (isWhere)
      {
        dql = start;
        dqm = last;
        dqj = condition;
      }
      else
      {
        dqn = start;
        dqo = last;
        dqk = condition;
      }
    }

    /// <summary>Reads comma-separated items up to the keyword that ends the list; the current token is then that keyword.</summary>
    private bool ReadList(Lexer lexer, IdentifierCollection list, bool aliases)
    {
      ArrayList item = new ArrayList();
      int depth = 0;
      TokenInfo token = lexer.GetCurrentToken();
      while (true)
      {
        if (depth == 0 && (EndsList(token) || (token.Category == TokenType.Operator && token.Line == SqlTokens.Comma)))
        {
          if (item.Count > 0)
          {
            SqlIdentifier added = list.AppendItem(MakeItem(item, aliases)) >= 0 ? list[list.Count - 1] : null;
            Cover(list.a().b(), added);
          }
          else if (!EndsList(token) || list.Count > 0)
            return a("SelectStatement_ListItemExpected");
          item.Clear();
          if (EndsList(token))
            return true;
        }
        else
        {
          if (token.Category == TokenType.Operator && token.Line == SqlTokens.OpenParen)
            depth++;
          else if (token.Category == TokenType.Operator && token.Line == SqlTokens.CloseParen)
          {
            if (depth == 0)
              return a("Error occurred while parsing condition: invalid parentheses count.");
            depth--;
          }
          else if (token.Category == TokenType.EndOfFile)
            return a("Error occurred while parsing condition: invalid parentheses count.");
          item.Add(token);
        }
        token = lexer.NextToken();
      }
    }

    /// <summary>
    /// Reads the FROM list: table references separated by commas or joins; ON/USING conditions are
    /// skipped. The current token is then the keyword that ends the list.
    /// </summary>
    private bool ReadTables(Lexer lexer)
    {
      ArrayList item = new ArrayList();
      int depth = 0;
      bool inCondition = false;
      TokenInfo token = lexer.GetCurrentToken();
      while (true)
      {
        bool separator = depth == 0 && (EndsList(token) || (token.Category == TokenType.Operator && token.Line == SqlTokens.Comma) || IsJoinWord(token));
        if (separator)
        {
          if (item.Count > 0)
            Cover(tables.a().b(), tables[tables.AppendItem(MakeTable(item))]);
          item.Clear();
          inCondition = false;
          if (EndsList(token))
            return true;
        }
        else if (depth == 0 && (IsKeyword(token, SqlTokens.On) || IsKeyword(token, SqlTokens.Using)))
        {
          if (item.Count > 0)
            Cover(tables.a().b(), tables[tables.AppendItem(MakeTable(item))]);
          item.Clear();
          inCondition = true;
        }
        else
        {
          if (token.Category == TokenType.Operator && token.Line == SqlTokens.OpenParen)
            depth++;
          else if (token.Category == TokenType.Operator && token.Line == SqlTokens.CloseParen)
          {
            if (depth == 0)
              return a("Error occurred while parsing condition: invalid parentheses count.");
            depth--;
          }
          else if (token.Category == TokenType.EndOfFile)
            return a("Error occurred while parsing condition: invalid parentheses count.");
          if (!inCondition)
            item.Add(token);
        }
        token = lexer.NextToken();
      }
    }

    /// <summary>Widens a list's span (its place in the text) to cover an item.</summary>
    private static void Cover(TextSpan list, TextSpan item)
    {
      if (item == null || !item.HasStart())
        return;
      if (!list.HasStart() || item.Start < list.Start)
        list.Start = item.Start;
      if (item.End > list.End)
        list.End = item.End;
    }

    private static bool IsJoinWord(TokenInfo token)
    {
      if (token.Category == TokenType.Keyword)
      {
        switch (token.Line)
        {
          case SqlTokens.Inner:
          case SqlTokens.Left:
          case SqlTokens.Right:
          case SqlTokens.Outer:
          case SqlTokens.Join:
          case SqlTokens.Cross:
          case SqlTokens.Full:
            return true;
        }
        return false;
      }
      return token.Category == TokenType.Identifier && string.Compare(token.ToString(), "NATURAL", true, System.Globalization.CultureInfo.InvariantCulture) == 0;
    }

    /// <summary>
    /// Splits the tokens of an item into a dotted name (up to four parts) or an expression, and an
    /// alias: the last word after AS, or a last identifier that follows a name or a closing parenthesis.
    /// </summary>
    private void Split(ArrayList tokens, bool aliases, out string[] parts, out string expression, out string alias, out int start, out int end)
    {
      TokenInfo first = (TokenInfo)tokens[0];
      TokenInfo last = (TokenInfo)tokens[tokens.Count - 1];
      start = first.EndColumn;
      end = last.LastIndex - 1;
      alias = string.Empty;
      int count = tokens.Count;
      if (aliases && count >= 2 && last.Category == TokenType.Identifier)
      {
        TokenInfo before = (TokenInfo)tokens[count - 2];
        if (IsKeyword(before, SqlTokens.As))
        {
          alias = last.ToString();
          count -= 2;
        }
        else if (before.Category == TokenType.Identifier || (before.Category == TokenType.Operator && before.Line == SqlTokens.CloseParen)
          || before.Category == TokenType.Number || before.Category == TokenType.String)
        {
          alias = last.ToString();
          count -= 1;
        }
      }
      parts = null;
      expression = null;
      if (count <= 0)
      {
        expression = string.Empty;
        return;
      }
      // name, name.name, ... : identifiers (or *) separated by periods
      ArrayList names = new ArrayList();
      bool dotted = count % 2 == 1 && count <= 7;
      for (int index = 0; dotted && index < count; index++)
      {
        TokenInfo token = (TokenInfo)tokens[index];
        if (index % 2 == 1)
          dotted = token.Category == TokenType.Operator && token.Line == SqlTokens.Period;
        else if (token.Category == TokenType.Identifier || (token.Category == TokenType.Operator && token.Line == SqlTokens.Asterisk))
          names.Add(token.ToString());
        else
          dotted = false;
      }
      if (dotted)
      {
        parts = (string[])names.ToArray(typeof(string));
        return;
      }
      TokenInfo lastOfExpression = (TokenInfo)tokens[count - 1];
      expression = dqi.Substring(start, lastOfExpression.LastIndex - start);
    }

    private SqlIdentifier MakeItem(ArrayList tokens, bool aliases)
    {
      string[] parts;
      string expression;
      string alias;
      int start;
      int end;
      Split(tokens, aliases, out parts, out expression, out alias, out start, out end);
      if (parts == null)
        return new SqlIdentifier(null, null, null, null, alias, expression, start, end);
      string[] four = new string[4];
      for (int index = 0; index < 4; index++)
        four[index] = string.Empty;
      Array.Copy(parts, 0, four, 4 - parts.Length, parts.Length);
      return new SqlIdentifier(four[0], four[1], four[2], four[3], alias, null, start, end);
    }

    private ObjectName2 MakeTable(ArrayList tokens)
    {
      string[] parts;
      string expression;
      string alias;
      int start;
      int end;
      Split(tokens, true, out parts, out expression, out alias, out start, out end);
      if (parts == null || parts.Length > 3)
      {
        if (expression == null)
          expression = dqi.Substring(start, end - start + 1);
        return new ObjectName2(null, null, null, alias, expression, start, end);
      }
      string[] three = new string[3];
      for (int index = 0; index < 3; index++)
        three[index] = string.Empty;
      Array.Copy(parts, 0, three, 3 - parts.Length, parts.Length);
      return new ObjectName2(three[0], three[1], three[2], alias, null, start, end);
    }

    private string Unquote(string name)
    {
      if (string.IsNullOrEmpty(name))
        return name;
      if (!string.IsNullOrEmpty(quotePrefix) && !string.IsNullOrEmpty(quoteSuffix) && name.Length >= quotePrefix.Length + quoteSuffix.Length
        && name.StartsWith(quotePrefix, StringComparison.Ordinal) && name.EndsWith(quoteSuffix, StringComparison.Ordinal))
      {
        string inner = name.Substring(quotePrefix.Length, name.Length - quotePrefix.Length - quoteSuffix.Length);
        return inner.Replace(quoteSuffix + quoteSuffix, quoteSuffix);
      }
      if (name.Length >= 2 && ((name[0] == '[' && name[name.Length - 1] == ']') || (name[0] == '`' && name[name.Length - 1] == '`')))
        return name.Substring(1, name.Length - 2);
      return name;
    }

    #endregion

    #region Rewriting

    /// <summary>
    /// Patches the text of one list in place: removes the gaps that removed items left, replaces
    /// the items that changed, and appends new items after the last one (with the list's keyword
    /// when the list had none). shift is how far positions of the original text have moved;
    /// index is where the previous part ended. Items and gaps take their new positions.
    /// </summary>
    protected void b(cp items, StringBuilder builder, ref int shift, ref int index, string separator)
    {
      IList list = items.Items;
      IList gaps = items.c();
      ArrayList positioned = new ArrayList();
      foreach (TextSpan gap in gaps)
        positioned.Add(gap);
      foreach (TextSpan item in list)
        if (item.HasStart())
          positioned.Add(item);
      positioned.Sort(new SpanOrder());

      bool any = false;
      foreach (TextSpan span in positioned)
      {
        int at = span.Start + shift;
        bool isGap = false;
        foreach (object gap in gaps)
          isGap |= ReferenceEquals(gap, span);
        if (isGap)
        {
          int length = Math.Min(span.End - span.Start, builder.Length - at);
          if (at >= 0 && length > 0)
          {
            builder.Remove(at, length);
            shift -= length;
          }
          index = at;
          continue;
        }
        any = true;
        int oldLength = span.End - span.Start + 1;
        if (!span.l())
        {
          string text = span.Format(separator);
          builder.Remove(at, oldLength);
          builder.Insert(at, text);
          shift += text.Length - oldLength;
          oldLength = text.Length;
        }
        span.Start = at;
        span.End = at + oldLength - 1;
        span.i();
        index = at + oldLength;
      }
      gaps.Clear();

      foreach (TextSpan item in list)
      {
        if (item.HasStart())
          continue;
        string text = item.Format(separator);
        string insert;
        if (any)
          insert = ", " + text;
        else if (!string.IsNullOrEmpty(items.d()))
          insert = " " + items.d() + " " + text;
        else
          insert = " " + text;
        builder.Insert(index, insert);
        item.Start = index + insert.Length - text.Length;
        item.End = item.Start + text.Length - 1;
        item.i();
        shift += insert.Length;
        index += insert.Length;
        any = true;
      }
    }

    /// <summary>
    /// Patches a WHERE/HAVING clause (first..last inclusive, -1 when absent) to keyword and text:
    /// replaced when its condition changed, removed when the text is empty, inserted at index when
    /// it was absent.
    /// </summary>
    protected static void a(int first, int last, string text, StringBuilder builder, ref int shift, ref int index, string keyword)
    {
      bool empty = string.IsNullOrEmpty(text);
      if (first >= 0)
      {
        int at = first + shift;
        int oldLength = last - first + 1;
        string old = builder.ToString(at, oldLength);
        string oldCondition = old.Length > keyword.Length ? old.Substring(keyword.Length).Trim() : string.Empty;
        if (oldCondition != (text ?? string.Empty).Trim())
        {
          string now = empty ? string.Empty : keyword + " " + text;
          builder.Remove(at, oldLength);
          builder.Insert(at, now);
          shift += now.Length - oldLength;
          oldLength = now.Length;
        }
        index = at + oldLength;
      }
      else if (!empty)
      {
        string insert = " " + keyword + " " + text;
        builder.Insert(index, insert);
        shift += insert.Length;
        index += insert.Length;
      }
    }

    private sealed class SpanOrder : IComparer
    {
      public int Compare(object x, object y)
      {
        return ((TextSpan)x).Start.CompareTo(((TextSpan)y).Start);
      }
    }

    #endregion

    /// <summary>Offset just after the SELECT keyword (e), where ALL/DISTINCT go.</summary>
    internal sealed class SelectEnd
    {
      internal int e;
    }

    /// <summary>Distinct tables by schema and name, in the order of the FROM list.</summary>
    internal sealed class TableMap
    {
      private readonly ArrayList tables = new ArrayList();
      private readonly Hashtable keys = new Hashtable(StringComparer.OrdinalIgnoreCase);

      public int Count
      {
        get { return tables.Count; }
      }

      internal void Add(string schema, string name)
      {
        string key = (schema ?? string.Empty) + "." + (name ?? string.Empty);
        if (keys.ContainsKey(key))
          return;
        keys[key] = tables.Count;
        tables.Add(new TableReference(schema, name));
      }

      public TableReference GetByIndex(int index)
      {
        return (TableReference)tables[index];
      }
    }

    /// <summary>A table of the FROM list: schema (empty when not given) and name, unquoted.</summary>
    internal sealed class TableReference
    {
      private readonly string schema;
      private readonly string name;

      public TableReference(string schema, string name)
      {
        this.schema = schema;
        this.name = name;
      }

      public string GetSchemaName()
      {
        return schema;
      }

      public string GetTableName()
      {
        return name;
      }
    }
  }
}
