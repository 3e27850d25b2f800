using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.QueryBuilder
{
  /// <summary>Resolves the names of a statement's model against the FROM items' tables and the select list.</summary>
  public interface ISelectStatementAnalyzer
  {
    /// <summary>Reads the text as the clause's item or condition and resolves its names in the statement.</summary>
    Expression Analyze(SelectStatement statement, SelectClauseType clauseType, string text, ExpressionValidationHandler validateExpression);

    /// <summary>Resolves the names of a whole statement (tables, columns, links, joins out of WHERE).</summary>
    void ResolveReferences(SelectStatement statement);

    void ResolveLinks(Expression expression);

    /// <summary>The state of the script the statement stands in (its database), by which names are resolved.</summary>
    ISqlScriptState ScriptState { get; set; }

    /// <summary>The provider's rules for statements (what each join kind takes).</summary>
    StatementSupport StatementSupport { get; }
  }
}
