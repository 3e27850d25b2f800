using System.Collections;
using Devart.SytaTor.QueryBuilder;

namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>The target table of a DML statement: a FROM-like item of one database object, shown by the diagram as its table.</summary>
  public class TableExpression : FromListItem, ITableSourceInfo
  {
    public TableExpression(string text)
      : base(text)
    {
    }

    public IDbObject DbObject
    {
      get { return Reference as IDbObject; }
      set { Reference = value; }
    }

    string ITableSourceInfo.Hint { get { return TableInfo.Hint; } }
    TableSourceType ITableSourceInfo.Type { get { return TableInfo.Type; } }
    bool ITableSourceInfo.IsSynonym { get { return false; } }
    string ITableSourceInfo.ObjectName { get { return TableInfo.ObjectName; } }
    string ITableSourceInfo.AliasName { get { return Alias; } }
    string ITableSourceInfo.Identifier { get { return TableInfo.Identifier; } }
    string ITableSourceInfo.GetSourceText(SqlGenerator generator) { return TableInfo.GetSourceText(generator); }
    string ITableSourceInfo.DisplayText { get { return TableInfo.DisplayText; } }
    IDbObjectCollection ITableSourceInfo.Constraints { get { return TableInfo.Constraints; } }
    object ITableSourceInfo.Source { get { return DbObject; } }
  }
}
