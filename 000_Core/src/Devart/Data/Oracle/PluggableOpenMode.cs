namespace Devart.Data.Oracle
{
  /// <summary>The mode 097's OracleDatabase opens a pluggable database in (READ WRITE, READ ONLY or UPGRADE).</summary>
  public enum PluggableOpenMode
  {
    ReadWrite, ReadOnly, Upgrade
  }
}
