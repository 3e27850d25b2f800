namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>
  /// Operands joined by operators (a AND b AND c, a + b): one operator for all of them, or operator i
  /// between operand i and i+1.
  /// </summary>
  public class MultiOperation : ExpressionCollection<Expression>
  {
    private readonly System.Collections.Generic.List<string> operators = new System.Collections.Generic.List<string>();

    public System.Collections.Generic.List<string> Operators
    {
      get { return operators; }
    }

    public override bool IsEqual(Expression expression)
    {
      MultiOperation other = expression as MultiOperation;
      return other != null && string.Join(" ", operators) == string.Join(" ", other.operators) && base.IsEqual(expression);
    }
  }
}
