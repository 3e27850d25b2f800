using System.Data.Common;

namespace Devart.Data.MySql
{
  /// <summary>Makes the MySQL provider's objects: connections, commands, parameters, adapters, command builders and connection string builders.</summary>
  internal sealed class MySqlProviderFactory : DbProviderFactory
  {
    public static readonly MySqlProviderFactory Instance = new MySqlProviderFactory();

    private MySqlProviderFactory()
    {
    }

    public override DbConnection CreateConnection()
    {
      return new MySqlConnection();
    }

    public override DbCommand CreateCommand()
    {
      return new MySqlCommand();
    }

    public override DbParameter CreateParameter()
    {
      return new CommandParameter();
    }

    public override DbDataAdapter CreateDataAdapter()
    {
      return new MySqlDataAdapter();
    }

    public override DbCommandBuilder CreateCommandBuilder()
    {
      return new MySqlCommandBuilder();
    }

    public override DbConnectionStringBuilder CreateConnectionStringBuilder()
    {
      return new MySqlConnectionStringBuilder();
    }
  }
}
