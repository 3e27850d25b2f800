using System.Collections.Generic;

namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>
  /// A column of an INSERT or UPDATE with the value it is given (SET column = value, or a column of the insert list
  /// with its entry of VALUES); both parts belong to the pair. Written from 004's insert and update editors.
  /// </summary>
  public class ValuesPairExpression : Expression
  {
    private Expression column;
    private Expression expression;

    public ValuesPairExpression(Expression column, Expression expression)
    {
      Column = column;
      Expression = expression;
    }

    /// <summary>The column that is given a value.</summary>
    public Expression Column
    {
      get { return column; }
      set { column = Own(value); }
    }

    /// <summary>The value (an expression, DEFAULT or a parameter).</summary>
    public Expression Expression
    {
      get { return expression; }
      set { expression = Own(value); }
    }

    private Expression Own(Expression part)
    {
      if (part != null)
        part.ParentExpression = this;
      return part;
    }

    public override IEnumerable<Expression> GetParts()
    {
      if (column != null)
        yield return column;
      if (expression != null)
        yield return expression;
    }
  }
}
