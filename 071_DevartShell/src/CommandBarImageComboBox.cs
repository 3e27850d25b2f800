/*
 * Combo box control whose editor is an image combo box, so every entry pairs a text with an image
 * index from the list command's image list. It overrides the item factory, comparison and width
 * hooks of CommandBarComboBox so the inherited list handling works with image items. The
 * repository item is stored in imageComboBox only by CreateRepositoryItem, and the indexer,
 * AddItem, SelectedIndex and UpdateState all depend on that call having happened first.
 */
using System.Windows.Forms;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Drawing.Design;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Registrator;
using DevExpress.XtraBars.Helpers;
using Devart.Shell.Controls;

namespace Devart.Shell
{
  internal sealed class CommandBarImageComboBox : CommandBarComboBox
  {
    private RepositoryItemImageComboBox imageComboBox;

    #region Constructors

    /// <summary>
    /// The type argument is ignored; the base always receives ComboBox.
    /// </summary>
    public CommandBarImageComboBox(IInternalCommandBar parentBar, CommandBarControlType type,
      ICommand command, int position)
      : base(parentBar, CommandBarControlType.ComboBox, command, position)
    {
    }

    #endregion

    #region Properties

    protected override bool AutoComplete
    {
      get
      {
        return true;
      }
    }

    public override string this[int index]
    {
      get
      {
        return imageComboBox.Items[index].ToString();
      }
      // Value and Description are both set so the stored value and the displayed text stay the
      // same.
      set
      {
        ((ComboBoxItem)imageComboBox.Items[index]).Value = value;
        ((ImageComboBoxItem)imageComboBox.Items[index]).Description = value;
      }
    }

    public override int SelectedIndex
    {
      get
      {
        return base.SelectedIndex;
      }
      set
      {
        // An out-of-range index, such as -1, is still stored in selectedIndex, but the edit value
        // is left unchanged.
        if (value >= 0 && value < imageComboBox.Items.Count)
          ComboBox.EditValue = imageComboBox.Items[value].ToString();
        selectedIndex = value;
      }
    }

    public override string Text
    {
      get
      {
        // While this item's in-place editor is open, matched through the item name, its value is
        // returned in preference to the item's stored EditValue; null values fall through to an
        // empty string.
        ComboBoxEdit activeEditor = ComboBox.Manager.ActiveEditor as ComboBoxEdit;
        if (activeEditor != null && ComboBox.Manager.ActiveEditItemLink.Item.Name == BarItem.Name &&
          activeEditor.EditValue != null)
          return activeEditor.EditValue.ToString();
        else if (ComboBox.EditValue != null)
          return ComboBox.EditValue.ToString();
        else
          return string.Empty;
      }
      set
      {
        if (ComboBox.EditValue != (object)value)
          ComboBox.EditValue = value;
      }
    }

    #endregion

    #region Methods

    public override int AddItem(string item)
    {
      return imageComboBox.Items.Add(new ImageComboBoxItem(item));
    }

    #endregion

    public override void UpdateState(bool byDefault)
    {
      // The command must implement IListCommand. Images are reassigned only when the collection
      // differs, and this happens before the base refresh rebuilds the items.
      IImageCollection imageCollection = ((IListCommand)command).ImageList;
      if (imageCollection != null &&
        imageComboBox.SmallImages != imageCollection.Images)
        imageComboBox.SmallImages = imageCollection.Images;

      base.UpdateState(byDefault);
    }

    #region Private Methods

    protected override object CreateComboBoxItem(IListCommandItem commandItem)
    {
      return new ImageComboBoxItem(commandItem.Text, commandItem.ImageIndex);
    }

    protected override RepositoryItemComboBox CreateRepositoryItem(CommandBarControlType controlType)
    {
      imageComboBox = new RepositoryItemImageComboBoxEx();
      return imageComboBox;
    }

    protected override bool AreItemsEqual(object comboBoxItem, IListCommandItem commandItem)
    {
      ImageComboBoxItem item = (ImageComboBoxItem)comboBoxItem;
      // Entries match only when both the image index and the text agree, so a changed icon alone
      // still counts as a difference.
      return item.ImageIndex == commandItem.ImageIndex &&
        item.Description == commandItem.Text;
    }

    protected override int CalcItemWidth(object item, Graphics graphics, int recomendedWidth)
    {
      int res = base.CalcItemWidth(item, graphics, recomendedWidth);
      // A negative index means no image; an image adds 20, so a base width of 80 becomes 100.
      if (((ImageComboBoxItem)item).ImageIndex >= 0)
        res += 20;

      return res;
    }

    #endregion
  }
}
