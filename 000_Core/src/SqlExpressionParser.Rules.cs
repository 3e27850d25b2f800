using Antlr.Runtime;
using Devart.Data.Expressions;
using Devart.Data.Internal.Parser;

/// <summary>
/// The rules of the generated Sql92 parser that its pieces call and none of them holds, written
/// from their callers (the tokens that the caller checks before the call and matches after it) and
/// from the statement builders that their actions feed (Parser2: SetFieldClause, SetValueClause,
/// WhereClause, GroupByClause, HavingClause, Returning, ProcArgsClause). Token types are
/// KeywordTable's: 12 number, 34 name, 35 quoted name, 45 '=', 68 '(', 69 ')', 94 BY, 95 ',',
/// 100 AS, 101 CALL, 151 INTO, 152 FROM, 153 VALUES, 198 WHERE, 199 GROUP, 202 HAVING,
/// 247 DELETE, 248 UPDATE, 249 SET, 255 RETURNING.
/// The parts whose grammar no piece shows (index and lock hints, type options) are read as a
/// balanced run of tokens, so that the statement around them parses; they build no node.
/// </summary>
internal partial class SqlExpressionParser
{
  private static readonly TokenBitSet RuleEnd = new TokenBitSet(new ulong[] { 2UL });

  public string ParseNumber()
  {
    Match(input, 12, RuleEnd);
    return Failed ? null : GetText(-1);
  }

  public string ParseIdentifier()
  {
    Match(input, input.LA(1) == 35 ? 35 : 34, RuleEnd);
    return Failed ? null : GetText(-1);
  }

  /// <summary>AS name.</summary>
  public string ParseTableAlias()
  {
    Match(input, 100, RuleEnd);
    if (Failed)
      return null;
    return ParseIdentifier();
  }

  /// <summary>[AS] alias, where the alias is a name, a quoted name or a string.</summary>
  public string ParseOptionalAlias()
  {
    if (input.LA(1) == 100)
    {
      Match(input, 100, RuleEnd);
      if (Failed)
        return null;
    }
    int la = input.LA(1);
    Match(input, la == 6 || la == 15 || la == 17 || la == 35 ? la : 34, RuleEnd);
    return Failed ? null : GetText(-1);
  }

  /// <summary>[AS] name after a parenthesized statement.</summary>
  public void ParseAlias()
  {
    if (input.LA(1) == 100)
      Match(input, 100, RuleEnd);
    if (!Failed && (input.LA(1) == 34 || input.LA(1) == 35))
      ParseIdentifier();
  }

  /// <summary>A qualified name: name [. name ...], as one text.</summary>
  public string bd()
  {
    string text = ParseIdentifier();
    while (!Failed && input.LA(1) == 71)
    {
      Match(input, 71, RuleEnd);
      if (!Failed)
        text = text + "." + ParseIdentifier();
    }
    return Failed ? null : text;
  }

  /// <summary>[AS] alias after a table name.</summary>
  public void bp()
  {
    ParseOptionalAlias();
  }

  /// <summary>( name, ... ): a column list.</summary>
  public void bl()
  {
    Match(input, 68, RuleEnd);
    while (!Failed)
    {
      ParseIdentifier();
      if (Failed || input.LA(1) != 95)
        break;
      Match(input, 95, RuleEnd);
    }
    if (!Failed)
      Match(input, 69, RuleEnd);
  }

  /// <summary>An expression parsed into its own node (the grammar's "nested" scope).</summary>
  private SqlNode ParseNestedExpression2()
  {
    if (BacktrackingLevel == 0)
      Execute(ParserAction.EnterRule, new object[] { "nested" });
    ParseExpression2();
    if (Failed || BacktrackingLevel > 0)
      return null;
    return Execute<SqlNode>(ParserAction.LeaveRule, new object[] { "nested" });
  }

  /// <summary>A search condition parsed into its own node.</summary>
  private SqlNode ParseNestedCondition()
  {
    if (BacktrackingLevel == 0)
      Execute(ParserAction.EnterRule, new object[] { "nested" });
    ParseComparisonExpression();
    if (Failed || BacktrackingLevel > 0)
      return null;
    return Execute<SqlNode>(ParserAction.LeaveRule, new object[] { "nested" });
  }

  /// <summary>The condition of a WHERE clause, handed to the statement as its WhereClause.</summary>
  public void ParseWhereSearchCondition()
  {
    SqlNode condition = ParseNestedCondition();
    if (!Failed)
      AddClause(StmtClauseType.WhereClause, condition);
  }

  private void AddClause(StmtClauseType clauseType, SqlNode node)
  {
    if (BacktrackingLevel > 0)
      return;
    SqlNode clause = Execute<SqlNode>(ParserAction.CreateClause, new object[] { clauseType, node });
    Execute(ParserAction.AddClause, new object[] { clauseType, clause });
  }

  private void AddColumnClause(StmtClauseType clauseType, string name)
  {
    if (BacktrackingLevel > 0)
      return;
    AddClause(clauseType, Execute<SqlNode>(ParserAction.CreateExpression, new object[] { SqlNodeType.Column, name }));
  }

  /// <summary>VALUES ( value, ... ).</summary>
  public void ParseValuesClause()
  {
    Match(input, 153, RuleEnd);
    if (Failed)
      return;
    Match(input, 68, RuleEnd);
    while (!Failed)
    {
      SqlNode value = ParseNestedExpression2();
      if (Failed)
        return;
      AddClause(StmtClauseType.SetValueClause, value);
      if (input.LA(1) != 95)
        break;
      Match(input, 95, RuleEnd);
    }
    if (!Failed)
      Match(input, 69, RuleEnd);
  }

  /// <summary>WHERE condition, for UPDATE and DELETE.</summary>
  private void ParseDmlWhere()
  {
    if (input.LA(1) != 198)
      return;
    Match(input, 198, RuleEnd);
    if (Failed)
      return;
    ParseWhereSearchCondition();
  }

  /// <summary>UPDATE table SET column = value, ... [WHERE condition] [RETURNING ...].</summary>
  public void ParseUpdateStatement()
  {
    if (BacktrackingLevel == 0)
      Execute(ParserAction.BeginStatement, new object[] { StmtType.Update });
    Match(input, 248, RuleEnd);
    if (Failed)
      return;
    ParseDmlTarget();
    if (Failed)
      return;
    Match(input, 249, RuleEnd);
    while (!Failed)
    {
      string name = ParseIdentifier();
      if (Failed)
        return;
      AddColumnClause(StmtClauseType.SetFieldClause, name);
      Match(input, 45, RuleEnd);
      if (Failed)
        return;
      SqlNode value = ParseNestedExpression2();
      if (Failed)
        return;
      AddClause(StmtClauseType.SetValueClause, value);
      if (input.LA(1) != 95)
        break;
      Match(input, 95, RuleEnd);
    }
    if (Failed)
      return;
    ParseDmlWhere();
    if (!Failed && input.LA(1) == 255)
      ez();
    if (!Failed && BacktrackingLevel == 0)
      Execute(ParserAction.EndStatement, new object[0]);
  }

  /// <summary>DELETE [FROM] table [WHERE condition].</summary>
  public void ParseDeleteStatement()
  {
    if (BacktrackingLevel == 0)
      Execute(ParserAction.BeginStatement, new object[] { StmtType.Delete });
    Match(input, 247, RuleEnd);
    if (Failed)
      return;
    if (input.LA(1) == 152)
    {
      Match(input, 152, RuleEnd);
      if (Failed)
        return;
    }
    ParseDmlTarget();
    if (Failed)
      return;
    ParseDmlWhere();
    if (!Failed && BacktrackingLevel == 0)
      Execute(ParserAction.EndStatement, new object[0]);
  }

  // The statements of ParseDataStatement by their obfuscated names: 247 and 248.
  public void e0() => ParseDeleteStatement();

  public void e3() => ParseUpdateStatement();

  /// <summary>CALL procedure ( argument, ... ).</summary>
  public void fb()
  {
    if (BacktrackingLevel == 0)
      Execute(ParserAction.BeginStatement, new object[] { StmtType.Call });
    Match(input, 101, RuleEnd);
    if (Failed)
      return;
    string name = ParseTableName();
    if (Failed)
      return;
    if (BacktrackingLevel == 0)
    {
      SqlNode target = Execute<SqlNode>(ParserAction.CreateClause, new object[] { StmtClauseType.DmlTargetClause, name });
      Execute(ParserAction.AddClause, new object[] { StmtClauseType.DmlTargetClause, target });
    }
    if (input.LA(1) == 68)
      ParseProcArgs();
    if (!Failed && BacktrackingLevel == 0)
      Execute(ParserAction.EndStatement, new object[0]);
  }

  /// <summary>RETURNING column, ...</summary>
  public void ez()
  {
    Match(input, 255, RuleEnd);
    if (Failed)
      return;
    if (BacktrackingLevel == 0)
      Execute(ParserAction.CreateClause, new object[] { StmtClauseType.Returning });
    while (!Failed)
    {
      string name = ParseIdentifier();
      if (Failed)
        return;
      if (BacktrackingLevel == 0)
        Execute(ParserAction.AddClause, new object[] { StmtClauseType.Returning, Execute<SqlNode>(ParserAction.CreateExpression, new object[] { SqlNodeType.Column, name }) });
      if (input.LA(1) != 95)
        break;
      Match(input, 95, RuleEnd);
    }
  }

  /// <summary>GROUP BY expression, ...</summary>
  public void ParseGroupByClause()
  {
    Match(input, 199, RuleEnd);
    if (!Failed)
      Match(input, 94, RuleEnd);
    while (!Failed)
    {
      SqlNode item = ParseNestedExpression2();
      if (Failed)
        return;
      AddClause(StmtClauseType.GroupByClause, item);
      if (input.LA(1) != 95)
        break;
      Match(input, 95, RuleEnd);
    }
  }

  /// <summary>HAVING condition.</summary>
  public void ParseHavingClause()
  {
    Match(input, 202, RuleEnd);
    if (Failed)
      return;
    SqlNode condition = ParseNestedCondition();
    if (!Failed)
      AddClause(StmtClauseType.HavingClause, condition);
  }

  /// <summary>WHERE condition of a nested statement.</summary>
  public void ParseFilterClause() => ParseDmlWhere();

  /// <summary>An operand list in parentheses.</summary>
  public void ParseOperandList() => ParseExpressionList();

  /// <summary>A primary expression: a value term.</summary>
  public void ParsePrimaryExpression() => ParseTerm();

  /// <summary>The argument of an aggregate: an expression.</summary>
  public void ParseAggregateArgument() => ParseExpression2();

  /// <summary>A factor of a name chain: a name.</summary>
  public void ParseSimpleFactor() => ParseIdentifier();

  /// <summary>A type argument: a number, or a name such as MAX.</summary>
  public string ParseTypeArgument() => input.LA(1) == 12 ? ParseNumber() : ParseIdentifier();

  /// <summary>A string literal's prefix (such as N): one name.</summary>
  public string ParseStringPrefix() => ParseIdentifier();

  /// <summary>A repeated option (205 and what follows it up to the next option).</summary>
  public void ParseRepeatedOption()
  {
    Match(input, 205, RuleEnd);
    SkipBalanced();
  }

  /// <summary>FOR ... at the end of a query.</summary>
  public void ParseOffsetClause()
  {
    Match(input, 168, RuleEnd);
    SkipBalanced();
  }

  // Parts whose grammar no piece shows: read as a balanced run of tokens.
  public void bj() => SkipBalanced();


  public void dm() => SkipBalanced();

  public void bh()
  {
    Match(input, 68, RuleEnd);
    SkipBalanced();
    if (!Failed)
      Match(input, 69, RuleEnd);
  }

  public void dn()
  {
    if (input.LA(1) != -1)
      input.Consume();
  }

  /// <summary>The second form of an expression tail: the expression itself.</summary>
  public void br() => ParseExpression2();

  // The operand list of a comparison, by its obfuscated name.
  public void bi() => ParseOperandList();

  /// <summary>
  /// Consumes tokens up to (not including) the ')' that closes the current parentheses, the end
  /// of the statement or the end of input.
  /// </summary>
  private void SkipBalanced()
  {
    int depth = 0;
    while (!Failed)
    {
      int la = input.LA(1);
      if (la == -1 || la == 10 || TokenStream.IsExhausted || (la == 69 && depth == 0) || (la == 95 && depth == 0))
        return;
      if (la == 68)
        depth++;
      else if (la == 69)
        depth--;
      input.Consume();
    }
  }
}
