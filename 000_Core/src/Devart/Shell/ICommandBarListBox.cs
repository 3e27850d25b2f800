namespace Devart.Shell
{
  /// <summary>
  /// A command bar control that shows a list of strings of a list command, one of them selected.
  /// </summary>
  public interface ICommandBarListBox : ICommandBarControl
  {
    string this[int index] { get; set; }

    int ItemCount { get; }

    /// <summary>
    /// The index of the selected item, or -1.
    /// </summary>
    int SelectedIndex { get; set; }

    int Width { get; set; }

    /// <summary>
    /// Adds the item and answers its index.
    /// </summary>
    int AddItem(string item);

    void ClearItems();

    void RemoveItem(int index);
  }
}
