using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Shell;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>A table of a SQL Server database: its columns, triggers and statistics.</summary>
  public class SqlTable : SqlDbObject, IDbTable
  {
    public SqlTable(IIocContainer container, string name, string database, string schema, IDataConnectionSupport connectionSupport, IServerInformation serverInformation)
      : base(container, name, database, schema, connectionSupport, serverInformation)
    {
      ObjectType = "Table";
      Columns = new List<IDbColumn>();
      Triggers = new DbObjectCollection { ItemType = "Trigger", OwnerObject = this };
      Statistics = new DbObjectCollection { ItemType = "Statistic", OwnerObject = this };
      Constraints = new DbObjectCollection { ItemType = "Constraint", OwnerObject = this };
      Indexes = new DbObjectCollection { ItemType = "Index", OwnerObject = this };
    }

    public IList<IDbColumn> Columns { get; private set; }
    public DbObjectCollection Triggers { get; private set; }
    public DbObjectCollection Statistics { get; private set; }
    public DbObjectCollection Constraints { get; private set; }
    public DbObjectCollection Indexes { get; private set; }

    public override string GetDdlText(IOptionGroup options)
    {
      return "CREATE TABLE " + QuotedName + " (\r\n  "
        + string.Join(",\r\n  ", Columns.Select(c => c.GetDdlText(options))) + "\r\n)";
    }

    /// <summary>
    /// The statements that turn the original table into this one: a rename (sp_rename), then the columns
    /// dropped, the columns whose type or nullability changed, and the columns added (matched by name).
    /// </summary>
    public override string GetAlterText(IDbObject originalObject, IOptionGroup options)
    {
      var old = (SqlTable)originalObject;
      var script = new List<string>();
      if (!string.Equals(old.Name, Name, StringComparison.Ordinal))
        script.Add(old.GetRenameText(Name));
      string alter = "ALTER TABLE " + QuotedName + " ";
      foreach (IDbColumn column in old.Columns.Where(c => Find(Columns, c.Name) == null))
        script.Add(alter + column.GetDropText(options));
      foreach (IDbColumn column in Columns)
      {
        IDbColumn before = Find(old.Columns, column.Name);
        string text = before == null ? "ADD " + column.GetDdlText(options) : column.GetAlterText(before, options);
        if (!string.IsNullOrEmpty(text))
          script.Add(alter + text);
      }
      return string.Join("\r\n", script);
    }

    private static IDbColumn Find(IEnumerable<IDbColumn> columns, string name)
    {
      return columns.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    public override object Clone()
    {
      var table = (SqlTable)base.Clone();
      table.Columns = new List<IDbColumn>(Columns.Select(c => (IDbColumn)((SqlDbObject)c).CloneTo(null)));
      return table;
    }
  }
}
