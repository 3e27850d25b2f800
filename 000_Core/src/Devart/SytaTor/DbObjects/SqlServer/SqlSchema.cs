using Devart.Shell;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>A schema of a database (its name alone, no schema before it): scripted from its text (Text) as the server gives it, dropped by its kind and name.</summary>
  public class SqlSchema : SqlSourceObject
  {
    public SqlSchema(IIocContainer container, string name, string database, string schema, IDataConnectionSupport connectionSupport, IServerInformation serverInformation)
      : base(container, name, database, schema, connectionSupport, serverInformation)
    {
      ObjectType = "Schema";
    }
  }
}
