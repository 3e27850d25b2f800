namespace Devart.SytaTor.Wizards.SqlServer
{
  /// <summary>Where a backup media family is: a disk file, a tape, a pipe or a named backup device.</summary>
  public enum BackupDeviceType
  {
    File,
    Tape,
    Pipe,
    LogicalDevice
  }
}
