using Devart.Shell;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>A database role or an application role of a database: scripted from its text (Text) as the server gives it, dropped by its kind and name.</summary>
  public class SqlRole : SqlSourceObject
  {
    public SqlRole(IIocContainer container, string name, string database, bool isApplicationRole, IDataConnectionSupport connectionSupport, IServerInformation serverInformation)
      : base(container, name, database, null, connectionSupport, serverInformation)
    {
      IsApplicationRole = isApplicationRole;
      ObjectType = isApplicationRole ? "ApplicationRole" : "DatabaseRole";
    }

    public bool IsApplicationRole { get; private set; }

    protected override string Keyword
    {
      get { return IsApplicationRole ? "APPLICATION ROLE" : "ROLE"; }
    }
  }
}
