namespace Devart.SytaTor.SqlServer
{
  /// <summary>
  /// Ids of the SQL Server screens' images (the attach databases list's buttons and the operation states) in the shell's
  /// image repository; the image strip that held them was not shipped, so the ids are the studio's own, one an image.
  /// </summary>
  public static class MsSqlImages
  {
    public const int AddNewDatabase = 3701;

    public const int DeleteDatabase = 3702;

    public const int Progress = 3703;

    public const int Success = 3704;

    public const int Fault = 3705;

    public const int Error = 3706;
  }
}
