/*
 * Restore chain over a given sequence of backup records for one database. It holds the target
 * name, the default data path, a load flag and the list of database files to restore.
 * LastBackupSetDetail scans the records for the newest one that belongs to Database.
 */
using System;
using System.Collections.Generic;
using Devart.SqlServerBackupReader.Model;

namespace Devart.SytaTor.Wizards
{
	internal class SqlBackupChain : SqlRestoreChain
	{
		private IEnumerable<BackupDetail> _backups;
		private string _database;
		private string _targetDatabase;
		private string _defaultDataPath;
		private bool _isLoaded;
		/// <summary>
		/// Created once and returned without a copy by DatabaseFiles, so callers fill this list in
		/// place.
		/// </summary>
		private List<SqlBackupFile> _databaseFiles = new List<SqlBackupFile>();

		public SqlBackupChain(string database, IEnumerable<BackupDetail> backups)
		{
			Database = database;
			_backups = backups;
		}
		
		#region Db INFO
		
		public string Database
		{
			get { return _database; }
			private set { _database = value; }
		}

		public string TargetDatabase
		{
			get { return _targetDatabase; }
			set { _targetDatabase = value; }
		}

		public string DefaultDataPath
		{
			get { return _defaultDataPath; }
			set { _defaultDataPath = value; }
		}

		public bool IsLoaded
		{
			get { return _isLoaded; }
			set { _isLoaded = value; }
		}

		public List<SqlBackupFile> DatabaseFiles
		{
			get { return _databaseFiles; }
		}
		
		#endregion

		#region BackupFiles

		public BackupDetail LastBackupSetDetail
		{
			get
			{
				BackupDetail result = null;

				foreach (var detail in _backups)
				{
					// Names are compared case-insensitively with the invariant culture, and
					// records of other databases are skipped.
					if ((!string.Equals(Database, detail.DatabaseName, StringComparison.InvariantCultureIgnoreCase)))
						continue;

					// Using >= means that when start dates are equal, the record enumerated later
					// wins. The property returns null when no record matches.
					if (result == null || detail.BackupStartDate >= result.BackupStartDate)
						result = detail;
				}

				return result;
			}
		}
		#endregion
	}
}
