// Stand-in for the DevExpress.XtraEditors ListBoxControl, ImageListBoxControl and CheckedListBoxControl: WinForms list boxes with appearance and owner drawing; their items are a ListBoxItemCollection (ImageListBoxItemCollection, CheckedListBoxItemCollection) that the list box follows.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors
{
  /// <summary>Scroll notifications of a list box: its top index changes raised as vertical scroll events.</summary>
  public class ListBoxScrollInfo
  {
    public event ScrollEventHandler VScroll_Scroll;

    public event EventHandler VScroll_ValueChanged;

    internal void OnTopIndexChanged(int oldValue, int newValue)
    {
      if (VScroll_Scroll != null)
        VScroll_Scroll(this, new ScrollEventArgs(ScrollEventType.ThumbPosition, oldValue, newValue, System.Windows.Forms.ScrollOrientation.VerticalScroll));
      if (VScroll_ValueChanged != null)
        VScroll_ValueChanged(this, EventArgs.Empty);
    }
  }

  public class ListBoxControl : BaseListBoxControl
  {
    private const int WM_VSCROLL = 0x115;
    private const int WM_MOUSEWHEEL = 0x20A;
    private readonly AppearanceObject appearance = new AppearanceObject();
    private readonly ListBoxScrollInfo scrollInfo = new ListBoxScrollInfo();
    private readonly ListBoxItemCollection items;
    private readonly BaseListBoxViewInfo viewInfo;
    private ListBoxDrawItemEventHandler drawItem;

    public new event ListBoxDrawItemEventHandler DrawItem
    {
      add
      {
        drawItem += value;
        DrawMode = DrawMode.OwnerDrawFixed;
      }
      remove { drawItem -= value; }
    }

    public ListBoxControl() : this(new ListBoxItemCollection())
    {
    }

    /// <summary>A list box showing the given item list (a derived list box's own kind of items).</summary>
    protected ListBoxControl(ListBoxItemCollection items)
    {
      this.items = items;
      viewInfo = new BaseListBoxViewInfo(this);
      IntegralHeight = false;
      appearance.Changed += delegate { appearance.ApplyTo(this); Invalidate(); };
      items.CollectionChanged += OnItemsChanged;
    }

    /// <summary>The items shown; the list box's own item list follows every change of it.</summary>
    public new ListBoxItemCollection Items
    {
      get { return items; }
    }

    /// <summary>
    /// Brings the list box's own items in step with <see cref="Items"/>: an item added at the end is appended,
    /// any other change reloads the list, keeping the selected items that are still in it selected.
    /// </summary>
    private void OnItemsChanged(object sender, CollectionChangeEventArgs e)
    {
      ObjectCollection list = base.Items;
      if (e.Action == CollectionChangeAction.Add && list.Count == items.Count - 1 && ReferenceEquals(items[items.Count - 1], e.Element))
      {
        list.Add(e.Element);
        return;
      }
      List<object> selected = new List<object>();
      foreach (object item in SelectedItems)
        selected.Add(item);
      BeginUpdate();
      try
      {
        list.Clear();
        list.AddRange(items.ToArray());
        foreach (object item in selected)
        {
          int index = items.IndexOf(item);
          if (index < 0)
            continue;
          if (SelectionMode == SelectionMode.One)
            SelectedIndex = index;
          else if (SelectionMode != SelectionMode.None)
            SetSelected(index, true);
        }
      }
      finally
      {
        EndUpdate();
      }
    }

    public AppearanceObject Appearance
    {
      get { return appearance; }
    }

    /// <summary>The list box's layout as drawn: its item height.</summary>
    public BaseListBoxViewInfo ViewInfo
    {
      get { return viewInfo; }
    }

    public ListBoxScrollInfo ScrollInfo
    {
      get { return scrollInfo; }
    }

    public new BorderStyles BorderStyle
    {
      get { return base.BorderStyle == System.Windows.Forms.BorderStyle.None ? BorderStyles.NoBorder : BorderStyles.Default; }
      set { base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
    }

    public int ItemCount
    {
      get { return Items.Count; }
    }

    public bool ShowToolTips { get; set; }

    public bool HotTrackItems { get; set; }

    public int IndexFromPoint(Point point)
    {
      int index = base.IndexFromPoint(point);
      return index == NoMatches ? -1 : index;
    }

    public Rectangle GetItemRectangle(int index, bool visibleOnly)
    {
      return GetItemRectangle(index);
    }

    public int VisibleHeight
    {
      get { return ItemHeight * Math.Max(1, Items.Count) + 4; }
    }

    public int GetItemsHeight()
    {
      return VisibleHeight;
    }

    public string GetItemText(int index)
    {
      return index >= 0 && index < Items.Count ? GetItemText(Items[index]) : string.Empty;
    }

    protected override void WndProc(ref Message m)
    {
      int top = TopIndex;
      base.WndProc(ref m);
      if ((m.Msg == WM_VSCROLL || m.Msg == WM_MOUSEWHEEL) && TopIndex != top)
        scrollInfo.OnTopIndexChanged(top, TopIndex);
    }

    protected override void OnDrawItem(DrawItemEventArgs e)
    {
      if (e.Index < 0 || e.Index >= Items.Count)
        return;
      if (drawItem != null)
      {
        using (GraphicsCache cache = new GraphicsCache(e.Graphics))
        {
          ListBoxDrawItemEventArgs args = new ListBoxDrawItemEventArgs(cache, appearance, e.Bounds, Items[e.Index], e.Index, e.State);
          drawItem(this, args);
          if (args.Handled)
            return;
        }
      }
      DrawDefaultItem(e);
      base.OnDrawItem(e);
    }

    protected virtual void DrawDefaultItem(DrawItemEventArgs e)
    {
      e.DrawBackground();
      TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), e.Font, e.Bounds, e.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
      e.DrawFocusRectangle();
    }
  }

  public class ImageListBoxControl : ListBoxControl
  {
    public ImageListBoxControl() : base(new ImageListBoxItemCollection())
    {
      Items.Owner = this;
      DrawMode = DrawMode.OwnerDrawFixed;
    }

    /// <summary>The items shown, each with its image; the list box's own item list follows every change of it.</summary>
    public new ImageListBoxItemCollection Items
    {
      get { return (ImageListBoxItemCollection)base.Items; }
    }

    public object ImageList { get; set; }

    /// <summary>The property of a bound item that gives its image index.</summary>
    public string ImageIndexMember { get; set; } = string.Empty;

    protected override void DrawDefaultItem(DrawItemEventArgs e)
    {
      e.DrawBackground();
      Rectangle text = e.Bounds;
      ImageComboBoxItem item = Items[e.Index] as ImageComboBoxItem;
      int imageIndex = item != null ? item.ImageIndex : -1;
      if (item == null && !string.IsNullOrEmpty(ImageIndexMember) && Items[e.Index] != null)
      {
        System.ComponentModel.PropertyDescriptor member = System.ComponentModel.TypeDescriptor.GetProperties(Items[e.Index])[ImageIndexMember];
        if (member != null)
          imageIndex = System.Convert.ToInt32(member.GetValue(Items[e.Index]));
      }
      Image image = imageIndex < 0 ? null : ImageCollection.GetImageListImage(ImageList, imageIndex);
      if (image != null)
      {
        e.Graphics.DrawImage(image, text.Left + 1, text.Top + (text.Height - image.Height) / 2, image.Width, image.Height);
        text = Rectangle.FromLTRB(text.Left + image.Width + 4, text.Top, text.Right, text.Bottom);
      }
      TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), e.Font, text, e.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
      e.DrawFocusRectangle();
    }
  }

  public class CheckedListBoxControl : CheckedListBox, ISupportInitialize
  {
    private readonly AppearanceObject appearance = new AppearanceObject();
    private readonly CheckedListBoxItemCollection items = new CheckedListBoxItemCollection();

    /// <summary>Raised when a click or SetItemChecked changes an item's check state, with the new state.</summary>
    public new event DevExpress.XtraEditors.Controls.ItemCheckEventHandler ItemCheck;

    public CheckedListBoxControl()
    {
      IntegralHeight = false;
      appearance.Changed += delegate { appearance.ApplyTo(this); };
      items.CollectionChanged += OnItemsChanged;
    }

    /// <summary>The items shown, each with its check state; the list box's own items and checks follow every change of it.</summary>
    public new CheckedListBoxItemCollection Items
    {
      get { return items; }
    }

    private SortOrder sortOrder = SortOrder.None;

    /// <summary>The order of the items by their text (None: as added); the items are sorted as they change.</summary>
    public SortOrder SortOrder
    {
      get { return sortOrder; }
      set
      {
        sortOrder = value;
        OnItemsChanged(this, new CollectionChangeEventArgs(CollectionChangeAction.Refresh, null));
      }
    }

    /// <summary>Reloads the list box's own items from <see cref="Items"/>, checked as their items say.</summary>
    private void OnItemsChanged(object sender, CollectionChangeEventArgs e)
    {
      ObjectCollection list = base.Items;
      if (sortOrder != SortOrder.None)
        items.Sort((a, b) => (sortOrder == SortOrder.Descending ? -1 : 1) * string.Compare(GetItemText(a), GetItemText(b), StringComparison.CurrentCulture));
      BeginUpdate();
      try
      {
        list.Clear();
        foreach (object item in items)
        {
          CheckedListBoxItem checkedItem = item as CheckedListBoxItem;
          list.Add(item, checkedItem == null ? CheckState.Unchecked : checkedItem.CheckState);
        }
      }
      finally
      {
        EndUpdate();
      }
    }

    /// <summary>Keeps the item's own check state in step with the list's and tells the ItemCheck handlers.</summary>
    protected override void OnItemCheck(System.Windows.Forms.ItemCheckEventArgs ice)
    {
      base.OnItemCheck(ice);
      if (ice.Index < 0 || ice.Index >= items.Count)
        return;
      CheckedListBoxItem item = ((ItemCollectionBase)items)[ice.Index] as CheckedListBoxItem;
      if (item != null)
        item.CheckState = ice.NewValue;
      if (ItemCheck != null)
        ItemCheck(this, new DevExpress.XtraEditors.Controls.ItemCheckEventArgs(ice.Index, ice.NewValue));
    }

    public AppearanceObject Appearance
    {
      get { return appearance; }
    }

    public int CheckedItemsCount
    {
      get { return CheckedItems.Count; }
    }

    public void CheckAll()
    {
      for (int i = 0; i < Items.Count; i++)
        SetItemChecked(i, true);
    }

    public void UnCheckAll()
    {
      for (int i = 0; i < Items.Count; i++)
        SetItemChecked(i, false);
    }

    public void BeginInit()
    {
    }

    public void EndInit()
    {
    }
  }
}
