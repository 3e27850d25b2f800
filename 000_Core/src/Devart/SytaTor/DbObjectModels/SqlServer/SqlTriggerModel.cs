namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A SQL Server trigger: DML on a table or view, DDL on a database or the server, or a logon trigger, with the events it fires on and its order for each.</summary>
  public class SqlTriggerModel : TriggerModel, ISourceObject, IStoredRoutine, ISqlAnsiSettingsProvider, IClrObjectModel
  {
    public SqlTriggerModel(ObjectModelName name, ILocation location)
      : base(name, null, location)
    {
    }

    public System.Collections.Generic.Dictionary<SqlTriggerEvent, TriggerOrder> TriggerOrders { get; set; }

    public bool IsNotForReplication { get; set; }

    public bool IsAppend { get; set; }

    public bool IsLogon { get; set; }

    public string ExecuteAs { get; set; }

    public bool IsEncrypted { get; set; }

    public bool AnsiNulls { get; set; }

    public IDbObjectReference Assembly { get; set; }

    public System.Collections.Generic.IList<string> EntityName { get; set; }
  }
}
