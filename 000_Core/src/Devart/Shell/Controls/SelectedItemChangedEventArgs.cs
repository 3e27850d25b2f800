using System;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// An item of an options editor whose value changed: an option (IsOption) or a group of options, by its id.
  /// </summary>
  public class SelectedItemChangedEventArgs : EventArgs
  {
    public SelectedItemChangedEventArgs(string id, bool isOption)
    {
      ID = id;
      IsOption = isOption;
    }

    public string ID { get; private set; }

    public bool IsOption { get; private set; }
  }
}
