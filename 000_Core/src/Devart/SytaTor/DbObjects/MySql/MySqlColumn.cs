namespace Devart.SytaTor.DbObjects.MySql
{
  /// <summary>A column of a MySQL table or view: its name and type; its owner is its table.</summary>
  public class MySqlColumn : MySqlDbObject, IDbColumn
  {
    public MySqlColumn(string name, IDbColumnType dataType, MySqlDbObject table)
      : base("Column", name, table.Owner, table.ConnectionSupport)
    {
      DataType = dataType;
      OwnerObject = table;
    }

    public IDbColumnType DataType { get; private set; }

    /// <summary>The table's full name and the column's (`db`.table.column).</summary>
    public override string FullName
    {
      get { return OwnerObject.FullName + "." + new Devart.SytaTor.MySql.MySqlNameConverter().Validate(Name, ValidateOptions.None); }
      set { }
    }
  }
}
