namespace Devart.SytaTor
{
  public enum MonitorEventType
  {
    DbCommand,
    Compile
  }
}
