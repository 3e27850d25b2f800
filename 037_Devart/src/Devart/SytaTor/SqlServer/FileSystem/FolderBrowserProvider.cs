/*
 * Browses the folders and files of the machine that hosts a SQL Server instance by running queries
 * through an open connection, instead of reading the local disk. Drives are listed with
 * xp_fixeddrives and a folder's entries with xp_dirtree, and the connection is locked around each
 * query and released in a finally block. Path handling adapts to servers on Linux, where the root
 * is "/" and the separator is the alternate one, and GetParts and GetFullPath split and rebuild
 * paths by the same rules. Static helpers read the default data and backup paths, check whether a
 * file exists and find the files of a database's latest backup.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.Data;
using Devart.SytaTor.SqlServer;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.SqlServer.FileSystem
{
    internal class FolderBrowserProvider : FileSystemBrowserProviderBase
    {
        private IDataConnectionSupport _connection;
        private IDbCommandExtension _command;
        /// <summary>
        /// Set by Cancel and checked between rows by GetDirectories and GetFiles, which then return
        /// null instead of a partial list.
        /// </summary>
        private bool _cancelRequested;
        /// <summary>
        /// Read once from the server information at construction; the parameterless constructor
        /// leaves it false and the connection null.
        /// </summary>
        private bool _isLinux;
        private bool _useDefaultDataPath;

        public FolderBrowserProvider()
        {
        }

        public FolderBrowserProvider(IDataConnectionSupport connection)
        {
            Guard.ArgumentNotNull(connection, "connection");
            _connection = connection;
            // GetDirectories reuses this one command, swapping its text and connection on each
            // call.
            _command = connection.CreateCommand(string.Empty);
            _isLinux = ((SqlServerInformation)connection.ServerInformation).IsOnLinux;
        }

        public bool UseDefaultDataPath
        {
            get { return _useDefaultDataPath; }
            set { _useDefaultDataPath = value; }
        }

        public override string Directory
        {
            get
            {
                // When UseDefaultDataPath is false the starting folder is the backup path,
                // otherwise the data path; either may be empty.
                if (!UseDefaultDataPath)
                    return GetDefaultBackupPath(_connection);
                return GetDefaultDataPath(_connection);
            }
        }

        public override string SourceName
        {
            get { return _connection.DataConnection.Name; }
        }

        public override char DirectorySeparatorChar
        {
            get
            {
                // With no connection this falls back to the platform separator; for a Linux server
                // it is the alternate separator ('/' on Windows).
                if (_connection != null && ((SqlServerInformation)_connection.ServerInformation).IsOnLinux)
                    return Path.AltDirectorySeparatorChar;
                return Path.DirectorySeparatorChar;
            }
        }

        public override void Cancel()
        {
            _cancelRequested = true;
        }

        public static string GetDefaultDataPath(IDataConnectionSupport connection)
        {
            try
            {
                // A database error yields an empty string; a scalar that is not a string, such as
                // a null result, comes back as null.
                return QueryHelper.ExecuteScalar(connection, SqlMetadataSql.GetDefaultDataPathSql(connection.ServerInformation), (string)null) as string;
            }
            catch (DbException)
            {
                return string.Empty;
            }
        }

        public static string GetDefaultBackupPath(IDataConnectionSupport connection)
        {
            // Empty when the server information does not expose this property.
            if (((IPropertyProvider)connection.ServerInformation).IsPropertySupported("DefaultBackupPath"))
                return (string)connection.ServerInformation.GetProperty("DefaultBackupPath", Array.Empty<object>());
            return string.Empty;
        }

        public static IList<string> GetLastBackupFiles(IDataConnectionSupport connection, string databaseName)
        {
            try
            {
                // The subquery picks the media set of the database's most recent backup by finish
                // date, and the outer query lists every device file of that set; the name is
                // escaped before it goes into the literal.
                IDbDataTable table = QueryHelper.ReadTable(connection, string.Format(CultureInfo.InvariantCulture, @"SELECT
  bkpmf.physical_device_name AS [PhysicalDeviceName]
FROM
  msdb.dbo.backupmediaset bkpms WITH (NOLOCK)
  INNER JOIN
    msdb.dbo.backupmediafamily bkpmf WITH (NOLOCK)
    ON bkpmf.media_set_id=bkpms.media_set_id
WHERE
  bkpms.media_set_id =
    (SELECT TOP 1
      bkps.media_set_id AS [MediaSetId]
     FROM
       msdb.dbo.backupset bkps WITH (NOLOCK)
     WHERE
       bkps.database_name=N'{0}'
     ORDER BY bkps.backup_finish_date DESC)", EscapeLiteral(databaseName)));
                if (table.Rows.Count > 0)
                {
                    List<string> files = new List<string>();
                    // A backup striped over several files gives one row per file; repeated paths
                    // are dropped so each appears once.
                    foreach (DataRow row in table.Rows)
                    {
                        string file = row[0].ToString();
                        if (!files.Contains(file))
                            files.Add(file);
                    }
                    return files;
                }
                // Null rather than an empty list when no backup is recorded or the query fails.
                return null;
            }
            catch (DbException)
            {
                return null;
            }
        }

        public static bool FileExists(IDataConnectionSupport connection, string fileName)
        {
            bool exists = false;
            try
            {
                // xp_fileexist returns a row whose first column is 1 when the path is an existing
                // file; no row, another value or a database error all leave the result false.
                QueryHelper.ExecuteReader(connection, string.Format("EXECUTE master.dbo.xp_fileexist N'{0}'", EscapeLiteral(fileName)),
                    new ReaderReadDelegate(reader => { exists = reader.Read() && reader.GetInt32(0) == 1; }));
            }
            catch (DbException)
            {
            }
            return exists;
        }

        public override List<string> GetDirectories(string path)
        {
            List<string> directories = new List<string>(5);
            // A Linux server has no drive letters, so a null path lists only the root "/".
            if (_isLinux && path == null)
            {
                directories.Add(new string(DirectorySeparatorChar, 1));
                return directories;
            }

            // A null or empty path lists drives; otherwise xp_dirtree with depth 1 returns only
            // the immediate subfolders.
            string sql = string.IsNullOrEmpty(path)
                ? "EXEC master.dbo.xp_fixeddrives"
                : string.Format(CultureInfo.InvariantCulture, "EXECUTE master.dbo.xp_dirtree N'{0}', 1", EscapeLiteral(path));
            _command.CommandText = sql;
            try
            {
                _command.Connection = (IDbConnection)_connection.LockIDbConnection((string)null);
                IDataReader reader = QueryHelper.ExecuteReader(_command, _command.CommandText, _connection.ServerInformation);
                if (reader.IsClosed)
                    return null;
                try
                {
                    // Only a null path with no rows is an error; an empty path with no drives just
                    // gives an empty list. The message names the current Directory.
                    if (path == null && !((DbDataReader)reader).HasRows)
                        throw new DriveNotFoundException(string.Format(MsSqlSR.SqlFolderBrowserProvider_DriveNotFoundError, Directory));
                    while (reader.Read())
                    {
                        if (_cancelRequested)
                            return null;
                        string name = reader.GetString(0);
                        // Drive rows hold only a letter, so "C" becomes "C:".
                        if (string.IsNullOrEmpty(path))
                            name += Path.VolumeSeparatorChar.ToString();
                        directories.Add(name);
                    }
                }
                finally
                {
                    if (!reader.IsClosed)
                        reader.Close();
                }
            }
            finally
            {
                // Runs on the early null returns and on exceptions alike, so the locked connection
                // is released on those paths too.
                _connection.UnlockIDbConnection(_command.Connection, true, false);
            }
            return directories;
        }

        public override List<string> GetFiles(string path, string extension)
        {
            List<string> files = new List<string>(5);
            // The temp table captures xp_dirtree output with depth 1 and files included, and the
            // final SELECT keeps files only. An extension of ".*" keeps every file; otherwise the
            // last four characters of the name must equal it, so ".bak" matches "db.bak". Version
            // numbers from 9000000 up call master.sys.xp_dirtree, lower ones master..xp_dirtree.
            string sql = string.IsNullOrEmpty(path)
                ? "EXEC master.dbo.xp_fixeddrives"
                : string.Format(CultureInfo.InvariantCulture, @"IF OBJECT_ID('tempdb..#DirectoryTree') IS NOT NULL
      DROP TABLE #DirectoryTree;

CREATE TABLE #DirectoryTree (
       id int IDENTITY(1,1)
      ,subdirectory nvarchar(512)
      ,depth int
      ,isfile bit);

INSERT #DirectoryTree (subdirectory,depth,isfile)
EXEC master.{2}.xp_dirtree N'{0}',1,1;

SELECT * FROM #DirectoryTree
WHERE isfile = 1 AND ('{1}' = '.*' OR RIGHT(subdirectory,4) = '{1}')
ORDER BY id;
GO", EscapeLiteral(path), EscapeLiteral(extension), _connection.ServerInformation.ServerVersionNumber >= 9000000 ? "sys" : string.Empty);

            // The text holds several statements and a GO separator, so it runs through a script
            // object rather than the shared command.
            IDbScript script = _connection.CreateScript(sql);
            try
            {
                script.Connection = _connection.LockIDbConnection((string)null);
                IDataReader reader = null;
                script.ExecuteNext(out reader);
                if (reader.IsClosed)
                    return null;
                try
                {
                    // Column 1 of each row is the entry name, because column 0 holds the identity
                    // id.
                    while (reader.Read())
                    {
                        if (_cancelRequested)
                            return null;
                        // Rows from xp_fixeddrives are drives rather than files, so they are not listed.
                        if (!string.IsNullOrEmpty(path))
                            files.Add(reader.GetString(1));
                    }
                }
                finally
                {
                    if (!reader.IsClosed)
                        reader.Close();
                }
            }
            finally
            {
                // The connection may be unset if locking failed, so it is released only when it
                // was assigned.
                if (script.Connection != null)
                    _connection.UnlockIDbConnection(script.Connection, true, false);
            }
            return files;
        }

        public override string FormatSelectedPath(string path)
        {
            string separator = new string(DirectorySeparatorChar, 1);
            // "C:\Backup" becomes "C:\Backup\"; a path that already ends in the separator is
            // returned unchanged.
            if (!path.EndsWith(separator))
                path += separator;
            return path;
        }

        public override string GetFullPath(List<string> parts)
        {
            Guard.ArgumentNotNull(parts, "parts");
            StringBuilder builder = new StringBuilder();
            // Empty parts are skipped. On Linux the first part is "/", and no separator is added
            // while the builder holds only that character, so ["/", "var", "opt"] gives
            // "/var/opt"; on Windows ["C:", "Backup"] gives "C:\Backup".
            for (int i = 0; i < parts.Count; i++)
            {
                string part = parts[i];
                if (string.IsNullOrEmpty(part))
                    continue;
                if (builder.Length > (_isLinux ? 1 : 0))
                    builder.Append(DirectorySeparatorChar);
                builder.Append(part);
            }
            return builder.ToString();
        }

        public override List<string> GetParts(string path)
        {
            // Works as the inverse of GetFullPath. On Linux the leading separator is kept, so the
            // split yields an empty first element, which is then replaced by "/": "/var/opt/"
            // gives ["/", "var", "opt"]. A path made only of separators gives null.
            string trimmed = path.TrimEnd(DirectorySeparatorChar);
            if (!_isLinux)
                trimmed = trimmed.TrimStart(DirectorySeparatorChar);
            if (string.IsNullOrEmpty(trimmed))
                return null;
            List<string> parts = new List<string>(5);
            parts.AddRange(trimmed.Split(DirectorySeparatorChar));
            if (_isLinux)
                parts[0] = new string(DirectorySeparatorChar, 1);
            return parts;
        }

        public override bool IsDirInDefault(List<string> parts, string directory)
        {
            if (parts != null && parts.Count > 0)
            {
                // Trailing separators are trimmed so "C:\" matches a first part of "C:"; the Linux
                // root "/" is kept whole because trimming would leave it empty. The comparison
                // ignores case.
                string root = _isLinux && directory == "/" ? directory : directory.TrimEnd(DirectorySeparatorChar);
                return string.Compare(root, parts[0], true, CultureInfo.CurrentCulture) == 0;
            }
            return false;
        }

        public override string GetDirectoryName(string path)
        {
            string directoryName = base.GetDirectoryName(path);
            // The base result uses the platform separator, which is replaced by the server's
            // separator for Linux.
            if (_isLinux)
                directoryName = directoryName.Replace(Path.DirectorySeparatorChar, DirectorySeparatorChar);
            return directoryName;
        }

        private static string EscapeLiteral(string value)
        {
            // Doubles single quotes so the value can sit inside an N'...' literal: "it's" becomes
            // "it''s". Null stays null.
            return value?.Replace("'", "''");
        }
    }
}
