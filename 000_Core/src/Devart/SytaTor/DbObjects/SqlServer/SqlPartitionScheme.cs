using Devart.Shell;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>A partition scheme of a database: scripted from its text (Text) as the server gives it, dropped by its kind and name.</summary>
  public class SqlPartitionScheme : SqlSourceObject
  {
    public SqlPartitionScheme(IIocContainer container, string name, string database, IDataConnectionSupport connectionSupport, IServerInformation serverInformation)
      : base(container, name, database, null, connectionSupport, serverInformation)
    {
      ObjectType = "PartitionScheme";
    }

    protected override string Keyword
    {
      get { return "PARTITION SCHEME"; }
    }
  }
}
