/*
 * Counts the open sessions on each database that is about to be detached, and flags the rows that
 * have any. It builds a quoted SQL name list from the rows and queries master.dbo.sysprocesses
 * grouped by database. It then matches each row's Name against the returned names and stores the
 * count, the Error status and the formatted message. The presenter calls it from a
 * BackgroundWorker, so it writes into the shared info objects off the UI thread.
 */
using System.Data;
using System.Collections.Generic;
using System.Text;
using Devart.SytaTor.Utils;

namespace Devart.SytaTor.SqlServer.DetachDatabase
{
    internal static class DetachDatabaseInfoProvider
    {
        public static void CheckActiveConnections(List<DetachDatabaseInfo> dbInfo,
            IDataConnectionSupport connectionSupport)
        {
            // Builds an IN list such as ('A','B'). Single quotes inside a name are doubled, so a'b
            // becomes 'a''b', and a null name becomes ''. A comma is added only once the builder
            // holds more than the opening parenthesis.
            var databases = new StringBuilder("(");
            foreach (var info in dbInfo)
            {
                if (databases.Length > 1)
                    databases.Append(",");
                databases.Append("'").Append((info.Name ?? string.Empty).Replace("'", "''")).Append("'");
            }
            if (databases.Length > 1)
                databases.Append(")");

            // sysprocesses has one row per session, so COUNT per dbid gives the number of open
            // sessions. The dbid > 0 filter drops sessions that are not in any database.
            string getActiveConnectionsSql = @"SELECT 
    DB_NAME(dbid) as DBName, 
    COUNT(dbid) as NumberOfConnections
FROM
    master.dbo.sysprocesses
WHERE 
    dbid > 0
    AND DB_NAME(dbid) in " + databases.ToString() + @"
GROUP BY 
    dbid";

            connectionSupport.CreateCommand(getActiveConnectionsSql);

            var names = new List<string>();
            var count = new List<int>();
            // Any exception from the query is caught and ignored here, so rows are then matched
            // only against whatever names were read before the failure.
            try
            {
                QueryHelper.ExecuteReader(connectionSupport, getActiveConnectionsSql,
                                          delegate(IDataReader reader)
                                              {
                                                  while (reader.Read())
                                                  {
                                                      names.Add(reader.GetString(0));
                                                      count.Add(reader.GetInt32(1));
                                                  }
                                              });
            }
            catch
            {
            }

            foreach (var info in dbInfo)
            {
                // IndexOf compares with ordinal, case-sensitive equality against the DB_NAME
                // output. Only matched rows change, so a database with no sessions keeps its
                // current status.
                var index = names.IndexOf(info.Name);
                if (index > -1)
                {
                    info.OpenedConnectionsCount = count[index];
                    // The presenter later moves such rows between Error and Unknown as
                    // DropConnections is toggled, and it uses OpenedConnectionsCount to decide.
                    info.Status = OperationStatus.Error;
                    info.ErrorMessage = string.Format(MsSqlSR.ActiveConnectionsFormat, count[index]);
                }
            }
        }
    }
}
