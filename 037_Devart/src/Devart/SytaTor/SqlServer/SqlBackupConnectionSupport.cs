/*
 * Presents a SQL Server backup set as a read-only data connection source. Callers pass the backup
 * files plus either a set ID or a set object that is already loaded. With an ID, the files are
 * scanned for the set whose ID matches. Opening refuses encrypted or absent sets and accepts only
 * full or differential backups. After each open, the set's date and every file's last write time
 * are recorded so that NeedReopenConnection can tell when the backup on disk has changed.
 * Connections are SqlBackupConnection objects handed the set itself, so the connection string
 * carries no data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.ComponentModel;
using System.IO;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.Data;
using static Devart.SytaTor.DataConnectionSupport;
using Devart.SqlBackupReader;

namespace Devart.SytaTor.SqlServer
{
	public class SqlBackupConnectionSupport : SqlDataConnectionSupport,
		ISqlBackupConnectionSupport
	{
		public SqlBackupConnectionSupport()
			: base()
		{
			this.ConnectionLockingMode = ConnectionLockingMode.None;
		}

		[Browsable(false)]
		public override string Database
		{
			get
			{
				lock (this.SyncRoot)
				{
					// Returns an empty string until a backup set has been supplied or found.
					if (this.backupSet != null)
						return ((Devart.SqlBackupReader.SqlBackupSet)this.BackupSet).DatabaseName;
					else
						return string.Empty;
				}
			}
		}

		public override bool PromptForPassword
		{
			get { return false; }
		}

		[Browsable(false)]
		public override SchemaType SchemaType
		{
			get
			{
				return SchemaType.Default;
			}
		}

		protected override bool IsBackup
		{
			get
			{
				return true;
			}
		}

		public override System.Data.DataSet CreateDataSet()
		{
			throw new NotImplementedException();
		}

		public override IDbDataTable CreateDataTable()
		{
			throw new NotImplementedException();
		}

		protected override string GetDefaultNameInternal()
		{
			return this.BackupName;
		}

		protected override bool IsFatalError(DbConnectionErrorEventArgs e)
		{
			return false;
		}

		public override void Ping()
		{
		}

		public override IDbConnectionExtension CreateIDbConnection()
		{
			return new SqlBackupConnection()
			{
				LiteMetadata = this.liteMetadata
			};
		}

		public override IDbCommandExtension CreateCommand(string commandText)
		{
			return new SqlBackupCommand(null, commandText);
		}

		public override IDbCommandBuilder CreateCommandBuilder()
		{
			throw new NotImplementedException();
		}

		public override IDbDataAdapterExtension CreateDataAdapter()
		{
			throw new NotImplementedException();
		}

		public override bool LoginEquivalentTo(string connectionString)
		{
			return false;
		}

		protected override void OnBeforeConnectionOpen(AsyncOperationState asyncOperationState)
		{
			// The checks run in this order before the base open: an encrypted set is reported
			// first, then a missing set, then any backup type other than Full or Diff.
			if ((this.backupSet != null) && this.backupSet.IsEncrypted)
				throw new MessageException(string.Format(MsSqlSR.BackupSetIsEncrypted, this.backupSet.Name));

			if (this.backupSet == null)
				throw new MessageException(MsSqlSR.BackupSetNotPresent);

			if (this.backupSet.BackupType != BackupType.Full &&
				this.backupSet.BackupType != BackupType.Diff)
				throw new MessageException(string.Format(MsSqlSR.UnsupportedBackupSetType, this.backupSet.Name));

			base.OnBeforeConnectionOpen(asyncOperationState);
		}

		protected override void InternalOpenCallback()
		{
			// The snapshot is taken after the base open succeeds, so NeedReopenConnection compares
			// against the state of the backup at this open.
			base.InternalOpenCallback();
			this.SetModificationDate();
		}

		protected override void OnIDbConnectionUnlocking(IDbConnection connection, bool doCommit, bool restoreDatabase)
		{
		}

		#region operate with connection string

		protected override void CheckConnectionString()
		{
			// The backup file list, not the connection string, is the thing validated; an empty
			// list throws.
			if (this.BackupFiles.Count == 0)
				throw new MessageException(DbErrorsRes.EmptyFileName);
		}

		protected override void SetConnectionString(string newConnectionString)
		{
			// The new string is not kept, because connections get the backup set rather than the
			// string; only the cached hierarchy is cleared.
			this.ClearHierarchy(false);
		}

		protected override void AssignConnectionStringToIDbConnection(IDbConnection connection, string connectionString)
		{
			((SqlBackupConnection)connection).BackupSet = (Devart.SqlBackupReader.SqlBackupSet)this.BackupSet;
		}

		protected override void ClearConnectionList(List<ConnectionEntry> connections)
		{
			// Each open connection is closed and its error handler removed before the list is
			// emptied, so no entry is left open or subscribed.
			for (int i = 0; i < connections.Count; i++)
			{
				IDbConnectionExtension connection = connections[i].Connection;
				if (connection.State != ConnectionState.Closed)
					connection.Close();
				this.UnsubscribeConnectionError(connection);
			}
			connections.Clear();
		}

		protected override bool NeedReopenConnection
		{
			get
			{
				// A reopen is needed if the set's date differs from the one recorded at open. It
				// is also needed if any file of the set has no recorded time or has a last write
				// time that differs. For example, if one file was rewritten a minute after the
				// open, its time no longer matches and the result is true.
				bool result = !this.backupDate.Equals(this.backupSet.Date);
				if (!result)
				{
					foreach (string file in this.backupSet.GetFiles())
					{
						DateTime lastModificationDate = new FileInfo(file).LastWriteTime;
						if (this.modificationDates.ContainsKey(file))
						{
							if (this.modificationDates[file].Equals(lastModificationDate))
								continue;
						}
						result = true;
						break;
					}
				}
				return result;
			}
		}
		#endregion operate with connection string

		public bool LiteMetadata
		{
			get { return this.liteMetadata; }
			set { this.liteMetadata = value; }
		}

		public void InvalidateConnections()
		{
			this.ClearConnections();
		}

		/// <summary>
		/// This overload resolves the set from the files by ID. It clears backupSet so that
		/// InitializeBackup rescans, and it rejects an empty ID.
		/// </summary>
		public void SetConnectionInfo(ICollection<string> backupFiles, Guid backupSetId, string backupName)
		{
			if (backupFiles == null)
				throw new ArgumentNullException("backupFiles");
			if (backupSetId == Guid.Empty)
				throw new ArgumentException("backupSetId");

			this.backupFiles = backupFiles;
			this.backupSetId = backupSetId;
			this.backupName = backupName;
			this.backupSet = null;
			// A fixed non-empty string is assigned because AssignConnectionStringToIDbConnection
			// never reads it.
			this.ConnectionString = "dummyConnectionString";

			this.InitializeBackup();
		}

		/// <summary>
		/// This overload takes a loaded set and does not call InitializeBackup, so encryption is
		/// checked only when the connection opens. backupSetId and backupName keep their old
		/// values, but the getters below read from the set when one is present.
		/// </summary>
		public void SetConnectionInfo(ICollection<string> backupFiles, object backupSet)
		{
			if (backupFiles == null)
				throw new ArgumentNullException("backupFiles");
			if (backupSet == null)
				throw new ArgumentNullException("backupSet");

			this.backupFiles = backupFiles;
			this.backupSet = (Devart.SqlBackupReader.SqlBackupSet)backupSet;
			this.ConnectionString = "dummyConnectionString";
		}

		public object BackupSet
		{
			get { return this.backupSet; }
		}

		public ICollection<string> BackupFiles
		{
			get { return this.backupFiles; }
		}

		public string BackupName
		{
			get 
			{
				string name;
				DateTime date;
				if (this.backupSet != null)
				{
					name = this.backupSet.DatabaseName;
					date = this.backupSet.Date;
				}
				else
				{
					name = this.backupName;
					date = this.backupDate;
				}
				// The name is followed by the date in parentheses, formatted with the current
				// culture, for example "Sales (" + date + ")".
				return name + string.Format(" ({0})", date.ToString(DateTimeFormatInfo.CurrentInfo));
			}
		}

		public Guid BackupSetId
		{
			get
			{
				// An ID from a loaded set takes precedence over the ID passed to
				// SetConnectionInfo.
				if (this.backupSet != null)
					return this.backupSet.ID;
				return this.backupSetId;
			}
		}

		public void InsertChild(int index, Object child)
		{
			throw new NotImplementedException();
		}

		#region private members

		private void SetModificationDate()
		{
			this.backupDate = this.backupSet.Date;
			this.modificationDates.Clear();
			// The dictionary is rebuilt from the set's current file list, so files that are no
			// longer in the set drop out.
			this.backupSet.GetFiles().ForEach(path => this.modificationDates[path] = new FileInfo(path).LastWriteTime);
		}

		void InitializeBackup()
		{
			// The files are scanned only when no set is loaded yet but both the files and a
			// non-empty ID are known.
			if ((this.backupSet == null) && (this.backupFiles != null) && (this.backupSetId != Guid.Empty))
			{
				// A null collection means no sets could be read from the files, which is reported
				// separately from an ID that has no match.
				Devart.SqlBackupReader.SqlBackupSet[] backupSetCollection = Devart.SqlBackupReader.SqlBackupConnection.GetBackupSets(this.backupFiles, null);
				if (backupSetCollection != null)
				{
					// The first set whose ID equals backupSetId is taken.
					this.backupSet = Array.Find(backupSetCollection, delegate(Devart.SqlBackupReader.SqlBackupSet item) { return item.ID == this.backupSetId; });
					if (this.backupSet == null)
						throw new MessageException(MsSqlSR.BackupSetNotPresent);
				}
				else
					throw new MessageException(MsSqlSR.FailedFindBackupSet);
			}

			// This check also covers a set that was already loaded before this method was called.
			if (this.backupSet.IsEncrypted)
				throw new MessageException(string.Format(MsSqlSR.BackupSetIsEncrypted, this.backupSet.Name));
		}

		/// <summary>
		/// Each file path maps to its last write time, captured at the most recent open.
		/// </summary>
		private readonly Dictionary<string, DateTime> modificationDates = new Dictionary<string, DateTime>();

		private ICollection<string> backupFiles;
		private Guid backupSetId = Guid.Empty;
		private Devart.SqlBackupReader.SqlBackupSet backupSet;
		private string backupName = string.Empty;
		/// <summary>
		/// The set's date as captured at the most recent open, compared by NeedReopenConnection.
		/// </summary>
		private DateTime backupDate;
		private bool liteMetadata = false;

		#endregion private members
	}
}
