namespace Devart.SytaTor.Script
{
  /// <summary>A call of a function: its name and its arguments.</summary>
  public interface IFunctionExpression : IExpression
  {
    string Function { get; }

    IExpression Arguments { get; }
  }
}
