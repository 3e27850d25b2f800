namespace Devart.SytaTor.SqlServer.UI
{
  /// <summary>
  /// Ids of the SQL Server dialogs' images in the shell's image repository (the change password
  /// form's key); the image strip that held them was not shipped, so the ids are the studio's own.
  /// </summary>
  internal static class Img
  {
    public const int Key64x64 = 3101;
  }
}
