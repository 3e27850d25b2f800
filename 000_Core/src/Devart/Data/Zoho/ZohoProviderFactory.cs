using System.Data.Common;

namespace Devart.Data.Zoho
{
  /// <summary>
  /// Creates the Zoho ADO.NET objects (108 ZohoConnection2 reads it as <c>Instance</c>); one
  /// shared instance.
  /// </summary>
  internal sealed class ZohoProviderFactory : DbProviderFactory
  {
    public static readonly ZohoProviderFactory Instance = new ZohoProviderFactory();

    public override DbConnection CreateConnection() { return new ZohoConnection2(); }
    public override DbCommand CreateCommand() { return new ZohoCommand(); }
    public override DbConnectionStringBuilder CreateConnectionStringBuilder() { return new ZohoConnectionStringBuilder(); }
    public override DbParameter CreateParameter() { return new ZohoParameter(); }
  }
}
