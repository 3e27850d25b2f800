namespace Devart.Data.Oracle
{
  /// <summary>The privilege a session logs on with (097's LogonRequest/AuthRequest2); Default is a plain logon.</summary>
  public enum OracleConnectMode
  {
    Default, SysDba, SysOper, SysAsm, SysBackup, SysDg, SysKm
  }
}
