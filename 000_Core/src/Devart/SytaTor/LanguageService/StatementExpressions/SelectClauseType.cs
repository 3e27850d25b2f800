namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>A clause of a statement: its select, FROM, join, WHERE, GROUP BY, HAVING and ORDER BY lists, and a DML statement's target table and values.</summary>
  public enum SelectClauseType
  {
    Unknown,
    SelectList,
    FromList,
    JoinList,
    WhereList,
    GroupList,
    HavingList,
    OrderList,
    TargetTable,
    ValuesList
  }
}
