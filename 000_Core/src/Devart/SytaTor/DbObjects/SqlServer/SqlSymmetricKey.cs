using Devart.Shell;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>A symmetric key of a database: scripted from its text (Text) as the server gives it, dropped by its kind and name.</summary>
  public class SqlSymmetricKey : SqlSourceObject
  {
    public SqlSymmetricKey(IIocContainer container, string name, string database, IDataConnectionSupport connectionSupport, IServerInformation serverInformation)
      : base(container, name, database, null, connectionSupport, serverInformation)
    {
      ObjectType = "SymmetricKey";
    }

    protected override string Keyword
    {
      get { return "SYMMETRIC KEY"; }
    }
  }
}
