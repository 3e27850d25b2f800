using System;
using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// What the find/replace window asks for: the pattern and its kind, the replacement, where to
  /// look, the options, and the recent entries of its lists.
  /// </summary>
  public interface IFindReplaceParameters
  {
    event EventHandler<FindReplaceParametersChangedEventArgs> Changed;

    FindReplaceMode CurrentMode { get; set; }

    LookInPlace CurrentLookIn { get; set; }

    /// <summary>The places the current targets allow to look in.</summary>
    IEnumerable<LookInPlace> AvailableLookInPlaces { get; set; }

    FolderSet CurrentFolderSet { get; set; }

    string FileMask { get; set; }

    FindReplaceOptions Options { get; set; }

    string Pattern { get; set; }

    FindReplacePattern PatternType { get; set; }

    string ReplacePattern { get; set; }

    /// <summary>Set when the user asks a running search to stop.</summary>
    bool CancelRequested { get; set; }

    IList<string> RecentPatterns { get; }

    IList<string> RecentReplacePatterns { get; }

    IList<string> RecentFileMasks { get; }

    IList<FolderSet> RecentFolders { get; }

    /// <summary>Holds back Changed until the matching EndUpdate.</summary>
    void BeginUpdate();

    void EndUpdate();

    /// <summary>Puts the current pattern, replacement, mask and folders at the front of the recent lists.</summary>
    void UpdateRecentItems();
  }
}
