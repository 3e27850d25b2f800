using System.Collections.Generic;

namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>
  /// Operands joined by operators (a AND b AND c, a + b): one operator for all of them, or operator i
  /// between operand i and i+1.
  /// </summary>
  public class MultiOperation : Expression
  {
    private readonly List<Expression> operands = new List<Expression>();
    private readonly List<string> operators = new List<string>();

    public MultiOperation()
    {
      ExpressionType = ExpressionType.Join;
    }

    public List<string> Operators
    {
      get { return operators; }
    }

    public int Count
    {
      get { return operands.Count; }
    }

    public Expression this[int index]
    {
      get { return operands[index]; }
    }

    public void Add(Expression operand)
    {
      operand.ParentExpression = this;
      operands.Add(operand);
    }
  }
}
