/*
 * Collects the media sets, media families and backup records for one database, linking them by
 * position number. Call order matters. AddMediaFamily drops a family whose position has no
 * registered set. AddBackup links a backup only to a set already registered under its
 * MediaSetPosition, so media sets should be added first.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Devart.SqlServerBackupReader.Model;

namespace Devart.SytaTor.Wizards
{
	internal class SqlBackupFileChain : SqlRestoreChain
	{
		private string _database;
		private bool _isLoaded;
		private Dictionary<int, BackupMediaSet> _mediaSets = new Dictionary<int, BackupMediaSet>();
		private List<BackupDetail> _backups = new List<BackupDetail>();

		public SqlBackupFileChain(string database)
		{
			Database = database;
		}

		public string Database
		{
			get { return _database; }
			private set { _database = value; }
		}

		public bool IsLoaded
		{
			get { return _isLoaded; }
			set { _isLoaded = value; }
		}

		public IList<BackupDetail> Backups
		{
			// Returns a read-only wrapper over the live list, so backups added later show through
			// it.
			get { return new ReadOnlyCollection<BackupDetail>(_backups); }
		}

		public void AddMediaSet(BackupMediaSet mediaSet)
		{
			// Negative positions are ignored, and a repeated position replaces the earlier set.
			if (mediaSet.Position >= 0)
				_mediaSets[mediaSet.Position] = mediaSet;
		}

		public void AddMediaFamily(BackupMediaFamily mediaFamily)
		{
			BackupMediaSet mediaSet;
			if (_mediaSets.TryGetValue(mediaFamily.Position, out mediaSet))
			{
				// The list's capacity is preset to MediaCount only when that count is positive.
				if (mediaSet.MediaFamilyList == null)
					mediaSet.MediaFamilyList = mediaSet.MediaCount > 0
						? new List<BackupMediaFamily>(mediaSet.MediaCount)
						: new List<BackupMediaFamily>();

				mediaSet.MediaFamilyList.Add(mediaFamily);
			}
		}

		public void AddBackup(BackupDetail backup)
		{
			_backups.Add(backup);

			BackupMediaSet mediaSet;
			if (_mediaSets.TryGetValue(backup.MediaSetPosition, out mediaSet))
				backup.MediaSet = mediaSet;
		}
	}
}
