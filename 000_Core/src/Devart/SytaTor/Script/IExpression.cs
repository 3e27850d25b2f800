namespace Devart.SytaTor.Script
{
  /// <summary>A parsed SQL expression: its text as written.</summary>
  public interface IExpression
  {
    string Text { get; }

    /// <summary>What the expression is (a constant, an operation...).</summary>
    ExpressionType ExpressionType { get; }
  }
}
