// Stand-in for the DevExpress.XtraLayout layout control: a WinForms control that hosts the controls of its root
// group's items at the items' bounds (a new item goes under the last one in a vertical group), lets a splitter
// item be dragged to share the height of the items beside it, and prints a picture of itself.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace DevExpress.XtraLayout.Utils
{
  /// <summary>Space kept inside an item, on each side.</summary>
  public struct Padding
  {
    public Padding(int all) : this(all, all, all, all)
    {
    }

    public Padding(int left, int right, int top, int bottom)
    {
      Left = left;
      Right = right;
      Top = top;
      Bottom = bottom;
    }

    public int Left { get; set; }

    public int Right { get; set; }

    public int Top { get; set; }

    public int Bottom { get; set; }
  }

  public enum LayoutType
  {
    Horizontal,
    Vertical
  }
}

namespace DevExpress.XtraLayout
{
  public enum SizeConstraintsType
  {
    Default,
    SupportHorzAlignment,
    Custom
  }

  public enum SplitterItemResizeMode
  {
    Default,
    OnlyAdjacentControls,
    AllSiblings
  }

  public class BaseLayoutItem : Component, ISupportInitialize
  {
    private Point location;
    private Size size = new Size(100, 30);
    private int initCount;

    public LayoutControlGroup Parent { get; internal set; }

    public Point Location
    {
      get { return location; }
      set { location = value; OnBoundsChanged(); }
    }

    public Size Size
    {
      get { return size; }
      set { size = value; OnBoundsChanged(); }
    }

    public int Width
    {
      get { return size.Width; }
    }

    public int Height
    {
      get { return size.Height; }
    }

    public Rectangle Bounds
    {
      get { return new Rectangle(location, size); }
    }

    public Utils.Padding Spacing { get; set; } = new Utils.Padding(0);

    public Utils.Padding Padding { get; set; } = new Utils.Padding(2);

    public Size MinSize { get; set; }

    public SizeConstraintsType SizeConstraintsType { get; set; }

    public bool TextVisible { get; set; } = true;

    public bool ShowInCustomizationForm { get; set; } = true;

    internal bool IsInitializing
    {
      get { return initCount > 0; }
    }

    internal LayoutControl Owner
    {
      get { return Parent == null ? null : Parent.Owner; }
    }

    public void BeginInit()
    {
      initCount++;
    }

    public void EndInit()
    {
      if (initCount > 0 && --initCount == 0)
        OnBoundsChanged();
    }

    private void OnBoundsChanged()
    {
      if (!IsInitializing && Owner != null)
        Owner.UpdateItems();
    }
  }

  /// <summary>An item that shows a control inside its bounds less its spacing and padding.</summary>
  public class LayoutControlItem : BaseLayoutItem
  {
    private Control control;

    public Control Control
    {
      get { return control; }
      set
      {
        Control old = control;
        control = value;
        if (Owner != null)
        {
          if (old != null && old != value)
            Owner.Controls.Remove(old);
          Owner.UpdateItems();
        }
      }
    }

    internal Rectangle ControlBounds
    {
      get
      {
        int left = Spacing.Left + Padding.Left;
        int top = Spacing.Top + Padding.Top;
        return new Rectangle(Location.X + left, Location.Y + top,
          Math.Max(0, Width - left - Spacing.Right - Padding.Right), Math.Max(0, Height - top - Spacing.Bottom - Padding.Bottom));
      }
    }
  }

  /// <summary>A bar between two items of a group that the user drags to move the space between them.</summary>
  public class SplitterItem : LayoutControlItem
  {
    public bool AllowHotTrack { get; set; }

    public SplitterItemResizeMode ResizeMode { get; set; }
  }

  public class LayoutItemCollection : Collection<BaseLayoutItem>
  {
    private readonly LayoutControlGroup group;

    internal LayoutItemCollection(LayoutControlGroup group)
    {
      this.group = group;
    }

    public void AddRange(BaseLayoutItem[] items)
    {
      foreach (BaseLayoutItem item in items)
        Add(item);
    }

    protected override void InsertItem(int index, BaseLayoutItem item)
    {
      group.PlaceNewItem(item);
      item.Parent = group;
      base.InsertItem(index, item);
      group.OnItemsChanged(null);
    }

    protected override void SetItem(int index, BaseLayoutItem item)
    {
      BaseLayoutItem old = this[index];
      item.Parent = group;
      base.SetItem(index, item);
      group.OnItemsChanged(old);
    }

    protected override void RemoveItem(int index)
    {
      BaseLayoutItem old = this[index];
      base.RemoveItem(index);
      group.OnItemsChanged(old);
      old.Parent = null;
    }

    protected override void ClearItems()
    {
      BaseLayoutItem[] old = new BaseLayoutItem[Count];
      CopyTo(old, 0);
      base.ClearItems();
      foreach (BaseLayoutItem item in old)
      {
        group.OnItemsChanged(item);
        item.Parent = null;
      }
    }
  }

  public class LayoutControlGroup : BaseLayoutItem
  {
    private readonly LayoutItemCollection items;

    public LayoutControlGroup()
    {
      items = new LayoutItemCollection(this);
    }

    public LayoutItemCollection Items
    {
      get { return items; }
    }

    public Utils.LayoutType DefaultLayoutType { get; set; }

    public bool GroupBordersVisible { get; set; } = true;

    internal new LayoutControl Owner { get; set; }

    public void Clear()
    {
      items.Clear();
    }

    /// <summary>An item added with no place of its own goes after the last item, in the group's direction.</summary>
    internal void PlaceNewItem(BaseLayoutItem item)
    {
      if (items.Count == 0 || item.Location != Point.Empty)
        return;
      Rectangle last = items[items.Count - 1].Bounds;
      item.Location = DefaultLayoutType == Utils.LayoutType.Vertical ? new Point(last.Left, last.Bottom) : new Point(last.Right, last.Top);
    }

    internal void OnItemsChanged(BaseLayoutItem removed)
    {
      LayoutControlItem item = removed as LayoutControlItem;
      if (Owner == null)
        return;
      if (item != null && item.Control != null)
        Owner.Controls.Remove(item.Control);
      Owner.UpdateItems();
    }
  }

  public class LayoutControl : Control, ISupportInitialize
  {
    private LayoutControlGroup root;
    private int initCount;
    private SplitterItem dragSplitter;
    private int dragStart;

    public LayoutControl()
    {
      SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
    }

    public bool AllowCustomizationMenu { get; set; } = true;

    /// <summary>Whether the user may rearrange the layout (the stand-in never lets them).</summary>
    public bool AllowCustomization { get; set; } = true;

    public LayoutControlGroup Root
    {
      get { return root; }
      set
      {
        if (root != null)
          root.Owner = null;
        root = value;
        if (root != null)
          root.Owner = this;
        UpdateItems();
      }
    }

    /// <summary>True while the control has items to print.</summary>
    public bool IsPrintingAvailable
    {
      get { return root != null && root.Items.Count > 0; }
    }

    public void BeginInit()
    {
      initCount++;
    }

    public void EndInit()
    {
      if (initCount > 0 && --initCount == 0)
        UpdateItems();
    }

    /// <summary>Hosts each item's control at the item's bounds.</summary>
    internal void UpdateItems()
    {
      if (initCount > 0 || root == null)
        return;
      SuspendLayout();
      try
      {
        foreach (BaseLayoutItem item in root.Items)
        {
          LayoutControlItem controlItem = item as LayoutControlItem;
          if (controlItem == null || controlItem.Control == null)
            continue;
          if (controlItem.Control.Parent != this)
            Controls.Add(controlItem.Control);
          controlItem.Control.Bounds = controlItem.ControlBounds;
        }
      }
      finally
      {
        ResumeLayout(false);
      }
      Invalidate();
    }

    private SplitterItem SplitterAt(Point point)
    {
      if (root == null)
        return null;
      foreach (BaseLayoutItem item in root.Items)
      {
        SplitterItem splitter = item as SplitterItem;
        if (splitter != null && splitter.Bounds.Contains(point))
          return splitter;
      }
      return null;
    }

    private bool Vertical
    {
      get { return root != null && root.DefaultLayoutType == Utils.LayoutType.Vertical; }
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      dragSplitter = e.Button == MouseButtons.Left ? SplitterAt(e.Location) : null;
      dragStart = Vertical ? e.Y : e.X;
      Capture = dragSplitter != null;
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
      if (dragSplitter == null)
      {
        SplitterItem hot = SplitterAt(e.Location);
        Cursor = hot != null && hot.AllowHotTrack ? (Vertical ? Cursors.HSplit : Cursors.VSplit) : Cursors.Default;
        return;
      }
      int position = Vertical ? e.Y : e.X;
      if (MoveSplitter(dragSplitter, position - dragStart))
        dragStart = position;
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      dragSplitter = null;
      Capture = false;
    }

    /// <summary>
    /// Moves the splitter by delta: the item before it grows and the item after it shrinks by as
    /// much (or the other way round), neither below its minimum size.
    /// </summary>
    internal bool MoveSplitter(SplitterItem splitter, int delta)
    {
      int index = root.Items.IndexOf(splitter);
      if (index <= 0 || index >= root.Items.Count - 1 || delta == 0)
        return false;
      BaseLayoutItem before = root.Items[index - 1];
      BaseLayoutItem after = root.Items[index + 1];
      bool vertical = Vertical;
      int beforeSize = vertical ? before.Height : before.Width;
      int afterSize = vertical ? after.Height : after.Width;
      int beforeMin = vertical ? before.MinSize.Height : before.MinSize.Width;
      int afterMin = vertical ? after.MinSize.Height : after.MinSize.Width;
      delta = Math.Max(delta, beforeMin - beforeSize);
      delta = Math.Min(delta, afterSize - afterMin);
      if (delta == 0)
        return false;
      BeginInit();
      before.Size = vertical ? new Size(before.Width, beforeSize + delta) : new Size(beforeSize + delta, before.Height);
      splitter.Location = vertical ? new Point(splitter.Location.X, splitter.Location.Y + delta) : new Point(splitter.Location.X + delta, splitter.Location.Y);
      after.Location = vertical ? new Point(after.Location.X, after.Location.Y + delta) : new Point(after.Location.X + delta, after.Location.Y);
      after.Size = vertical ? new Size(after.Width, afterSize - delta) : new Size(afterSize - delta, after.Height);
      EndInit();
      return true;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      if (root == null)
        return;
      foreach (BaseLayoutItem item in root.Items)
      {
        if (item is SplitterItem)
          ControlPaint.DrawBorder3D(e.Graphics, item.Bounds, Border3DStyle.Etched, Vertical ? Border3DSide.Top | Border3DSide.Bottom : Border3DSide.Left | Border3DSide.Right);
      }
    }

    /// <summary>Previews the print of a picture of the control, scaled down to the page where it is wider.</summary>
    public void ShowPrintPreview()
    {
      if (!IsPrintingAvailable || Width <= 0 || Height <= 0)
        return;
      using (Bitmap picture = new Bitmap(Width, Height))
      using (PrintDocument document = new PrintDocument())
      using (PrintPreviewDialog dialog = new PrintPreviewDialog())
      {
        DrawToBitmap(picture, new Rectangle(Point.Empty, Size));
        document.PrintPage += (sender, e) =>
        {
          Rectangle page = e.MarginBounds;
          float scale = Math.Min(1f, Math.Min((float)page.Width / picture.Width, (float)page.Height / picture.Height));
          e.Graphics.DrawImage(picture, page.X, page.Y, picture.Width * scale, picture.Height * scale);
        };
        dialog.Document = document;
        dialog.ShowDialog(FindForm());
      }
    }
  }
}
