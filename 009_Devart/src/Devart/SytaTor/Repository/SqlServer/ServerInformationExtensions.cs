/*
 * Extension methods that answer SQL Server version and edition questions about an
 * IServerInformation and wrap those answers as named boolean arguments. Version checks compare
 * ServerVersionNumber against fixed thresholds, and the flag checks read boxed values through
 * GetProperty. Each Argument method pairs a fixed key with the result of the matching check.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Devart.SytaTor.Repository.SqlServer
{
    public static class ServerInformationExtensions
    {
        public static bool IsAzure(this IServerInformation serverInfo)
        {
            // The direct cast unboxes, so it throws if the property is null or is not a boxed
            // bool; the same holds for IsBackup.
            return (bool)serverInfo.GetProperty("IsSqlAzure");
        }

        public static bool IsBackup(this IServerInformation serverInfo)
        {
            return (bool)serverInfo.GetProperty("IsBackup");
        }

        public static bool IsSql2000orAbove(this IServerInformation serverInfo)
        {
            // Every version check is "or above". For example, a ServerVersionNumber of 10500000
            // passes the 2000 through 2008R2 checks and fails the 2012, 2014 and 2016 checks.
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
            // The unboxing cast needs a boxed int exactly; a boxed value of any other numeric type
            // throws instead of being compared.
            return ((int)serverInfo.GetProperty("ServerEngineNumber")) == 4;
        }

        public static bool IsSql2016orAbove(this IServerInformation serverInfo)
        {
            return serverInfo.ServerVersionNumber >= 13000000;
        }

        /// <summary>
        /// The value is the bool boxed as object. Because the check is "or above", is_2005 is true
        /// on every newer server too.
        /// </summary>
        public static KeyValuePair<string, object> IsSql2005Argument(this IServerInformation serverInfo)
        {
            return new KeyValuePair<string, object>("is_2005", serverInfo.IsSql2005orAbove());
        }

        public static KeyValuePair<string, object> IsSql2008Argument(this IServerInformation serverInfo)
        {
            return new KeyValuePair<string, object>("is_2008", serverInfo.IsSql2008orAbove());
        }

        public static KeyValuePair<string, object> IsSql2008R2Argument(this IServerInformation serverInfo)
        {
            return new KeyValuePair<string, object>("is_2008R2", serverInfo.IsSql2008R2orAbove());
        }

        public static KeyValuePair<string, object> IsSql2012Argument(this IServerInformation serverInfo)
        {
            return new KeyValuePair<string, object>("is_2012", serverInfo.IsSql2012orAbove());
        }

        public static KeyValuePair<string, object> IsSql2014Argument(this IServerInformation serverInfo)
        {
            return new KeyValuePair<string, object>("is_2014", serverInfo.IsSql2014orAbove());
        }

        public static KeyValuePair<string, object> IsSql2016Argument(this IServerInformation serverInfo)
        {
            return new KeyValuePair<string, object>("is_2016", serverInfo.IsSql2016orAbove());
        }

        /// <summary>
        /// Unlike the version arguments, the Azure and backup arguments read stored properties, so
        /// they can throw for the same reasons as IsAzure and IsBackup.
        /// </summary>
        public static KeyValuePair<string, object> IsAzureArgument(this IServerInformation serverInfo)
        {
            return new KeyValuePair<string, object>("is_azure", serverInfo.IsAzure());
        }

        public static KeyValuePair<string, object> IsBackupArgument(this IServerInformation serverInfo)
        {
            return new KeyValuePair<string, object>("is_backup", serverInfo.IsBackup());
        }
    }
}
