namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>A node that stands for the one expression it wraps.</summary>
  public class CompoundExpression : Expression
  {
    public CompoundExpression(Expression expression)
    {
      ExpressionType = ExpressionType.Join;
      Expression = expression;
      expression.ParentExpression = this;
    }

    public Expression Expression { get; private set; }
  }
}
