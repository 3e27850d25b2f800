using System.Data.Common;

namespace Devart.Data.DB2
{
  /// <summary>
  /// The DB2 provider's factory (DB2Connection.DbProviderFactory, Db2ConnectionFactory.GetProviderFactory):
  /// makes its connections, commands, parameters and connection string builders.
  /// </summary>
  internal sealed class Db2ProviderRegistry : DbProviderFactory
  {
    public static readonly Db2ProviderRegistry Instance = new Db2ProviderRegistry();

    private Db2ProviderRegistry()
    {
    }

    public override DbConnection CreateConnection()
    {
      return new DB2Connection();
    }

    public override DbCommand CreateCommand()
    {
      return new Db2Command();
    }

    public override DbParameter CreateParameter()
    {
      return new DB2Parameter2();
    }

    public override DbConnectionStringBuilder CreateConnectionStringBuilder()
    {
      return new DB2ConnectionStringBuilder();
    }
  }
}
