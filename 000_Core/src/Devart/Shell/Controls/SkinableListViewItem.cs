using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// A row of a SkinableListView. SubItems[0] is the row's own text (Text); the next sub-items
  /// fill the next columns.
  /// </summary>
  public class SkinableListViewItem
  {
    private readonly SubItemCollection subItems;
    private readonly ListViewItem row = new ListViewItem();

    public SkinableListViewItem()
      : this(string.Empty)
    {
    }

    public SkinableListViewItem(string text)
    {
      row.Tag = this;
      subItems = new SubItemCollection(this);
      subItems.Add(new SkinableListViewSubItem(text));
    }

    public string Text
    {
      get { return subItems[0].Text; }
      set { subItems[0].Text = value; }
    }

    public Collection<SkinableListViewSubItem> SubItems
    {
      get { return subItems; }
    }

    public object Tag { get; set; }

    public bool Selected
    {
      get { return row.Selected; }
      set { row.Selected = value; }
    }

    public int Index
    {
      get { return row.Index; }
    }

    internal ListViewItem Row
    {
      get { return row; }
    }

    internal void Refresh()
    {
      row.Text = subItems.Count > 0 ? subItems[0].Text : string.Empty;
      while (row.SubItems.Count > subItems.Count && row.SubItems.Count > 1)
        row.SubItems.RemoveAt(row.SubItems.Count - 1);
      for (int i = 1; i < subItems.Count; i++)
      {
        if (i < row.SubItems.Count)
          row.SubItems[i].Text = subItems[i].Text;
        else
          row.SubItems.Add(subItems[i].Text);
      }
    }

    private sealed class SubItemCollection : Collection<SkinableListViewSubItem>
    {
      private readonly SkinableListViewItem owner;

      public SubItemCollection(SkinableListViewItem owner)
      {
        this.owner = owner;
      }

      protected override void InsertItem(int index, SkinableListViewSubItem item)
      {
        base.InsertItem(index, item ?? new SkinableListViewSubItem());
        this[index].Owner = owner;
        owner.Refresh();
      }

      protected override void SetItem(int index, SkinableListViewSubItem item)
      {
        base.SetItem(index, item ?? new SkinableListViewSubItem());
        this[index].Owner = owner;
        owner.Refresh();
      }

      protected override void RemoveItem(int index)
      {
        this[index].Owner = null;
        base.RemoveItem(index);
        owner.Refresh();
      }

      protected override void ClearItems()
      {
        foreach (SkinableListViewSubItem item in this)
          item.Owner = null;
        base.ClearItems();
        owner.Refresh();
      }
    }
  }
}
