/*
 * Lists the files stored in one backup set of a backup file. It runs RESTORE FILELISTONLY against
 * the backup set that the shared DatabaseFilesContext holds, and appends one DatabaseFileInfo per
 * result row to that context's DatabaseFiles list.
 */
using System.Data;
using System.Text;
using Devart.SytaTor;

using Devart.SytaTor.Data;
using sytaTor.SqlServer.DatabaseManagement.RestoreDatabase;
using System;


namespace Devart.SytaTor.Wizards.SqlServer
{
	internal class DatabaseFilesStatement : NamedStatement
	{
		public DatabaseFilesStatement(string name, IDataConnectionSupport connectionSupport, DatabaseFilesContext context)
			: base(name, connectionSupport, context)
		{
		}

		public DatabaseFilesContext Context
		{
			get
			{
				return (DatabaseFilesContext)Group;
			}
		}

		public override string GetQuery(IServerInformation serverInformation)
		{
			var backupSetInfo = Context.BackupSetInfo;
			// With no backup set chosen in the context, no query text is produced.
			if (backupSetInfo == null)
				return null;
			// Only the first media family's device path is used, with the set's Position as FILE.
			// A path such as C:\b's.bak is quoted as C:\b''s.bak.
			return Format(RestoreQueries.DatabaseFileFoldes, EscapeQuotes(backupSetInfo.MediaSet.BackupMediaList[0].PhysicalName), backupSetInfo.Position);
		}

		public override void ReadRow(IDataReader reader, IServerInformation serverInformation)
		{
			var fileInfo = new DatabaseFileInfo();
			fileInfo.LogicalFileName = GetValue(reader, "logicalname", reader.GetString);
			fileInfo.OriginalFileName = GetValue(reader, "physicalname", reader.GetString);
			fileInfo.FileType = GetFileType(reader);
			Context.DatabaseFiles.Add(fileInfo);
		}

		private DatabaseFileType GetFileType(IDataReader reader)
		{
			// The type column is read as one character and upper-cased, so lower-case codes map
			// the same way. Any letter outside L, D, F and S gives Unknown.
			switch (char.ToUpper(GetValue(reader, "type", reader.GetChar)))
			{
				case 'L':
					return DatabaseFileType.LogFile;
				case 'D':
					return DatabaseFileType.DataFile;
				case 'F':
					return DatabaseFileType.FullTextCatalog;
				case 'S':
					return DatabaseFileType.FileStream;
				default:
					return DatabaseFileType.Unknown;
			}
		}
	}
}
