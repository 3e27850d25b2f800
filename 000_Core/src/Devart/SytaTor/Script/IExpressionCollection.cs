namespace Devart.SytaTor.Script
{
  /// <summary>An expression made of parts (a list of arguments, an operation's operands).</summary>
  public interface IExpressionCollection : IExpression
  {
    IExpression this[int index] { get; }
  }
}
