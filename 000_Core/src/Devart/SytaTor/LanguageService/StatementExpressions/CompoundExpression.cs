using System.Collections.Generic;

namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>A node that stands for the one expression it wraps.</summary>
  public class CompoundExpression : Expression
  {
    private Expression expression;

    public CompoundExpression(Expression expression)
    {
      ExpressionType = ExpressionType.Join;
      Expression = expression;
    }

    /// <summary>A node of its own text that may wrap an expression later (the items of a statement's lists).</summary>
    protected CompoundExpression(string text, Expression expression)
      : base(text)
    {
      Expression = expression;
    }

    /// <summary>The wrapped expression, held by this node.</summary>
    public Expression Expression
    {
      get { return expression; }
      set
      {
        expression = value;
        if (value != null)
          value.ParentExpression = this;
      }
    }

    public override IEnumerable<Expression> GetParts()
    {
      yield return expression;
    }
  }
}
