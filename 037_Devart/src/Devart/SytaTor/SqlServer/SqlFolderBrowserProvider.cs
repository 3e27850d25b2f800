/*
 * Browses the database server's file system through the connection rather than the local disk.
 * Drives come from xp_fixeddrives, subfolders from xp_dirtree at depth one, and files from
 * xp_dirtree output captured in a temp table and filtered by suffix. Instance members read the
 * connection and command set up by the parameterized constructor, so that constructor must be used
 * first. Each listing locks the connection's IDbConnection for the query and unlocks it in a
 * finally block, and Cancel sets a flag that makes a running listing stop and return null. Static
 * helpers read the default data and backup folders, the files of a database's latest backup, and
 * whether a server path exists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using Devart.SytaTor;
using Devart.SytaTor.Data;
using Devart.SytaTor.Utils;
using Devart.SytaTor.DbObjects.SqlServer;
using Devart.Shell;

namespace Devart.SytaTor.SqlServer
{
  internal class SqlFolderBrowserProvider : IFileSystemBrowserProvider
  {
    IDataConnectionSupport connection;
    IDbCommandExtension command;
    /// <summary>
    /// Set by Cancel and not cleared in this class, so once set, any later listing that reaches a
    /// row returns null.
    /// </summary>
    private bool cancel;

    public SqlFolderBrowserProvider()
    {
    }

    public SqlFolderBrowserProvider(IDataConnectionSupport connection)
    {
      this.connection = connection;
      command = connection.CreateCommand(string.Empty);
    }

    public bool DefaultIsDataDirectory { get; set; }

    /// <summary>
    /// Returns the backup folder unless DefaultIsDataDirectory is set, in which case it returns the
    /// default data folder.
    /// </summary>
    public string Directory
    {
      get
      {
        if (!DefaultIsDataDirectory)
          return GetBackupDirectory(connection);
        return GetDataDirectory(connection);
      }
    }

    public bool HasDrives { get; set; }

    public string SourceName
    {
      get { return connection.DataConnection.Name; }
    }

    public void Cancel()
    {
      cancel = true; ;
    }

    public static string GetDataDirectory(IDataConnectionSupport connection)
    {
      try
      {
        // The as cast turns a non-string result such as DBNull into null, while a database error
        // gives an empty string.
        return (QueryHelper.ExecuteScalar(connection, SqlMetadataSql.GetDefaultDataPathSql(connection.ServerInformation)) as string);
      }
      catch (DbException)
      {
        return string.Empty;
      }
    }

    public static string GetBackupDirectory(IDataConnectionSupport connection)
    {
      // When the server information does not offer the property, the result is an empty string.
      if (connection.ServerInformation.IsPropertySupported("DefaultBackupPath"))
        return (string)connection.ServerInformation.GetProperty("DefaultBackupPath");
      return string.Empty;
    }

    public static IList<string> GetLastBackupFullPath(IDataConnectionSupport connection, string databaseName)
    {
      try
      {
        // The inner query takes the media set of the backup with the latest finish date for this
        // database, and the outer query returns every device file in that set; quotes are doubled
        // and a null name is treated as empty.
        var table = QueryHelper.ReadTable(connection, string.Format(CultureInfo.InvariantCulture, @"SELECT
  bkpmf.physical_device_name AS [PhysicalDeviceName]
FROM
  msdb.dbo.backupmediaset bkpms
  INNER JOIN 
    msdb.dbo.backupmediafamily bkpmf 
    ON bkpmf.media_set_id=bkpms.media_set_id
WHERE
  bkpms.media_set_id = 
    (SELECT TOP 1
      bkps.media_set_id AS [MediaSetId]
     FROM
       msdb.dbo.backupset bkps
     WHERE
       bkps.database_name=N'{0}'
     ORDER BY bkps.backup_finish_date DESC)", (databaseName ?? string.Empty).Replace("'", "''")));
        if (table.Rows.Count > 0)
        {
          List<string> backupFiles = new List<string>();
          foreach (DataRow row in table.Rows)
          {
            string physicalDeviceName = row[0].ToString();

            // Duplicates are dropped in first-seen order, so device rows A, B, A give [A, B].
            if (!backupFiles.Contains(physicalDeviceName))
              backupFiles.Add(physicalDeviceName);
          }
          return backupFiles;
        }
        // No backup history and a database error both return null rather than an empty list.
        return null;
      }
      catch (DbException)
      {
        return null;
      }
    }

    public static bool IsFileExist(IDataConnectionSupport connectionSupport, string filePath)
    {
      bool isExist = false;
      try
      {
        // The path counts as existing only when a first row is read and its first column equals 1;
        // a database error leaves the result false.
        QueryHelper.ExecuteReader(connectionSupport, string.Format("EXECUTE master.dbo.xp_fileexist N'{0}'", (filePath ?? string.Empty).Replace("'", "''")), reader=>isExist = reader.Read() && reader.GetInt32(0) == 1);
      }
      catch (DbException) {}
      return isExist;
    }

    public List<string> GetDirectories(string nodePath)
    {
      // A null or empty path lists drives; otherwise single quotes in the path are doubled for the
      // N'' literal.
      string commandtext = String.IsNullOrEmpty(nodePath)
          ? "EXEC master.dbo.xp_fixeddrives" : String.Format(CultureInfo.InvariantCulture, "EXECUTE master.dbo.xp_dirtree N'{0}', 1", nodePath.Replace("'", "''"));

      command.CommandText = commandtext;
      List<string> directories = new List<string>(5);
      try
      {
        command.Connection = connection.LockIDbConnection();
        var reader = QueryHelper.ExecuteReader(command, command.CommandText, connection.ServerInformation);
        // This early return still runs the outer finally, so the connection is unlocked.
        if (reader.IsClosed)
          return null;
        try
        {
          // Only a null path, not an empty one, throws when the server reports no drives; the
          // message includes Directory.
          if (nodePath == null && !((DbDataReader)reader).HasRows)
            throw new DriveNotFoundException(string.Format(MsSqlSR.SqlFolderBrowserProvider_DriveNotFoundError, Directory));
          while (reader.Read())
          {
            if (cancel)
            {
              if (!reader.IsClosed)
                reader.Close();
              return null;
            }
            string nodeText = reader.GetString(0);
            if (String.IsNullOrEmpty(nodePath))
              nodeText += System.IO.Path.VolumeSeparatorChar;
            directories.Add(nodeText);
          }
        }
        finally
        {
          reader.Close();
        }
      }
      finally
      {
        connection.UnlockIDbConnection(command.Connection);
      }
      return directories;
    }

    public List<string> GetFiles(string nodePath, string extension)
    {
      List<string> files = new List<string>(5);

      // {2} is "sys" for server version numbers of 9000000 and above, otherwise empty, giving
      // master..xp_dirtree. The filter compares the last four characters, so ".bak" matches
      // "x.bak" but "bak" matches nothing, while ".*" matches every file.
      string commandtext = String.IsNullOrEmpty(nodePath)
          ? "EXEC master.dbo.xp_fixeddrives" : String.Format(CultureInfo.InvariantCulture, @"IF OBJECT_ID('tempdb..#DirectoryTree') IS NOT NULL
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
GO", nodePath.Replace("'", "''"), (extension ?? string.Empty).Replace("'", "''"), connection.ServerInformation.ServerVersionNumber >= 9000000 ? "sys" : string.Empty);

      var script = connection.CreateScript(commandtext);
      try
      {
        script.Connection = connection.LockIDbConnection();
        IDataReader reader = null;
        // The reader of the script's first result set is taken from ExecuteNext.
        script.ExecuteNext(out reader);
        if (reader.IsClosed)
          return null;
      try
      {
        // Column 0 is the identity id, so column 1 holds the file name.
        while (reader.Read())
        {
          if (cancel)
          {
            if (!reader.IsClosed)
              reader.Close();
            return null;
          }
          // Rows of xp_fixeddrives are drives rather than files, so they are not listed.
          if (!String.IsNullOrEmpty(nodePath))
            files.Add(reader.GetString(1));
        }
      }
      finally
      {
        reader.Close();
      }
    }
      finally
      {
        // If locking threw, Connection was never assigned, so unlocking is skipped.
        if (script.Connection != null)
          connection.UnlockIDbConnection(script.Connection);
      }
      return files;
    }

    public string FormatSelectedPath(string text)
    {
      // The separator is appended only when missing, so on Windows "C:" becomes "C:\" and "C:\"
      // stays unchanged.
      string path = new string(System.IO.Path.DirectorySeparatorChar, 1);
      if (!text.EndsWith(path))
        text += path;
      return text;
    }
  }
}
