using Devart.Shell;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>A column of a SQL Server table: its type, nullability, identity and default.</summary>
  public class SqlColumn : SqlDbObject, IDbColumn
  {
    public SqlColumn(IIocContainer container, string name, SqlColumnType dataType, IDataConnectionSupport connectionSupport, IServerInformation serverInformation)
      : base(container, name, null, null, connectionSupport, serverInformation)
    {
      ObjectType = "Column";
      DataType = dataType;
      Nullable = true;
    }

    public SqlColumnType DataType { get; set; }
    IDbColumnType IDbColumn.DataType { get { return DataType; } }
    public bool Nullable { get; set; }
    public bool IsIdentity { get; set; }
    public string DefaultValue { get; set; }

    /// <summary>The column as a CREATE TABLE or ADD lists it: [name] type [IDENTITY] NULL|NOT NULL [DEFAULT ...].</summary>
    public override string GetDdlText(IOptionGroup options)
    {
      return QuoteName(Name) + " " + DataType.GetTypeString() + (IsIdentity ? " IDENTITY" : string.Empty)
        + (Nullable && !IsIdentity ? " NULL" : " NOT NULL")
        + (string.IsNullOrEmpty(DefaultValue) ? string.Empty : " DEFAULT " + DefaultValue);
    }

    /// <summary>The column's type and nullability as ALTER COLUMN takes them; empty when they did not change.</summary>
    public override string GetAlterText(IDbObject originalObject, IOptionGroup options)
    {
      var old = (SqlColumn)originalObject;
      if (old.DataType.GetTypeString() == DataType.GetTypeString() && old.Nullable == Nullable)
        return string.Empty;
      return "ALTER COLUMN " + QuoteName(Name) + " " + DataType.GetTypeString() + (Nullable ? " NULL" : " NOT NULL");
    }

    public override string GetDropText(IOptionGroup options)
    {
      return "DROP COLUMN " + QuoteName(Name);
    }
  }
}
