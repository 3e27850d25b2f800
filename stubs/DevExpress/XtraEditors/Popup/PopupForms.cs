// Stand-in for the DevExpress.XtraEditors.Popup forms (PopupBaseForm, PopupMRUForm). The editors here drop down their hosted
// combo box's own list; the popup form object decides that list's size (its Size; empty for the editor's width) and, for
// the MRU editor, which of the recent entries it lists.
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraEditors.Popup
{
  [ToolboxItem(false)]
  public class PopupBaseForm : Control
  {
    public PopupBaseForm(PopupBaseEdit ownerEdit)
    {
      OwnerEdit = ownerEdit;
      Visible = false;
    }

    public PopupBaseEdit OwnerEdit { get; private set; }
  }

  public class PopupListBoxForm : PopupBaseForm
  {
    public PopupListBoxForm(ComboBoxEdit ownerEdit) : base(ownerEdit)
    {
    }

    public new ComboBoxEdit OwnerEdit
    {
      get { return (ComboBoxEdit)base.OwnerEdit; }
    }
  }

  public class PopupMRUForm : PopupListBoxForm
  {
    public PopupMRUForm(ComboBoxEdit ownerEdit) : base(ownerEdit)
    {
    }

    /// <summary>Lists the recent entries that start with the text (all of them for an empty text).</summary>
    public virtual void SetMruFilter(string text)
    {
      ArrayList shown = new ArrayList();
      foreach (object item in OwnerEdit.Properties.Items)
      {
        string display = OwnerEdit.Properties.GetDisplayText(item) ?? string.Empty;
        if (string.IsNullOrEmpty(text) || display.StartsWith(text, StringComparison.CurrentCultureIgnoreCase))
          shown.Add(item);
      }
      OwnerEdit.ShowListItems(shown);
    }
  }
}
