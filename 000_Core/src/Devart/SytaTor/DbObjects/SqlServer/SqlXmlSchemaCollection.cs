using Devart.Shell;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>An XML schema collection of a database schema: scripted from its text (Text) as the server gives it, dropped by its kind and name.</summary>
  public class SqlXmlSchemaCollection : SqlSourceObject
  {
    public SqlXmlSchemaCollection(IIocContainer container, string name, string database, string schema, IDataConnectionSupport connectionSupport, IServerInformation serverInformation)
      : base(container, name, database, schema, connectionSupport, serverInformation)
    {
      ObjectType = "XmlSchemaCollection";
    }

    protected override string Keyword
    {
      get { return "XML SCHEMA COLLECTION"; }
    }
  }
}
