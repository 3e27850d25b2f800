using Devart.Shell;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>A user-defined data type (alias type) of a database schema: scripted from its text (Text) as the server gives it, dropped by its kind and name.</summary>
  public class SqlUserDataType : SqlSourceObject
  {
    public SqlUserDataType(IIocContainer container, string name, string database, string schema, IDataConnectionSupport connectionSupport, IServerInformation serverInformation)
      : base(container, name, database, schema, connectionSupport, serverInformation)
    {
      ObjectType = "UserDataType";
    }

    protected override string Keyword
    {
      get { return "TYPE"; }
    }
  }
}
