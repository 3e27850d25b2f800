/*
 * Queries a SQL Server for facts used when attaching or inspecting a database: whether a database
 * name exists, the owner and files of a named database, and, for a chosen primary data file, its
 * database name, its files and whether each file exists on the server. Each public method locks a
 * connection from connectionSupport and unlocks it in a finally block. In between it reuses one
 * IDbCommand, whose CommandText each helper overwrites before executing. File paths are put into
 * the SQL text itself after EscapeLocation multiplies their quotes. The database name, by
 * contrast, is passed as a parameter.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Devart.Data.SqlServer;
using Devart.SytaTor.Data;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.DbObjects.SqlServer;
using Devart.Shell;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.SqlServer.DatabaseManagement
{
	/// <summary>
	/// Holds no state between calls, so every call works only through the connection it locks.
	/// </summary>
	public static class DatabaseInfoProvider
	{
		public static bool AlreadyExists(string databaseName, IDataConnectionSupport connectionSupport)
		{
			Guard.ArgumentNotNull(databaseName, "databaseName");
			Guard.ArgumentNotNull(connectionSupport, "connectionSupport");
			IDbConnection dbConnection = null;
			try
			{
				dbConnection = connectionSupport.LockIDbConnection(null);
				if (!connectionSupport.IsOpen)
				{
					connectionSupport.Open();
				}
				string commandText = "SELECT Count(Name) FROM master..sysdatabases WHERE Name=@name";
				IDbCommand dbCommand = connectionSupport.CreateCommand(commandText);
				IDbDataParameter nameParameter = dbCommand.CreateParameter();
				nameParameter.ParameterName = "@name";
				nameParameter.Value = databaseName;
				dbCommand.Parameters.Add(nameParameter);
				dbCommand.Connection = dbConnection;
				// ExecuteScalar returns the single count cell. A result of 1 converts to 1, which
				// makes the method return true.
				return Convert.ToInt32(dbCommand.ExecuteScalar()) > 0;
			}
			finally
			{
				// If LockIDbConnection itself throws, dbConnection is still null and there is
				// nothing to unlock.
				if (dbConnection != null)
				{
					connectionSupport.UnlockIDbConnection(dbConnection);
				}
			}
		}

		/// <summary>
		/// Owner is filled from SUSER_SNAME(), the login of the current session, not from the
		/// database's metadata.
		/// </summary>
		public static DatabaseFilesInfo GetDatabaseInfoByName(string database, IDataConnectionSupport connectionSupport)
		{
			Guard.ArgumentNotNullOrEmpty(database, "database");
			Guard.ArgumentNotNull(connectionSupport, "connectionSupport");
			IDbConnectionExtension dbConnectionExtension = null;
			DatabaseFilesInfo result;
			try
			{
				if (!connectionSupport.IsOpen)
				{
					connectionSupport.Open();
				}
				dbConnectionExtension = connectionSupport.LockIDbConnection(null);
				// The empty text is a placeholder, since every helper sets its own CommandText
				// before executing.
				IDbCommand dbCommand = connectionSupport.CreateCommand(string.Empty);
				dbCommand.Connection = dbConnectionExtension;
				// ReadOwnerName runs before ReadFilesInfoByDatabaseName, and both use the same
				// command in turn.
				DatabaseFilesInfo databaseFilesInfo = new DatabaseFilesInfo(database, ReadOwnerName(dbCommand));
				ReadFilesInfoByDatabaseName(database, dbCommand, databaseFilesInfo.Files);
				result = databaseFilesInfo;
			}
			finally
			{
				if (dbConnectionExtension != null)
				{
					connectionSupport.UnlockIDbConnection(dbConnectionExtension);
				}
			}
			// This is reached only when the try block completed; any exception propagates after
			// the unlock.
			return result;
		}

		public static DatabaseFilesInfo GetDatabaseInfoByFile(string filePath, IDataConnectionSupport connectionSupport)
		{
			Guard.ArgumentNotNullOrEmpty(filePath, "filePath");
			Guard.ArgumentNotNull(connectionSupport, "connectionSupport");
			IDbConnectionExtension dbConnectionExtension = null;
			DatabaseFilesInfo result;
			try
			{
				if (!connectionSupport.IsOpen)
				{
					connectionSupport.Open();
				}
				dbConnectionExtension = connectionSupport.LockIDbConnection(null);
				IDbCommand dbCommand = connectionSupport.CreateCommand(string.Empty);
				dbCommand.Connection = dbConnectionExtension;
				// dbcc checkprimaryfile option 0 returns 1 only for a primary data file.
				if (!FileIsMdf(filePath, dbCommand))
				{
					// This instance has no Name and a null Files list, so callers must test IsMdf
					// before reading further.
					result = new DatabaseFilesInfo(false);
				}
				else
				{
					// Option 2 of dbcc checkprimaryfile supplies the name stored in the file's
					// header.
					DatabaseFilesInfo databaseFilesInfo = new DatabaseFilesInfo(ReadDatabaseName(filePath, dbCommand), ReadOwnerName(dbCommand));
					ReadFilesInfoByPrimaryFile(filePath, dbCommand, databaseFilesInfo.Files);
					// Existence is checked on the server, because the paths are the server's
					// paths.
					CheckFilesExist(Path.GetDirectoryName(filePath), dbCommand, databaseFilesInfo.Files);
					result = databaseFilesInfo;
				}
			}
			finally
			{
				if (dbConnectionExtension != null)
				{
					connectionSupport.UnlockIDbConnection(dbConnectionExtension);
				}
			}
			return result;
		}

		public static void CheckFileExist(DatabaseFileInfo fileInfo, IDataConnectionSupport connectionSupport)
		{
			Guard.ArgumentNotNull(fileInfo, "fileInfo");
			Guard.ArgumentNotNull(connectionSupport, "connectionSupport");
			IDbConnection dbConnection = null;
			try
			{
				dbConnection = connectionSupport.LockIDbConnection(null);
				IDbCommand dbCommand = connectionSupport.CreateCommand(string.Empty);
				dbCommand.Connection = dbConnection;
				CheckFileExist(fileInfo, dbCommand);
			}
			finally
			{
				if (dbConnection != null)
				{
					connectionSupport.UnlockIDbConnection(dbConnection);
				}
			}
		}

		/// <summary>
		/// Returns true if any returned row has 1 in its first column. A reader that is already
		/// closed, or one with no rows, gives false.
		/// </summary>
		private static bool FileIsMdf(string filePath, IDbCommand command)
		{
			bool result = false;
			// The path sits inside a literal nested in EXEC('...'), so each quote is quadrupled:
			// O'Brien becomes O''''Brien, which becomes O''Brien inside EXEC and O'Brien in dbcc.
			command.CommandText = $"EXEC ('dbcc checkprimaryfile (N''{EscapeLocation(filePath, '\'', 3)}'', 0)')";
			IDataReader dataReader = null;
			try
			{
				dataReader = command.ExecuteReader();
				if (dataReader.IsClosed)
				{
					return false;
				}
				while (dataReader.Read())
				{
					if (dataReader.GetInt32(0) == 1)
					{
						result = true;
					}
				}
			}
			finally
			{
				if (dataReader != null && !dataReader.IsClosed)
				{
					dataReader.Close();
				}
			}
			return result;
		}

		/// <summary>
		/// Option 2 returns property/value rows. The value next to "Database name" (matched
		/// case-insensitively) is returned, or an empty string if that row is absent.
		/// </summary>
		private static string ReadDatabaseName(string filePath, IDbCommand command)
		{
			command.CommandText = $"EXEC ('dbcc checkprimaryfile (N''{EscapeLocation(filePath, '\'', 3)}'' , 2)')";
			IDataReader dataReader = null;
			string result = string.Empty;
			try
			{
				dataReader = command.ExecuteReader();
				if (dataReader.IsClosed)
				{
					return result;
				}
				while (dataReader.Read())
				{
					if (string.Equals(dataReader.GetString(0), "Database name", StringComparison.OrdinalIgnoreCase))
					{
						result = dataReader.GetString(1);
						break;
					}
				}
			}
			finally
			{
				if (dataReader != null && !dataReader.IsClosed)
				{
					dataReader.Close();
				}
			}
			return result;
		}

		/// <summary>
		/// Every row overwrites result, so the last row wins, and SUSER_SNAME() returns one row.
		/// </summary>
		private static string ReadOwnerName(IDbCommand command)
		{
			command.CommandText = "SELECT SUSER_SNAME()";
			IDataReader dataReader = null;
			string result = string.Empty;
			try
			{
				dataReader = command.ExecuteReader();
				if (dataReader.IsClosed)
				{
					return result;
				}
				while (dataReader.Read())
				{
					result = dataReader.GetString(0);
				}
			}
			finally
			{
				if (dataReader != null && !dataReader.IsClosed)
				{
					dataReader.Close();
				}
			}
			return result;
		}

		/// <summary>
		/// Adds one entry per file row to files. Rows whose drop_lsn is not null are filtered out
		/// by the query.
		/// </summary>
		private static void ReadFilesInfoByDatabaseName(string database, IDbCommand command, ICollection<DatabaseFileInfo> files)
		{
			// The resolved converter is thrown away.
			ServiceManager.GetContainer(Constants.SqlProviderId).Resolve<ISchemaObjectNameConverter>();
			command.CommandText = SqlMetadataSql.SpecifyDatabase(database, "SELECT s.type, s.physical_name, s.size FROM sys.database_files as s WHERE s.drop_lsn IS NULL");
			IDataReader dataReader = null;
			try
			{
				dataReader = command.ExecuteReader();
				// The first Read happens here, so the do-while handles that row before reading
				// again. A database with no file rows throws.
				if (dataReader.IsClosed || !dataReader.Read())
				{
					throw new InvalidOperationException(string.Format(MsSqlSR.DatabaseInfoProvider_NoFileExceptionFormat, database));
				}
				// These ordinals follow the column order of the SELECT: type, physical_name, size.
				int typeIndex = 0;
				int locationIndex = 1;
				int sizeIndex = 2;
				do
				{
					int fileType = dataReader.GetInt32(typeIndex);
					DatabaseFileTypes databaseFileTypes;
					switch (fileType)
					{
					// Codes 0, 1 and 2 map to Data, Log and Mod.
					case 0:
						databaseFileTypes = DatabaseFileTypes.Data;
						break;
					case 1:
						databaseFileTypes = DatabaseFileTypes.Log;
						break;
					case 2:
						databaseFileTypes = DatabaseFileTypes.Mod;
						break;
					// Other file types are skipped; continue jumps to the loop condition, so the
					// next row is still read.
					default:
						continue;
					}
					// Trailing spaces are trimmed, and the name stored is only the file-name part
					// of this path.
					string location = dataReader.GetString(locationIndex).TrimEnd(' ');
					// Size is counted in 8 KB pages: 1280 pages × 8 / 1024 = 10 MB.
					double sizeInMegabytes = (double)(dataReader.GetInt32(sizeIndex) * 8) / 1024.0;
					DatabaseFileInfo databaseFileInfo = new DatabaseFileInfo(Path.GetFileName(location), location, databaseFileTypes, sizeInMegabytes);
					// Files listed for a database the server already has are marked Exists without
					// an xp_fileexist check.
					databaseFileInfo.Status = FileStatus.Exists;
					files.Add(databaseFileInfo);
				}
				while (dataReader.Read());
			}
			finally
			{
				if (dataReader != null && !dataReader.IsClosed)
				{
					dataReader.Close();
				}
			}
		}

		private static void ReadFilesInfoByPrimaryFile(string filePath, IDbCommand command, ICollection<DatabaseFileInfo> files)
		{
			// Option 3 lists the files recorded in the primary file. Columns are located by name
			// rather than by position.
			command.CommandText = $"EXEC ('dbcc checkprimaryfile (N''{EscapeLocation(filePath, '\'', 3)}'', 3)')";
			IDataReader dataReader = null;
			string directoryName = Path.GetDirectoryName(filePath);
			try
			{
				dataReader = command.ExecuteReader();
				if (dataReader.IsClosed)
				{
					throw new MessageException(MsSqlSR.AttachDatabaseMdfFileReadError);
				}
				int statusOrdinal = dataReader.GetOrdinal("status");
				int nameOrdinal = dataReader.GetOrdinal("name");
				int fileNameOrdinal = dataReader.GetOrdinal("filename");
				while (dataReader.Read())
				{
					// Bit 0x40 in status marks the log file.
					DatabaseFileTypes type = ((dataReader.GetInt32(statusOrdinal) & 0x40) != 0) ? DatabaseFileTypes.Log : DatabaseFileTypes.Data;
					string name = dataReader.GetString(nameOrdinal).TrimEnd(' ');
					string storedLocation = dataReader.GetString(fileNameOrdinal).TrimEnd(' ');
					// Stored paths are kept as recorded, except the primary file's (listed first),
					// which is the file chosen; a file missing there is retried in the folder of
					// the chosen primary file when existence is checked.
					string location = files.Count == 0 ? filePath : storedLocation;
					// Size is -1 because this listing provides none.
					files.Add(new DatabaseFileInfo(name, location, type, -1.0));
				}
			}
			finally
			{
				if (dataReader != null && !dataReader.IsClosed)
				{
					dataReader.Close();
				}
			}
		}

		/// <summary>
		/// First every file is checked where it is, then a file not found elsewhere is retried in
		/// the primary file's folder.
		/// </summary>
		private static void CheckFilesExist(string directory, IDbCommand command, ICollection<DatabaseFileInfo> files)
		{
			foreach (DatabaseFileInfo file in files)
			{
				CheckFileExist(file, command);
			}
			foreach (DatabaseFileInfo file2 in files)
			{
				// The directory comparison is ordinal and case-sensitive. For example, with
				// directory D:\new, a missing C:\old\a.ldf is rewritten to D:\new\a.ldf and
				// checked again. Location stays rewritten even if that retry also fails.
				if (file2.Status != FileStatus.Exists && !string.Equals(directory, Path.GetDirectoryName(file2.Location), StringComparison.Ordinal))
				{
					file2.Location = Path.Combine(directory, Path.GetFileName(file2.Location));
					CheckFileExist(file2, command);
				}
			}
		}

		/// <summary>
		/// A null Location is marked NotFound without querying. Otherwise the status comes from the
		/// first row of xp_fileexist.
		/// </summary>
		private static void CheckFileExist(DatabaseFileInfo fileInfo, IDbCommand command)
		{
			if (fileInfo.Location == null)
			{
				fileInfo.Status = FileStatus.NotFound;
				return;
			}
			// The path sits in a single N'...' literal, so each quote is doubled once.
			command.CommandText = $"EXECUTE master.dbo.xp_fileexist N'{EscapeLocation(fileInfo.Location, '\'', 1)}'";
			IDataReader dataReader = null;
			try
			{
				dataReader = command.ExecuteReader();
				if (dataReader.IsClosed)
				{
					throw new MessageException(MsSqlSR.AttachDatabaseMdfFileReadError);
				}
				if (dataReader.Read())
				{
					// xp_fileexist columns are: file exists, is a directory, parent directory
					// exists.
					if (dataReader.GetInt32(2) == 0)
					{
						fileInfo.Status = FileStatus.DirectoryNotFound;
					}
					else if (1 == dataReader.GetInt32(0))
					{
						fileInfo.Status = FileStatus.Exists;
					}
					else if (fileInfo.Type == DatabaseFileTypes.Mod && 1 == dataReader.GetInt32(1))
					{
						fileInfo.Status = FileStatus.Exists;
					}
					else
					{
						fileInfo.Status = FileStatus.NotFound;
					}
				}
				else
				{
					// No row from xp_fileexist is treated as not found.
					fileInfo.Status = FileStatus.NotFound;
				}
			}
			finally
			{
				if (dataReader != null && !dataReader.IsClosed)
				{
					dataReader.Close();
				}
			}
		}

		/// <summary>
		/// Each quote gets count extra copies. With count 1, a'b becomes a''b; with count 3 it
		/// becomes a''''b.
		/// </summary>
		private static string EscapeLocation(string location, char escapeSymbol = '\'', int count = 1)
		{
			Guard.ArgumentNotNull(location, "location");
			// When the string has no quote, the original string is returned unchanged. At the
			// first quote a builder is made, and the inner loops handle every quote from there on.
			for (int i = 0; i < location.Length; i++)
			{
				char c = location[i];
				if (c != escapeSymbol)
				{
					continue;
				}
				// Inserting at i places the copies before the original quote. For example, with
				// count 1 "a'b'c" becomes "a''b'c", and the scan resumes at index 3.
				StringBuilder stringBuilder = new StringBuilder(location);
				for (int j = 0; j < count; j++)
				{
					stringBuilder.Insert(i, escapeSymbol);
				}
				// The scan starts after the quotes just inserted, and k skips past each new group
				// so no quote is doubled twice.
				for (int k = i + count + 1; k < stringBuilder.Length; k++)
				{
					if (stringBuilder[k] == escapeSymbol)
					{
						for (int l = 0; l < count; l++)
						{
							stringBuilder.Insert(k, escapeSymbol);
						}
						// Together with k++, this steps past the enlarged group. In "a''b''c" the
						// scan moves from index 4 to index 6.
						k += count;
					}
				}
				return stringBuilder.ToString();
			}
			return location;
		}
	}
}
