namespace Devart.SytaTor
{
  /// <summary>The connection support of a SQL Server Compact database file.</summary>
  public interface ICeDataConnectionSupport : IDataConnectionSupport
  {
  }
}
