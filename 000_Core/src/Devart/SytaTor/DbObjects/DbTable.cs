using System;
using System.Collections.Generic;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>
  /// A table of the object model: its columns, constraints, indexes and triggers (a provider's table derives from it).
  /// </summary>
  public abstract class DbTable : DbObject, IDbTable
  {
    protected DbTable()
    {
      Columns = new List<IDbColumn>();
      Constraints = new DbObjectCollection();
      Indexes = new DbObjectCollection();
      Triggers = new DbObjectCollection();
    }

    public IList<IDbColumn> Columns { get; private set; }

    public DbObjectCollection Constraints { get; private set; }

    public DbObjectCollection Indexes { get; private set; }

    public DbObjectCollection Triggers { get; private set; }

    /// <summary>The primary key among the Constraints; null when the table has none.</summary>
    public IDbObject PrimaryKey { get; set; }

    public void DeletePrimaryKey()
    {
      if (PrimaryKey == null)
        return;
      Constraints.Remove(PrimaryKey);
      PrimaryKey = null;
    }

    public void DeleteIndex(string name)
    {
      for (int i = Indexes.Count - 1; i >= 0; i--)
        if (string.Equals(Indexes[i].Name, name, StringComparison.OrdinalIgnoreCase))
          Indexes.RemoveAt(i);
    }

    /// <summary>
    /// Sets again which columns are unique after the keys or indexes changed (from the unique
    /// constraints and/or the unique indexes).
    /// </summary>
    public abstract void UpdateColumnsUnique(bool byConstraints, bool byIndexes);

    /// <summary>A copy whose collections are its own, so removing from them leaves this table as it is.</summary>
    public override object Clone()
    {
      DbTable table = (DbTable)base.Clone();
      table.Columns = new List<IDbColumn>(Columns);
      table.Constraints = Copy(Constraints);
      table.Indexes = Copy(Indexes);
      table.Triggers = Copy(Triggers);
      return table;
    }

    private static DbObjectCollection Copy(DbObjectCollection source)
    {
      DbObjectCollection copy = new DbObjectCollection();
      copy.IsSystem = source.IsSystem;
      foreach (IDbObject item in source)
        copy.Add(item);
      return copy;
    }
  }
}
