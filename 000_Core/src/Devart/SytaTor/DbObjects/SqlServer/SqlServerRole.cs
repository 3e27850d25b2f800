using Devart.Shell;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>A server role: scripted from its text (Text) as the server gives it, dropped by its kind and name.</summary>
  public class SqlServerRole : SqlSourceObject
  {
    public SqlServerRole(IIocContainer container, string name, IDataConnectionSupport connectionSupport, IServerInformation serverInformation)
      : base(container, name, null, null, connectionSupport, serverInformation)
    {
      ObjectType = "ServerRole";
    }

    protected override string Keyword
    {
      get { return "SERVER ROLE"; }
    }
  }
}
