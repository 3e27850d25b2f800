namespace Devart.SytaTor.DbObjects.MySql
{
  /// <summary>A key of a MySQL table and its columns; Type names it as the query builder reads it ("Primary", "ForeignKey", "Unique").</summary>
  public class MySqlConstraint : MySqlDbObject, IDbConstraint
  {
    public MySqlConstraint(string name, string constraintType, MySqlTable table)
      : base("Constraint", name, table.Owner, table.ConnectionSupport)
    {
      Type = constraintType == "PRIMARY KEY" ? "Primary" : constraintType == "FOREIGN KEY" ? "ForeignKey" : "Unique";
      Columns = new DbObjectCollection { ItemType = "Column", OwnerObject = this };
      OwnerObject = table;
    }

    public string Type { get; private set; }

    IDbObjectCollection IDbConstraint.Columns { get { return Columns; } }

    public DbObjectCollection Columns { get; private set; }
  }
}
