using System.Data.Common;

namespace Devart.Data.FreshBooks
{
  /// <summary>
  /// Creates the FreshBooks ADO.NET objects (088 FreshBooksConnection2 reads it as <c>a</c>, FreshBooksProvider as
  /// <c>Instance</c>); one shared instance.
  /// </summary>
  internal class FreshBooksProviderFactories : DbProviderFactory
  {
    public static FreshBooksProviderFactories Instance = new FreshBooksProviderFactories();

    internal static FreshBooksProviderFactories a { get { return Instance; } }

    public override DbConnection CreateConnection() { return new FreshBooksConnection2(); }
    public override DbCommand CreateCommand() { return new FreshBooksCommand(); }
    public override DbConnectionStringBuilder CreateConnectionStringBuilder() { return new FreshBooksConnectionStringBuilder(); }
    public override DbDataAdapter CreateDataAdapter() { return new FreshBooksDataAdapter(); }
    public override DbParameter CreateParameter() { return new FreshBooksParameter(); }
    public override DbCommandBuilder CreateCommandBuilder() { return new FreshBooksCommandBuilder(); }
  }
}
