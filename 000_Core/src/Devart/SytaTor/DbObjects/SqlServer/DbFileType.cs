namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>The kind of a database file (sys.database_files.type_desc).</summary>
  public enum DbFileType
  {
    DataFile,
    LogFile,
    FileStream,
    FullText
  }
}
