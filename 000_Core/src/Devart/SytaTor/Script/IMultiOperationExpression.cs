using System.Collections.Generic;

namespace Devart.SytaTor.Script
{
  /// <summary>Operands joined by operators (a value and its COLLATE clause).</summary>
  public interface IMultiOperationExpression : IExpression
  {
    IList<string> Operators { get; }
  }
}
