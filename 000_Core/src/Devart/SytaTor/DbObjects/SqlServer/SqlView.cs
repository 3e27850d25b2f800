using Devart.Shell;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>A view of a SQL Server database, with the statistics kept on it.</summary>
  public class SqlView : SqlSourceObject
  {
    public SqlView(IIocContainer container, string name, string database, string schema, IDataConnectionSupport connectionSupport, IServerInformation serverInformation)
      : base(container, name, database, schema, connectionSupport, serverInformation)
    {
      ObjectType = "View";
      Statistics = new DbObjectCollection { ItemType = "Statistic", OwnerObject = this };
    }

    public DbObjectCollection Statistics { get; private set; }
  }
}
