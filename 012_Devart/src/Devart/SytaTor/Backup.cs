/*
 * Shared enums and a delegate for backup and restore: what a backup covers, the kinds of items a
 * script reader yields, sub-task stages, and a per-field value reader.
 */
using System.Data.Common;

namespace Devart.SytaTor
{
	public enum BackupMode
	{
		Metadata = 0,
		Data = 1,
		All = 2
	}

	public enum ReaderItemType
	{
		Data = 0,
		Statement = 1,
		NewTableDataInfo = 2,
		EndOfTableData = 3,
		EndOfDml = 4,
		BeginScript = 5,
		EndScript = 6,
		ScriptHeader = 7,
		Char = 8
	}

	public delegate object RetrieveDataMethod(DbDataReader reader, int field);

	public enum SubTaskTypes
	{
		None = 0,
		Schema = 1,
		SchemaBeforeData = 2,
		SchemaAfterData = 3,
		Data = 4
	}
}
