using Devart.Shell;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>A CLR user-defined type of a database schema: scripted from its text (Text) as the server gives it, dropped by its kind and name.</summary>
  public class SqlClrType : SqlSourceObject
  {
    public SqlClrType(IIocContainer container, string name, string database, string schema, IDataConnectionSupport connectionSupport, IServerInformation serverInformation)
      : base(container, name, database, schema, connectionSupport, serverInformation)
    {
      ObjectType = "ClrType";
    }

    protected override string Keyword
    {
      get { return "TYPE"; }
    }
  }
}
