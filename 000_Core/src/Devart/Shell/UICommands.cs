namespace Devart.Shell
{
  /// <summary>
  /// Names of the shell's standard commands, under the names the shell registers them with. Each
  /// value is the value of the same command in Commands, so that a command registered through one
  /// class is found through the other.
  /// </summary>
  internal static class UICommands
  {
    public const string About = Commands.About;
    public const string CheckUpdates = Commands.CheckUpdates;
    public const string ClearAll = Commands.ClearAll;
    public const string Close = Commands.Close;
    public const string CloseAllButThis = Commands.CloseAllButThis;
    public const string CloseAllWindows = Commands.CloseAllWindows;
    public const string Copy = Commands.Copy;
    public const string CopyCell = Commands.CopyCell;
    public const string CopyFullPath = Commands.CopyFullPath;
    public const string CustomizeUI = Commands.CustomizeUI;
    public const string Cut = Commands.Cut;
    public const string Delete = Commands.Delete;
    public const string Exit = Commands.Exit;
    public const string F1Help = Commands.F1Help;
    public const string Feedback = Commands.Feedback;
    public const string Find = Commands.Find;
    public const string FindInFiles = Commands.FindInFiles;
    public const string FindNext = Commands.FindNext;
    public const string FindNextSelected = Commands.FindNextSelected;
    public const string FindPrevious = Commands.FindPrevious;
    public const string FindPreviousSelected = Commands.FindPreviousSelected;
    public const string GoToError = Commands.GoToError;
    public const string HierarchyNavigationBackward = Commands.HierarchyNavigationBackward;
    public const string HierarchyNavigationForward = Commands.HierarchyNavigationForward;
    public const string IncSearch = Commands.IncSearch;
    public const string IncSearchFromBegin = Commands.IncSearchFromBegin;
    public const string IncSearchReverse = Commands.ReverseIncSearch;
    public const string NewFile = Commands.NewFile;
    public const string NewFolder = Commands.NewFolder;
    public const string NextDocView = Commands.NextDocView;
    public const string NoCommands = Commands.NoCommands;
    public const string Open = Commands.Open;
    public const string OpenContaningFolder = Commands.OpenContaningFolder;
    public const string Options = Commands.ToolsOptions;
    public const string PageSetup = Commands.PageSetup;
    public const string Paste = Commands.Paste;
    public const string PrevDocView = Commands.PrevDocView;
    public const string Print = Commands.Print;
    public const string PrintSetup = Commands.PrintSetup;
    public const string Redo = Commands.Redo;
    public const string RedoListPopup = Commands.RedoListPopup;
    public const string Refresh = Commands.Refresh;
    public const string Rename = Commands.Rename;
    public const string Replace = Commands.Replace;
    public const string ReplaceInFiles = Commands.ReplaceInFiles;
    public const string ResetToolbars = Commands.ResetToolbars;
    public const string ResetWindowsLayout = Commands.ResetWindowsLayout;
    public const string Save = Commands.Save;
    public const string SaveAll = Commands.SaveAll;
    public const string SaveAs = Commands.SaveAs;
    public const string SelectAll = Commands.SelectAll;
    public const string SettingsWizard = Commands.SettingsWizard;
    public const string ShowDocOutline = Commands.ShowDocOutline;
    public const string ShowErrorList = Commands.ShowErrorList;
    public const string ShowFindResults = Commands.ShowFindResults;
    public const string ShowHideAdditionalViews = Commands.ShowHideAdditionalViews;
    public const string ShowOutput = Commands.ShowOutput;
    public const string ShowProperties = Commands.ShowProperties;
    public const string ShowStartPage = Commands.ShowStartPage;
    public const string SkinMenu = Commands.SkinMenu;
    public const string StopRefresh = Commands.StopRefresh;
    public const string SuggestFeature = Commands.SuggestFeature;
    public const string SyncDocOutline = Commands.SyncDocOutline;
    public const string Undo = Commands.Undo;
    public const string UndoListPopup = Commands.UndoListPopup;
    public const string Windows = Commands.WindowWindows;
  }
}
