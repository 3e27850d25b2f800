namespace Devart.Data.Oracle
{
  /// <summary>How 097's OracleDatabase shuts an instance down.</summary>
  public enum OracleShutdownMode
  {
    Default, Immediate, Abort, Final
  }
}
