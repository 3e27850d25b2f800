using Devart.Shell;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>A partition function of a database: scripted from its text (Text) as the server gives it, dropped by its kind and name.</summary>
  public class SqlPartitionFunction : SqlSourceObject
  {
    public SqlPartitionFunction(IIocContainer container, string name, string database, IDataConnectionSupport connectionSupport, IServerInformation serverInformation)
      : base(container, name, database, null, connectionSupport, serverInformation)
    {
      ObjectType = "PartitionFunction";
    }

    protected override string Keyword
    {
      get { return "PARTITION FUNCTION"; }
    }
  }
}
