/*
 * SQL text templates for the restore statements, filled by string.Format. The Server queries read
 * backup history from msdb, filtered by database name; {0} becomes @database_name when a query is
 * wrapped in ExecuteSql. The RESTORE ... ONLY commands read metadata straight from a backup file
 * on disk. The DefaultDatabaseFilesFoldes variants find the server's default data and log folders
 * for different server generations. The 2000 variants name fewer columns or use older catalog
 * views.
 */
namespace Devart.SytaTor.Wizards.SqlServer
{
	internal static class RestoreQueries
	{
		public static string DbNameParam = "@database_name";
		/// <summary>
		/// {0} is the inner query text and {1} is the database name value. The parameter is
		/// declared nvarchar(128).
		/// </summary>
		public static string ExecuteSql = @"EXEC sp_executesql N'{0}', N'@database_name nvarchar(128)', @database_name=N'{1}'";

		/// <summary>
		/// Lists each database that has backup history exactly once, in alphabetical order, through
		/// GROUP BY.
		/// </summary>
		public static string Databases = @"SELECT database_name
FROM msdb.dbo.backupset
GROUP By database_name
ORDER BY database_name ASC";

        /// <summary>
        /// Same as ServerBackupSets without the recovery fork, family and differential base
        /// columns.
        /// </summary>
        public static string ServerBackupSets2000 = @"SELECT
	backup_set_id,
	backup_set_uuid,
	media_set_id,
	position,
	name,
	description,
	user_name,
	first_lsn,
	last_lsn,
	checkpoint_lsn,
	database_backup_lsn,
	backup_start_date,
	backup_finish_date,
	type,
	backup_size,
	database_name,
	server_name
FROM msdb.dbo.backupset
WHERE database_name = {0}
ORDER BY backup_set_id";

		public static string ServerBackupSets = @"SELECT
	backup_set_id,
	backup_set_uuid,
	media_set_id,
	position,
	name,
	description,
	user_name,
	first_lsn,
	last_lsn,
	checkpoint_lsn,
	database_backup_lsn,
	backup_start_date,
	backup_finish_date,
	first_recovery_fork_guid,
	last_recovery_fork_guid,
	fork_point_lsn,
	family_guid,
	type,
	backup_size,
	database_name,
	server_name,
	differential_base_lsn,
	differential_base_guid
FROM msdb.dbo.backupset
WHERE database_name = {0}
ORDER BY backup_set_id";


		/// <summary>
		/// The subquery groups by media_set_id, so a media set shared by several backup sets of the
		/// database is returned only once.
		/// </summary>
		public static string ServerBackupMediaSets = @"SELECT 
  media.media_set_id,
  media.media_uuid,
  media.media_family_count,
  media.name,
  media.description
FROM msdb.dbo.backupmediaset AS media
INNER JOIN (SELECT media_set_id FROM msdb.dbo.backupset WHERE database_name = {0} GROUP BY media_set_id) bs ON bs.media_set_id = media.media_set_id";

		/// <summary>
		/// The same grouped join as the media set query, returning every family row of each media
		/// set the database used.
		/// </summary>
		public static string ServerBackupMediaFamily = @"SELECT 
  family.media_set_id,
  family.media_family_id,
  family.family_sequence_number,
  family.logical_device_name,
  family.physical_device_name,
  family.device_type
FROM msdb.dbo.backupmediafamily AS family
INNER JOIN (SELECT media_set_id FROM msdb.dbo.backupset WHERE database_name = {0} GROUP BY media_set_id) bs ON bs.media_set_id = family.media_set_id";

		/// <summary>
		/// {0} is the backup file path, already quote-escaped by the caller.
		/// </summary>
		public static string FileBackupSets = @"RESTORE HEADERONLY FROM DISK = N'{0}'";
		public static string FileMediaSets = @"RESTORE LABELONLY FROM DISK = N'{0}'";
		/// <summary>
		/// {1} is the backup set's position within the file.
		/// </summary>
		public static string DatabaseFileFoldes = @"RESTORE FILELISTONLY FROM DISK = N'{0}' WITH FILE={1}";


		/// <summary>
		/// The paths of master's file 1 and file 2 are each cut just before master.mdf or
		/// mastlog.ldf, found case-insensitively through LOWER. A path C:\Data\master.mdf yields
		/// C:\Data\, with its trailing separator.
		/// </summary>
		public static string DefaultDatabaseFilesFoldes2000 = @"SELECT (SELECT
         SUBSTRING(filename, 1, CHARINDEX(N'master.mdf', LOWER(filename)) - 1)
       FROM master.dbo.sysaltfiles
       WHERE dbid = 1
       AND fileid = 1)
       AS [DefaultFile],
       (SELECT
         SUBSTRING(filename, 1, CHARINDEX(N'mastlog.ldf', LOWER(filename)) - 1)
       FROM master.dbo.sysaltfiles
       WHERE dbid = 1
       AND fileid = 2)
       AS [DefaultLog]";

		public static string DefaultDatabaseFilesFoldes2005 = @"SELECT (SELECT
         SUBSTRING(physical_name, 1, CHARINDEX(N'master.mdf', LOWER(physical_name)) - 1)
       FROM master.sys.master_files
       WHERE database_id = 1
       AND file_id = 1)
       AS [DefaultFile],
       (SELECT
         SUBSTRING(physical_name, 1, CHARINDEX(N'mastlog.ldf', LOWER(physical_name)) - 1)
       FROM master.sys.master_files
       WHERE database_id = 1
       AND file_id = 2)
       AS [DefaultLog]";

		/// <summary>
		/// Reads the instance default data and log paths directly from server properties, with no
		/// path trimming.
		/// </summary>
		public static string DefaultDatabaseFilesFoldes2012 = @"SELECT
  SERVERPROPERTY('instancedefaultdatapath') AS [DefaultFile],
  SERVERPROPERTY('instancedefaultlogpath') AS [DefaultLog]";
	}
}
