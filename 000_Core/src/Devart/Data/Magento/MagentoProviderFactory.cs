using System.Data.Common;

namespace Devart.Data.Magento
{
  /// <summary>
  /// Creates the Magento ADO.NET objects (090 MagentoConnection and the SSIS MagentoHelper read it as
  /// <c>Instance</c>); one shared instance.
  /// </summary>
  internal class MagentoProviderFactory : DbProviderFactory
  {
    public static MagentoProviderFactory Instance = new MagentoProviderFactory();

    public override DbConnection CreateConnection() { return new MagentoConnection(); }
    public override DbCommand CreateCommand() { return new MagentoCommand(); }
    public override DbConnectionStringBuilder CreateConnectionStringBuilder() { return new MagentoConnectionStringBuilder(); }
    public override DbDataAdapter CreateDataAdapter() { return new MagentoDataAdapter(); }
    public override DbParameter CreateParameter() { return new MagentoParameter(); }
    public override DbCommandBuilder CreateCommandBuilder() { return new MagentoCommandBuilder(); }
  }
}
