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
  public class PopupBaseForm : ContainerControl
  {
    public PopupBaseForm(PopupBaseEdit ownerEdit)
    {
      OwnerEdit = ownerEdit;
      Visible = false;
    }

    public PopupBaseEdit OwnerEdit { get; private set; }
  }

  /// <summary>The layout of a popup form: its bounds and the content area inside them.</summary>
  public class PopupBaseFormViewInfo
  {
    protected System.Drawing.Rectangle fContentRect;

    public PopupBaseFormViewInfo(PopupBaseForm form)
    {
      Form = form;
    }

    public PopupBaseForm Form { get; private set; }

    public System.Drawing.Rectangle Bounds { get; private set; }

    public System.Drawing.Rectangle ContentRect
    {
      get { return fContentRect; }
    }

    public void CalcViewInfo(System.Drawing.Rectangle bounds)
    {
      Bounds = bounds;
      CalcContentRect(bounds);
    }

    protected virtual void CalcContentRect(System.Drawing.Rectangle r)
    {
      fContentRect = r;
    }

    /// <summary>A length in pixels at the screen's scale (the stand-in draws at 96 dpi).</summary>
    protected int ScaleInteger(int value)
    {
      return value;
    }
  }

  /// <summary>
  /// The layout of a popup with a size bar (at the bottom, or at the top where IsTopSizeBar) holding the Close button
  /// at its right and the size grip at its left where IsLeftSizeGrip.
  /// </summary>
  public class CustomBlobPopupFormViewInfo : PopupBaseFormViewInfo
  {
    protected System.Drawing.Rectangle fCloseButtonRect;

    public CustomBlobPopupFormViewInfo(PopupBaseForm form) : base(form)
    {
    }

    public virtual bool IsTopSizeBar { get; set; }

    public bool IsLeftSizeGrip { get; set; }

    public System.Drawing.Rectangle SizeBarRect { get; set; }

    public System.Drawing.Rectangle SizeGripRect { get; set; }

    public System.Drawing.Rectangle CloseButtonRect
    {
      get { return fCloseButtonRect; }
    }

    public System.Drawing.Size CloseButtonSize
    {
      get
      {
        PopupContainerForm form = Form as PopupContainerForm;
        return form == null ? System.Drawing.Size.Empty : form.CloseButton.Size;
      }
    }

    protected override void CalcContentRect(System.Drawing.Rectangle r)
    {
      base.CalcContentRect(r);
      int barHeight = CloseButtonSize.Height + ScaleInteger(6);
      int barY = IsTopSizeBar ? r.Y : r.Bottom - barHeight;
      SizeBarRect = new System.Drawing.Rectangle(r.X, barY, r.Width, barHeight);
      SizeGripRect = new System.Drawing.Rectangle(IsLeftSizeGrip ? r.X : r.Right - barHeight, barY, barHeight, barHeight);
      fContentRect = new System.Drawing.Rectangle(r.X, IsTopSizeBar ? r.Y + barHeight : r.Y, r.Width, r.Height - barHeight);
      fCloseButtonRect = new System.Drawing.Rectangle(r.Right - ScaleInteger(3) - CloseButtonSize.Width, barY + ScaleInteger(3), CloseButtonSize.Width, CloseButtonSize.Height);
    }
  }

  public class PopupListBoxForm : PopupBaseForm
  {
    private readonly PopupListBox listBox = new PopupListBox();

    public PopupListBoxForm(ComboBoxEdit ownerEdit) : base(ownerEdit)
    {
    }

    public new ComboBoxEdit OwnerEdit
    {
      get { return (ComboBoxEdit)base.OwnerEdit; }
    }

    /// <summary>The list the form shows (its items are drawn through its DrawItem event).</summary>
    public PopupListBox ListBox
    {
      get { return listBox; }
    }

    public DevExpress.XtraEditors.Repository.RepositoryItemComboBox Properties
    {
      get { return OwnerEdit.Properties; }
    }

    /// <summary>The index of the item chosen in the list (the owner editor's).</summary>
    public int SelectedItemIndex
    {
      get { return OwnerEdit.SelectedIndex; }
      set { OwnerEdit.SelectedIndex = value; }
    }

    /// <summary>A key pressed while the list is open: Up, Down, Home and Page Up move the choice, unless handled.</summary>
    public virtual void ProcessKeyDown(KeyEventArgs e)
    {
      if (e.Handled)
        return;
      int index = SelectedItemIndex;
      if (e.KeyCode == Keys.Up)
        index--;
      else if (e.KeyCode == Keys.Down)
        index++;
      else if (e.KeyCode == Keys.Home || e.KeyCode == Keys.Prior)
        index = 0;
      else
        return;
      if (index >= 0 && index < Properties.Items.Count)
        SelectedItemIndex = index;
      e.Handled = true;
    }
  }

  /// <summary>The list box of a popup list form.</summary>
  public class PopupListBox : ListBoxControl
  {
    /// <summary>The item at the index, or null where there is none.</summary>
    public object GetItem(int index)
    {
      return index >= 0 && index < Items.Count ? Items[index] : null;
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
