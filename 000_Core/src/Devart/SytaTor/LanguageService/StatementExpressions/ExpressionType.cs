namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>
  /// The kind of a node of a statement's model: plain text, a name that references an object, a wildcard,
  /// a composite node (a list, an operation, a function) or a whole select statement.
  /// </summary>
  public enum ExpressionType
  {
    Expression,
    Reference,
    WildcardIdentifier,
    Join,
    SelectStatement,
    /// <summary>The names the analyzer reads the kinds by: a column (or table) name, a wildcard, a literal, a subquery, a composite node.</summary>
    ColumnReference = Reference,
    AsteriskReference = WildcardIdentifier,
    Literal = Expression,
    Select = SelectStatement,
    GeneralComplex = Join,
    /// <summary>The names 004's clause editors read the kinds by: a table's "*" and a literal (a string, an ORDER BY position) as the analyzer gives them, an expression it names no kind of, a composite to be written out.</summary>
    TableAll = WildcardIdentifier,
    String = Expression,
    Const = Expression,
    Unknown = Join,
    Sql = Join,
    ColumnExpression = Reference,
    IdentifierExpression = Reference,
    Identifier = Reference,
    Value = Expression,
    SubQuery = SelectStatement,
    Multi = Join,
    Asterisk = WildcardIdentifier,
    /// <summary>Kinds that 004's editors tell apart and the analyzer here gives no item: a database's "*", a member function, a parenthesized expression, the DEFAULT keyword, a parameter, the glue and link items.</summary>
    DatabaseTableAll = 100,
    MemberFunction,
    Parenthesized,
    Default,
    Parameter,
    Glue,
    Link
  }
}
