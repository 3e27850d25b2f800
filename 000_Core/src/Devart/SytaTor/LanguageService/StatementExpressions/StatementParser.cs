using System;
using System.Collections.Generic;
using System.Globalization;
using Devart.Shell.LanguageService;

namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>
  /// Reads a query text (or one item or condition of it) into the statement model: the select list with its
  /// aliases, the FROM list and the joins between its items, WHERE, GROUP BY, HAVING and ORDER BY, with the
  /// criteria as operations by operator name and subqueries as statements. Text after the last clause of a
  /// statement (LIMIT...) is kept as its PostOptions. A text it cannot read fails with ParsingFailException.
  /// </summary>
  public class StatementParser
  {
    private enum TokenKind { Word, Quoted, Literal, Symbol, End }

    private struct Token
    {
      public TokenKind Kind;
      public string Text;
      public int Start;
      public int End;
    }

    private static readonly HashSet<string> keywords = new HashSet<string>(new[] {
      "SELECT", "DISTINCT", "FROM", "WHERE", "GROUP", "HAVING", "ORDER", "BY", "JOIN", "INNER", "LEFT", "RIGHT", "FULL", "OUTER",
      "CROSS", "NATURAL", "ON", "AS", "UNION", "LIMIT", "OFFSET", "FETCH", "FOR", "AND", "OR", "NOT", "ASC", "DESC", "IN", "IS",
      "LIKE", "BETWEEN", "EXISTS", "CASE", "WHEN", "THEN", "ELSE", "END" }, StringComparer.OrdinalIgnoreCase);

    private static readonly Dictionary<string, string> comparisons = new Dictionary<string, string> {
      { "=", "Equality" }, { "<>", "Inequality" }, { "!=", "Inequality" }, { "<", "Less" }, { ">", "Greater" },
      { "<=", "LessOrEqual" }, { ">=", "GreaterOrEqual" } };

    private readonly IDbLanguageService languageService;
    private readonly string text;
    private readonly List<Token> tokens = new List<Token>();
    private int position;

    public StatementParser(IDbLanguageService languageService, string text)
    {
      this.languageService = languageService;
      this.text = text ?? string.Empty;
      Tokenize();
    }

    /// <summary>The text as the given place of a statement takes it: the whole text must be read.</summary>
    public Expression Parse(CodeContext codeContext)
    {
      Expression result;
      switch (codeContext)
      {
        case CodeContext.SelectList:
          result = ParseSelectItem();
          break;
        case CodeContext.FromList:
          result = ParseTableItem();
          break;
        case CodeContext.GroupList:
        case CodeContext.OrderList:
          result = ParseGroupItem(codeContext == CodeContext.OrderList);
          break;
        default:
          result = IsWord(0, "SELECT") ? ParseStatement(null) : ParseOr();
          break;
      }
      if (Current.Kind != TokenKind.End)
        throw Error();
      return result;
    }

    private Token Current
    {
      get { return tokens[position]; }
    }

    private Token Peek(int offset)
    {
      return tokens[Math.Min(position + offset, tokens.Count - 1)];
    }

    private bool IsWord(int offset, string word)
    {
      Token token = Peek(offset);
      return token.Kind == TokenKind.Word && string.Equals(token.Text, word, StringComparison.OrdinalIgnoreCase);
    }

    private bool IsSymbol(string symbol)
    {
      return Current.Kind == TokenKind.Symbol && Current.Text == symbol;
    }

    private bool Accept(string word)
    {
      if (!IsWord(0, word) && !IsSymbol(word))
        return false;
      position++;
      return true;
    }

    private void Expect(string word)
    {
      if (!Accept(word))
        throw Error();
    }

    private ParsingFailException Error()
    {
      Token token = Current;
      return new ParsingFailException(string.Format(CultureInfo.CurrentCulture, token.Kind == TokenKind.End
        ? "Unexpected end of the query text." : "Syntax error near \"{0}\" at position {1}.", token.Text, token.Start + 1));
    }

    /// <summary>The text from the token at start to the last token read.</summary>
    private string Slice(int start)
    {
      int from = tokens[start].Start;
      return text.Substring(from, tokens[position - 1].End - from);
    }

    private SelectStatement ParseStatement(Expression parent)
    {
      Expect("SELECT");
      SelectStatement statement = new SelectStatement(languageService, parent);
      if (Accept("DISTINCT"))
        statement.UniqueOption = true;
      else
        Accept("ALL");
      do
        statement.SelectList.Add(ParseSelectItem());
      while (Accept(","));
      if (Accept("FROM"))
        do
          ParseJoinChain(statement);
        while (Accept(","));
      if (Accept("WHERE"))
        statement.WhereList = ParseOr();
      if (IsWord(0, "GROUP"))
      {
        position++;
        Expect("BY");
        do
          statement.GroupList.Add(ParseGroupItem(false));
        while (Accept(","));
      }
      if (Accept("HAVING"))
        statement.HavingList = ParseOr();
      if (IsWord(0, "ORDER"))
      {
        position++;
        Expect("BY");
        do
          statement.OrderList.Add(ParseGroupItem(true));
        while (Accept(","));
      }
      if (parent == null && Current.Kind == TokenKind.Word && !IsWord(0, "UNION"))
      {
        int start = position;
        position = tokens.Count - 1;
        statement.PostOptions = Slice(start);
      }
      return statement;
    }

    private SelectListItem ParseSelectItem()
    {
      int start = position;
      Expression expression = ParseOr();
      SelectListItem item = Wrap(new SelectListItem(Slice(start)), expression);
      item.Alias = ParseAlias();
      return item;
    }

    private GroupListItem ParseGroupItem(bool sorted)
    {
      int start = position;
      Expression expression = ParseOr();
      GroupListItem item = Wrap(new GroupListItem(Slice(start)), expression);
      if (sorted && Accept("DESC"))
        item.Order = OrderType.Desc;
      else if (sorted && Accept("ASC"))
        item.Order = OrderType.Asc;
      return item;
    }

    /// <summary>
    /// The item takes a name, a wildcard (by its qualifier) or a literal as its own kind and text, and wraps any
    /// other expression (an operation, a function, a subquery) as a complex item.
    /// </summary>
    private static T Wrap<T>(T item, Expression expression) where T : CompoundExpression
    {
      if (expression.GetType() == typeof(Expression))
      {
        item.ExpressionType = expression.ExpressionType;
        item.Text = expression.Text;
      }
      else
      {
        item.ExpressionType = ExpressionType.GeneralComplex;
        item.Expression = expression;
      }
      return item;
    }

    /// <summary>An alias: AS and a name, or a name that is no keyword.</summary>
    private string ParseAlias()
    {
      bool required = Accept("AS");
      Token token = Current;
      if (token.Kind == TokenKind.Quoted || (token.Kind == TokenKind.Word && !keywords.Contains(token.Text)))
      {
        position++;
        return token.Text;
      }
      if (required)
        throw Error();
      return null;
    }

    private FromListItem ParseTableItem()
    {
      int start = position;
      SelectStatement subquery = null;
      if (IsSymbol("("))
      {
        position++;
        subquery = ParseStatement(new Expression());
        Expect(")");
      }
      else
        ParseName();
      FromListItem item = new FromListItem(Slice(start)) { ExpressionType = subquery == null ? ExpressionType.ColumnReference : ExpressionType.GeneralComplex, Expression = subquery };
      item.Alias = ParseAlias();
      return item;
    }

    /// <summary>A table and the tables joined to it, each join to the table of the chain that its condition names.</summary>
    private void ParseJoinChain(SelectStatement statement)
    {
      FromListItem previous = ParseTableItem();
      statement.FromList.Add(previous);
      List<FromListItem> chain = new List<FromListItem> { previous };
      JoinType joinType;
      while ((joinType = ParseJoinType()) != JoinType.None)
      {
        FromListItem right = ParseTableItem();
        statement.FromList.Add(right);
        JoinItem join = new JoinItem { JoinType = joinType, RightJoinItem = right, LeftJoinItem = previous };
        if (Accept("ON"))
        {
          join.Condition = ParseOr();
          FromListItem named = chain.FindLast(item => Names(join.Condition, item));
          if (named != null)
            join.LeftJoinItem = named;
        }
        statement.JoinList.Add(join);
        chain.Add(right);
        previous = right;
      }
    }

    private static bool Names(Expression expression, FromListItem item)
    {
      string prefix = item.GetIdentifier(IdentifierOptions.MarkAliases | IdentifierOptions.SkipWildCards) + ".";
      if (expression.ExpressionType == ExpressionType.Reference)
        return expression.Text.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
      MultiOperation operation = expression as MultiOperation;
      if (operation != null)
        for (int i = 0; i < operation.Count; i++)
          if (Names(operation[i], item))
            return true;
      UnaryOperation unary = expression as UnaryOperation;
      return unary != null && Names(unary.Operand, item);
    }

    private JoinType ParseJoinType()
    {
      JoinType type;
      if (Accept("JOIN"))
        return JoinType.InnerJoin;
      if (Accept("INNER"))
        type = JoinType.InnerJoin;
      else if (Accept("CROSS"))
        type = JoinType.CrossJoin;
      else if (Accept("NATURAL"))
        type = Accept("LEFT") ? JoinType.NaturalLeftJoin : Accept("RIGHT") ? JoinType.NaturalRightJoin : JoinType.NaturalJoin;
      else if (Accept("LEFT"))
        type = JoinType.LeftJoin;
      else if (Accept("RIGHT"))
        type = JoinType.RightJoin;
      else if (Accept("FULL"))
        type = JoinType.OuterJoin;
      else
        return JoinType.None;
      Accept("OUTER");
      Expect("JOIN");
      return type;
    }

    private Expression ParseOr()
    {
      return ParseChain("OR", "Or", ParseAnd);
    }

    private Expression ParseAnd()
    {
      return ParseChain("AND", "And", ParseNot);
    }

    private Expression ParseChain(string word, string name, Func<Expression> operand)
    {
      Expression first = operand();
      if (!IsWord(0, word))
        return first;
      MultiOperation operation = new MultiOperation();
      operation.Operators.Add(name);
      operation.Add(first);
      while (Accept(word))
        operation.Add(operand());
      return operation;
    }

    private Expression ParseNot()
    {
      if (Accept("NOT"))
        return new UnaryOperation("Not", ParseNot());
      return ParsePredicate();
    }

    private Expression ParsePredicate()
    {
      int start = position;
      Expression left = ParseArithmetic(true);
      string name;
      if (Current.Kind == TokenKind.Symbol && comparisons.TryGetValue(Current.Text, out name))
      {
        position++;
        return Operation(name, left, ParseArithmetic(true));
      }
      if (Accept("IS"))
      {
        int right = position;
        Accept("NOT");
        Expect("NULL");
        return Operation("Is", left, new Expression(Slice(right)));
      }
      bool negated = IsWord(0, "NOT") && (IsWord(1, "LIKE") || IsWord(1, "IN") || IsWord(1, "BETWEEN"));
      if (negated)
        position++;
      Expression result = left;
      if (Accept("LIKE"))
        result = Operation("Like", left, ParseArithmetic(true));
      else if (Accept("IN"))
      {
        Expect("(");
        Expression list;
        if (IsWord(0, "SELECT"))
          list = ParseStatement(new Expression());
        else
        {
          ExpressionCollection<Expression> values = new ExpressionCollection<Expression>();
          do
            values.Add(ParseArithmetic(true));
          while (Accept(","));
          list = values;
        }
        Expect(")");
        result = Operation("In", left, list);
      }
      else if (Accept("BETWEEN"))
      {
        ParseArithmetic(true);
        Expect("AND");
        ParseArithmetic(true);
        return new Expression(Slice(start));
      }
      return negated ? new UnaryOperation("Not", result) : result;
    }

    private static MultiOperation Operation(string name, Expression left, Expression right)
    {
      MultiOperation operation = new MultiOperation();
      operation.Operators.Add(name);
      operation.Add(left);
      operation.Add(right);
      return operation;
    }

    /// <summary>Terms joined by + and - (additive), or factors joined by * and /.</summary>
    private Expression ParseArithmetic(bool additive)
    {
      Expression first = additive ? ParseArithmetic(false) : ParsePrimary();
      MultiOperation operation = null;
      while (Current.Kind == TokenKind.Symbol && (additive ? Current.Text == "+" || Current.Text == "-" : Current.Text == "*" || Current.Text == "/"))
      {
        string name = Current.Text == "+" ? "Addition" : Current.Text == "-" ? "Subtraction" : Current.Text == "*" ? "Multiply" : "Division";
        position++;
        if (operation == null)
        {
          operation = new MultiOperation();
          operation.Add(first);
        }
        operation.Operators.Add(name);
        operation.Add(additive ? ParseArithmetic(false) : ParsePrimary());
      }
      if (operation != null && operation.Operators.TrueForAll(name => name == operation.Operators[0]))
        operation.Operators.RemoveRange(1, operation.Operators.Count - 1);
      return operation ?? first;
    }

    private Expression ParsePrimary()
    {
      int start = position;
      Token token = Current;
      if (IsSymbol("("))
      {
        position++;
        Expression inner = IsWord(0, "SELECT") ? ParseStatement(new Expression()) : ParseOr();
        Expect(")");
        return inner;
      }
      if (IsWord(0, "EXISTS") || ((IsWord(0, "ANY") || IsWord(0, "ALL") || IsWord(0, "SOME")) && Peek(1).Text == "("))
      {
        position++;
        Expect("(");
        SelectStatement subquery = ParseStatement(new Expression());
        Expect(")");
        return new FunctionOperation(token.Text.ToUpperInvariant(), subquery);
      }
      if (IsWord(0, "CASE"))
      {
        for (int depth = 0; ; position++)
        {
          if (Current.Kind == TokenKind.End)
            throw Error();
          if (IsWord(0, "CASE"))
            depth++;
          else if (IsWord(0, "END") && --depth == 0)
            break;
        }
        position++;
        return new Expression(Slice(start));
      }
      if (token.Kind == TokenKind.Literal || (token.Kind == TokenKind.Symbol && (token.Text == "-" || token.Text == "+") && Peek(1).Kind == TokenKind.Literal))
      {
        position += token.Kind == TokenKind.Literal ? 1 : 2;
        return new Expression(Slice(start));
      }
      if (IsSymbol("*"))
      {
        position++;
        return new Expression(string.Empty) { ExpressionType = ExpressionType.WildcardIdentifier };
      }
      if ((token.Kind != TokenKind.Word || keywords.Contains(token.Text)) && token.Kind != TokenKind.Quoted)
        throw Error();
      bool wildcard = ParseName();
      if (!IsSymbol("("))
        return wildcard ? new Expression(Slice(start).TrimEnd('*').TrimEnd().TrimEnd('.').TrimEnd()) { ExpressionType = ExpressionType.WildcardIdentifier }
          : new Expression(Slice(start)) { ExpressionType = ExpressionType.Reference };
      string function = Slice(start);
      position++;
      Expression argument = null;
      if (IsSymbol("*"))
      {
        position++;
        argument = new Expression("*");
      }
      else if (IsWord(0, "DISTINCT"))
      {
        int from = position;
        position++;
        ParseOr();
        argument = new Expression(Slice(from));
      }
      else if (!IsSymbol(")"))
      {
        argument = ParseOr();
        if (IsSymbol(","))
        {
          ExpressionCollection<Expression> arguments = new ExpressionCollection<Expression> { argument };
          while (Accept(","))
            arguments.Add(ParseOr());
          argument = arguments;
        }
      }
      Expect(")");
      return new FunctionOperation(function, argument);
    }

    /// <summary>A name of parts joined by dots (schema.table.column, t.*); true when it ends with *.</summary>
    private bool ParseName()
    {
      while (true)
      {
        if (Current.Kind != TokenKind.Word && Current.Kind != TokenKind.Quoted)
          throw Error();
        position++;
        if (!IsSymbol("."))
          return false;
        position++;
        if (IsSymbol("*"))
        {
          position++;
          return true;
        }
      }
    }

    private void Tokenize()
    {
      int i = 0;
      while (true)
      {
        while (i < text.Length && char.IsWhiteSpace(text[i]))
          i++;
        if (i + 1 < text.Length && text[i] == '-' && text[i + 1] == '-')
        {
          while (i < text.Length && text[i] != '\n')
            i++;
          continue;
        }
        if (i + 1 < text.Length && text[i] == '/' && text[i + 1] == '*')
        {
          int close = text.IndexOf("*/", i + 2, StringComparison.Ordinal);
          i = close < 0 ? text.Length : close + 2;
          continue;
        }
        Token token = new Token { Start = i };
        if (i >= text.Length)
        {
          token.Kind = TokenKind.End;
          token.Text = string.Empty;
          token.End = i;
          tokens.Add(token);
          return;
        }
        char c = text[i];
        if (char.IsLetter(c) || c == '_' || c == '@' || c == '#' || (c == ':' && i + 1 < text.Length && char.IsLetter(text[i + 1])))
        {
          token.Kind = TokenKind.Word;
          i++;
          while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '$' || text[i] == '@' || text[i] == '#'))
            i++;
        }
        else if (char.IsDigit(c) || (c == '.' && i + 1 < text.Length && char.IsDigit(text[i + 1])))
        {
          token.Kind = TokenKind.Literal;
          while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.'))
            i++;
          if (i < text.Length && (text[i] == 'e' || text[i] == 'E'))
          {
            i++;
            if (i < text.Length && (text[i] == '+' || text[i] == '-'))
              i++;
            while (i < text.Length && char.IsDigit(text[i]))
              i++;
          }
        }
        else if (c == '\'' || c == '"' || c == '`' || c == '[')
        {
          char close = c == '[' ? ']' : c;
          token.Kind = c == '\'' ? TokenKind.Literal : TokenKind.Quoted;
          i++;
          while (true)
          {
            if (i >= text.Length)
            {
              throw new ParsingFailException(string.Format(CultureInfo.CurrentCulture, "Unclosed quotation at position {0}.", token.Start + 1));
            }
            if (text[i++] == close)
            {
              if (i < text.Length && text[i] == close)
                i++;
              else
                break;
            }
          }
        }
        else
        {
          token.Kind = TokenKind.Symbol;
          string two = i + 1 < text.Length ? text.Substring(i, 2) : null;
          i += two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "||" ? 2 : 1;
        }
        token.End = i;
        token.Text = text.Substring(token.Start, i - token.Start);
        tokens.Add(token);
      }
    }
  }
}
