/*
 * Profiles a single MySQL statement and gathers three kinds of results: per-state timings from the
 * server's profiling data, an EXPLAIN plan, and the difference between session status snapshots
 * taken before and after the statement. GetProfilerInfo walks the script, running USE statements
 * directly and sending the other statement to GetProfilerResultsHelper. That helper fixes the call
 * order: turn on and reset profiling, set the query cache type, take the first status snapshot,
 * run the statement, take the second snapshot, read profiles, then restore the cache type. Every
 * step shares one CancelableCommand whose CommandText is overwritten each time. A cancel seen at
 * any checkpoint makes the helper return null, which GetProfilerInfo turns into no history entry.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using Devart.Common;
using Wintellect.PowerCollections;
using Devart.SytaTor;
using Devart.SytaTor.Common.MySql;
using Devart.Data.MySql;
using Devart.SytaTor.Data;
using Devart.SytaTor.QueryProfiler;
using Devart.Shell;
using System.Globalization;
using SR = Devart.SytaTor.SR;
using MySqlResources = Devart.SytaTor.ProviderSR;
using System.IO;

namespace Devart.SytaTor.QueryProfiler.MySql
{
	internal class SqlProfiler : Devart.SytaTor.QueryProfiler.SqlProfiler
	{
		#region .cctor

		#region Private constants

		/// <summary>
		/// Status variable names handed to the base class through the constructor; both sets
		/// compare case-insensitively, so "UPTIME" and "Uptime" match the same entry.
		/// </summary>
		private static readonly Set<string> excludedStatusVariables = new Set<string>(new string[] { "Uptime", "Uptime_since_flush_status" }, StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// Counters that the profiler's own SHOW STATUS queries also raise; the set goes to the
		/// base class as internallyIncrementedVariables.
		/// </summary>
		private static readonly Set<string> internallyIncrementedStatusVariables = new Set<string>(new string[] { "Com_show_status", "Questions", "Queries" }, StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Row cap applied by OnAfterDataTableOpened: once a fetched result reaches this many rows,
		/// a warning is reported and fetching stops.
		/// </summary>
		private const int ProfilerResultLimit = 10000;
		/// <summary>
		/// FormatAdditionalFields fills ParentField and KeyField only when the server version
		/// number is at least this value; below it both columns stay empty.
		/// </summary>
		private const int MinExplainServerVersion = 40100;
		/// <summary>
		/// Lexer token ids compared against the first token of a Custom statement by IsUseDb and
		/// CheckIsExecutionPlanAllowed.
		/// </summary>
		private const int UseTokenId = 143;
		private const int AlterTokenId = 134;
		private const int DropTokenId = 156;

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="SqlProfiler"/> class.
		/// </summary>
		public SqlProfiler()
		{
			// The static sets are shared by every instance; the casts hold because each was built
			// as a Set<string>.
			globalOnlyVariables = (Set<string>)GetGlobalOnlyVariables();
			actualValueVariables = (Set<string>)GetActualVariables();
			excludeVariables = excludedStatusVariables;
			internallyIncrementedVariables = internallyIncrementedStatusVariables;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Status variables returned through GetActualVariables and stored as actualValueVariables;
		/// lookups ignore case.
		/// </summary>
		private static readonly ICollection<string> actualVariables = new Set<string>(new string[] { "LAST_QUERY_COST", "QCACHE_FREE_MEMORY", "OPEN_FILES", "OPEN_TABLES", "INNODB_BUFFER_POOL_PAGES_DATA", "INNODB_BUFFER_POOL_PAGES_FREE" }, StringComparer.OrdinalIgnoreCase);

		public static ICollection<string> GetActualVariables()
		{
			return actualVariables;
		}

		/// <summary>
		/// Status variable names returned through GetGlobalOnlyVariables and stored as
		/// globalOnlyVariables; lookups ignore case, and the trailing comma in the array is legal
		/// and adds no entry.
		/// </summary>
		private static readonly ICollection<string> globalOnlyVariableNames = new Set<string>(new string[] {"ABORTED_CLIENTS", "ABORTED_CONNECTS", "BINLOG_CACHE_DISK_USE",
			"BINLOG_CACHE_USE", "CONNECTIONS", "CREATED_TMP_FILES", 
			"DELAYED_ERRORS", "DELAYED_INSERT_THREADS", "DELAYED_WRITES", 
			"FLUSH_COMMANDS", "INNODB_BUFFER_POOL_PAGES_DATA", "INNODB_BUFFER_POOL_PAGES_DIRTY", 
			"INNODB_BUFFER_POOL_PAGES_FLUSHED", "INNODB_BUFFER_POOL_PAGES_FREE", 
			"INNODB_BUFFER_POOL_PAGES_LATCHED", "INNODB_BUFFER_POOL_PAGES_MISC", 
			"INNODB_BUFFER_POOL_PAGES_TOTAL", "INNODB_BUFFER_POOL_READ_AHEAD", 
			"INNODB_BUFFER_POOL_READ_AHEAD_EVICTED", "INNODB_BUFFER_POOL_READ_AHEAD_RND", 
			"INNODB_BUFFER_POOL_READ_AHEAD_SEQ", "INNODB_BUFFER_POOL_READ_REQUESTS", 
			"INNODB_BUFFER_POOL_READS", "INNODB_BUFFER_POOL_WAIT_FREE", "INNODB_BUFFER_POOL_WRITE_REQUESTS", 
			"INNODB_DATA_FSYNCS", "INNODB_DATA_PENDING_FSYNCS", "INNODB_DATA_PENDING_READS", 
			"INNODB_DATA_PENDING_WRITES", "INNODB_DATA_READ", "INNODB_DATA_READS", 
			"INNODB_DATA_WRITES", "INNODB_DATA_WRITTEN", "INNODB_DBLWR_PAGES_WRITTEN", 
			"INNODB_DBLWR_WRITES", "INNODB_HAVE_ATOMIC_BUILTINS", "INNODB_LOG_WAITS", 
			"INNODB_LOG_WRITE_REQUESTS", "INNODB_LOG_WRITES", "INNODB_OS_LOG_FSYNCS", 
			"INNODB_OS_LOG_PENDING_FSYNCS", "INNODB_OS_LOG_PENDING_WRITES", "INNODB_OS_LOG_WRITTEN", 
			"INNODB_PAGE_SIZE", "INNODB_PAGES_CREATED", "INNODB_PAGES_READ", 
			"INNODB_PAGES_WRITTEN", "INNODB_ROW_LOCK_CURRENT_WAITS", "INNODB_ROW_LOCK_TIME", 
			"INNODB_ROW_LOCK_TIME_AVG", "INNODB_ROW_LOCK_TIME_MAX", "INNODB_ROW_LOCK_WAITS", 
			"INNODB_ROWS_DELETED", "INNODB_ROWS_INSERTED", "INNODB_ROWS_READ", 
			"INNODB_ROWS_UPDATED", "KEY_BLOCKS_NOT_FLUSHED", "KEY_BLOCKS_UNUSED", 
			"KEY_BLOCKS_USED", "KEY_READ_REQUESTS", "KEY_READS", "KEY_WRITE_REQUESTS", 
			"KEY_WRITES", "MAX_USED_CONNECTIONS", "NDB-CLUSTER-CONNECTION-POOL", 
			"NDB_CONFLICT_FN_MAX", "NDB_CONFLICT_FN_OLD", "NDB_EXECUTE_COUNT", 
			"NDB-NODEID", "NDB_NUMBER_OF_DATA_NODES", "NDB_PRUNED_SCAN_COUNT", 
			"NDB_SCAN_COUNT", "NOT_FLUSHED_DELAYED_ROWS", "OPEN_FILES", "OPEN_STREAMS", 
			"OPEN_TABLE_DEFINITIONS", "OPENED_FILES", "PREPARED_STMT_COUNT", 
			"QCACHE_FREE_BLOCKS", "QCACHE_FREE_MEMORY", "QCACHE_HITS", "QCACHE_INSERTS", 
			"QCACHE_LOWMEM_PRUNES", "QCACHE_NOT_CACHED", "QCACHE_QUERIES_IN_CACHE", 
			"QCACHE_TOTAL_BLOCKS", "RPL_STATUS", "SLAVE_HEARTBEAT_PERIOD", "SLAVE_OPEN_TEMP_TABLES", 
			"SLAVE_RECEIVED_HEARTBEATS", "SLAVE_RETRIED_TRANSACTIONS", "SLAVE_RUNNING", 
			"SSL_ACCEPT_RENEGOTIATES", "SSL_ACCEPTS", "SSL_CALLBACK_CACHE_HITS", 
			"SSL_CLIENT_CONNECTS", "SSL_CONNECT_RENEGOTIATES", "SSL_CTX_VERIFY_DEPTH", 
			"SSL_CTX_VERIFY_MODE", "SSL_FINISHED_ACCEPTS", "SSL_FINISHED_CONNECTS", 
			"SSL_SESSION_CACHE_HITS", "SSL_SESSION_CACHE_MISSES", "SSL_SESSION_CACHE_MODE", 
			"SSL_SESSION_CACHE_OVERFLOWS", "SSL_SESSION_CACHE_SIZE", "SSL_SESSION_CACHE_TIMEOUTS", 
			"SSL_USED_SESSION_CACHE_ENTRIES", "TABLE_LOCKS_IMMEDIATE", "TABLE_LOCKS_WAITED",
			"TC_LOG_MAX_PAGES_USED", "TC_LOG_PAGE_SIZE", "TC_LOG_PAGE_WAITS", 
			"THREADS_CACHED", "THREADS_CONNECTED", "THREADS_CREATED", 
			"THREADS_RUNNING", "UPTIME", "UPTIME_SINCE_FLUSH_STATUS", }, StringComparer.OrdinalIgnoreCase);

		public static ICollection<string> GetGlobalOnlyVariables()
		{
			return globalOnlyVariableNames;
		}
		#endregion

		#region Private methods

		/// <summary>
		/// Runs the statement through the provider executor, with fetching limited by
		/// OnAfterDataTableOpened. It then returns the EXPLAIN result, using the parameter values
		/// the executor collected, or null for ALTER and DROP statements.
		/// </summary>
		private DataTable CollectStatusVarChanges(CancelableCommand command, ISqlStatement statement, MySqlDataReaderClosedEventHandler onReaderClosed)
		{
			// The executor comes from the MySQL provider's container and is disposed only when the
			// method returns, after its collected parameters have been read for the EXPLAIN.
			using (IMySqlExecutor executor = (IMySqlExecutor)ServiceManager.GetContainer(Constants.MySqlProviderId).Resolve<ISqlExecutor>())
			{
				executor.ConnectionSupport = ConnectionSupport;
				// The executor runs on the profiler's own connection, so the status snapshots and
				// SHOW PROFILES query the same session as the statement.
				executor.ExternalConnection = command.Connection;
				executor.Database = CurrentDatabase;
				executor.ExternalConnection = command.Connection;
				executor.ParameterCheck = true;
				executor.Sql = statement.Text;
				// Both handlers are attached before Start: the first caps fetched rows, the second
				// takes the after-snapshot when the reader closes.
				executor.AfterDataTableOpened += OnAfterDataTableOpened;
				executor.ReaderClosed += onReaderClosed;
				executor.Start(true);

				// The test is true only for Custom statements whose first token is ALTER or DROP;
				// Select, Update, Insert and Delete statements always go on to
				// GetExecutionPlanData.
				return CheckIsExecutionPlanAllowed(statement) ? null : GetExecutionPlanData(command, statement, executor.Parameters);
			}
		}

		private bool CheckForQueryCache(CancelableCommand command)
		{
			bool supported = ConnectionSupport.ServerInformation.IsPropertySupported("SupportsQueryCacheType"); //NOTRANS
			if (supported)
			{
				//Disabling query cache if retry without cache mode is turned on
				string cmdText =
					Convert.ToBoolean(ServiceManager.Options.GetValue("MySqlProfiler", "NoQueryCache")) ? //NOTRANS
					"SET @OLD_QUERY_CACHE_TYPE=@@SESSION.QUERY_CACHE_TYPE, @@SESSION.QUERY_CACHE_TYPE=0;" : //NOTRANS
					"SET @OLD_QUERY_CACHE_TYPE=@@SESSION.QUERY_CACHE_TYPE, @@SESSION.QUERY_CACHE_TYPE=1;";   //NOTRANS
				ExecNonQuery(command, cmdText);
			}
			return supported;
		}

		/// <summary>
		/// Profiles one statement and returns its elements in the order ShowProfiles (if the server
		/// supports profiling), ExecutePlan (if a plan was read) and StatusVarChanges, or null as
		/// soon as a cancel is seen. totalDuration is set only when the ShowProfiles element is
		/// built.
		/// </summary>
		private List<ProfilerElement> GetProfilerResultsHelper(CancelableCommand command, ISqlStatement statement, ref float totalDuration)
		{
			DataTable oldStatusTable, newStatusTable, executionPlanTable;

			List<ProfilerElement> elements = new List<ProfilerElement>(3);

			bool supportsProfiling = ConnectionSupport.ServerInformation.IsPropertySupported("SupportsProfiling"); //NOTRANS
			if (supportsProfiling)
			{
				EnableAndReset(command);
			}
			// A cancel here returns before the cache type is changed, so nothing needs restoring;
			// checks inside the try return through the finally block instead.
			if (IsCancelling)
				return null;
			bool queryCacheSupported = CheckForQueryCache(command);
			try
			{
			if (IsCancelling)
				return null;

			// When the server lacks a separate SESSION form, the plain SHOW STATUS is used; the
			// same flag goes to GetStatusChanges with both snapshots.
			bool showStatusWithSession = !ConnectionSupport.ServerInformation.IsPropertySupported(
			                                                                                     "SupportsSeparateShowStatus"); //NOTRANS
			// Before-snapshot, taken after EnableAndReset and the cache setup, so those SET
			// statements fall outside the difference between the two snapshots.
			oldStatusTable = FillTable(command, showStatusWithSession ? "SHOW STATUS" : "SHOW SESSION STATUS", true);//NOTRANS
			if (IsCancelling)
				return null;

			newStatusTable = null;
			executionPlanTable = null;

			// Select, Update, Insert, Delete and Custom ALTER or DROP statements go through the
			// executor, whose ReaderClosed callback takes the after-snapshot; other statements run
			// as a plain non-query, with the snapshot taken right after.
			if (NeedProfiling(statement))
			{
				// The after-snapshot is tied to the reader closing rather than to the return of
				// CollectStatusVarChanges, which issues EXPLAIN on the same command before it
				// returns; a cancel seen in the callback leaves newStatusTable null.
				executionPlanTable = CollectStatusVarChanges(command, statement, delegate
					{
						if (!IsCancelling)
						{
							newStatusTable =
								ConnectionSupport.ServerInformation.
									IsPropertySupported("SupportsSeparateShowStatus") //NOTRANS
									? FillTable(command, "SHOW SESSION STATUS", true) //NOTRANS
									: FillTable(command, "SHOW STATUS", true); //NOTRANS
						}
					});
			}
			else
			{
				if (!IsCancelling)
				{
					ExecNonQuery(command, statement.Text);
					newStatusTable =
						ConnectionSupport.ServerInformation.
							IsPropertySupported("SupportsSeparateShowStatus") //NOTRANS
							? FillTable(command, "SHOW SESSION STATUS", true) //NOTRANS
							: FillTable(command, "SHOW STATUS", true); //NOTRANS
				}
			}
			// Also catches a cancel that made the callback skip the after-snapshot, so that path
			// does not reach GetStatusChanges.
			if (IsCancelling)
				return null;

			if (supportsProfiling)
			{
				// SHOW PROFILES is read only now, after the statement and both snapshots, because
				// GetProfilingInfo locates the statement by the last SHOW STATUS entry in that
				// list.
				elements.Add(new ProfilerElement(ProfilerElementType.ShowProfiles, GetPropertiesTableHelper(command, ref totalDuration)));
			}
			if (IsCancelling)
				return null;
			if (executionPlanTable != null)
			{
				elements.Add(new ProfilerElement(ProfilerElementType.ExecutePlan, executionPlanTable));
			}
			if (IsCancelling)
				return null;

			}
			finally
			{
			// The cache type is restored only after every profiling query has run, so those
			// queries ran under the chosen setting; after a cancel too, through the original
			// command, which a cancelled token does not skip.
			if (queryCacheSupported)
			{
				command.OriginalCommand.CommandText = "SET @@SESSION.QUERY_CACHE_TYPE = @OLD_QUERY_CACHE_TYPE;";//NOTRANS
				command.OriginalCommand.ExecuteNonQuery();
			}
			}

			// Built after the finally block, so the status difference is added last and only when
			// no cancel check returned null.
			elements.Add(new ProfilerElement(ProfilerElementType.StatusVarChanges, GetStatusChanges(oldStatusTable, newStatusTable, showStatusWithSession)));
			return elements;
		}

		/// <summary>
		/// Fills totalDuration from GetProfilingInfo and writes it into a fresh properties table as
		/// text with six decimals in invariant culture (0.0042 becomes "0.004200"). The table
		/// returned is the per-state profile table, renamed to the ShowProfiles element name.
		/// </summary>
		private DataTable GetPropertiesTableHelper(CancelableCommand command, ref float totalDuration) 
		{
			DataTable result = GetPropertiesTable();

			DataTable dt = GetProfilingInfo(command, out totalDuration);
			result.Rows.Add("duration", totalDuration.ToString("f6", CultureInfo.InvariantCulture));

			dt.TableName = ProfilerElementType.ShowProfiles.ToString();
			return dt;
		}

		/// <summary>
		/// Builds the plan by prefixing the statement text with EXPLAIN and running it on the
		/// shared command. When the executor collected parameters, the command's own parameters are
		/// created and each value is copied by position, so parameter i gets collected value i.
		/// </summary>
		private DataTable GetExecutionPlanData(CancelableCommand command, ISqlStatement statement, IList parameters) 
		{
			command.CommandText = string.Format(CultureInfo.InvariantCulture, "EXPLAIN {0}", statement.Text);

			if (parameters.Count > 0)
			{
				IDbCommandExtension internalCommand = command.OriginalCommand;

				internalCommand.CreateParameters();
				for (int i = 0; i < parameters.Count; i++)
				{
					IDataParameter parameter = (IDataParameter)parameters[i];
					((IDataParameter)((IDbCommand)internalCommand).Parameters[i]).Value = parameter.Value;
				}
			}

			DataTable result = FillTable(command, command.CommandText, false);
			result.TableName = ProfilerElementType.ExecutePlan.ToString();
			FormatAdditionalFields(result);
			return result;
		}

		#region EnableProfiling
		
		private const string enableProfilingSqlFormat = "SET PROFILING = {0}"; //NOTRANS
		private const int DefaultProfilingHistSize = 15;

		/// <summary>
		/// Turns profiling on for the session and clears its history: setting
		/// profiling_history_size to 0 discards stored profiles, and raising it to 15 again lets
		/// new queries be recorded, so SHOW PROFILES later lists only queries run after this. Each
		/// step stops early on cancel.
		/// </summary>
		private void EnableAndReset(CancelableCommand command)
		{
			ExecNonQuery(command, string.Format(CultureInfo.InvariantCulture, enableProfilingSqlFormat, "1")); //NOTRANS
																											   
			if (IsCancelling)
				return;

			ExecNonQuery(command, string.Format(CultureInfo.InvariantCulture, "SET profiling_history_size = {0}", "0")); //NOTRANS
			if (IsCancelling)
				return;

			ExecNonQuery(command, string.Format(CultureInfo.InvariantCulture,
				"SET profiling_history_size = {0}", DefaultProfilingHistSize)); //NOTRANS
		}
		#endregion

		/// <summary>
		/// Returns the per-state durations of the profiled statement with a percentage column
		/// added, and sets totalDuration to their sum.
		/// </summary>
		private DataTable GetProfilingInfo(CancelableCommand command, out float totalDuration)
		{
			command.CommandText = "SHOW PROFILES";//NOTRANS
			DataTable rawProfilingInfo = FillTable(command, "SHOW PROFILES", false);//NOTRANS
			rawProfilingInfo.TableName = "ShowProfiles";//NOTRANS

			int queryIdCol = rawProfilingInfo.Columns.IndexOf("Query_ID");//NOTRANS
			int queryCol = rawProfilingInfo.Columns.IndexOf("Query");//NOTRANS

			if (queryIdCol < 0 || queryCol < 0)
				throw new InvalidOperationException("Can't get main profiling query.");//NOTRANS
			int mainQueryId = -1;
			DataTable result;
			try
			{
				// Walks SHOW PROFILES from the newest entry back to the first exact,
				// case-sensitive SHOW STATUS or SHOW SESSION STATUS text, which is the
				// after-snapshot, and takes the entry before it. Example: entries 7 SHOW SESSION
				// STATUS, 8 SELECT, 9 SHOW SESSION STATUS give main query id 8.
				for (int i = rawProfilingInfo.Rows.Count - 1; i >= 0; i--)
				{
					string queryText = (string)rawProfilingInfo.Rows[i][queryCol];
					if (queryText.Equals("SHOW SESSION STATUS", StringComparison.Ordinal) || queryText.Equals("SHOW STATUS", StringComparison.Ordinal))//NOTRANS
					{
						i--;
						if (i >= rawProfilingInfo.Rows.Count)
							break;

						// Query_ID arrives boxed as a long, and unboxing must name that exact type
						// before narrowing to int; a direct (int) cast would throw
						// InvalidCastException.
						mainQueryId = (int)(long)rawProfilingInfo.Rows[i][queryIdCol];
						break;
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure in the scan, such as a cast error, is rethrown with the whole SHOW
				// PROFILES table serialized as XML in the message, keeping the original exception
				// as the inner one.
				string tableText = string.Empty;
				using (StringWriter sw = new StringWriter())
				{
					rawProfilingInfo.WriteXml(sw);
					tableText = sw.ToString();
				}
				throw new InvalidOperationException(
					string.Format(CultureInfo.CurrentCulture, "Can't get main profiling query. Profiles table:{0}{1}", Environment.NewLine, tableText), ex);//NOTRANS
			}

			// No matching SHOW STATUS entry leaves the id at -1, so the statement can't be
			// identified.
			if (mainQueryId == -1)
				throw new InvalidOperationException("Can't get main profiling query.");//NOTRANS

			// The inner query sums duration per state for that query id and sorts by the sum,
			// largest first; the outer query renames the sum to duration.
			result = FillTable(command, string.Format(CultureInfo.InvariantCulture, "SELECT state state, duration_sum duration FROM (SELECT state, SUM(duration) duration_sum FROM information_schema.profiling WHERE query_id = {0} GROUP BY state ORDER BY 2 DESC) AS t", mainQueryId), false);//NOTRANS

			// Example: states summing to 0.003 and 0.001 give a total of 0.004, and the second
			// loop assigns percentages 75 and 25. Null durations add nothing and count as 0.
			totalDuration = 0;
			for (int i = 0; i < result.Rows.Count; i++)
			{
				object val = result.Rows[i]["duration"];//NOTRANS
				if (val != null && val != DBNull.Value)
					totalDuration += Convert.ToSingle(val);
			}

			result.Columns.Add("percentage", typeof(float));//NOTRANS
			for (int i = 0; i < result.Rows.Count; i++)
			{
				DataRow row = result.Rows[i];
				object val = row["duration"];//NOTRANS
				float duration = (val == null || val == DBNull.Value) ? 0 : Convert.ToSingle(val);
				row["percentage"] = (duration / totalDuration * 100);//NOTRANS
			}


			return result;
		}

		/// <summary>
		/// Adds ParentField, copied from the EXPLAIN id, and KeyField, a name unique within this
		/// result. A table "&lt;derived2&gt;" gets key "2"; any other table gets its name plus row
		/// count plus row index, so "t1" in row 0 of 3 rows becomes "t13". A key already used gets
		/// "(1)", "(2)" and so on, and the first free one is taken.
		/// </summary>
		private void FormatAdditionalFields(DataTable result)
		{
			result.Columns.Add("ParentField", typeof(string));//NOTRANS
			result.Columns.Add("KeyField", typeof(string));//NOTRANS

			Set<string> tmpTables = new Set<string>();
			for (int i = 0; i < result.Rows.Count; i++)
			{
				DataRow row = result.Rows[i];
				if (ConnectionSupport.ServerInformation.ServerVersionNumber >= MinExplainServerVersion)
				{
					row["ParentField"] = row["id"];//NOTRANS
					string keyValueText = row["table"].ToString();//NOTRANS
					System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(keyValueText,
																										@"<derived(?<id>\d+)>",
																										System.Text.RegularExpressions.RegexOptions.IgnoreCase);
					if (m.Success)
					{
						keyValueText = m.Groups["id"].Value;//NOTRANS 
					}
					else
					{
						keyValueText += (result.Rows.Count + i).ToString();
					}

					if (tmpTables.Contains(keyValueText))
					{
						string candidateName = keyValueText;
						for (int j = 1; j < int.MaxValue; j++)
						{
							candidateName = string.Format("{0}({1})", keyValueText, j);//NOTRANS
							if (!tmpTables.Contains(candidateName))
							{
								keyValueText = candidateName;
								break;
							}
						}
					}

					row["KeyField"] = keyValueText;//NOTRANS
					tmpTables.Add(keyValueText);
				}
			}
																										
			// Moves the table column first when present; this runs even when the version check
			// left the new columns empty.
			if (result.Columns.Contains("table"))//NOTRANS
				result.Columns["table"].SetOrdinal(0);//NOTRANS
		}

		/// <summary>
		/// Takes over fetching for a result that isn't fully fetched: it marks fetching handled,
		/// watches each fetched row, reports a warning and cancels at ProfilerResultLimit rows,
		/// then starts the fill itself.
		/// </summary>
		private void OnAfterDataTableOpened(object sender, DataTableOpenedEventArgs e)
		{
			if (e.Table.IsFetchFinished)
				return;

			e.FetchingHandled = true;

			e.Table.RowFetched += delegate
			                      	{
			                      		if (e.Table.Rows.Count >= ProfilerResultLimit)
			                      		{
			                      			ReportWarning(string.Format(CultureInfo.CurrentCulture,
			                      			                            MySqlResources.ProfilerResultLimited, ProfilerResultLimit));
			                      			e.Table.CancelFetch();
			                      		}
			                      	};
			e.Table.Fill();
		}
		#endregion

		#region Overrides
		#region Public

		/// <summary>
		/// Runs the script through the base GetProfilerResults: USE statements execute as they
		/// come, so later statements see the chosen database, and result holds the output of the
		/// last profiled statement.
		/// </summary>
		protected override ProfilerHistoryElement GetProfilerInfo()
		{
			float totalDuration = 0;
			List<ProfilerElement> elementList = GetProfilerResults<List<ProfilerElement>>(
				(command, script) =>
					{
						List<ProfilerElement> result = null;
						foreach (ISqlStatement statement in script.Statements)
						{
							if (IsUseDb(statement))
							{
								ExecNonQuery(command, statement.Text);
							}
							else
							{
								result = GetProfilerResultsHelper(command, statement, ref totalDuration);
							}
						}
						return result;
					});

			// A cancelled run gives no list.
			if (elementList == null)
				return null;

			// totalDuration is the value the helper set through the captured local.
			return new ProfilerHistoryElement(queryText, DateTime.Now, totalDuration, GetPropertiesTable(), elementList.ToArray()) { ServerVersionNumber = this.ConnectionSupport.ServerInformation.ServerVersionNumber };
		}


		/// <summary>
		/// Returns null when the script can be profiled, otherwise a message. Only non-USE
		/// statements are counted: "USE db; SELECT 1" has one and passes, "USE db" alone has none
		/// and gets NotProfilable, and two SELECTs get ProfilingSeveralStatements.
		/// </summary>
		protected override string CheckQueryForProfiling(IDbScript script)
		{
			if (script.Statements.Count == 0)
			{
				return SR.ExecutionPlanWrongStatement;
			}

			int notProfilableCount = 0;
			foreach (ISqlStatement statement in script.Statements)
			{
				if (!IsUseDb(statement))
				{
					notProfilableCount++;
				}
			}

			if (notProfilableCount > 0)
				return (notProfilableCount == 1) ? null : Devart.SytaTor.SR.ProfilingSeveralStatements;
			return Devart.SytaTor.ProviderSR.NotProfilable;
		}

		/// <summary>
		/// The command is cast to MySqlCommand, so any other command type throws
		/// InvalidCastException here.
		/// </summary>
		protected override IDbDataTable GetNewTable(CancelableCommand command)
		{
			return new MySqlDataTable((MySqlCommand)command.OriginalCommand);
		}

		/// <summary>
		/// Only Custom statements are lexed; the first token the MySQL lexer returns decides, and a
		/// statement with no token counts as not USE.
		/// </summary>
		private bool IsUseDb(ISqlStatement statement)
		{
			if (statement.StatementType == SqlStatementType.Custom)
			{
				Token token = new Lexer(statement.Text, MySqlLexerData.ReservedWords, MySqlLexerData.Operators, LexerBehavior.EmptyTokens | LexerBehavior.WhiteSpaces).GetNextToken();
				return token != null && token.Id == UseTokenId;
			}
			return false;
		}

		/// <summary>
		/// True only for a Custom statement whose first token is ALTER or DROP; a true result makes
		/// NeedProfiling route the statement through the executor and makes CollectStatusVarChanges
		/// skip the EXPLAIN.
		/// </summary>
		private bool CheckIsExecutionPlanAllowed(ISqlStatement statement)
		{
			if (statement.StatementType == SqlStatementType.Custom)
			{
				Token token = new Lexer(statement.Text, MySqlLexerData.ReservedWords, MySqlLexerData.Operators, LexerBehavior.EmptyTokens | LexerBehavior.WhiteSpaces).GetNextToken();
				return token != null && (token.Id == AlterTokenId ||
										token.Id == DropTokenId);
			}
			return false;
		}

		private bool NeedProfiling(ISqlStatement statement)
		{
			return statement.StatementType == SqlStatementType.Select
				|| statement.StatementType == SqlStatementType.Update
				|| statement.StatementType == SqlStatementType.Insert
				|| statement.StatementType == SqlStatementType.Delete
				|| CheckIsExecutionPlanAllowed(statement);
		}

		/// <summary>
		/// Reuses the shared command, so every call replaces the CommandText left by the previous
		/// step.
		/// </summary>
		private void ExecNonQuery(CancelableCommand command, string commandText)
		{
			command.CommandText = commandText;
			command.ExecuteNonQuery();
		}

		#endregion
		#endregion
	}
}
