/*
 * Command-bar combo box whose entries carry images from the command's image list.
 * CreateRepositoryItem replaces the base repository item with an image combo item and keeps it in
 * imageRepositoryItem, which the indexer, AddItem and SelectedIndex then use directly. Entries are
 * built from list command items, compared by image index and text, and widened when they show an
 * image.
 */
using System;
using System.Drawing;
using Devart.Shell;

using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors;

internal sealed class CommandBarImageComboBox : CommandBarComboBox
{
  private RepositoryItemImageComboBox imageRepositoryItem;

  /// <summary>
  /// The controlType argument is ignored; the item is always created as a DropDown.
  /// </summary>
  public CommandBarImageComboBox(CommandBarContainer bar, CommandBarControlType controlType, ICommand command, int position) : 
    base(bar, CommandBarControlType.DropDown, command, position)
  {
  }

  protected override bool AutoComplete { get { return true; } }

  public override string this[int index]
  {
    get { return imageRepositoryItem.Items[index].ToString(); }
    set { ((ComboBoxItem)imageRepositoryItem.Items[index]).Value = value; }
  }

  public override int SelectedIndex
  {
    get { return base.SelectedIndex; }
    set
    {
      // An out-of-range index leaves the edit value unchanged but is still stored as the selected
      // index.
      if ((value >= 0) && (value < imageRepositoryItem.Items.Count))
      {
        GetBarEditItem().EditValue = imageRepositoryItem.Items[value].ToString();
      }
      this.selectedIndexValue = value;
    }
  }

  public override string Text
  {
    get
    {
      DevExpress.XtraEditors.ComboBoxEdit actEdit = GetBarEditItem().Manager.ActiveEditor as DevExpress.XtraEditors.ComboBoxEdit;
      // While this item's link is the one being edited, the live editor value is returned;
      // otherwise the stored EditValue, or an empty string when both are null.
      if (actEdit != null && ((DevExpress.XtraBars.BarItem)GetBarEditItem().Manager.ActiveEditItemLink.Item).Name == BarItem.Name &&
        actEdit.EditValue != null)
      {
        return actEdit.EditValue.ToString();
      }
      else if (GetBarEditItem().EditValue != null)
        return GetBarEditItem().EditValue.ToString();
      else
        return string.Empty;
    }
    set 
    {
      if (GetBarEditItem().EditValue != (object)value) // Чтоб не сбивалось курсорное положение
      {
        GetBarEditItem().EditValue = value;
      }
    }
  }

  public override int AddItem(string item)
  {
    return imageRepositoryItem.Items.Add(new ImageComboBoxItem(item));
  }

  public override void UpdateState(bool byDefault)
  {
    // The command's image list is copied before the base update; the command must implement
    // IListCommand, or the cast throws.
    if (imageRepositoryItem.SmallImages != ((IListCommand)command).ImageList)
      imageRepositoryItem.SmallImages = ((IListCommand)command).ImageList;

    base.UpdateState(byDefault);
  }

  protected override object CreateComboBoxItem(IListCommandItem commandItem)
  {
    return new ImageComboBoxItem(commandItem.Text, commandItem.ImageIndex);
  }

  protected override RepositoryItemComboBox CreateRepositoryItem(CommandBarControlType controlType)
  {
    return (this.imageRepositoryItem = new ImageComboBoxRepositoryItem());
  }

  protected override bool AreItemsEqual(object comboBoxItem, IListCommandItem commandItem)
  {
    ImageComboBoxItem imageItem = (ImageComboBoxItem)(comboBoxItem);
    return ((imageItem.ImageIndex == commandItem.ImageIndex) &&
      (imageItem.Description == commandItem.Text));
  }

  protected override int CalcItemWidth(object item, Graphics graphics, int recomendedWidth)
  {
    int result = base.CalcItemWidth(item, graphics, recomendedWidth);
    // Example: a base width of 80 for an item with an image index of 0 or more becomes 100, while
    // an item without an image keeps 80.
    if (((ImageComboBoxItem)item).ImageIndex >= 0)
      result += 20;

    return result;
  }
  #region Helper types

  private class ImageComboBoxRepositoryItem : RepositoryItemImageComboBox
  {
    public override BaseEditViewInfo CreateViewInfo()
    {
      return new Devart.Shell.Controls.ImageComboBoxEditViewInfoEx(this);
    }
  }
  #endregion Helper types
}
