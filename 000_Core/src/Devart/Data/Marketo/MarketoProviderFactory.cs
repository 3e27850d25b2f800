using System.Data.Common;

namespace Devart.Data.Marketo
{
  /// <summary>
  /// Creates the Marketo ADO.NET objects (MarketoConnection reads it as <c>Instance</c>); one shared instance.
  /// </summary>
  internal sealed class MarketoProviderFactory : DbProviderFactory
  {
    public static readonly MarketoProviderFactory Instance = new MarketoProviderFactory();

    public override DbConnection CreateConnection() { return new MarketoConnection(); }
    public override DbCommand CreateCommand() { return new MarketoCommand(); }
    public override DbConnectionStringBuilder CreateConnectionStringBuilder() { return new MarketoConnectionStringBuilder(); }
    public override DbParameter CreateParameter() { return new MarketoParameter(); }
  }
}
