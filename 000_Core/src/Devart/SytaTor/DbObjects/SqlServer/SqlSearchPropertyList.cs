using Devart.Shell;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>A search property list of a database: scripted from its text (Text) as the server gives it, dropped by its kind and name.</summary>
  public class SqlSearchPropertyList : SqlSourceObject
  {
    public SqlSearchPropertyList(IIocContainer container, string name, string database, string schema, IDataConnectionSupport connectionSupport, IServerInformation serverInformation)
      : base(container, name, database, schema, connectionSupport, serverInformation)
    {
      ObjectType = "SearchPropertyList";
    }

    public SqlSearchPropertyList(IIocContainer container, string name, string database, IDataConnectionSupport connectionSupport, IServerInformation serverInformation)
      : base(container, name, database, null, connectionSupport, serverInformation)
    {
      ObjectType = "SearchPropertyList";
    }

    protected override string Keyword
    {
      get { return "SEARCH PROPERTY LIST"; }
    }
  }
}
