namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>A clause of a statement: its select, FROM, join, WHERE, GROUP BY, HAVING and ORDER BY lists, and a DML statement's target table and values.
  /// The designer's editors name some also Select or Columns, Where or WhereClause, Order or OrderBy, InsertInto and Values:
  /// the same clauses.</summary>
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
    ValuesList,
    Select = SelectList,
    Columns = SelectList,
    Where = WhereList, Having = HavingList,
    WhereClause = WhereList,
    Order = OrderList,
    OrderBy = OrderList,
    InsertInto = TargetTable,
    Values = ValuesList,
    SetList = ValuesList,
    GroupBy = GroupList,
    From = FromList
  }
}
