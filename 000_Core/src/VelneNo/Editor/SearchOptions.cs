using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// Options of a search in the edit (SyntaxEdit.Find, the incremental search): the readable
  /// names of the search bits that the text buffer's search (IEditorSettings.Find) reads as
  /// LineEndingKind — MatchCase is its b, WholeWord its c, BackwardSearch its e — so a value
  /// converts to it by a cast.
  /// </summary>
  [Flags]
  internal enum SearchOptions
  {
    None = 0,
    MatchCase = 0x1,
    WholeWord = 0x2,
    BackwardSearch = 0x8
  }
}
