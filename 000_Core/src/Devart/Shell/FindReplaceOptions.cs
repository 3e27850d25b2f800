using System;

namespace Devart.Shell
{
  /// <summary>
  /// The options of a find/replace run. Names that the parts use for the same option share its bit.
  /// </summary>
  [Flags]
  public enum FindReplaceOptions
  {
    None = 0,
    MatchCase = 0x1,
    CaseSensitive = MatchCase,
    IgnoreCase = 0x2,
    KeepCase = 0x4,
    WholeWord = 0x8,
    MatchWholeWord = WholeWord,
    WholeWordsOnly = WholeWord,
    Up = 0x10,
    SearchUp = Up,
    FindUp = Up,
    IsSearchUp = Up,
    Backward = Up,
    Reverse = Up,
    InverseDirection = Up,
    Downward = 0x20,
    PatternBackward = 0x40,
    Regular = 0x80,
    RegularExpression = Regular,
    Regex = Regular,
    RegexSearch = Regular,
    HiddenText = 0x100,
    IncludeHiddenText = HiddenText,
    SearchHiddenText = HiddenText,
    ShowSkippedHiddenText = 0x200,
    SelectedText = 0x400,
    IncludeSubFolders = 0x800,
    IncludeSubfolders = IncludeSubFolders,
    RecurseSubfolders = IncludeSubFolders,
    FileNamesOnly = 0x1000,
    KeepFilesOpen = 0x2000,
    KeepModifiedOpen = 0x4000,
    FindInOpenDocuments = KeepModifiedOpen,
    NoMessages = 0x8000,
    NoMessageBox = NoMessages,
    Silent = NoMessages
  }
}
