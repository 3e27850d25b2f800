using System.Collections;
using Devart.SytaTor.QueryBuilder;

namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>
  /// A FROM item as the designer's diagram shows it (no file held it; written from 004's callers): its table, view or
  /// subquery, its name and alias, the text it stands for in the statement, its columns and its table's constraints.
  /// </summary>
  public class TableSourceInfo : ITableSourceInfo
  {
    private readonly FromListItem item;

    public TableSourceInfo(FromListItem item)
    {
      this.item = item;
    }

    public string Hint
    {
      get { return DbObject != null && !string.IsNullOrEmpty(DbObject.FullName) ? DbObject.FullName : ObjectName; }
    }

    public TableSourceType Type
    {
      get { return item.Expression is SelectStatement ? TableSourceType.SubQuery : DbObject is IDbTable ? TableSourceType.Table : TableSourceType.Unknown; }
    }

    public bool IsSynonym
    {
      get { return false; }
    }

    public string ObjectName
    {
      get { return DbObject != null ? DbObject.Name : item.GetIdentifier(IdentifierOptions.None); }
    }

    public string AliasName
    {
      get { return item.Alias; }
    }

    public string Alias
    {
      get { return item.Alias; }
    }

    /// <summary>The name the statement knows the item by (its alias, else its name).</summary>
    public string Identifier
    {
      get { return item.GetIdentifier(IdentifierOptions.MarkAliases); }
    }

    public string GetSourceText(SqlGenerator generator)
    {
      SelectStatement subquery = item.Expression as SelectStatement;
      return subquery != null ? "(" + generator.Generate(subquery, false) + ")" : item.GetIdentifier(IdentifierOptions.None);
    }

    public string DisplayText
    {
      get { return string.IsNullOrEmpty(item.Alias) ? ObjectName : ObjectName + " (" + item.Alias + ")"; }
    }

    public ICollection Columns
    {
      get { return item.Columns; }
    }

    public IDbObjectCollection Constraints
    {
      get { IDbTable table = DbObject as IDbTable; return table == null ? null : table.Constraints; }
    }

    public object Source
    {
      get { return item.Reference ?? item.Expression; }
    }

    /// <summary>The grid cells that hold the item show it by its display text (as 004's own NullTableSourceInfo does).</summary>
    public override string ToString()
    {
      return DisplayText;
    }

    private IDbObject DbObject
    {
      get { return item.Reference as IDbObject; }
    }
  }
}
