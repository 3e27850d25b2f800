/*
 * Counts open server sessions per database and flags the databases that have any. CheckConnections
 * builds a quoted IN list from the given names and groups master.dbo.sysprocesses rows by
 * database. It then copies each count back onto the matching DatabaseInfo and marks that database
 * Warning with a formatted message. Databases with no sessions are left untouched, and an
 * exception while the query runs leaves every database unchanged.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;

using Devart.SytaTor;


namespace Devart.SytaTor.SqlServer {
	/// <summary>
	/// Utility methods to work with database connections.
	/// </summary>
	internal static class ConnectionsUtils {
		/// <summary>
		/// Retrieves active connections per database.
		/// </summary>
		/// <param name="databases">List of database objects.</param>
		/// <param name="connection">The connection.</param>
		public static void CheckConnections(List<DatabaseInfo> databases, IDataConnectionSupport connection) {
			// build criteria to search.

			StringBuilder databaseFilter = new StringBuilder("(");
			foreach (DatabaseInfo database in databases) {
				if (databaseFilter.Length > 1) {
					databaseFilter.Append(",");
				}
				// Single quotes are doubled so that each name is a valid SQL literal; for names a
				// and O'Brien the filter becomes ('a','O''Brien'). A null name becomes ''.
				databaseFilter.Append("'").Append((database.Name ?? string.Empty).Replace("'", "''")).Append("'");
			}
			if (databaseFilter.Length > 1) {
				databaseFilter.Append(")");
			}

			string sqlText =
@"SELECT 
    DB_NAME(dbid) as DBName, 
    COUNT(dbid) as NumberOfConnections
FROM
    master.dbo.sysprocesses
WHERE 
    dbid > 0
    AND DB_NAME(dbid) in " + databaseFilter.ToString() + @"
GROUP BY 
    dbid";

			connection.CreateCommand(sqlText);

			List<string> databaseNames = new List<string>();
			List<int> connectionsCount = new List<int>();

			try {
				Devart.SytaTor.QueryHelper.ExecuteReader(connection, sqlText,
					delegate(IDataReader reader) {
						while (reader.Read()) {
							databaseNames.Add(reader.GetString(0));
							connectionsCount.Add(reader.GetInt32(1));
						}
					});
			}
			catch (Exception) {
				// permission denied, etc.
				return;
			}

			foreach (DatabaseInfo databaseInfo in databases) {
				// Names are matched by exact string. The two lists stay index-aligned because the
				// same reader loop fills both of them.
				int index = databaseNames.IndexOf(databaseInfo.Name);
				if (index > -1) {
					databaseInfo.OpenedConnectionsCount = connectionsCount[index];
					databaseInfo.Status = OperationStatus.Warning;
					databaseInfo.ErrorMessage = string.Format(MsSqlSR.ActiveConnectionsFormat, connectionsCount[index]);
				}
			}
		}
	}
}
