/*
 * Holds backup history keyed by ids. Media sets are stored by id, then also by physical device
 * name as their families arrive. Backups go into a multi-dictionary keyed by backup id, with the
 * database names seen kept alongside. Calls must run in the order media set, family, backup.
 * AddMediaFamily ignores unknown media set ids, and AddBackup keeps only a backup whose device
 * name a family has already registered.
 */
using System;
using System.Collections.Generic;
using Devart.SqlServerBackupReader.Model;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.Wizards
{
	internal class SqlBackupHistory : SqlRestoreChain
	{
		private bool _isLoaded;
		private Dictionary<Guid, BackupMediaSet> _mediaSets = new Dictionary<Guid, BackupMediaSet>();
		private Dictionary<string, BackupMediaSet> _mediaSetsByDevice = new Dictionary<string, BackupMediaSet>();
		private MultiDictionary<Guid, BackupDetail> _backups = new MultiDictionary<Guid, BackupDetail>(false);
		private HashSet<string> _databases = new HashSet<string>();

		public IEnumerable<string> Databases
		{
			get { return _databases; }
		}

		public bool IsLoaded
		{
			get { return _isLoaded; }
			set { _isLoaded = value; }
		}

		public IEnumerable<BackupDetail> Backups
		{
			get { return _backups.Values; }
		}

		public bool ContainsBackup(Guid backupId)
		{
			return _backups.ContainsKey(backupId);
		}

		public bool ContainsMediaSet(Guid mediaSetId)
		{
			return _mediaSets.ContainsKey(mediaSetId);
		}

		public void AddMediaSet(BackupMediaSet mediaSet)
		{
			// Dictionary.Add throws on a duplicate id, so callers can check ContainsMediaSet
			// first.
			_mediaSets.Add(mediaSet.MediaSetId, mediaSet);
		}

		public void AddMediaFamily(Guid mediaSetId, BackupMediaFamily mediaFamily)
		{
			BackupMediaSet mediaSet;
			if (_mediaSets.TryGetValue(mediaSetId, out mediaSet))
			{
				if (mediaSet.MediaFamilyList == null)
					mediaSet.MediaFamilyList = new List<BackupMediaFamily>(mediaSet.MediaCount);

				mediaSet.MediaFamilyList.Add(mediaFamily);
				// If a later family reuses a device name, this entry is repointed to the newer
				// set.
				_mediaSetsByDevice[mediaFamily.PhysicalDeviceName] = mediaSet;
			}
		}

		public void AddBackup(BackupDetail backup, string physicalDeviceName)
		{
			BackupMediaSet mediaSet;
			if (_mediaSetsByDevice.TryGetValue(physicalDeviceName, out mediaSet))
			{
				backup.MediaSet = mediaSet;
				_backups.Add(backup.BackupId, backup);
				// The HashSet keeps each database name once, compared with the default
				// case-sensitive string comparer.
				_databases.Add(backup.DatabaseName);
			}
		}
	}
}
