using System;
using System.Globalization;

namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
  /// <summary>
  /// The SQL Server Agent of a server: the copy database wizard runs its jobs through it, so it must be running
  /// on the servers the copy uses.
  /// </summary>
  public static class ServiceAgent
  {
    /// <summary>
    /// Whether the server's agent is running: its refresher keeps a session open on the server while it runs.
    /// </summary>
    public static bool IsRunning(IDataConnectionSupport connectionSupport)
    {
      if (connectionSupport == null)
        throw new ArgumentNullException("connectionSupport");
      object count = QueryHelper.ExecuteScalar(connectionSupport,
        "SELECT COUNT(*) FROM master.dbo.sysprocesses WHERE program_name = N'SQLAgent - Generic Refresher'");
      return count != null && count != DBNull.Value && Convert.ToInt32(count, CultureInfo.InvariantCulture) > 0;
    }
  }
}
