// Stand-in for the DevExpress.XtraEditors PopupBaseEdit, ComboBoxEdit, ImageComboBoxEdit and MRUEdit: editors hosting a ComboBox.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
  public class PopupBaseEdit : ButtonEdit, DevExpress.Utils.Win.IPopupControl
  {
    private DevExpress.XtraEditors.Popup.PopupBaseForm popupForm;

    /// <summary>The editor's popup form, made on first use.</summary>
    protected internal DevExpress.XtraEditors.Popup.PopupBaseForm PopupForm
    {
      get { return popupForm ?? (popupForm = CreatePopupForm()); }
    }

    protected virtual DevExpress.XtraEditors.Popup.PopupBaseForm CreatePopupForm()
    {
      return new DevExpress.XtraEditors.Popup.PopupBaseForm(this);
    }

    Control DevExpress.Utils.Win.IPopupControl.PopupWindow
    {
      get { return PopupForm; }
    }

    public event CloseUpEventHandler CloseUp
    {
      add { Properties.CloseUp += value; }
      remove { Properties.CloseUp -= value; }
    }

    public event CancelEventHandler QueryPopUp
    {
      add { Properties.QueryPopUp += value; }
      remove { Properties.QueryPopUp -= value; }
    }

    public event EventHandler Popup
    {
      add { Properties.Popup += value; }
      remove { Properties.Popup -= value; }
    }

    public new RepositoryItemPopupBase Properties
    {
      get { return (RepositoryItemPopupBase)base.Properties; }
    }

    protected override RepositoryItem CreateRepositoryItem()
    {
      return new RepositoryItemPopupBase();
    }

    public virtual bool IsPopupOpen
    {
      get { return false; }
    }

    public virtual void ShowPopup()
    {
    }

    public virtual void ClosePopup()
    {
    }

    public virtual void CancelPopup()
    {
      ClosePopup();
    }

    /// <summary>A mouse press on the editor while its popup is open: the base closes the popup without taking its value.</summary>
    protected virtual void OnMouseDownClosePopup()
    {
      CancelPopup();
    }

    internal void MouseDownClosePopup()
    {
      OnMouseDownClosePopup();
    }

    /// <summary>Validates the value as the popup closes: a close mode the editor does not accept validates nothing.</summary>
    public virtual bool DoValidate(PopupCloseMode closeMode)
    {
      return IsAcceptCloseMode(closeMode) && DoValidate();
    }

    /// <summary>Whether the popup closes for the reason; the base closes for every reason.</summary>
    protected virtual bool IsAcceptCloseMode(PopupCloseMode closeMode)
    {
      return true;
    }
  }

  public class ComboBoxEdit : PopupBaseEdit
  {
    private bool syncing;

    public event EventHandler SelectedIndexChanged
    {
      add { Properties.SelectedIndexChanged += value; }
      remove { Properties.SelectedIndexChanged -= value; }
    }

    public event EventHandler SelectedValueChanged
    {
      add { Properties.SelectedValueChanged += value; }
      remove { Properties.SelectedValueChanged -= value; }
    }

    /// <summary>Draws the items of the drop-down list (the properties' DrawItem: the list becomes owner-drawn).</summary>
    public event ListBoxDrawItemEventHandler DrawItem
    {
      add
      {
        Properties.DrawItem += value;
        Properties.OnPropertiesChanged();
      }
      remove
      {
        Properties.DrawItem -= value;
        Properties.OnPropertiesChanged();
      }
    }

    public ComboBoxEdit()
    {
      System.Windows.Forms.ComboBox box = Box;
      box.SelectedIndexChanged += OnBoxSelectedIndexChanged;
      box.DropDown += OnBoxDropDown;
      box.DropDownClosed += OnBoxDropDownClosed;
      box.DrawItem += OnBoxDrawItem;
      box.MeasureItem += delegate(object sender, MeasureItemEventArgs e) { Properties.RaiseMeasureItem(this, e); };
    }

    public new RepositoryItemComboBox Properties
    {
      get { return (RepositoryItemComboBox)base.Properties; }
    }

    protected override RepositoryItem CreateRepositoryItem()
    {
      return new RepositoryItemComboBox();
    }

    protected override Control CreateInnerControl()
    {
      System.Windows.Forms.ComboBox box = new System.Windows.Forms.ComboBox();
      box.FlatStyle = FlatStyle.Flat;
      box.IntegralHeight = false;
      return box;
    }

    protected System.Windows.Forms.ComboBox Box
    {
      get { return (System.Windows.Forms.ComboBox)InnerControl; }
    }

    public override bool IsPopupOpen
    {
      get { return Box.DroppedDown; }
    }

    public override void ShowPopup()
    {
      Box.DroppedDown = true;
    }

    public override void ClosePopup()
    {
      Box.DroppedDown = false;
    }

    public int SelectedIndex
    {
      get { return Box.SelectedIndex; }
      set { Box.SelectedIndex = value < Box.Items.Count ? value : -1; }
    }

    /// <summary>The index the choice moves to when the list is scrolled by delta items (kept inside the list).</summary>
    protected virtual int GetNewScrollIndex(int delta)
    {
      return Math.Max(0, Math.Min(Properties.Items.Count - 1, SelectedIndex + delta));
    }

    public object SelectedItem
    {
      get { return Box.SelectedItem; }
      set
      {
        int index = value == null ? -1 : Properties.Items.IndexOf(value);
        if (index >= 0)
          Box.SelectedIndex = index;
        else
          EditValue = value;
      }
    }

    public override void SelectAll()
    {
      if (Box.DropDownStyle != ComboBoxStyle.DropDownList)
        Box.SelectAll();
    }

    protected override bool ShowsButton(EditorButton button)
    {
      return button.Visible && button.Kind != ButtonPredefines.Combo && button.Kind != ButtonPredefines.DropDown;
    }

    protected override void SyncInnerFromValue()
    {
      System.Windows.Forms.ComboBox box = Box;
      if (box == null)
        return;
      int index = EditValue == null ? -1 : IndexOfValue(EditValue);
      UpdatingInner = true;
      try
      {
        if (index >= 0)
          box.SelectedIndex = index;
        else
        {
          if (box.DropDownStyle == ComboBoxStyle.DropDownList)
            box.SelectedIndex = -1;
          else
            box.Text = Properties.GetDisplayText(Properties.RaiseFormatEditValue(EditValue));
        }
      }
      finally
      {
        UpdatingInner = false;
      }
    }

    /// <summary>The list's index of the item that holds this value.</summary>
    protected virtual int IndexOfValue(object value)
    {
      return Box.Items.IndexOf(value);
    }

    protected override void OnPropertiesChanged()
    {
      base.OnPropertiesChanged();
      System.Windows.Forms.ComboBox box = InnerControl as System.Windows.Forms.ComboBox;
      if (box == null || syncing)
        return;
      syncing = true;
      try
      {
        RepositoryItemComboBox p = Properties;
        object selected = EditValue;
        box.BeginUpdate();
        box.Items.Clear();
        foreach (object item in p.Items)
          box.Items.Add(item);
        box.EndUpdate();
        box.Sorted = p.Sorted;
        box.MaxDropDownItems = Math.Max(1, p.DropDownRows);
        box.DropDownStyle = p.TextEditStyle == TextEditStyles.Standard && !p.ReadOnly ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
        box.Enabled = !p.ReadOnly || !Enabled;
        box.DrawMode = p.HasMeasureItem ? DrawMode.OwnerDrawVariable : p.HasDrawItem || this is ImageComboBoxEdit ? DrawMode.OwnerDrawFixed : DrawMode.Normal;
        if (p.DropDownItemHeight > 0)
          box.ItemHeight = p.DropDownItemHeight;
        if (p.AppearanceDropDown.IsFontSet)
          box.Font = p.AppearanceDropDown.Font;
        if (selected != null)
          SyncInnerFromValue();
      }
      finally
      {
        syncing = false;
      }
    }

    protected override void OnInnerTextChanged()
    {
      if (!UpdatingInner && Box.SelectedIndex < 0)
        base.OnInnerTextChanged();
      else
        OnTextChanged(EventArgs.Empty);
    }

    private void OnBoxSelectedIndexChanged(object sender, EventArgs e)
    {
      if (!UpdatingInner && Box.SelectedIndex >= 0)
        SetEditValueFromList(Box.SelectedItem);
      if (InactiveInBar)
        return;
      Properties.RaiseSelectedIndexChanged(this, EventArgs.Empty);
      Properties.RaiseSelectedValueChanged(this, EventArgs.Empty);
    }

    private void SetEditValueFromList(object item)
    {
      UpdatingInner = true;
      try
      {
        EditValue = item;
      }
      finally
      {
        UpdatingInner = false;
      }
    }

    private void OnBoxDropDown(object sender, EventArgs e)
    {
      CancelEventArgs args = new CancelEventArgs();
      Properties.RaiseQueryPopUp(this, args);
      if (args.Cancel)
      {
        BeginInvoke(new MethodInvoker(ClosePopup));
        return;
      }
      OnPopupShowing();
      Properties.RaisePopup(this, EventArgs.Empty);
    }

    /// <summary>Sizes the list as the popup form says, before it drops down.</summary>
    protected virtual void OnPopupShowing()
    {
      int width = PopupForm.Width;
      Box.DropDownWidth = Math.Max(Width, width);
      if (PopupForm.Height > 0 && Box.ItemHeight > 0)
        Box.MaxDropDownItems = Math.Max(1, Math.Min(100, PopupForm.Height / Box.ItemHeight));
      else
        Box.MaxDropDownItems = Math.Max(1, Properties.DropDownRows);
    }

    /// <summary>Shows these items in the list (a subset of the properties' items), keeping the text.</summary>
    internal void ShowListItems(System.Collections.IEnumerable items)
    {
      System.Windows.Forms.ComboBox box = Box;
      string text = box.Text;
      UpdatingInner = true;
      try
      {
        box.BeginUpdate();
        box.Items.Clear();
        foreach (object item in items)
          box.Items.Add(item);
        box.EndUpdate();
        if (box.DropDownStyle != ComboBoxStyle.DropDownList)
          box.Text = text;
      }
      finally
      {
        UpdatingInner = false;
      }
    }

    private void OnBoxDropDownClosed(object sender, EventArgs e)
    {
      Properties.RaiseCloseUp(this, new CloseUpEventArgs(Box.SelectedItem ?? EditValue));
    }

    protected virtual void DrawListItem(DrawItemEventArgs e, object item)
    {
      e.DrawBackground();
      TextRenderer.DrawText(e.Graphics, Properties.GetDisplayText(item), e.Font, e.Bounds, e.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
      e.DrawFocusRectangle();
    }

    private void OnBoxDrawItem(object sender, DrawItemEventArgs e)
    {
      if (e.Index < 0 || e.Index >= Box.Items.Count)
      {
        e.DrawBackground();
        return;
      }
      object item = Box.Items[e.Index];
      if (Properties.HasDrawItem)
      {
        using (GraphicsCache cache = new GraphicsCache(e.Graphics))
        {
          ListBoxDrawItemEventArgs args = new ListBoxDrawItemEventArgs(cache, Properties.Appearance, e.Bounds, item, e.Index, e.State);
          Properties.RaiseDrawItem(this, args);
          if (args.Handled)
            return;
          // A font the handler set on the item's appearance draws the item.
          if (args.Appearance.IsFontSet && !ReferenceEquals(args.Appearance.Font, e.Font))
            e = new DrawItemEventArgs(e.Graphics, args.Appearance.Font, e.Bounds, e.Index, e.State, e.ForeColor, e.BackColor);
        }
      }
      DrawListItem(e, item);
    }
  }

  public class ImageComboBoxEdit : ComboBoxEdit
  {
    public new RepositoryItemImageComboBox Properties
    {
      get { return (RepositoryItemImageComboBox)base.Properties; }
    }

    protected override RepositoryItem CreateRepositoryItem()
    {
      return new RepositoryItemImageComboBox();
    }

    public override object EditValue
    {
      get
      {
        ImageComboBoxItem item = base.EditValue as ImageComboBoxItem;
        return item != null ? item.Value : base.EditValue;
      }
      set
      {
        ImageComboBoxItem item = value == null ? null : Properties.Items.GetItem(value);
        base.EditValue = (object)item ?? value;
      }
    }

    /// <summary>The list holds the items, the value is an item's value (or the item itself, as the list hands it).</summary>
    protected override int IndexOfValue(object value)
    {
      ImageComboBoxItem item = value as ImageComboBoxItem ?? Properties.Items.GetItem(value);
      return item == null ? -1 : Box.Items.IndexOf(item);
    }

    protected override void DrawListItem(DrawItemEventArgs e, object item)
    {
      e.DrawBackground();
      Rectangle text = e.Bounds;
      ImageComboBoxItem imageItem = item as ImageComboBoxItem;
      if (imageItem != null)
      {
        Image image = ImageCollection.GetImageListImage(Properties.SmallImages, imageItem.ImageIndex);
        if (image != null)
        {
          e.Graphics.DrawImage(image, text.Left + 1, text.Top + (text.Height - image.Height) / 2, image.Width, image.Height);
          text = Rectangle.FromLTRB(text.Left + image.Width + 4, text.Top, text.Right, text.Bottom);
        }
      }
      TextRenderer.DrawText(e.Graphics, item == null ? string.Empty : item.ToString(), e.Font, text, e.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
      e.DrawFocusRectangle();
    }
  }

  public class MRUEdit : ComboBoxEdit
  {
    public new RepositoryItemMRUEdit Properties
    {
      get { return (RepositoryItemMRUEdit)base.Properties; }
    }

    protected override RepositoryItem CreateRepositoryItem()
    {
      return new RepositoryItemMRUEdit();
    }

    private string autoSearchText = string.Empty;

    /// <summary>The text typed since the list was last filled: the list shows the entries that start with it.</summary>
    public string AutoSearchText
    {
      get { return autoSearchText; }
      set { autoSearchText = value ?? string.Empty; }
    }

    protected override DevExpress.XtraEditors.Popup.PopupBaseForm CreatePopupForm()
    {
      return new DevExpress.XtraEditors.Popup.PopupMRUForm(this);
    }

    protected override void OnPopupShowing()
    {
      base.OnPopupShowing();
      DevExpress.XtraEditors.Popup.PopupMRUForm form = PopupForm as DevExpress.XtraEditors.Popup.PopupMRUForm;
      if (form != null)
        form.SetMruFilter(autoSearchText);
    }

    protected override void OnInnerTextChanged()
    {
      if (!UpdatingInner)
        autoSearchText = Text;
      base.OnInnerTextChanged();
    }

    /// <summary>The text the user leaves the editor with goes first into the list.</summary>
    protected override void OnValidated(EventArgs e)
    {
      base.OnValidated(e);
      Properties.AddMRUItem(EditValue);
    }
  }

  public class ListBoxDrawItemEventArgs : EventArgs
  {
    public ListBoxDrawItemEventArgs(GraphicsCache cache, AppearanceObject appearance, Rectangle bounds, object item, int index, DrawItemState state)
    {
      Cache = cache;
      Appearance = (AppearanceObject)appearance.Clone();
      Bounds = bounds;
      Item = item;
      Index = index;
      State = state;
    }

    public GraphicsCache Cache { get; private set; }

    public Graphics Graphics
    {
      get { return Cache.Graphics; }
    }

    public AppearanceObject Appearance { get; private set; }

    public Rectangle Bounds { get; private set; }

    public object Item { get; private set; }

    public int Index { get; private set; }

    public DrawItemState State { get; private set; }

    public bool Handled { get; set; }

    public int ItemWidth
    {
      get { return Bounds.Width; }
    }
  }

  public delegate void ListBoxDrawItemEventHandler(object sender, ListBoxDrawItemEventArgs e);
}
