using Devart.Shell;

namespace rc
{
  /// <summary>
  /// A popup control inside a popup bar: a sub item whose own submenu stays open when it is
  /// clicked.
  /// </summary>
  internal sealed class PopupSubItem : CommandBarSubItem
  {
    public PopupSubItem(nH parent, CommandBarControlType type, ICommand command, int position)
      : base(parent, type, command, position)
    {
    }
  }
}
