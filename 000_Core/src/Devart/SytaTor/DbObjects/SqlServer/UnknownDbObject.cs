using Devart.Shell;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>An object of a database schema whose kind the server did not tell: scripted from its text (Text) as the server gives it, dropped by its kind and name.</summary>
  public class UnknownDbObject : SqlSourceObject
  {
    public UnknownDbObject(IIocContainer container, string name, string database, string schema, IDataConnectionSupport connectionSupport, IServerInformation serverInformation)
      : base(container, name, database, schema, connectionSupport, serverInformation)
    {
      ObjectType = "Unknown";
    }

    protected override string Keyword
    {
      get { return "OBJECT"; }
    }
  }
}
