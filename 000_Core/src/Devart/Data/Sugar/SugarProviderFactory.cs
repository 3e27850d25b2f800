using System.Data.Common;

namespace Devart.Data.Sugar
{
  /// <summary>
  /// Creates the Sugar ADO.NET objects (105 SugarConnection2 reads it as <c>Instance</c>); one shared instance.
  /// </summary>
  internal sealed class SugarProviderFactory : DbProviderFactory
  {
    public static readonly SugarProviderFactory Instance = new SugarProviderFactory();

    public override DbConnection CreateConnection() { return new SugarConnection2(); }
    public override DbCommand CreateCommand() { return new SugarCommand(); }
    public override DbConnectionStringBuilder CreateConnectionStringBuilder() { return new SugarConnectionStringBuilder(); }
    public override DbParameter CreateParameter() { return new SugarParameter(); }
  }
}
