using sytaTor.SqlServer.DatabaseManagement.RestoreDatabase;

namespace Devart.SytaTor.Wizards.SqlServer
{
  /// <summary>
  /// A file of the database in a backup (RESTORE FILELISTONLY): its logical name, the path it had, its kind,
  /// and the path the restore moves it to (null: where it was).
  /// </summary>
  internal class DatabaseFileInfo
  {
    public string LogicalFileName { get; set; }

    public string OriginalFileName { get; set; }

    public DatabaseFileType FileType { get; set; }

    public string RestoreAs { get; set; }
  }
}
