namespace Devart.Shell
{
  /// <summary>
  /// Image ids of the shell's standard commands, looked up in the image repository by
  /// ServiceManager.Images. NoBitmap (-1) is a command without an image. The ids are those of the
  /// standard image strip, the numbers the other versions of the shell give the same commands.
  /// </summary>
  internal static class StandardBitmaps
  {
    public const int NoBitmap = -1;

    public const int Open = 1;
    public const int Save = 2;
    public const int SaveAll = 3;
    public const int PageSetup = 4;
    public const int Print = 5;
    public const int Cut = 6;
    public const int Copy = 7;
    /// <summary>
    /// The copy image: no strip holds an image of its own for copying a cell.
    /// </summary>
    public const int CopyCell = Copy;
    public const int Paste = 8;
    public const int Delete = 9;
    public const int Undo = 10;
    public const int Redo = 11;
    public const int Find = 12;
    public const int Replace = 13;
    public const int FindInFiles = 14;
    public const int ReplaceInFiles = 15;
    public const int CloseAll = 19;
    /// <summary>
    /// The image of the Options command.
    /// </summary>
    public const int Settings = 20;
    public const int StartPage = 25;
    /// <summary>
    /// The image of the ShowProperties command (the properties window).
    /// </summary>
    public const int Properties = 26;
    public const int Output = 27;
    public const int ErrorList = 28;
    public const int ShowFindResults = 30;
    public const int DocOutline = 32;
    public const int Help = 33;
    public const int NewFolder = 41;
    public const int NewFile = 43;
    public const int Refresh = 53;
    /// <summary>
    /// The image of the StopRefresh command.
    /// </summary>
    public const int Stop = 54;
    public const int HierarchyNavigationBack = 64;
    public const int HierarchyNavigationForward = 65;
  }
}
