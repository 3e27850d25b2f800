using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// The rename choices that are switched off, as RenameOptions stores them in the registry (a
  /// zero value means every choice on); the values are those 022's RenameOptions writes.
  /// </summary>
  [Flags]
  public enum SqlRenameOptions : uint
  {
    None = 0,
    NotShowPreview = 1,
    NotSearchInStrings = 2,
    NotSearchInComments = 4,
    NotRenameOverloads = 8
  }
}
