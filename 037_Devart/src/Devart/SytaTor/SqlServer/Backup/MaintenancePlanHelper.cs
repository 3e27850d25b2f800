/*
 * Reports whether the server's 'Agent XPs' configuration option is currently in use, which is true
 * only when value_in_use reads as the integer 1.
 */
using Devart.SytaTor;
using Devart.SytaTor.Utils;

namespace Devart.SytaTor.SqlServer.Backup
{
  internal static class MaintenancePlanHelper
  {
    public static bool IsSqlServerAgentRunning(IDataConnectionSupport connectionSupport)
    {
      Guard.ArgumentNotNull((object) connectionSupport, nameof (connectionSupport));
      // Starting at 0 means a failed query, swallowed below, gives false.
      object result = (object) 0;
      try
      {
        result = QueryHelper.ExecuteScalar(connectionSupport, "SELECT cfg.value_in_use FROM sys.configurations AS cfg WITH (NOLOCK) WHERE cfg.name = 'Agent XPs'", (string) null);
      }
      catch
      {
      }
      // A null or non-int result also gives false.
      return result is int && (int) result == 1;
    }
  }
}
