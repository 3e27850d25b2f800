using Devart.Shell;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>A remote service binding of a database: scripted from its text (Text) as the server gives it, dropped by its kind and name.</summary>
  public class SqlRemoteServiceBinding : SqlSourceObject
  {
    public SqlRemoteServiceBinding(IIocContainer container, string name, string database, IDataConnectionSupport connectionSupport, IServerInformation serverInformation)
      : base(container, name, database, null, connectionSupport, serverInformation)
    {
      ObjectType = "RemoteServiceBinding";
    }

    protected override string Keyword
    {
      get { return "REMOTE SERVICE BINDING"; }
    }
  }
}
