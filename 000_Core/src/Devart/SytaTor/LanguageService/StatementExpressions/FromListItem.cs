using System.Collections.Generic;

namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>
  /// An item of a FROM list: a table's name (or the subquery it wraps), its alias and the text that follows it.
  /// Links are the joins and the nodes of the statement that name the item's columns.
  /// </summary>
  public class FromListItem : CompoundExpression
  {
    private readonly List<Expression> links = new List<Expression>();

    public FromListItem(string text)
      : base(text, null)
    {
    }

    public string Alias { get; set; }

    public string PostOptions { get; set; }

    public List<Expression> Links
    {
      get { return links; }
    }

    /// <summary>
    /// The alias with MarkAliases or SkipWildCards (the name the statement knows the item by); else the name (the
    /// table's, once the analysis cleared the text), without its schema with SkipWildCards.
    /// </summary>
    public override string GetIdentifier(IdentifierOptions options)
    {
      if ((options & (IdentifierOptions.MarkAliases | IdentifierOptions.SkipWildCards)) != 0 && (options & IdentifierOptions.PureIdentifier) == 0 && !string.IsNullOrEmpty(Alias))
        return Alias;
      IDbObject table = Reference as IDbObject;
      string name = string.IsNullOrEmpty(Text) && table != null ? ((options & (IdentifierOptions.SkipWildCards | IdentifierOptions.PureIdentifier)) != 0 || string.IsNullOrEmpty(table.FullName) ? table.Name : table.FullName) : Text;
      if ((options & IdentifierOptions.SkipWildCards) != 0 && name != null)
        return name.Substring(name.LastIndexOf('.') + 1);
      return name;
    }

    /// <summary>The column of the item's table (or subquery) with its name after the item's alias.</summary>
    /// <summary>The columns the item gives: its table's, or its subquery's select items.</summary>
    public System.Collections.ICollection Columns
    {
      get
      {
        SelectStatement subquery = Expression as SelectStatement;
        IDbColumnsContainer table = Reference as IDbColumnsContainer;
        return subquery != null ? (System.Collections.ICollection)subquery.SelectList : table != null ? (System.Collections.ICollection)table.Columns : new object[0];
      }
    }

    /// <summary>The item as the diagram shows it.</summary>
    public ITableSourceInfo TableInfo
    {
      get { return tableInfo ?? (tableInfo = new TableSourceInfo(this)); }
    }

    private ITableSourceInfo tableInfo;

    public ColumnInfo CreateColumnInfo(object column)
    {
      SelectStatement statement = Statement;
      string name = statement == null ? column.ToString() : statement.GetName(column, false);
      return new ColumnInfo(this, column, GetIdentifier(IdentifierOptions.MarkAliases | IdentifierOptions.SkipWildCards) + "." + name);
    }
  }
}
