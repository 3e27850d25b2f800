namespace Devart.SytaTor.Script
{
  /// <summary>An operator applied to one operand (a sign before a number).</summary>
  public interface IUnaryOperation : IExpression
  {
    string Operator { get; }

    IExpression Operand { get; }
  }
}
