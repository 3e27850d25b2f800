using Devart.Shell;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>An asymmetric key of a database: scripted from its text (Text) as the server gives it, dropped by its kind and name.</summary>
  public class SqlAsymmetricKey : SqlSourceObject
  {
    public SqlAsymmetricKey(IIocContainer container, string name, string database, IDataConnectionSupport connectionSupport, IServerInformation serverInformation)
      : base(container, name, database, null, connectionSupport, serverInformation)
    {
      ObjectType = "AsymmetricKey";
    }

    protected override string Keyword
    {
      get { return "ASYMMETRIC KEY"; }
    }
  }
}
