using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>A statement that changes one target table (INSERT, UPDATE, DELETE): the table and the WHERE that picks its rows.</summary>
  public abstract class DmlStatement : StatementBase
  {
    private TableExpression targetTable;
    private Expression whereList;

    public TableExpression TargetTable
    {
      get { return targetTable; }
      set { targetTable = Own(value); }
    }

    public Expression WhereList
    {
      get { return whereList; }
      set { whereList = Own(value); }
    }

    protected T Own<T>(T part) where T : Expression
    {
      if (part != null)
        part.ParentExpression = this;
      return part;
    }

    protected override Expression FilterCondition
    {
      get { return WhereList; }
    }

    public override bool IsEmpty
    {
      get { return TargetTable == null; }
    }

    public override Expression this[SelectClauseType clause]
    {
      get { return clause == SelectClauseType.TargetTable ? TargetTable : clause == SelectClauseType.WhereList ? WhereList : null; }
    }

    public override IEnumerable<Expression> GetParts()
    {
      return new Expression[] { TargetTable, WhereList };
    }

    /// <summary>The columns the statement can name, by table: the target table's (after its alias).</summary>
    public Dictionary<ITableSourceInfo, List<ColumnSourceInfo>> GetAvailableColumnsByTables(bool validated)
    {
      var result = new Dictionary<ITableSourceInfo, List<ColumnSourceInfo>>();
      if (TargetTable != null)
        result[TargetTable] = TargetTable.Columns.OfType<IDbColumn>().Select(column => StatementManipulations.CreateColumnInfo(column, NameConverter, TargetTable.Alias)).ToList();
      return result;
    }
  }
}
