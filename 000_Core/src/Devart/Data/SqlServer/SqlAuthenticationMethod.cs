// Stand-in for the vendor's SQL Server data provider (Devart.Data.SqlServer), which no registry serves: SqlAuthenticationMethod.
namespace Devart.Data.SqlServer
{
  /// <summary>
  /// How a SQL Server connection signs in (its connection string's Authentication). Windows authentication
  /// is given as NotSpecified with Integrated Security on; the connection editors of other versions name the
  /// Windows and SQL Server choices in their own words, given here as second names.
  /// </summary>
  public enum SqlAuthenticationMethod
  {
    NotSpecified,
    WindowsAuthentication = NotSpecified,

    SqlPassword,
    SqlServer = SqlPassword,
    SqlServerAuthentication = SqlPassword,

    ActiveDirectoryPassword,

    ActiveDirectoryIntegrated
  }
}
