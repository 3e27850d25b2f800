using System;

namespace Devart.Shell.Controls
{
  /// <summary>The item a category list view selected or double-clicked; null when none is selected.</summary>
  public class CategoryListEventArgs : EventArgs
  {
    public CategoryListEventArgs(object selectedItem)
    {
      SelectedItem = selectedItem;
    }

    public object SelectedItem { get; private set; }
  }
}
