namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>A call of a function (COUNT(a), EXISTS (SELECT ...)) with its argument.</summary>
  public class FunctionOperation : Expression
  {
    public FunctionOperation(string function, Expression expression)
    {
      ExpressionType = ExpressionType.Join;
      Function = function;
      Expression = expression;
      if (expression != null)
        expression.ParentExpression = this;
    }

    public string Function { get; private set; }

    public Expression Expression { get; private set; }
  }
}
