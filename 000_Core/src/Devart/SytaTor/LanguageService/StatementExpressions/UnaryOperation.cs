namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>An operator before one operand (NOT a, -a).</summary>
  public class UnaryOperation : CompoundExpression
  {
    public UnaryOperation(string op, Expression operand)
      : base(operand)
    {
      Operator = op;
    }

    public string Operator { get; private set; }

    public Expression Operand
    {
      get { return Expression; }
    }
  }
}
