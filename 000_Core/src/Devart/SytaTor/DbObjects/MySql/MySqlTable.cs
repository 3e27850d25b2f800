using System;
using System.Data;
using Devart.Shell;
using System.Linq;

namespace Devart.SytaTor.DbObjects.MySql
{
  /// <summary>
  /// A table of a MySQL database: its columns, and its primary, unique and foreign keys with their columns
  /// (information_schema.TABLE_CONSTRAINTS and KEY_COLUMN_USAGE), by which the query builder marks key columns.
  /// </summary>
  public class MySqlTable : MySqlView, IDbTable
  {
    public MySqlTable(string name, string database, IDataConnectionSupport connectionSupport)
      : base("Table", name, database, connectionSupport)
    {
      Constraints = new DbObjectCollection { ItemType = "Constraint", OwnerObject = this };
      Indexes = new DbObjectCollection { ItemType = "Index", OwnerObject = this };
      Triggers = new DbObjectCollection { ItemType = "Trigger", OwnerObject = this };
    }

    public DbObjectCollection Constraints { get; private set; }

    public DbObjectCollection Indexes { get; private set; }

    public DbObjectCollection Triggers { get; private set; }

    public override bool Describe(bool force, IOptionGroup options = null)
    {
      if (ObjectState == DbObjectState.Unchanged && !force)
        return true;
      base.Describe(true, options);
      Constraints.Clear();
      QueryHelper.ExecuteReader(ConnectionSupport,
        "SELECT k.CONSTRAINT_NAME, c.CONSTRAINT_TYPE, k.COLUMN_NAME FROM information_schema.KEY_COLUMN_USAGE k"
        + " JOIN information_schema.TABLE_CONSTRAINTS c ON c.CONSTRAINT_SCHEMA = k.CONSTRAINT_SCHEMA AND c.TABLE_NAME = k.TABLE_NAME AND c.CONSTRAINT_NAME = k.CONSTRAINT_NAME"
        + " WHERE k.TABLE_SCHEMA = @p0 AND k.TABLE_NAME = @p1 ORDER BY k.CONSTRAINT_NAME, k.ORDINAL_POSITION",
        new object[] { Owner, Name }, ReadKeys, null);
      return true;
    }

    private void ReadKeys(IDataReader reader)
    {
      while (reader.Read())
      {
        string name = reader.GetString(0);
        var key = (MySqlConstraint)Constraints.FirstOrDefault(c => c.Name == name);
        if (key == null)
          Constraints.Add(key = new MySqlConstraint(name, reader.GetString(1), this));
        IDbColumn column = Columns.FirstOrDefault(c => string.Equals(c.Name, reader.GetString(2), StringComparison.OrdinalIgnoreCase));
        if (column != null)
          key.Columns.Add(column);
      }
    }
  }
}
