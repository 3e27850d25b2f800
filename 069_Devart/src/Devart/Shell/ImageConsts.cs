/*
 * Defines named integer constants for the shell's images as one flat table. The values run from -1
 * for Empty through a consecutive run from 1 to 83, then three property-browser entries offset
 * from a private base of 400. Callers use the names only; nothing here loads or checks images, so
 * each value has meaning only where it is consumed.
 */
namespace Devart.Shell
{
  internal static class ImageConsts
  {
    /// <summary>
    /// -1 is below every other value, so a check for a negative value tells it apart from any real
    /// entry.
    /// </summary>
    public const int Empty = -1;
    public const int Open = 1;
    public const int Save = 2;
    public const int SaveAll = 3;
    public const int PageSetup = 4;
    public const int Print = 5;
    public const int Cut = 6;
    public const int Copy = 7;
    public const int Paste = 8;
    public const int Delete = 9;
    public const int Undo = 10;
    public const int Redo = 11;
    public const int Find = 12;
    public const int Replace = 13;
    public const int FindInFiles = 14;
    public const int ReplaceInFiles = 15;
    public const int StopFind = 16;
    public const int HorzGroup = 17;
    public const int VertGroup = 18;
    public const int CloseAll = 19;
    public const int Options = 20;
    public const int Properties = 21;
    public const int Error = 22;
    public const int Warning = 23;
    public const int Information = 24;
    public const int StartPage = 25;
    public const int PropWindow = 26;
    public const int Output = 27;
    public const int ErrorList = 28;
    public const int FindReplace = 29;
    public const int FindResults = 30;
    public const int FindResults2 = 31;
    public const int DocumentOutline = 32;
    public const int DynamicHelp = 33;
    public const int CurrentItem = 34;
    public const int Swap = 35;
    public const int Image = 36;

    public const int SmallIcons = 37;
    public const int LargeIcons = 38;

    public const int Folder = 39;
    public const int OpenFolder = 40;
    public const int NewFolder = 41;
    public const int File = 42;
    public const int NewFile = 43;
    public const int TextFile = 44;
    public const int XmlFile = 45;

    public const int OutputGeneral = 46;

    public const int Devart = 47;
    public const int HomePage = 48;
    public const int TechSupport = 49;
    public const int Forum = 50;
    public const int HelpDocument = 51;

    public const int Pin = 52;

    public const int Refresh = 53;
    public const int StopRefresh = 54;
    public const int Compile = 55;
    public const int CompileDebug = 56;

    public const int OverlayInvalid = 57;
    public const int OverlayBlackLink = 58;
    public const int OverlayGreenLink = 59;

    public const int GotoCurrentResult = 60;
    public const int GotoPrevResult = 61;
    public const int GotoNextResult = 62;
    public const int ClearAll = 63;

    public const int LeftArrow = 64;
    public const int RightArrow = 65;
    public const int DownArrow = 66;
    public const int UpArrow = 67;
    public const int DoubleLeftArrow = 68;
    public const int DoubleRightArrow = 69;
    public const int GoRightArrow = 70;
    public const int FolderLevelUp = 71;

    public const int WarningLowLevel = 72;
    public const int WarningHighLevel = 73;

    public const int CopySpecial = 74;
    public const int PasteSpecial = 75;
    public const int CutSpecial = 76;
    public const int FilterCommon = 77;

    public const int Collapse = 78;
    public const int Expand = 79;
    public const int ChangeMainView = 80;
    public const int NormalLayout = 81;
    public const int SplittedLayout = 82;
    /// <summary>
    /// Last entry of the consecutive run; a new entry appended here would take 84.
    /// </summary>
    public const int AutoRefresh = 83;
    /// <summary>
    /// Private base that puts the property-browser identifiers in their own range from 400, well
    /// clear of the 1–83 run.
    /// </summary>
    private const int StripIdPropertyBrowser = 400;
    /// <summary>
    /// Equal to the base itself, so the three entries are 400, 401 and 402.
    /// </summary>
    public const int SortAlphabetical = StripIdPropertyBrowser;
    public const int SortCategorized = StripIdPropertyBrowser + 1;
    public const int ShowDescription = StripIdPropertyBrowser + 2;    
  }

}
