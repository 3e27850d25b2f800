using Devart.Shell;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>A DML trigger of a SQL Server table or view (TableName names it, in the trigger's schema).</summary>
  public class SqlTrigger : SqlSourceObject
  {
    public SqlTrigger(IIocContainer container, string name, string database, string schema, IDataConnectionSupport connectionSupport, IServerInformation serverInformation)
      : base(container, name, database, schema, connectionSupport, serverInformation)
    {
      ObjectType = "Trigger";
    }

    public string TableName { get; set; }
  }
}
