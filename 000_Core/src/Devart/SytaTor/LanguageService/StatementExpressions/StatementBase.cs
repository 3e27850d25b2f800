namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>
  /// What the query builder's statements have in common (the SELECT that it designs, and the DML statements that
  /// 004's editors name beside it): the operators of their language and the provider's rules for names.
  /// </summary>
  public abstract class StatementBase : Expression
  {
    /// <summary>The operators of the statement's language (null: the provider's are asked for).</summary>
    public Operators Operators { get; set; }

    /// <summary>The functions of the statement's language (those that take a subquery).</summary>
    public Functions Functions { get; set; }

    /// <summary>The provider's rules for names, by which the analysis compares them.</summary>
    public SchemaObjectNameConverter NameConverter { get; set; }

    /// <summary>The kind of the statement, by which the builder picks its clause editors.</summary>
    public abstract DesignStatementType StatementType { get; }
  }
}
