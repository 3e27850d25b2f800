using DevExpress.XtraEditors.Controls;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// The settings of a refreshable combo box with an active item: a kind of box fills its list its own way
  /// (InitializeObjectsInternal, by default the objects getter), then takes the item that the box's text names.
  /// </summary>
  public class RepositoryItemRefreshableComboBoxWithActiveItem : RepositoryItemImageComboBoxWithActiveItem
  {
    public override bool InitializeObjects()
    {
      return InitializeObjectsInternal();
    }

    /// <summary>Fills the list; false where it could not be read.</summary>
    protected virtual bool InitializeObjectsInternal()
    {
      return base.InitializeObjects();
    }

    /// <summary>Chooses the item whose text is the box's text (after the list was filled anew).</summary>
    protected void SelectItemByText()
    {
      string text = OwnerEdit == null ? null : OwnerEdit.Text;
      if (string.IsNullOrEmpty(text))
        return;
      foreach (object item in Items)
      {
        ImageComboBoxItem imageItem = item as ImageComboBoxItem;
        if (imageItem != null && imageItem.Description == text)
        {
          SelectedItem = imageItem.Value;
          return;
        }
      }
    }
  }
}
