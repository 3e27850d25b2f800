/*
 * Extension methods for IServerInformation that hold boolean tests and named arguments built from
 * them. Each version test compares ServerVersionNumber with a fixed threshold and is true for that
 * threshold and anything above it. The other tests read a property by name through GetProperty and
 * unbox it. Each Argument method pairs an argument name such as "is_2008" with the boxed result of
 * the matching test, computed on each call.
 */
using System.Collections.Generic;
using Devart.Data.SqlServer;
using Devart.SytaTor;

namespace Devart.SytaTor.Repository.SqlServer
{
  public static class ServerInformationExtensions
  {
    public static bool IsAzure(this IServerInformation serverInfo)
    {
      // The unboxing cast throws NullReferenceException if the property is null, and
      // InvalidCastException if it is not a bool.
      return (bool) serverInfo.GetProperty("IsSqlAzure");
    }

    public static bool IsBackup(this IServerInformation serverInfo)
    {
      return (bool) serverInfo.GetProperty("IsBackup");
    }

    public static bool IsSql2000orAbove(this IServerInformation serverInfo)
    {
      return serverInfo.ServerVersionNumber >= 8000000;
    }

    public static bool IsSql2005orAbove(this IServerInformation serverInfo)
    {
      return serverInfo.ServerVersionNumber >= 9000000;
    }

    public static bool IsSql2008orAbove(this IServerInformation serverInfo)
    {
      return serverInfo.ServerVersionNumber >= 10000000;
    }

    public static bool IsSql2008R2orAbove(this IServerInformation serverInfo)
    {
      // For example, version 10500000 passes this check and every lower one, but fails the
      // 11000000 check.
      return serverInfo.ServerVersionNumber >= 10500000;
    }

    public static bool IsSql2012orAbove(this IServerInformation serverInfo)
    {
      return serverInfo.ServerVersionNumber >= 11000000;
    }

    public static bool IsSql2014orAbove(this IServerInformation serverInfo)
    {
      return serverInfo.ServerVersionNumber >= 12000000;
    }

    public static bool IsSqlExpress(this IServerInformation serverInfo)
    {
      // The property must be a boxed int: any other boxed numeric type throws InvalidCastException
      // instead of comparing.
      return (int) serverInfo.GetProperty("ServerEngineNumber") == 4;
    }

    public static bool IsSql2016orAbove(this IServerInformation serverInfo)
    {
      return serverInfo.ServerVersionNumber >= 13000000;
    }

    public static KeyValuePair<string, object> IsSql2005Argument(this IServerInformation serverInfo)
    {
      // For example, a server that reports 9000000 gives ("is_2005", true) here and ("is_2008",
      // false) from IsSql2008Argument.
      return new KeyValuePair<string, object>("is_2005", (object)serverInfo.IsSql2005orAbove());
    }

    public static KeyValuePair<string, object> IsSql2008Argument(this IServerInformation serverInfo)
    {
      return new KeyValuePair<string, object>("is_2008", (object)serverInfo.IsSql2008orAbove());
    }

    public static KeyValuePair<string, object> IsSql2008R2Argument(this IServerInformation serverInfo)
    {
      return new KeyValuePair<string, object>("is_2008R2", (object)serverInfo.IsSql2008R2orAbove());
    }

    public static KeyValuePair<string, object> IsSql2012Argument(this IServerInformation serverInfo)
    {
      return new KeyValuePair<string, object>("is_2012", (object)serverInfo.IsSql2012orAbove());
    }

    public static KeyValuePair<string, object> IsSql2014Argument(this IServerInformation serverInfo)
    {
      return new KeyValuePair<string, object>("is_2014", (object)serverInfo.IsSql2014orAbove());
    }

    public static KeyValuePair<string, object> IsSql2016Argument(this IServerInformation serverInfo)
    {
      return new KeyValuePair<string, object>("is_2016", (object)serverInfo.IsSql2016orAbove());
    }

    /// <summary>
    /// Inherits the unboxing behaviour of IsAzure, so a missing or non-bool property throws here
    /// too.
    /// </summary>
    public static KeyValuePair<string, object> IsAzureArgument(this IServerInformation serverInfo)
    {
      return new KeyValuePair<string, object>("is_azure", (object)serverInfo.IsAzure());
    }

    public static KeyValuePair<string, object> IsBackupArgument(this IServerInformation serverInfo)
    {
      return new KeyValuePair<string, object>("is_backup", (object)serverInfo.IsBackup());
    }
  }
}
