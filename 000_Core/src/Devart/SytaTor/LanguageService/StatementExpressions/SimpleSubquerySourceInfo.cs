using System.Collections;
using Devart.SytaTor.QueryBuilder;

namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>
  /// The query an INSERT takes its rows from, shown on the diagram as one table whose columns are its select items.
  /// Two infos of the same query are equal (the diagram keys its table by it).
  /// </summary>
  public class SimpleSubquerySourceInfo : ITableSourceInfo
  {
    public SimpleSubquerySourceInfo(SelectStatement subquery)
    {
      Subquery = subquery;
    }

    public SelectStatement Subquery { get; private set; }

    public string Hint
    {
      get { return ObjectName; }
    }

    public TableSourceType Type
    {
      get { return TableSourceType.SubqueryColumnInfo; }
    }

    public bool IsSynonym
    {
      get { return false; }
    }

    public string ObjectName
    {
      get { return "Query"; }
    }

    public string AliasName
    {
      get { return null; }
    }

    public string Identifier
    {
      get { return ObjectName; }
    }

    public string GetSourceText(SqlGenerator generator)
    {
      return "(" + generator.Generate(Subquery, false) + ")";
    }

    public string DisplayText
    {
      get { return ObjectName; }
    }

    public ICollection Columns
    {
      get { return Subquery == null ? new object[0] : (ICollection)Subquery.SelectList; }
    }

    public IDbObjectCollection Constraints
    {
      get { return null; }
    }

    public object Source
    {
      get { return Subquery; }
    }

    public override bool Equals(object obj)
    {
      SimpleSubquerySourceInfo other = obj as SimpleSubquerySourceInfo;
      return other != null && other.Subquery == Subquery;
    }

    public override int GetHashCode()
    {
      return Subquery == null ? 0 : Subquery.GetHashCode();
    }
  }
}
