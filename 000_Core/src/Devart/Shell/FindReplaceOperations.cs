using System;

namespace Devart.Shell
{
  /// <summary>The find/replace operations a search target supports or that are asked for.</summary>
  [Flags]
  public enum FindReplaceOperations
  {
    None = 0,
    Find = 0x1,
    FindNext = 0x2,
    FindAll = 0x4,
    Replace = 0x8,
    /// <summary>Replace All; a target offering it offers Replace too (the editor names only this one).</summary>
    ReplaceAll = Replace | 0x10,
    Mark = 0x20,
    MarkAll = 0x40,
    Bookmark = 0x80,
    Highlight = 0x100,
    GoTo = 0x200,
    FindText = 0x400,
    WholeWord = 0x800,
    MatchInStringLiterals = 0x1000,
    MatchInCommentLiterals = 0x2000,
    CannedRegularExpressions = 0x4000,
    CheckItemsCount = 0x8000,
    SetFindState = 0x10000
  }
}
