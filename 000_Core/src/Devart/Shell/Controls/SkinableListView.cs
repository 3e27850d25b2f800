using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// A multi-column list of rows (SkinableListViewItem) whose columns are described by grid
  /// columns (caption, width, visibility). Rows are selected, double-clicked and keyed like in
  /// a list view; the control's own DoubleClick, KeyDown and SelectedIndexChanged report that.
  /// </summary>
  public class SkinableListView : UserControl
  {
    private readonly ListView list;
    private readonly ColumnCollection columns;
    private readonly ItemCollection items;
    private bool enableColumnMenu = true;
    private readonly ContextMenuStrip columnMenu = new ContextMenuStrip();

    public SkinableListView()
    {
      list = new ListView();
      list.Dock = DockStyle.Fill;
      list.View = View.Details;
      list.FullRowSelect = true;
      list.MultiSelect = true;
      list.HideSelection = false;
      list.SelectedIndexChanged += (s, e) => OnSelectedIndexChanged(e);
      list.DoubleClick += (s, e) => OnDoubleClick(e);
      list.KeyDown += (s, e) => OnKeyDown(e);
      list.KeyUp += (s, e) => OnKeyUp(e);
      list.MouseUp += OnListMouseUp;
      Controls.Add(list);
      columns = new ColumnCollection(this);
      items = new ItemCollection(this);
    }

    public event EventHandler SelectedIndexChanged;

    public ColumnCollection Columns
    {
      get { return columns; }
    }

    public ItemCollection Items
    {
      get { return items; }
    }

    [Browsable(false)]
    public IList<SkinableListViewItem> SelectedItems
    {
      get
      {
        List<SkinableListViewItem> result = new List<SkinableListViewItem>();
        foreach (ListViewItem row in list.SelectedItems)
          result.Add((SkinableListViewItem)row.Tag);
        return result.AsReadOnly();
      }
    }

    [Browsable(false)]
    public IList<int> SelectedIndices
    {
      get
      {
        List<int> result = new List<int>();
        foreach (int index in list.SelectedIndices)
          result.Add(index);
        result.Sort();
        return result.AsReadOnly();
      }
    }

    public ColumnHeaderStyle HeaderStyle
    {
      get { return list.HeaderStyle; }
      set { list.HeaderStyle = value; }
    }

    public bool HideSelection
    {
      get { return list.HideSelection; }
      set { list.HideSelection = value; }
    }

    public bool MultiSelect
    {
      get { return list.MultiSelect; }
      set { list.MultiSelect = value; }
    }

    /// <summary>Whether right-clicking the header offers a menu to show and hide columns.</summary>
    [DefaultValue(true)]
    public bool EnableColumnMenu
    {
      get { return enableColumnMenu; }
      set { enableColumnMenu = value; }
    }

    public new bool Focused
    {
      get { return list.Focused; }
    }

    public void BeginUpdate()
    {
      list.BeginUpdate();
    }

    public void EndUpdate()
    {
      list.EndUpdate();
    }

    protected override void OnGotFocus(EventArgs e)
    {
      base.OnGotFocus(e);
      list.Focus();
    }

    protected virtual void OnSelectedIndexChanged(EventArgs e)
    {
      if (SelectedIndexChanged != null)
        SelectedIndexChanged(this, e);
    }

    private void OnListMouseUp(object sender, MouseEventArgs e)
    {
      if (!enableColumnMenu || e.Button != MouseButtons.Right || list.Items.Count > 0 && list.GetItemAt(e.X, e.Y) != null)
        return;
      columnMenu.Items.Clear();
      foreach (GridColumn column in columns)
      {
        GridColumn current = column;
        ToolStripMenuItem item = new ToolStripMenuItem(column.GetCaption()) { Checked = column.Visible };
        item.Click += (s, a) =>
        {
          current.Visible = !current.Visible;
          RebuildColumns();
        };
        columnMenu.Items.Add(item);
      }
      columnMenu.Show(list, e.Location);
    }

    internal void RebuildColumns()
    {
      list.BeginUpdate();
      try
      {
        list.Columns.Clear();
        foreach (GridColumn column in columns)
        {
          ColumnHeader header = new ColumnHeader();
          header.Text = column.GetCaption();
          header.Width = column.Visible ? Math.Max(column.MinWidth, column.Width) : 0;
          header.Tag = column;
          list.Columns.Add(header);
        }
      }
      finally
      {
        list.EndUpdate();
      }
    }

    /// <summary>The columns; adding or removing one lays the list out again.</summary>
    public sealed class ColumnCollection : Collection<GridColumn>
    {
      private readonly SkinableListView owner;

      internal ColumnCollection(SkinableListView owner)
      {
        this.owner = owner;
      }

      public void AddRange(GridColumn[] range)
      {
        foreach (GridColumn column in range)
          Items.Add(column);
        owner.RebuildColumns();
      }

      protected override void InsertItem(int index, GridColumn item)
      {
        base.InsertItem(index, item);
        owner.RebuildColumns();
      }

      protected override void RemoveItem(int index)
      {
        base.RemoveItem(index);
        owner.RebuildColumns();
      }

      protected override void SetItem(int index, GridColumn item)
      {
        base.SetItem(index, item);
        owner.RebuildColumns();
      }

      protected override void ClearItems()
      {
        base.ClearItems();
        owner.RebuildColumns();
      }
    }

    /// <summary>The rows of a SkinableListView, in the order shown.</summary>
    public sealed class ItemCollection : Collection<SkinableListViewItem>
    {
      private readonly SkinableListView owner;

      internal ItemCollection(SkinableListView owner)
      {
        this.owner = owner;
      }

      public SkinableListViewItem Add(string text)
      {
        SkinableListViewItem item = new SkinableListViewItem(text);
        Add(item);
        return item;
      }

      protected override void InsertItem(int index, SkinableListViewItem item)
      {
        if (item == null)
          throw new ArgumentNullException("item");
        base.InsertItem(index, item);
        item.Refresh();
        owner.list.Items.Insert(index, item.Row);
      }

      protected override void SetItem(int index, SkinableListViewItem item)
      {
        if (item == null)
          throw new ArgumentNullException("item");
        owner.list.Items.RemoveAt(index);
        base.SetItem(index, item);
        item.Refresh();
        owner.list.Items.Insert(index, item.Row);
      }

      protected override void RemoveItem(int index)
      {
        base.RemoveItem(index);
        owner.list.Items.RemoveAt(index);
      }

      protected override void ClearItems()
      {
        base.ClearItems();
        owner.list.Items.Clear();
      }
    }
  }
}
