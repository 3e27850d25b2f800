namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>An operator before one operand (NOT a, -a).</summary>
  public class UnaryOperation : Expression
  {
    public UnaryOperation(string op, Expression operand)
    {
      ExpressionType = ExpressionType.Join;
      Operator = op;
      Operand = operand;
      operand.ParentExpression = this;
    }

    public string Operator { get; private set; }

    public Expression Operand { get; private set; }
  }
}
