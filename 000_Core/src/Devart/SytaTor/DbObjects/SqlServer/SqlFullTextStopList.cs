using Devart.Shell;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>A full-text stoplist of a database: scripted from its text (Text) as the server gives it, dropped by its kind and name.</summary>
  public class SqlFullTextStopList : SqlSourceObject
  {
    public SqlFullTextStopList(IIocContainer container, string name, string database, IDataConnectionSupport connectionSupport, IServerInformation serverInformation)
      : base(container, name, database, null, connectionSupport, serverInformation)
    {
      ObjectType = "FullTextStoplist";
    }

    protected override string Keyword
    {
      get { return "FULLTEXT STOPLIST"; }
    }
  }
}
