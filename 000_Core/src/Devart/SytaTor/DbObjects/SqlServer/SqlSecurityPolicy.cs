using Devart.Shell;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>A row-level security policy of a database schema: scripted from its text (Text) as the server gives it, dropped by its kind and name.</summary>
  public class SqlSecurityPolicy : SqlSourceObject
  {
    public SqlSecurityPolicy(IIocContainer container, string name, string database, string schema, IDataConnectionSupport connectionSupport, IServerInformation serverInformation)
      : base(container, name, database, schema, connectionSupport, serverInformation)
    {
      ObjectType = "SecurityPolicy";
    }

    protected override string Keyword
    {
      get { return "SECURITY POLICY"; }
    }
  }
}
