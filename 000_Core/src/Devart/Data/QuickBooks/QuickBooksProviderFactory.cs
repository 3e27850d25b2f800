using System.Data.Common;

namespace Devart.Data.QuickBooks
{
  /// <summary>
  /// Creates the QuickBooks ADO.NET objects (099 QuickBooksConnection2 reads it as <c>Instance</c>);
  /// one shared instance.
  /// </summary>
  internal sealed class QuickBooksProviderFactory : DbProviderFactory
  {
    public static readonly QuickBooksProviderFactory Instance = new QuickBooksProviderFactory();

    public override DbConnection CreateConnection() { return new QuickBooksConnection2(); }
    public override DbCommand CreateCommand() { return new QuickBooksCommand(); }
    public override DbConnectionStringBuilder CreateConnectionStringBuilder() { return new QuickBooksConnectionStringBuilder(); }
    public override DbParameter CreateParameter() { return new QuickBooksParameter(); }
  }
}
