namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>The kind of a join between two items of a FROM list.</summary>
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
    NaturalRightJoin
  }
}
