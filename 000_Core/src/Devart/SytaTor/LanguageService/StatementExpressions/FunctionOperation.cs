namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>A call of a function (COUNT(a), EXISTS (SELECT ...)) with its argument.</summary>
  public class FunctionOperation : CompoundExpression
  {
    public FunctionOperation(string function, Expression expression)
      : base(expression)
    {
      Function = function;
    }

    public string Function { get; private set; }
  }
}
