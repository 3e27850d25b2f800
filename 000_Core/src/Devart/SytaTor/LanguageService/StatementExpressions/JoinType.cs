namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>The kind of a join between two items of a FROM list. The designer's join links and menus name the kinds
  /// also without "Join" (Inner, Left, Right, Full, Cross, Natural...): the same kinds.</summary>
  public enum JoinType
  {
    None,
    InnerJoin,
    OuterJoin,
    LeftJoin,
    RightJoin,
    FullJoin,
    CrossJoin,
    NaturalJoin,
    NaturalLeftJoin,
    NaturalRightJoin,
    /// <summary>SQL Server's CROSS APPLY and OUTER APPLY (no ON condition), and Exact: the join kinds a key list compares are the same.</summary>
    CrossApply,
    OuterApply,
    Exact,
    /// <summary>What is left when a join type is taken from itself (JoinTypeHelper.Subtract).</summary>
    AND,
    /// <summary>No valid remainder of a subtraction.</summary>
    Undefined,
    Unspecified = None,
    LeftOuter = LeftJoin,
    RightOuter = RightJoin,
    Inner = InnerJoin,
    Left = LeftJoin,
    Right = RightJoin,
    Full = FullJoin,
    Cross = CrossJoin,
    Natural = NaturalJoin,
    NaturalLeft = NaturalLeftJoin,
    NaturalRight = NaturalRightJoin
  }
}
