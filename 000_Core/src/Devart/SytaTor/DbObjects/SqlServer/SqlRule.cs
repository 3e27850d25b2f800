using Devart.Shell;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>A rule (CREATE RULE) of a database schema: scripted from its text (Text) as the server gives it, dropped by its kind and name.</summary>
  public class SqlRule : SqlSourceObject
  {
    public SqlRule(IIocContainer container, string name, string database, string schema, IDataConnectionSupport connectionSupport, IServerInformation serverInformation)
      : base(container, name, database, schema, connectionSupport, serverInformation)
    {
      ObjectType = "Rule";
    }
  }
}
