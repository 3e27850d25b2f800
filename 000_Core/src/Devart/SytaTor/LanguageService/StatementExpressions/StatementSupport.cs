using System.Collections.Generic;

namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>The provider's rules for the statements the builder designs (SQL's by default; a provider overrides them).</summary>
  public class StatementSupport
  {
    /// <summary>What the join kind takes: nothing for a cross or natural join, else an ON condition.</summary>
    public virtual JoinCondition GetJoinCondition(JoinType joinType)
    {
      switch (joinType)
      {
        case JoinType.CrossJoin:
        case JoinType.NaturalJoin:
        case JoinType.NaturalLeftJoin:
        case JoinType.NaturalRightJoin:
          return JoinCondition.None;
        default:
          return JoinCondition.Conditional;
      }
    }

    /// <summary>The describer's groups the diagram loads for a table (null: all of them).</summary>
    public virtual List<string> GetGroupsToDescribe(string dataConnectionName)
    {
      return null;
    }
  }
}
