/*
 * Loads login lists on background workers and marks each login against the logins that already
 * exist on another server, then hands the results to the owner form. LoadLoginsAsync reads either
 * every server login or only the logins mapped into the plan's databases, and CheckTargetLogins
 * then flags each one. CheckLoginAsync checks one login by name and SID on a given connection and
 * reports it back by its index. Each async call turns the owner off with GpJF(false) and starts
 * waiting, and its completion handler undoes both. The disposed flag makes completion handlers
 * that fire after Dispose do nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using Devart.SytaTor;
using Devart.SytaTor.SqlServer;
using Devart.SytaTor.Utils;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;

namespace p9au
{
	internal class TransferDatabaseLoginsPlanBuilder : IDisposable
	{
		/// <summary>
		/// Only a 0x-prefixed hex string passes; for example "0x01AB" is kept, while any other text
		/// is replaced by NULL before it goes into SQL.
		/// </summary>
		private static readonly Regex SidLiteralPattern = new Regex("^0[xX][0-9A-Fa-f]*$");

		/// <summary>
		/// Set by Dispose and read by both completion handlers, so that a worker that finishes late
		/// does not touch the owner.
		/// </summary>
		private bool disposed;

		private epJP owner;

		private ISchemaObjectNameConverter nameConverter;

		private System.ComponentModel.BackgroundWorker loadLoginsWorker;

		private System.ComponentModel.BackgroundWorker checkLoginWorker;

		public TransferDatabaseLoginsPlanBuilder(epJP owner)
		{
			this.disposed = false;
			this.owner = owner;
			Devart.Shell.IIocContainer container = Devart.Shell.ServiceManager.Container[Constants.SqlProviderId];
			this.nameConverter = Devart.Shell.IocContainerExtentions.Resolve<ISchemaObjectNameConverter>(container, new object[0]);
			this.loadLoginsWorker = new System.ComponentModel.BackgroundWorker();
			this.loadLoginsWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.OnLoadLoginsDoWork);
			this.loadLoginsWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.OnLoadLoginsCompleted);
			this.checkLoginWorker = new System.ComponentModel.BackgroundWorker();
			this.checkLoginWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.OnCheckLoginDoWork);
			this.checkLoginWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.OnCheckLoginCompleted);
		}

		public void LoadLoginsAsync(Ipum plan, bool allServerLogins)
		{
			// Only one load can run at a time, because a busy BackgroundWorker cannot start again.
			if (this.loadLoginsWorker.IsBusy)
			{
				throw new System.InvalidOperationException("An asynchronous operation is running.");
			}
			// OnLoadLoginsCompleted calls GpJF(true) and EndWaiting to match these two calls.
			this.owner.GpJF(false);
			Devart.Shell.Controls.WaitControlExtension.BeginWaiting(this.owner);
			this.loadLoginsWorker.RunWorkerAsync(new LoadLoginsArgument
			{
				Plan = plan,
				AllServerLogins = allServerLogins
			});
		}

		public void CheckLoginAsync(string loginName, string sid, int index, IDataConnectionSupport connection)
		{
			if (this.checkLoginWorker.IsBusy)
			{
				throw new System.InvalidOperationException("An asynchronous operation is running.");
			}
			this.owner.GpJF(false);
			Devart.Shell.Controls.WaitControlExtension.BeginWaiting(this.owner);
			this.checkLoginWorker.RunWorkerAsync(new CheckLoginArgument
			{
				LoginName = loginName,
				Sid = sid,
				Index = index,
				Connection = connection
			});
		}

		private void OnLoadLoginsCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			if (this.disposed)
			{
				return;
			}
			Devart.Shell.Controls.WaitControlExtension.EndWaiting(this.owner);
			this.owner.GpJF(true);
			List<LoginItem> list = (List<LoginItem>)e.Result;
			this.owner.YpJq(list);
		}

		private void OnLoadLoginsDoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			LoadLoginsArgument argument = e.Argument as LoadLoginsArgument;
			List<LoginItem> list = new List<LoginItem>();
			// Result is set before any early return, so the owner gets an empty list rather than
			// null when the plan has no databases.
			e.Result = list;
			if (argument.AllServerLogins)
			{
				this.LoadServerLogins(list, argument.Plan);
				return;
			}
			if (argument.Plan.Databases == null || argument.Plan.Databases.Count == 0)
			{
				return;
			}
			this.LoadDatabaseLogins(list, argument.Plan);
		}

		private void OnCheckLoginCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			if (this.disposed)
			{
				return;
			}
			Devart.Shell.Controls.WaitControlExtension.EndWaiting(this.owner);
			this.owner.GpJF(true);
			// DoWork returns the whole argument, so the row Index comes back with the Result.
			CheckLoginArgument argument = (CheckLoginArgument)e.Result;
			this.owner.kpJA(argument.Index, argument.Result);
		}

		private void OnCheckLoginDoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			CheckLoginArgument argument = e.Argument as CheckLoginArgument;
			// Quotes are doubled before the name goes inside the N-prefixed string literal; the lookup
			// is by exact name on the target connection.
			string text = string.Format("SELECT\r\nlog.name,\r\nlog.sid,\r\nCAST(CASE WHEN log.principal_id < 256 THEN 1\r\n     ELSE 0\r\n     END AS bit) AS isSystemObject\r\nFROM\r\n  sys.server_principals as log WITH (NOLOCK)\r\nWHERE\r\n  name = N'{0}'", EscapeStringLiteral(argument.LoginName));
			QueryHelper.ExecuteReader(argument.Connection, text, new ReaderReadDelegate(reader =>
			{
				// Only the first matching row is read, and ReadLogin is called with false so that
				// system logins are also reported.
				if (reader.Read())
				{
					argument.Result = this.ReadLogin(reader, false);
					argument.Result.AlreadyExists = true;
				}
			}));
			if (argument.Result == null)
			{
				// When no login has this name, a default item is used: AlreadyExists is false and
				// Sid is null.
				argument.Result = new LoginItem();
			}
			text = string.Format("SELECT count(*)\r\nFROM \r\n  sys.server_principals as log WITH (NOLOCK)\r\nWHERE\r\n  sid = {0}", ToSidLiteral(argument.Sid));
			int num = (int)QueryHelper.ExecuteScalar(argument.Connection, text, null);
			// The SID counts as unique if no login has it, or if the login found by name already
			// owns it. For example, if 0x01 belongs to a login with another name, the count is 1
			// and Result.Sid differs, so the result is false. A NULL literal matches no row, which
			// gives a count of 0.
			argument.Result.IsSidUnique = (num == 0 || argument.Sid == argument.Result.Sid);
			e.Result = argument;
		}

		private static string EscapeStringLiteral(string value)
		{
			// Null and empty values are returned unchanged; O'Brien becomes O''Brien.
			return string.IsNullOrEmpty(value) ? value : value.Replace("'", "''");
		}

		private static string ToSidLiteral(string sid)
		{
			return sid != null && SidLiteralPattern.IsMatch(sid) ? sid : "NULL";
		}

		private void LoadDatabaseLogins(List<LoginItem> logins, Ipum plan)
		{
			foreach (x9wu database in plan.Databases)
			{
				StringBuilder stringBuilder = new StringBuilder();
				// A USE statement switches into each database, and the join keeps only server
				// logins whose SID has a database principal there.
				stringBuilder.AppendFormat("USE {0}", this.nameConverter.Validate(database.DatabaseName, ValidateOptions.QuoteIfNeed)).AppendLine().Append("SELECT\r\n  log.name,\r\n  log.sid,\r\n  CAST(CASE WHEN log.principal_id < 256 THEN 1\r\n              ELSE 0\r\n         END AS bit) AS isSystemObject\r\n  FROM \r\n    sys.server_principals log WITH (NOLOCK)\r\n  INNER JOIN\r\n    sys.database_principals dp WITH (NOLOCK)\r\n  ON\r\n    log.sid = dp.sid\r\n  WHERE\r\n    (log.type in ('U', 'G', 'S', 'C', 'K')\r\n    AND log.name <> N'##MS_AgentSigningCertificate##')\r\n  ORDER BY\r\n    log.name ASC");
				foreach (LoginItem item in this.ReadLogins(plan, stringBuilder.ToString()))
				{
					// A login found in several databases is added once, and its first occurrence
					// is kept.
					if (logins.FindIndex((LoginItem li) => li.Name == item.Name) < 0)
					{
						logins.Add(item);
					}
				}
			}
			// Runs once after all databases are read, not once per database.
			this.CheckTargetLogins(logins, plan);
		}

		private void CheckTargetLogins(List<LoginItem> logins, Ipum plan)
		{
			List<LoginItem> targetLogins = new List<LoginItem>();
			// Reads from npuN(), while ReadLogins reads from Npue(). System logins are kept here
			// so that their IsSystemObject flag can be copied below.
			QueryHelper.ExecuteReader(plan.npuN(), "SELECT\r\n  log.name,\r\n  log.sid,\r\n  CAST(CASE WHEN log.principal_id < 256 THEN 1\r\n              ELSE 0\r\n         END AS bit) AS isSystemObject\r\nFROM\r\n  sys.server_principals AS log WITH (NOLOCK)\r\nWHERE\r\n  (log.type in ('U', 'G', 'S', 'C', 'K')\r\n  AND log.name <> N'##MS_AgentSigningCertificate##')\r\nORDER BY\r\n  log.name ASC", new ReaderReadDelegate(reader =>
			{
				while (reader.Read())
				{
					targetLogins.Add(this.ReadLogin(reader, false));
				}
			}));
			foreach (LoginItem item in logins)
			{
				LoginItem login = item;
				LoginItem existing = targetLogins.Find((LoginItem li) => li.Sid == login.Sid);
				// A matching SID under a different name is a conflict; the name check is then
				// skipped, so AlreadyExists stays false.
				if (existing != null && existing.Name != login.Name)
				{
					login.IsSidUnique = false;
					continue;
				}
				existing = targetLogins.Find((LoginItem li) => li.Name == login.Name);
				if (existing != null)
				{
					// For example, if login "app" already exists by name with no SID conflict, the
					// item is marked as existing and takes the existing login's system flag.
					login.AlreadyExists = true;
					login.IsSystemObject = existing.IsSystemObject;
				}
			}
		}

		private LoginItem ReadLogin(IDataReader reader, bool skipSystemObjects)
		{
			// The queries mark a login as a system object when its principal_id is below 256.
			bool isSystemObject = reader.GetBoolean(reader.GetOrdinal("isSystemObject"));
			if (skipSystemObjects && isSystemObject)
			{
				return null;
			}
			LoginItem login = new LoginItem();
			// TargetName starts out equal to Name.
			login.TargetName = (login.Name = reader.GetString(reader.GetOrdinal("name")));
			// With a null buffer, GetBytes returns the field length; the second call then copies
			// exactly that many bytes.
			long num = reader.GetBytes(reader.GetOrdinal("sid"), 0L, null, 0, 0);
			byte[] array = new byte[num];
			reader.GetBytes(reader.GetOrdinal("sid"), 0L, array, 0, (int)num);
			// An empty SID leaves Sid null instead of setting it to a bare prefix.
			if (num > 0)
			{
				login.Sid = MiscUtils.ToHexWithPrefix(array);
			}
			login.IsSystemObject = isSystemObject;
			return login;
		}

		private void LoadServerLogins(List<LoginItem> logins, Ipum plan)
		{
			List<LoginItem> collection = this.ReadLogins(plan, "SELECT\r\n  log.name,\r\n  log.sid,\r\n  CAST(CASE WHEN log.principal_id < 256 THEN 1\r\n              ELSE 0\r\n         END AS bit) AS isSystemObject\r\nFROM\r\n  sys.server_principals AS log WITH (NOLOCK)\r\nWHERE\r\n  (log.type in ('U', 'G', 'S', 'C', 'K')\r\n  AND log.name <> N'##MS_AgentSigningCertificate##')\r\nORDER BY\r\n  log.name ASC");
			// A single query returns each name once, so no de-duplication is needed before the
			// target check.
			logins.AddRange(collection);
			this.CheckTargetLogins(logins, plan);
		}

		private List<LoginItem> ReadLogins(Ipum plan, string query)
		{
			List<LoginItem> logins = new List<LoginItem>();
			QueryHelper.ExecuteReader(plan.Npue(), query, new ReaderReadDelegate(reader =>
			{
				while (reader.Read())
				{
					// System logins come back as null and are dropped.
					LoginItem login = this.ReadLogin(reader, true);
					if (login != null)
					{
						logins.Add(login);
					}
				}
			}));
			return logins;
		}

		public void Dispose()
		{
			if (this.loadLoginsWorker != null)
			{
				this.loadLoginsWorker.Dispose();
				this.loadLoginsWorker = null;
			}
			if (this.checkLoginWorker != null)
			{
				this.checkLoginWorker.Dispose();
				this.checkLoginWorker = null;
			}
			// Completion handlers that are still pending check this flag and return without
			// touching the owner.
			this.disposed = true;
		}

		internal class LoginItem
		{
			public string Name;

			public string TargetName;

			public string Sid;

			public bool AlreadyExists;

			public bool IsSystemObject;

			/// <summary>
			/// Checks run in priority order: a SID conflict first, then an existing system login or
			/// an existing ordinary login, otherwise OK.
			/// </summary>
			public string StatusMessage
			{
				get
				{
					if (!this.IsSidUnique)
					{
						return MsSqlSR.TransferDatabase_LoginSidAlreadyExists;
					}
					if (this.AlreadyExists)
					{
						if (!this.IsSystemObject)
						{
							return Devart.SytaTor.SR.AlreadyExists;
						}
						return MsSqlSR.TransferDatabase_SystemLoginAlreadyExists;
					}
					return Devart.SytaTor.SR.OkText;
				}
			}

			/// <summary>
			/// Starts as true and is cleared only by a SID conflict found in CheckTargetLogins or
			/// OnCheckLoginDoWork.
			/// </summary>
			public bool IsSidUnique = true;
		}

		private class LoadLoginsArgument
		{
			public Ipum Plan;

			public bool AllServerLogins;
		}

		private class CheckLoginArgument
		{
			public string LoginName;

			public string Sid;

			public int Index;

			public IDataConnectionSupport Connection;

			/// <summary>
			/// Filled in by OnCheckLoginDoWork; it is never null by the time the argument is
			/// returned as e.Result.
			/// </summary>
			public LoginItem Result;
		}
	}
}
