// Stand-in for DevExpress.XtraEditors.BaseListBoxControl: the base of the list boxes, a WinForms list box whose
// items may be list box items holding a value (GetItemValue, SelectedValue give the value) and that shows tool tips
// through a tool tip controller.
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
  public class BaseListBoxControl : ListBox
  {
    private SelectedItemCollection selectedItems;

    public new SelectedItemCollection SelectedItems
    {
      get { return selectedItems ?? (selectedItems = new SelectedItemCollection(this)); }
    }

    public ToolTipController ToolTipController { get; set; }

    /// <summary>The value of the selected item (the item itself when it is no list box item); null when none is selected.</summary>
    public new object SelectedValue
    {
      get { return SelectedIndex < 0 ? null : GetItemValue(SelectedIndex); }
    }

    public object GetItem(int index)
    {
      return index >= 0 && index < base.Items.Count ? base.Items[index] : null;
    }

    public object GetItemValue(int index)
    {
      object item = GetItem(index);
      ListBoxItem listBoxItem = item as ListBoxItem;
      return listBoxItem != null ? listBoxItem.Value : item;
    }

    public class SelectedItemCollection : ListBox.SelectedObjectCollection
    {
      public SelectedItemCollection(ListBox owner) : base(owner)
      {
      }
    }
  }
}
