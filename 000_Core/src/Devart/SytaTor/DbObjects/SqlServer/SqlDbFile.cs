namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>A file of a database: its logical name, kind, filegroup (none for a log file) and path on the server.</summary>
  public class SqlDbFile
  {
    public string Name { get; set; }
    public DbFileType FileType { get; set; }
    public string Filegroup { get; set; }
    public string PhysicalName { get; set; }
  }
}
