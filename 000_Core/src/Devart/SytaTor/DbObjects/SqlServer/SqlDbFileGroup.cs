namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>A filegroup of a database.</summary>
  public class SqlDbFileGroup
  {
    public string Name { get; set; }
    public bool IsDefault { get; set; }
    public bool IsReadOnly { get; set; }
  }
}
