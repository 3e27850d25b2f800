/*
 * Per-file restore mapping: the logical name, the new physical location, the type text and the
 * target file type.
 */
using Devart.SytaTor.DbObjects.SqlServer;

namespace Devart.SytaTor.Wizards
{
	internal class SqlBackupFile
	{
		public string RestoreAs;
		public string NewFileLocation;
		public string FileTypeString;
		public SqlDatabaseFileType DstType;
	}
}
