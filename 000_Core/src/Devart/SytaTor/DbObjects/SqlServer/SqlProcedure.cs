using Devart.Shell;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>A stored procedure of a SQL Server database.</summary>
  public class SqlProcedure : SqlSourceObject
  {
    public SqlProcedure(IIocContainer container, string name, string database, string schema, IDataConnectionSupport connectionSupport, IServerInformation serverInformation)
      : base(container, name, database, schema, connectionSupport, serverInformation)
    {
      ObjectType = "Procedure";
    }
  }
}
