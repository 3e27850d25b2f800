namespace Devart.SytaTor.SqlServer
{
  /// <summary>Marks a SQL Server connection that reads a backup set instead of a live server (SqlServerInformation asks for it).</summary>
  public interface ISqlBackupConnectionSupport
  {
  }
}
