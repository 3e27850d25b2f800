namespace Devart.Common
{
  /// <summary>
  /// Flags of the file API calls (CreateFile's sharing, creation and flag arguments, and the
  /// attribute bits of what GetFileInformationByHandle answers).
  /// </summary>
  public static class NativeConsts
  {
    public const uint FILE_SHAREREAD = 0x00000001;
    public const uint FILE_SHAREWRITE = 0x00000002;
    public const uint FILE_SHAREDELETE = 0x00000004;
    public const uint OPENEXISTING = 3;
    public const uint FILEFLAGBACKUPSEMANTICS = 0x02000000;
    public const uint REPARSEPOINT = 0x00000400;
  }
}
