using System;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// Raised when the member list's rows have been filtered by the typed text: the row to select after the
  /// filter, and whether that row is to be activated (committed) at once.
  /// </summary>
  public class FilteredEventArgs : EventArgs
  {
    public FilteredEventArgs(int selectedIndex, bool activateSelection)
    {
      SelectedIndex = selectedIndex;
      ActivateSelection = activateSelection;
    }

    public int SelectedIndex { get; private set; }

    public bool ActivateSelection { get; private set; }
  }
}
