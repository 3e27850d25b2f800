namespace Devart.Shell
{
  /// <summary>
  /// A command shown as a list: a combo box or a list of menu items. Its update handler fills the
  /// items when FillItems is set, and the invoke handler reads SelectedIndex.
  /// </summary>
  public interface IListCommand : ICommand
  {
    int SelectedIndex { get; set; }

    /// <summary>
    /// Set by the command bar when the items are wanted, so that the update handler fills them.
    /// </summary>
    bool FillItems { get; set; }

    IListCommandItem[] Items { get; }

    /// <summary>
    /// The text of the item to highlight; a text that no item has clears it.
    /// </summary>
    string HighlightItem { get; set; }

    IImageCollection ImageList { get; set; }

    void AddItem(string text, int imageIndex = -1);

    void Clear();
  }
}
