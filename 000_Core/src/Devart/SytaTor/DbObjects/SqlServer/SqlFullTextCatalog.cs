using Devart.Shell;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>A full-text catalog of a database: scripted from its text (Text) as the server gives it, dropped by its kind and name.</summary>
  public class SqlFullTextCatalog : SqlSourceObject
  {
    public SqlFullTextCatalog(IIocContainer container, string name, string database, IDataConnectionSupport connectionSupport, IServerInformation serverInformation)
      : base(container, name, database, null, connectionSupport, serverInformation)
    {
      ObjectType = "FullTextCatalog";
    }

    protected override string Keyword
    {
      get { return "FULLTEXT CATALOG"; }
    }
  }
}
