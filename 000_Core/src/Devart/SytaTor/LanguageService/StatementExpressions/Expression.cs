namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>
  /// A node of a statement's model: its text, the node that holds it and the object it references.
  /// </summary>
  public class Expression
  {
    private ExpressionType expressionType;

    public Expression()
      : this(null)
    {
    }

    public Expression(string text)
    {
      Text = text;
      expressionType = ExpressionType.Expression;
    }

    public string Text { get; set; }

    public virtual ExpressionType ExpressionType
    {
      get { return expressionType; }
      set { expressionType = value; }
    }

    public Expression ParentExpression { get; set; }

    /// <summary>The object (a table, a column) that the node names.</summary>
    public object Reference { get; set; }

    /// <summary>The nearest select statement that holds the node (the node itself for a statement).</summary>
    public SelectStatement Statement
    {
      get
      {
        for (Expression e = this; e != null; e = e.ParentExpression)
          if (e is SelectStatement)
            return (SelectStatement)e;
        return null;
      }
    }

    public virtual string GetIdentifier(IdentifierOptions options)
    {
      return Text;
    }

    public override string ToString()
    {
      return Text;
    }
  }
}
