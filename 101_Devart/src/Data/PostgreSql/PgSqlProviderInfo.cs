using Devart.Common;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  ///   Contains provider settings information for obleZa for PostgreSQL.
  /// </summary>
  /// <remarks>
  ///   A single shared instance is available through the Instance property.
  /// </remarks>
  internal class PgSqlProviderInfo : DAConfiguration
  {
    private static PgSqlProviderInfo _instance;

    /// <summary>
    /// Base settings are the provider namespace, a short provider name and default port 5432.
    /// </summary>
    public PgSqlProviderInfo()
      : base("Devart.Data.PostgreSql", "PostgreSql", 5432)
    {
    }

    public static PgSqlProviderInfo Instance
    {
      get
      {
        // Lazy creation without locking, so concurrent first calls can each build an instance; the
        // last one assigned is kept.
        if (_instance == null)
          _instance = new PgSqlProviderInfo();
        return _instance;
      }
    }
  }
}
