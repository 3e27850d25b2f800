using System;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>
  /// A table of the object model: its columns, constraints (the primary key among them), indexes
  /// and triggers, each a collection of child objects kept by name.
  /// </summary>
  public abstract class DbTable : DbObject
  {
    private readonly DbObjectCollection columns = new DbObjectCollection();
    private readonly DbObjectCollection constraints = new DbObjectCollection();
    private readonly DbObjectCollection indexes = new DbObjectCollection();
    private readonly DbObjectCollection triggers = new DbObjectCollection();

    public DbObjectCollection Columns
    {
      get { return columns; }
    }

    public DbObjectCollection Constraints
    {
      get { return constraints; }
    }

    public DbObjectCollection Indexes
    {
      get { return indexes; }
    }

    public DbObjectCollection Triggers
    {
      get { return triggers; }
    }

    /// <summary>The primary key among the constraints, or null.</summary>
    public abstract IDbObject PrimaryKey { get; }

    public virtual void DeletePrimaryKey()
    {
      IDbObject primaryKey = PrimaryKey;
      if (primaryKey != null)
        constraints.Remove(primaryKey);
    }

    public virtual void DeleteIndex(string name)
    {
      int index = indexes.IndexOf(name);
      if (index != -1)
        indexes.RemoveAt(index);
    }

    /// <summary>
    /// Sets again which columns are unique after the keys or indexes changed (from the unique
    /// constraints and/or the unique indexes).
    /// </summary>
    public abstract void UpdateColumnsUnique(bool byConstraints, bool byIndexes);
  }
}
