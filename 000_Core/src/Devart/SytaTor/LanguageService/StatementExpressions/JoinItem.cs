namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>A join between two items of a statement's FROM list, with its condition.</summary>
  public class JoinItem : Expression
  {
    public JoinItem()
    {
      ExpressionType = ExpressionType.Join;
    }

    public FromListItem LeftJoinItem { get; set; }

    public FromListItem RightJoinItem { get; set; }

    public JoinType JoinType { get; set; }

    private Expression condition;

    /// <summary>The join's condition, held by the join.</summary>
    public Expression Condition
    {
      get { return condition; }
      set
      {
        condition = value;
        if (value != null)
          value.ParentExpression = this;
      }
    }

    /// <summary>The parts of the condition that AND joins (one link each on the diagram); the condition alone otherwise.</summary>
    public System.Collections.Generic.IEnumerable<Expression> Conditions
    {
      get
      {
        MultiOperation and = condition as MultiOperation;
        if (and != null && and.Operators.Count > 0 && and.Operators.TrueForAll(o => o == "And"))
          return and;
        return condition == null ? new Expression[0] : new[] { condition };
      }
    }

    public override System.Collections.Generic.IEnumerable<Expression> GetParts()
    {
      yield return condition;
    }

    public string PreOptions { get; set; }

    public string PostOptions { get; set; }
  }
}
