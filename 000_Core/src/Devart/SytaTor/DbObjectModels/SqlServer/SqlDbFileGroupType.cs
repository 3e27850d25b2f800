namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// What a filegroup holds: rows, FILESTREAM data or memory-optimized data (the callers name the
  /// FILESTREAM kind under several names).
  /// </summary>
  public enum SqlDbFileGroupType
  {
    DataFileGroup,
    FileStream,
    Memory,
    FileStreamDataFileGroup = FileStream,
    FILESTREAM = FileStream,
    None = DataFileGroup,
    In_Memory = Memory,
    FileTableFileGroup = Memory
  }
}
