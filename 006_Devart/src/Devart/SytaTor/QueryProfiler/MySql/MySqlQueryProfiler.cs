/*
 * Profiles one MySQL or MariaDB statement. GetProfilerInfo runs any USE statements in the script
 * and passes the one other statement to ProfileStatement. ProfileStatement turns on server
 * profiling and pins the session query cache type. It then snapshots status variables, runs the
 * statement, and snapshots them again when the statement's reader closes. Finally it collects
 * plans through EXPLAIN and per-state timings from SHOW PROFILES. Every step shares one
 * CancelableCommand whose text is replaced before each query, and checks IsCancelling between
 * steps so that a cancel yields null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Devart.Common;
using Devart.Data.MySql;
using Devart.SytaTor;
using Devart.SytaTor.Common.MySql;
using Devart.SytaTor.Data;
using Devart.SytaTor.QueryProfiler;
using Devart.SytaTor.QueryProfiler.MySql.Internal;
using Devart.Shell;
using Devart.Shell.Core.Extensions;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.QueryProfiler.MySql
{
	internal class MySqlQueryProfiler : SqlProfiler
	{
		/// <summary>
		/// Case-insensitive set that the constructor hands to the base class as
		/// actualValueVariables.
		/// </summary>
		private static readonly ICollection<string> actualValueStatusVariables = new Set<string>(new string[]
		{
			"LAST_QUERY_COST",
			"QCACHE_FREE_MEMORY",
			"OPEN_FILES",
			"OPEN_TABLES",
			"INNODB_BUFFER_POOL_PAGES_DATA",
			"INNODB_BUFFER_POOL_PAGES_FREE"
		}, StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Given to the base class as globalOnlyVariables. Matching ignores case, so these
		/// upper-case names still match the mixed-case names that SHOW STATUS returns.
		/// </summary>
		private static readonly ICollection<string> globalOnlyStatusVariables = new Set<string>(new string[]
		{
			"ABORTED_CLIENTS",
			"ABORTED_CONNECTS",
			"BINLOG_CACHE_DISK_USE",
			"BINLOG_CACHE_USE",
			"CONNECTIONS",
			"CREATED_TMP_FILES",
			"DELAYED_ERRORS",
			"DELAYED_INSERT_THREADS",
			"DELAYED_WRITES",
			"FLUSH_COMMANDS",
			"INNODB_BUFFER_POOL_PAGES_DATA",
			"INNODB_BUFFER_POOL_PAGES_DIRTY",
			"INNODB_BUFFER_POOL_PAGES_FLUSHED",
			"INNODB_BUFFER_POOL_PAGES_FREE",
			"INNODB_BUFFER_POOL_PAGES_LATCHED",
			"INNODB_BUFFER_POOL_PAGES_MISC",
			"INNODB_BUFFER_POOL_PAGES_TOTAL",
			"INNODB_BUFFER_POOL_READ_AHEAD",
			"INNODB_BUFFER_POOL_READ_AHEAD_EVICTED",
			"INNODB_BUFFER_POOL_READ_AHEAD_RND",
			"INNODB_BUFFER_POOL_READ_AHEAD_SEQ",
			"INNODB_BUFFER_POOL_READ_REQUESTS",
			"INNODB_BUFFER_POOL_READS",
			"INNODB_BUFFER_POOL_WAIT_FREE",
			"INNODB_BUFFER_POOL_WRITE_REQUESTS",
			"INNODB_DATA_FSYNCS",
			"INNODB_DATA_PENDING_FSYNCS",
			"INNODB_DATA_PENDING_READS",
			"INNODB_DATA_PENDING_WRITES",
			"INNODB_DATA_READ",
			"INNODB_DATA_READS",
			"INNODB_DATA_WRITES",
			"INNODB_DATA_WRITTEN",
			"INNODB_DBLWR_PAGES_WRITTEN",
			"INNODB_DBLWR_WRITES",
			"INNODB_HAVE_ATOMIC_BUILTINS",
			"INNODB_LOG_WAITS",
			"INNODB_LOG_WRITE_REQUESTS",
			"INNODB_LOG_WRITES",
			"INNODB_OS_LOG_FSYNCS",
			"INNODB_OS_LOG_PENDING_FSYNCS",
			"INNODB_OS_LOG_PENDING_WRITES",
			"INNODB_OS_LOG_WRITTEN",
			"INNODB_PAGE_SIZE",
			"INNODB_PAGES_CREATED",
			"INNODB_PAGES_READ",
			"INNODB_PAGES_WRITTEN",
			"INNODB_ROW_LOCK_CURRENT_WAITS",
			"INNODB_ROW_LOCK_TIME",
			"INNODB_ROW_LOCK_TIME_AVG",
			"INNODB_ROW_LOCK_TIME_MAX",
			"INNODB_ROW_LOCK_WAITS",
			"INNODB_ROWS_DELETED",
			"INNODB_ROWS_INSERTED",
			"INNODB_ROWS_READ",
			"INNODB_ROWS_UPDATED",
			"KEY_BLOCKS_NOT_FLUSHED",
			"KEY_BLOCKS_UNUSED",
			"KEY_BLOCKS_USED",
			"KEY_READ_REQUESTS",
			"KEY_READS",
			"KEY_WRITE_REQUESTS",
			"KEY_WRITES",
			"MAX_USED_CONNECTIONS",
			"NDB-CLUSTER-CONNECTION-POOL",
			"NDB_CONFLICT_FN_MAX",
			"NDB_CONFLICT_FN_OLD",
			"NDB_EXECUTE_COUNT",
			"NDB-NODEID",
			"NDB_NUMBER_OF_DATA_NODES",
			"NDB_PRUNED_SCAN_COUNT",
			"NDB_SCAN_COUNT",
			"NOT_FLUSHED_DELAYED_ROWS",
			"OPEN_FILES",
			"OPEN_STREAMS",
			"OPEN_TABLE_DEFINITIONS",
			"OPENED_FILES",
			"PREPARED_STMT_COUNT",
			"QCACHE_FREE_BLOCKS",
			"QCACHE_FREE_MEMORY",
			"QCACHE_HITS",
			"QCACHE_INSERTS",
			"QCACHE_LOWMEM_PRUNES",
			"QCACHE_NOT_CACHED",
			"QCACHE_QUERIES_IN_CACHE",
			"QCACHE_TOTAL_BLOCKS",
			"RPL_STATUS",
			"SLAVE_HEARTBEAT_PERIOD",
			"SLAVE_OPEN_TEMP_TABLES",
			"SLAVE_RECEIVED_HEARTBEATS",
			"SLAVE_RETRIED_TRANSACTIONS",
			"SLAVE_RUNNING",
			"SSL_ACCEPT_RENEGOTIATES",
			"SSL_ACCEPTS",
			"SSL_CALLBACK_CACHE_HITS",
			"SSL_CLIENT_CONNECTS",
			"SSL_CONNECT_RENEGOTIATES",
			"SSL_CTX_VERIFY_DEPTH",
			"SSL_CTX_VERIFY_MODE",
			"SSL_FINISHED_ACCEPTS",
			"SSL_FINISHED_CONNECTS",
			"SSL_SESSION_CACHE_HITS",
			"SSL_SESSION_CACHE_MISSES",
			"SSL_SESSION_CACHE_MODE",
			"SSL_SESSION_CACHE_OVERFLOWS",
			"SSL_SESSION_CACHE_SIZE",
			"SSL_SESSION_CACHE_TIMEOUTS",
			"SSL_USED_SESSION_CACHE_ENTRIES",
			"TABLE_LOCKS_IMMEDIATE",
			"TABLE_LOCKS_WAITED",
			"TC_LOG_MAX_PAGES_USED",
			"TC_LOG_PAGE_SIZE",
			"TC_LOG_PAGE_WAITS",
			"THREADS_CACHED",
			"THREADS_CONNECTED",
			"THREADS_CREATED",
			"THREADS_RUNNING",
			"UPTIME",
			"UPTIME_SINCE_FLUSH_STATUS"
		}, StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Handed over as excludeVariables; both uptime counters change between any two snapshots
		/// whatever the statement does.
		/// </summary>
		private static readonly Set<string> excludedStatusVariables = new Set<string>(new string[]
		{
			"Uptime",
			"Uptime_since_flush_status"
		}, StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Handed over as internallyIncrementedVariables: these are counters that MySQL also raises
		/// for the SHOW STATUS queries the profiler itself sends.
		/// </summary>
		private static readonly Set<string> internallyIncrementedStatusVariables = new Set<string>(new string[]
		{
			"Com_show_status",
			"Questions",
			"Queries"
		}, StringComparer.OrdinalIgnoreCase);

		public static ICollection<string> ActualValueStatusVariables
		{
			get
			{
				return MySqlQueryProfiler.actualValueStatusVariables;
			}
		}

		public static ICollection<string> GlobalOnlyStatusVariables
		{
			get
			{
				return MySqlQueryProfiler.globalOnlyStatusVariables;
			}
		}

		public MySqlQueryProfiler()
		{
			// The casts succeed because both static collections are built as Set<string>; the
			// public properties only widen the type.
			base.globalOnlyVariables = (Set<string>)MySqlQueryProfiler.GlobalOnlyStatusVariables;
			base.actualValueVariables = (Set<string>)MySqlQueryProfiler.ActualValueStatusVariables;
			base.excludeVariables = MySqlQueryProfiler.excludedStatusVariables;
			base.internallyIncrementedVariables = MySqlQueryProfiler.internallyIncrementedStatusVariables;
		}

		/// <summary>
		/// Runs the statement through the MySQL provider's executor so that rows go through
		/// OnDataTableOpened, and returns the executor's parameters so the EXPLAIN queries can
		/// reuse their values.
		/// </summary>
		private IDataParameterCollection ExecuteStatement(IDbConnectionExtension connection, ISqlStatement statement, MySqlDataReaderClosedEventHandler readerClosed)
		{
			using (IMySqlExecutor mySqlExecutor = (IMySqlExecutor)ServiceManager.GetContainer(Constants.MySqlProviderId).Resolve<ISqlExecutor>(Array.Empty<object>()))
			{
				mySqlExecutor.ConnectionSupport = base.ConnectionSupport;
				mySqlExecutor.ExternalConnection = connection;
				mySqlExecutor.Database = base.CurrentDatabase;
				mySqlExecutor.ParameterCheck = true;
				mySqlExecutor.Sql = statement.Text;
				// Caps how many result rows are fetched; see OnDataTableOpened.
				mySqlExecutor.AfterDataTableOpened += new EventHandler<DataTableOpenedEventArgs>(this.OnDataTableOpened);
				// readerClosed fires as the result reader closes, so the after-status snapshot is
				// taken before any EXPLAIN query moves the counters.
				mySqlExecutor.ReaderClosed += readerClosed;
				mySqlExecutor.Start(true);
				return mySqlExecutor.Parameters;
			}
		}

		/// <summary>
		/// Returns true only when the session value was changed, which tells ProfileStatement's
		/// finally block to restore it.
		/// </summary>
		private bool SetQueryCacheType(CancelableCommand command)
		{
			bool result = base.ConnectionSupport.ServerInformation.IsPropertySupported("SupportsQueryCacheType");
			if (result)
			{
				// The old value is saved in the user variable @OLD_QUERY_CACHE_TYPE for the
				// restore; the NoQueryCache option set to true turns the cache off (0), otherwise
				// it is on (1).
				string commandText = Convert.ToBoolean(ServiceManager.Options.GetValue("MySqlProfiler", "NoQueryCache")) ? "SET @OLD_QUERY_CACHE_TYPE=@@SESSION.QUERY_CACHE_TYPE, @@SESSION.QUERY_CACHE_TYPE=0;" : "SET @OLD_QUERY_CACHE_TYPE=@@SESSION.QUERY_CACHE_TYPE, @@SESSION.QUERY_CACHE_TYPE=1;";
				this.ExecuteCommand(command, commandText);
			}
			return result;
		}

		/// <summary>
		/// Builds up to four elements in this order: QueryStats, QueryPlanOld, QueryPlan,
		/// ServerProperties. Returns null on cancel; duration receives the summed profiling time.
		/// </summary>
		private List<ProfilerElement> ProfileStatement(CancelableCommand command, ISqlStatement statement, ref float duration)
		{
			DataTable statusAfter = null;
			// Reads the same kind of status as the before snapshot, so GetStatusChanges compares
			// like with like; when cancelling, statusAfter stays null.
			MySqlDataReaderClosedEventHandler readStatusAfter = sender =>
			{
				if (!this.IsCancelling)
				{
					statusAfter = (this.ConnectionSupport.ServerInformation.IsPropertySupported("SupportsSeparateShowStatus") ? this.FillTable(command, "SHOW SESSION STATUS", true) : this.FillTable(command, "SHOW STATUS", true));
				}
			};
			List<ProfilerElement> list = new List<ProfilerElement>(3);
			bool profilingSupported = base.ConnectionSupport.ServerInformation.IsPropertySupported("SupportsProfiling");
			if (profilingSupported)
			{
				// Must run before the status and statement queries so that SHOW PROFILES later
				// lists them.
				this.EnableProfiling(command);
			}
			if (base.IsCancelling)
			{
				return null;
			}
			// Called before the try block, so a cancel before this point skips the restore and
			// leaves the session setting untouched.
			bool queryCacheTypeSet = this.SetQueryCacheType(command);
			try
			{
			if (base.IsCancelling)
			{
				return null;
			}
			// When the server cannot separate session status, the global SHOW STATUS is read and
			// globalStatusOnly tells GetStatusChanges so.
			bool globalStatusOnly = !base.ConnectionSupport.ServerInformation.IsPropertySupported("SupportsSeparateShowStatus");
			DataTable statusBefore = base.FillTable(command, globalStatusOnly ? "SHOW STATUS" : "SHOW SESSION STATUS", true);
			if (base.IsCancelling)
			{
				return null;
			}
			DataTable traditionalPlan = null;
			PlanNode jsonPlan = null;
			// Explainable statements go through the executor, because the plan queries need its
			// parameter values; other statements run as a plain non-query.
			if (this.IsExplainable(statement))
			{
				IDataParameterCollection parameters = this.ExecuteStatement(command.Connection, statement, readStatusAfter);
				traditionalPlan = this.GetTraditionalPlan(command, statement, parameters);
				jsonPlan = this.GetJsonPlan(command, statement, parameters);
			}
			else
			{
				this.ExecuteCommand(command, statement.Text);
				// The sender is only there to fit the delegate; the handler ignores it.
				readStatusAfter(this);
			}
			if (base.IsCancelling)
			{
				return null;
			}
			if (profilingSupported)
			{
				// If the profiled query cannot be found in SHOW PROFILES, the error is reported
				// and the plans and status changes are still returned.
				try
				{
					list.Add(new ProfilerElement(ProfilerElementType.QueryStats, this.GetQueryStats(command, ref duration)));
				}
				catch (InvalidOperationException ex)
				{
					base.ReportError(ex);
				}
			}
			if (base.IsCancelling)
			{
				return null;
			}
			if (traditionalPlan != null)
			{
				list.Add(new ProfilerElement(ProfilerElementType.QueryPlanOld, traditionalPlan));
			}
			if (jsonPlan != null)
			{
				list.Add(new ProfilerElement(ProfilerElementType.QueryPlan, jsonPlan)
				{
					HasWarning = jsonPlan.HasWarnings()
				});
			}
			if (base.IsCancelling)
			{
				return null;
			}
			// Compares the before and after snapshots; both are filled by this point unless a
			// cancel already returned null.
			list.Add(new ProfilerElement(ProfilerElementType.ServerProperties, base.GetStatusChanges(statusBefore, statusAfter, globalStatusOnly)));
			return list;
			}
			finally
			{
			// Set back on every way out, a cancel too, through the original command, which a
			// cancelled token does not skip.
			if (queryCacheTypeSet)
			{
				command.OriginalCommand.CommandText = "SET @@SESSION.QUERY_CACHE_TYPE = @OLD_QUERY_CACHE_TYPE;";
				command.OriginalCommand.ExecuteNonQuery();
			}
			}
		}

		/// <summary>
		/// Passes duration through from GetProfilingStates and names the table after its element
		/// type.
		/// </summary>
		private DataTable GetQueryStats(CancelableCommand command, ref float duration)
		{
			DataTable dataTable = this.GetProfilingStates(command, out duration);
			dataTable.TableName = ProfilerElementType.QueryStats.ToString();
			return dataTable;
		}

		/// <summary>
		/// Runs the statement under EXPLAIN FORMAT=TRADITIONAL with the same parameter values, then
		/// adds the tree-key columns used to nest the rows.
		/// </summary>
		private DataTable GetTraditionalPlan(CancelableCommand command, ISqlStatement statement, IDataParameterCollection parameters)
		{
			command.CommandText = string.Format(CultureInfo.InvariantCulture, "EXPLAIN FORMAT=TRADITIONAL {0}", statement.Text);
			// Must follow the CommandText assignment, because CopyParameterValues recreates the
			// parameters on the underlying command.
			MySqlQueryProfiler.CopyParameterValues(command.OriginalCommand, parameters);
			DataTable dataTable = base.FillTable(command, command.CommandText, false);
			dataTable.TableName = ProfilerElementType.QueryPlanOld.ToString();
			this.AddTreeKeys(dataTable);
			return dataTable;
		}

		/// <summary>
		/// Picks the JSON EXPLAIN form and parser by server kind and capability. Returns null when
		/// none applies or the query returns no row, and the caller then adds no QueryPlan element.
		/// </summary>
		private PlanNode GetJsonPlan(CancelableCommand command, ISqlStatement statement, IDataParameterCollection parameters)
		{
			PlanNode result;
			if (base.ConnectionSupport.ServerInformation.GetProperty<MySqlServerType>("ServerType") == MySqlServerType.MariaDb)
			{
				// ANALYZE runs the statement to measure it, so PlanOnly or a server without
				// ANALYZE support falls back to EXPLAIN.
				command.CommandText = ((base.PlanOnly || !base.ConnectionSupport.ServerInformation.IsPropertySupported("SupportsAnalyze")) ? string.Format(CultureInfo.InvariantCulture, "EXPLAIN FORMAT=JSON {0}", statement.Text) : string.Format(CultureInfo.InvariantCulture, "ANALYZE FORMAT=JSON {0}", statement.Text));
				MySqlQueryProfiler.CopyParameterValues(command.OriginalCommand, parameters);
				using (IDataReader dataReader = command.ExecuteReader())
				{
					result = (dataReader.Read() ? new MariaDbJsonPlanParser().Parse(dataReader.GetString(0)) : null);
				}
			}
			else if (base.ConnectionSupport.ServerInformation.IsPropertySupported("SupportsExplainJsonFormatVersion2"))
			{
				// Both statements go in one command so the format version is set on the same
				// session just before the EXPLAIN.
				command.CommandText = "SET explain_json_format_version=2; ";
				command.CommandText += ((base.PlanOnly || !base.ConnectionSupport.ServerInformation.IsPropertySupported("SupportsExplainAnalyze")) ? string.Format(CultureInfo.InvariantCulture, "EXPLAIN FORMAT=JSON {0}", statement.Text) : string.Format(CultureInfo.InvariantCulture, "EXPLAIN ANALYZE FORMAT=JSON {0}", statement.Text));
				MySqlQueryProfiler.CopyParameterValues(command.OriginalCommand, parameters);
				using (IDataReader dataReader2 = command.ExecuteReader())
				{
					result = (dataReader2.Read() ? new MySqlJsonPlanParser().Parse(dataReader2.GetString(0)) : null);
				}
			}
			else if (base.ConnectionSupport.ServerInformation.IsPropertySupported("SupportsExplainJsonFormatVersion1"))
			{
				command.CommandText = string.Format(CultureInfo.InvariantCulture, "EXPLAIN FORMAT=JSON {0}", statement.Text);
				MySqlQueryProfiler.CopyParameterValues(command.OriginalCommand, parameters);
				using (IDataReader dataReader3 = command.ExecuteReader())
				{
					// Servers with only version-1 JSON output are parsed by the MariaDB parser in
					// its "V1" mode.
					result = (dataReader3.Read() ? new MariaDbJsonPlanParser("V1").Parse(dataReader3.GetString(0)) : null);
				}
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Copies values by position only, so the parameter list that CreateParameters builds must
		/// match the executor's list in count and order. With no parameters the command is left
		/// alone.
		/// </summary>
		private static void CopyParameterValues(IDbCommandExtension command, IDataParameterCollection parameters)
		{
			if (parameters.Count <= 0)
			{
				return;
			}
			command.CreateParameters();
			for (int i = 0; i < parameters.Count; i++)
			{
				IDataParameter dataParameter = (IDataParameter)((IList)parameters)[i];
				((IDataParameter)((IList)((IDbCommand)command).Parameters)[i]).Value = dataParameter.Value;
			}
		}

		/// <summary>
		/// Dropping profiling_history_size to 0 clears the entries kept so far; raising it back to
		/// 15 means SHOW PROFILES later lists only queries from this run.
		/// </summary>
		private void EnableProfiling(CancelableCommand command)
		{
			this.ExecuteCommand(command, string.Format(CultureInfo.InvariantCulture, "SET PROFILING = {0}", new object[]
			{
				"1"
			}));
			if (base.IsCancelling)
			{
				return;
			}
			this.ExecuteCommand(command, string.Format(CultureInfo.InvariantCulture, "SET profiling_history_size = {0}", new object[]
			{
				"0"
			}));
			if (base.IsCancelling)
			{
				return;
			}
			this.ExecuteCommand(command, string.Format(CultureInfo.InvariantCulture, "SET profiling_history_size = {0}", new object[]
			{
				"15"
			}));
		}

		/// <summary>
		/// Builds the history entry for the base class. It returns null when the run was cancelled
		/// or the script held only USE statements.
		/// </summary>
		protected override ProfilerHistoryElement GetProfilerInfo()
		{
			float duration = 0f;
			List<ProfilerElement> profilerResults = base.GetProfilerResults<List<ProfilerElement>>((command, script) =>
			{
				List<ProfilerElement> result = null;
				foreach (ISqlStatement sqlStatement in script.Statements)
				{
					// USE statements run directly so the profiled statement sees the database they
					// select.
					if (this.IsUseStatement(sqlStatement))
					{
						this.ExecuteCommand(command, sqlStatement.Text);
					}
					else
					{
						// result keeps the last profiled statement's list; CheckQueryForProfiling
						// rejects scripts with more than one such statement.
						result = this.ProfileStatement(command, sqlStatement, ref duration);
					}
				}
				return result;
			});
			if (profilerResults == null)
			{
				return null;
			}
			return new ProfilerHistoryElement(this.queryText, System.DateTime.Now, duration, this.GetPropertiesTable(), profilerResults.ToArray())
			{
				ServerVersionNumber = base.ConnectionSupport.ServerInformation.ServerVersionNumber
			};
		}

		/// <summary>
		/// Returns an error message, or null when the script can be profiled. For example, "USE db;
		/// SELECT 1" counts one non-USE statement and passes, while two SELECTs give
		/// ProfilingSeveralStatements.
		/// </summary>
		protected override string CheckQueryForProfiling(IDbScript script)
		{
			if (script.Statements.Count == 0)
			{
				return SR.ExecutionPlanWrongStatement;
			}
			int profilableCount = 0;
			foreach (ISqlStatement statement in script.Statements)
			{
				if (!this.IsUseStatement(statement))
				{
					profilableCount++;
				}
			}
			if (profilableCount != 0)
			{
				if (profilableCount <= 1)
				{
					return null;
				}
				return SR.ProfilingSeveralStatements;
			}
			return ProviderSR.NotProfilable;
		}

		/// <summary>
		/// Builds the result table on the underlying MySqlCommand, which FillTable in the base
		/// class relies on.
		/// </summary>
		protected override IDbDataTable GetNewTable(CancelableCommand command)
		{
			return new MySqlDataTable((MySqlCommand)command.OriginalCommand);
		}

		/// <summary>
		/// Only statements the parser typed as Unknown are lexed; the first token's id is compared
		/// with a fixed lexer id.
		/// </summary>
		private bool IsUseStatement(ISqlStatement statement)
		{
			if (statement.StatementType == SqlStatementType.Unknown)
			{
				Token nextToken = new Lexer(statement.Text, MySqlLexerData.Operators, MySqlLexerData.ReservedWords, LexerBehavior.TokenValues).GetNextToken();
				return nextToken != null && nextToken.Id == 143;
			}
			return false;
		}

		/// <summary>
		/// Same first-token test as IsUseStatement, but matching two other lexer ids.
		/// </summary>
		private bool IsExplainableUnknownStatement(ISqlStatement statement)
		{
			if (statement.StatementType == SqlStatementType.Unknown)
			{
				Token nextToken = new Lexer(statement.Text, MySqlLexerData.Operators, MySqlLexerData.ReservedWords, LexerBehavior.TokenValues).GetNextToken();
				return nextToken != null && (nextToken.Id == 134 || nextToken.Id == 156);
			}
			return false;
		}

		/// <summary>
		/// Decides whether the statement goes through the executor and the EXPLAIN queries; any
		/// other statement is only executed.
		/// </summary>
		private bool IsExplainable(ISqlStatement statement)
		{
			SqlStatementType statementType = statement.StatementType;
			return (statementType == SqlStatementType.Select || statementType == SqlStatementType.Insert || statementType == SqlStatementType.Update || statementType == SqlStatementType.Delete || statementType == SqlStatementType.Call) || this.IsExplainableUnknownStatement(statement);
		}

		private void ExecuteCommand(CancelableCommand command, string commandText)
		{
			command.CommandText = commandText;
			command.ExecuteNonQuery();
		}

		/// <summary>
		/// Finds the profiled statement in SHOW PROFILES, then sums its time per state. Throws
		/// InvalidOperationException when the expected columns or the row are missing.
		/// </summary>
		private DataTable GetProfilingStates(CancelableCommand command, out float duration)
		{
			command.CommandText = "SHOW PROFILES";
			DataTable profiles = base.FillTable(command, "SHOW PROFILES", false);
			profiles.TableName = "ShowProfiles";
			int queryIdIndex = profiles.Columns.IndexOf("Query_ID");
			int queryIndex = profiles.Columns.IndexOf("Query");
			if (queryIdIndex < 0 || queryIndex < 0)
			{
				throw new InvalidOperationException("Can't get main profiling query.");
			}
			int queryId = -1;
			DataTable result;
			try
			{
				// Scans backwards, so the last SHOW STATUS found is the after snapshot; the row
				// just before it is the profiled statement, which ran immediately before that
				// snapshot.
				for (int i = profiles.Rows.Count - 1; i >= 0; i--)
				{
					string text = (string)profiles.Rows[i][queryIndex];
					if (text.Equals("SHOW SESSION STATUS", StringComparison.Ordinal) || text.Equals("SHOW STATUS", StringComparison.Ordinal))
					{
						// A match in row 0 leaves i at -1, so the indexer throws and the catch
						// block rethrows with the whole table dumped.
						i--;
						if (i >= profiles.Rows.Count)
						{
							break;
						}
						queryId = Convert.ToInt32(profiles.Rows[i][queryIdIndex], CultureInfo.InvariantCulture);
						break;
					}
				}
			}
			catch (Exception ex)
			{
				// Serialising the table as XML puts the full SHOW PROFILES output in the error to
				// help diagnose why matching failed.
				string s = string.Empty;
				using (StringWriter stringWriter = new StringWriter())
				{
					profiles.WriteXml(stringWriter);
					s = stringWriter.ToString();
				}
				throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "Can't get main profiling query. Profiles table:{0}{1}", new object[]
				{
					Environment.NewLine,
					s
				}), ex);
			}
			if (queryId == -1)
			{
				throw new InvalidOperationException("Can't get main profiling query.");
			}
			// Groups profiling rows by state and orders them by total duration, largest first.
			DataTable states = base.FillTable(command, string.Format(CultureInfo.InvariantCulture, "SELECT state state, duration_sum duration FROM (SELECT state, SUM(duration) duration_sum FROM information_schema.profiling WHERE query_id = {0} GROUP BY state ORDER BY 2 DESC) AS t", queryId), false);
			// The total is the sum of the per-state durations; rows with NULL duration are
			// skipped.
			duration = 0f;
			for (int j = 0; j < states.Rows.Count; j++)
			{
				object value = states.Rows[j]["duration"];
				if (value != null && value != DBNull.Value)
				{
					duration += Convert.ToSingle(value);
				}
			}
			states.Columns.Add("percentage", typeof(float));
			for (int k = 0; k < states.Rows.Count; k++)
			{
				DataRow dataRow = states.Rows[k];
				object value2 = dataRow["duration"];
				float stateDuration = (value2 == null || value2 == DBNull.Value) ? 0f : Convert.ToSingle(value2);
				// For example, states lasting 0.003 and 0.001 give a total of 0.004 and
				// percentages of 75 and 25; a total of 0 gives NaN, since float division does not
				// throw.
				dataRow["percentage"] = stateDuration / duration * 100f;
			}
			result = states;
			return result;
		}

		/// <summary>
		/// Adds ParentField and KeyField so a tree view can nest plan rows: a row whose id is N
		/// hangs under the row reading &lt;derivedN&gt;, whose key becomes N.
		/// </summary>
		private void AddTreeKeys(DataTable table)
		{
			table.Columns.Add("ParentField", typeof(string));
			table.Columns.Add("KeyField", typeof(string));
			Set<string> set = new Set<string>();
			for (int i = 0; i < table.Rows.Count; i++)
			{
				DataRow dataRow = table.Rows[i];
				// For servers whose version number is below 40100, the two new columns stay empty.
				if (base.ConnectionSupport.ServerInformation.ServerVersionNumber >= 40100)
				{
					dataRow["ParentField"] = dataRow["id"];
					string text = dataRow["table"].ToString();
					Match match = Regex.Match(text, "<derived(?<id>\\d+)>", RegexOptions.IgnoreCase);
					if (match.Success)
					{
						text = match.Groups["id"].Value;
					}
					else
					{
						// Non-derived rows get the table name plus Rows.Count + i as the key, for
						// example "t1" at row 0 of 3 gives "t13".
						text += (table.Rows.Count + i).ToString();
					}
					// Repeated keys get a numbered suffix; two rows reading <derived2> get keys
					// "2" and "2(1)".
					if (set.Contains(text))
					{
						string text2 = text;
						for (int j = 1; j < 2147483647; j++)
						{
							text2 = string.Format("{0}({1})", text, j);
							if (!set.Contains(text2))
							{
								text = text2;
								break;
							}
						}
					}
					dataRow["KeyField"] = text;
					set.Add(text);
				}
			}
			// Moves the table column to the front for display.
			if (table.Columns.Contains("table"))
			{
				table.Columns["table"].SetOrdinal(0);
			}
		}

		/// <summary>
		/// Handles fetching of the executed statement's result rows itself so it can stop at 10000
		/// rows; tables that are already fully fetched are left alone.
		/// </summary>
		private void OnDataTableOpened(object sender, DataTableOpenedEventArgs e)
		{
			if (e.Table.IsFetchFinished)
			{
				return;
			}
			e.FetchingHandled = true;
			_ = (IAsyncSqlOperation)sender;
			// At 10000 rows it reports a warning and cancels the fetch, so the statement's result
			// is truncated but profiling continues.
			e.Table.RowFetched += (locSender, args) =>
			{
				if (e.Table.Rows.Count >= 10000)
				{
					this.ReportWarning(string.Format(CultureInfo.CurrentCulture, ProviderSR.ProfilerResultLimited, new object[]
					{
						10000
					}));
					e.Table.CancelFetch();
				}
			};
			e.Table.Fill();
		}
	}
}
