using System;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// The row of the member list's tree table (SuggestionBox) that an event is about, such as the
  /// row double-clicked to be inserted (MemberListWindow reads its Item).
  /// </summary>
  internal class TreeViewHandlerEventArgs : EventArgs
  {
    public TreeViewHandlerEventArgs(TreeTableRow row)
    {
      Row = row;
    }

    public TreeTableRow Row { get; private set; }
  }
}
