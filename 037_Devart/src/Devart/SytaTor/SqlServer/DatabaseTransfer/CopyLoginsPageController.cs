/*
 * Builds, on background threads, the list of server logins that can be copied from a source SQL
 * Server to a target, and checks a proposed login name against the target. UpdateLoginsList starts
 * a worker that reads source logins, either all of them or only those mapped to users in the
 * chosen databases. CheckExistInTarget then flags each one against the target's logins, and the
 * completion handler passes the list to the page's grid. CheckName starts a second worker that
 * looks up one name and SID on a given connection and returns the outcome for one grid row. Both
 * workers share the page and the disposed flag, and each public method refuses to start while its
 * own worker is still running.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using Devart.SytaTor.Utils;
using Devart.SytaTor.Data;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
	internal class CopyLoginsPageController : IDisposable
	{
		/// <summary>
		/// One grid row. Sid holds the hex text of the binary SID, or null when the SID is empty;
		/// IsTargetSystem is set from whichever row was last read into the object.
		/// </summary>
		internal class LoginInfo
		{
			public string Name;
			public string DestinationName;
			public string Sid;
			public bool IsExistsInTarget;
			public bool IsTargetSystem;			
			public bool IsSidUnique = true;

			/// <summary>
			/// SID conflicts take precedence: a login that both exists in the target and has a
			/// non-unique SID reports the SID message.
			/// </summary>
			public string StatusMessage
			{
				get
				{
					if (!IsSidUnique)
						return MsSqlSR.TransferDatabase_LoginSidAlreadyExists;

					if (IsExistsInTarget)
					{
						if (IsTargetSystem)
							return MsSqlSR.TransferDatabase_SystemLoginAlreadyExists;
						else
							return SR.AlreadyExists;
					}

					return SR.OkText;
				}
			}
		}

		private class GetLoginsArgument
		{
			public TransferDatabasesInfo TransferInfo;
			public bool GetAllLogins;
		}

		/// <summary>
		/// Carries the request to the worker and returns, through e.Result, the same object with
		/// LoginInfo filled in.
		/// </summary>
		private class CheckUniqueArgument
		{
			public string Name;
			public string Sid;
			public int RowHandle;
			public IDataConnectionSupport ConnectionSupport;
			public LoginInfo LoginInfo;
		}

		/// <summary>
		/// Completion handlers check this so a result arriving after Dispose does not touch the
		/// page.
		/// </summary>
		private bool disposed;

		CopyLoginsPage page;
		/// <summary>
		/// Used to quote database names in the USE statement.
		/// </summary>
		ISchemaObjectNameConverter nameConverter = null;

		BackgroundWorker getLoginsBgWorker;
		BackgroundWorker checkNameBgWorker;
		
		public CopyLoginsPageController(CopyLoginsPage thePage)
		{
			this.disposed = false;
			this.page = thePage;

			IIocContainer sqlContainer = ServiceManager.Container[Constants.SqlProviderId];
			nameConverter = sqlContainer.Resolve<ISchemaObjectNameConverter>();

			this.getLoginsBgWorker = new BackgroundWorker();
			this.getLoginsBgWorker.DoWork += new DoWorkEventHandler(getLoginsBgWorker_DoWork);
			this.getLoginsBgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(getLoginsBgWorker_RunWorkerCompleted);

			this.checkNameBgWorker = new BackgroundWorker();
			this.checkNameBgWorker.DoWork += new DoWorkEventHandler(checkNameBgWorker_DoWork);
			this.checkNameBgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(checkNameBgWorker_RunWorkerCompleted);
		}

		public void UpdateLoginsList(TransferDatabasesInfo info, bool getAllLogins)
		{
			// Only one load may run at a time; a second call while busy fails instead of queuing.
			if (this.getLoginsBgWorker.IsBusy)
				throw new InvalidOperationException("An asynchronous operation is running.");

			// The page cannot continue until the matching completion handler re-enables it.
			this.page.SetCanContinue(false);
			page.BeginWaiting();
			GetLoginsArgument arg = new GetLoginsArgument();
			arg.TransferInfo = info;
			arg.GetAllLogins = getAllLogins;
			getLoginsBgWorker.RunWorkerAsync(arg);
		}

		public void CheckName(string newName, string sid, int rowHandle, IDataConnectionSupport connectionSupport)
		{
			if (this.checkNameBgWorker.IsBusy)
				throw new InvalidOperationException("An asynchronous operation is running.");

			this.page.SetCanContinue(false);
			page.BeginWaiting();
			CheckUniqueArgument arg = new CheckUniqueArgument();
			arg.Name = newName;
			arg.Sid = sid;
			arg.RowHandle = rowHandle;
			arg.ConnectionSupport = connectionSupport;
			checkNameBgWorker.RunWorkerAsync(arg);
		}

		private void getLoginsBgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (disposed)
				return;

			page.EndWaiting();
			this.page.SetCanContinue(true);

			// The list is the one created at the start of DoWork, so it may be empty.
			List<LoginInfo> result = (List<LoginInfo>)e.Result;
			page.FillGrid(result);			
		}

		private void getLoginsBgWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			GetLoginsArgument arg = e.Argument as GetLoginsArgument;

			List<LoginInfo> result = new List<LoginInfo>();
			// Assigning the list before any work lets the early return below complete with an
			// empty grid.
			e.Result = result;

			if (arg.GetAllLogins)
			{
				GetAllLogins(result, arg.TransferInfo);				
			}
			else
			{
				// With no databases selected, the target check is skipped as well.
				if (arg.TransferInfo.Databases ==  null || arg.TransferInfo.Databases.Count == 0)
					return;

				GetDatabasesLogins(result, arg.TransferInfo);
			}
		}

		private void checkNameBgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (disposed)
				return;

			page.EndWaiting();
			this.page.SetCanContinue(true);

			CheckUniqueArgument arg = (CheckUniqueArgument)e.Result;			
			page.SetNameCheckResult(arg.RowHandle, arg.LoginInfo);
		}

		private void checkNameBgWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			CheckUniqueArgument arg = e.Argument as CheckUniqueArgument;
			string checkNameCmdText = @"SELECT
log.name,
log.sid,
CAST(CASE WHEN log.principal_id < 256 THEN 1
     ELSE 0
     END AS bit) AS isSystemObject 
FROM 
  sys.server_principals as log 
WHERE 
  name = N'{0}'";

			// Single quotes are doubled so the name can sit inside the N-prefixed literal of the
			// query.
			string escapedName = arg.Name == null ? null : arg.Name.Replace("'", "''");
			checkNameCmdText = string.Format(checkNameCmdText, escapedName);
			// Only the first row is read; a name matches at most one server principal.
			QueryHelper.ExecuteReader(arg.ConnectionSupport, checkNameCmdText, delegate(IDataReader reader)
				{
					if (reader.Read())
					{
						arg.LoginInfo = CreateFromReader(reader, false);
						arg.LoginInfo.IsExistsInTarget = true;
					}
				});
            
			// No match means the name is free: IsExistsInTarget stays false and Sid stays null.
			if (arg.LoginInfo == null)
				arg.LoginInfo = new LoginInfo();

			checkNameCmdText = @"SELECT count(*)
FROM 
  sys.server_principals as log 
WHERE 
  sid = {0}";
            
			// The SID is inserted unquoted, so it has to be the binary hex text produced when the
			// login was read.
			checkNameCmdText = string.Format(checkNameCmdText, arg.Sid);
			int sidCount = (int)QueryHelper.ExecuteScalar(arg.ConnectionSupport, checkNameCmdText);
			// Unique when no principal has the SID, or the login already holding the new name has
			// that same SID. For example, if the count is 1 and no login has the name, Sid is null
			// and the check fails.
			arg.LoginInfo.IsSidUnique = sidCount == 0 || arg.Sid == arg.LoginInfo.Sid;

			e.Result = arg;
		}

		/// <summary>
		/// For each database, lists logins that are mapped to a user there, through the SID join
		/// with database_principals.
		/// </summary>
		private void GetDatabasesLogins(List<LoginInfo> result, TransferDatabasesInfo transferInfo)
		{
			foreach (DatabaseOperationInfo db in transferInfo.Databases)
			{
				StringBuilder text = new StringBuilder();

				// USE and the SELECT run as one batch, so the join sees the principals of that
				// database.
				text.AppendFormat("USE {0}", nameConverter.Validate(db.DatabaseName))
					.AppendLine()
					.Append(@"SELECT 
  log.name,
  log.sid,
  CAST(CASE WHEN log.principal_id < 256 THEN 1
              ELSE 0
         END AS bit) AS isSystemObject
  FROM 
    sys.server_principals log
  INNER JOIN 
    sys.database_principals dp
  ON
    log.sid = dp.sid
  WHERE
    (log.type in ('U', 'G', 'S', 'C', 'K') 
    AND log.name <> N'##MS_AgentSigningCertificate##')
  ORDER BY 
    log.name ASC");
				
				List<LoginInfo> list = GetSourceLogins(transferInfo, text.ToString());

				foreach (LoginInfo login in list)
				{
					// Merges the databases' lists by name, keeping the first occurrence; logins
					// from later databases are appended in their query order.
					if (result.FindIndex(delegate(LoginInfo li) { if (li.Name == login.Name) return true; return false; }) < 0)
						result.Add(login);
				}
			}
			CheckExistInTarget(result, transferInfo);
		}

		/// <summary>
		/// Loads every target login once, then matches each source login first by SID and then by
		/// name.
		/// </summary>
		private void CheckExistInTarget(List<LoginInfo> result, TransferDatabasesInfo transferInfo)
		{
			List<LoginInfo> targetLogins = new List<LoginInfo>();
			QueryHelper.ExecuteReader(transferInfo.TargetConnection,
			@"SELECT
  log.name,
  log.sid,
  CAST(CASE WHEN log.principal_id < 256 THEN 1
              ELSE 0
         END AS bit) AS isSystemObject
FROM
  sys.server_principals AS log
WHERE
  (log.type in ('U', 'G', 'S', 'C', 'K') 
  AND log.name <> N'##MS_AgentSigningCertificate##')
ORDER BY
  log.name ASC", delegate(IDataReader reader)
				{
					while (reader.Read())
					{
						LoginInfo info = CreateFromReader(reader, false);
						targetLogins.Add(info);
					}
				});

			foreach (LoginInfo sourceLogin in result)
			{
				// For example, source "app" with SID S against target "app2" with SID S sets
				// IsSidUnique to false and skips the name check. The same SID under the same name
				// falls through.
				LoginInfo tinfo = targetLogins.Find(delegate(LoginInfo li) { return li.Sid == sourceLogin.Sid; });
				if (tinfo != null && tinfo.Name != sourceLogin.Name)
				{
					sourceLogin.IsSidUnique = false;
					continue;
				}

				tinfo = targetLogins.Find(delegate(LoginInfo li) { return li.Name == sourceLogin.Name; });
				if (tinfo != null)
				{
					sourceLogin.IsExistsInTarget = true;
					// The target's system flag decides between the two "already exists" messages.
					sourceLogin.IsTargetSystem = tinfo.IsTargetSystem;
				}
			}
		}

		/// <summary>
		/// Every call shown passes false, so this never returns null here.
		/// </summary>
		private LoginInfo CreateFromReader(IDataReader reader, bool needSkipSystem)
		{
			bool IsSystemObject = reader.GetBoolean(reader.GetOrdinal("isSystemObject"));
			if (needSkipSystem && IsSystemObject)
				return null;

			LoginInfo item = new LoginInfo();
			item.DestinationName = item.Name = reader.GetString(reader.GetOrdinal("name"));
			// A null buffer makes GetBytes return the field length; the second call copies the
			// full SID.
			long size = reader.GetBytes(reader.GetOrdinal("sid"), 0, null, 0, 0);

			byte[] sidArr = new byte[size];
			reader.GetBytes(reader.GetOrdinal("sid"), 0, sidArr, 0, (int)size);
			if (size > 0)
				item.Sid = sidArr.ToHexWithPrefix();

			item.IsTargetSystem = IsSystemObject;	
			return item;
		}

		/// <summary>
		/// Adds every non-system source login, in name order, then runs the target check.
		/// </summary>
		private void GetAllLogins(List<LoginInfo> result, TransferDatabasesInfo transferInfo)
		{
			result.AddRange(GetSourceLogins(transferInfo,
				@"SELECT
  log.name,
  log.sid,
  CAST(CASE WHEN log.principal_id < 256 THEN 1
              ELSE 0
         END AS bit) AS isSystemObject
FROM
  sys.server_principals AS log
WHERE
  (log.type in ('U', 'G', 'S', 'C', 'K') 
  AND log.name <> N'##MS_AgentSigningCertificate##')
ORDER BY
  log.name ASC"));
			CheckExistInTarget(result, transferInfo);			
		}

		private List<LoginInfo> GetSourceLogins(TransferDatabasesInfo transferInfo, string query)
		{
			List<LoginInfo> result = new List<LoginInfo>();

			QueryHelper.ExecuteReader(transferInfo.SourceConnection, query,
				delegate(IDataReader reader)
				{
					while (reader.Read())
					{
                        // Logins with principal_id below 256 are dropped, so the source list has
                        // no system logins while the target list keeps them.
                        if (!reader.GetBoolean(reader.GetOrdinal("isSystemObject")))
                        {
						LoginInfo info = new LoginInfo();
						info.DestinationName = info.Name = reader.GetString(reader.GetOrdinal("name"));
						long size = reader.GetBytes(reader.GetOrdinal("sid"), 0, null, 0, 0);

						byte[] sidArr = new byte[size];
						reader.GetBytes(reader.GetOrdinal("sid"), 0, sidArr, 0, (int)size);
						if (size > 0)
							info.Sid = sidArr.ToHexWithPrefix();

						result.Add(info);                            
                        }

					}
				});

			return result;
		}


		#region IDisposable Members

		/// <summary>
		/// The workers are set to null, so the public methods must not be called after this.
		/// Setting disposed makes completions that are still pending return early.
		/// </summary>
		public void Dispose()
		{
			if (this.getLoginsBgWorker != null)
			{
				this.getLoginsBgWorker.Dispose();
				this.getLoginsBgWorker = null;
			}

			if (this.checkNameBgWorker != null)
			{
				this.checkNameBgWorker.Dispose();
				this.checkNameBgWorker = null;
			}
			this.disposed = true;
		}

		#endregion
	}
}
