// Stand-in for the DevExpress.XtraEditors.Controls item lists of combo boxes and list boxes (ComboBoxItemCollection, ImageComboBoxItem, ListBoxItemCollection...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.XtraEditors.Controls
{
  /// <summary>An item of a list box holding a value (the base of the combo box and list box items here).</summary>
  public class ListBoxItem
  {
    public object Value { get; set; }
  }

  public class ComboBoxItem : ListBoxItem
  {
    public ComboBoxItem()
    {
    }

    public ComboBoxItem(object value)
    {
      Value = value;
    }

    public override string ToString()
    {
      return Value == null ? string.Empty : Value.ToString();
    }
  }

  public class ImageComboBoxItem : ComboBoxItem
  {
    public ImageComboBoxItem()
    {
      ImageIndex = -1;
    }

    public ImageComboBoxItem(string description) : this(description, description, -1)
    {
    }

    public ImageComboBoxItem(string description, object value) : this(description, value, -1)
    {
    }

    /// <summary>An item shown by its image alone, whose value is its image index.</summary>
    public ImageComboBoxItem(int imageIndex) : this(string.Empty, imageIndex, imageIndex)
    {
    }

    public ImageComboBoxItem(string description, int imageIndex) : this(description, description, imageIndex)
    {
    }

    public ImageComboBoxItem(object value, int imageIndex) : this(value == null ? string.Empty : value.ToString(), value, imageIndex)
    {
    }

    public ImageComboBoxItem(string description, object value, int imageIndex) : base(value)
    {
      Description = description;
      ImageIndex = imageIndex;
    }

    public string Description { get; set; }

    public int ImageIndex { get; set; }

    public override string ToString()
    {
      return Description ?? base.ToString();
    }
  }

  public class ImageListBoxItem : ImageComboBoxItem
  {
    public ImageListBoxItem()
    {
    }

    public ImageListBoxItem(object value, int imageIndex) : base(value, imageIndex)
    {
    }

    /// <summary>An item shown as the description, with the image at imageIndex, standing for value.</summary>
    public ImageListBoxItem(string description, int imageIndex, object value) : base(description, value, imageIndex)
    {
    }

    /// <summary>The image list of the list box that shows the item (ImageIndex is an index into it).</summary>
    public object Images
    {
      get { return Owner == null ? null : Owner.ImageList; }
    }

    internal ImageListBoxControl Owner { get; set; }
  }

  public class CheckedListBoxItem : ComboBoxItem
  {
    public CheckedListBoxItem()
    {
    }

    public CheckedListBoxItem(object value) : base(value)
    {
    }

    public CheckedListBoxItem(object value, string description, System.Windows.Forms.CheckState checkState) : base(value)
    {
      Description = description;
      CheckState = checkState;
    }

    public CheckedListBoxItem(object value, bool isChecked) : base(value)
    {
      CheckState = isChecked ? System.Windows.Forms.CheckState.Checked : System.Windows.Forms.CheckState.Unchecked;
    }

    public CheckedListBoxItem(object value, string description) : base(value)
    {
      Description = description;
    }

    public string Description { get; set; }

    public System.Windows.Forms.CheckState CheckState { get; set; }

    public override string ToString()
    {
      return Description ?? base.ToString();
    }
  }

  /// <summary>
  /// An item list that tells its owner when it changes (an added or removed item, or Refresh for a change of
  /// several), with BeginUpdate/EndUpdate grouping the changes into one Refresh.
  /// </summary>
  public class ItemCollectionBase : IList
  {
    private readonly List<object> items = new List<object>();
    private int updateCount;
    private bool changedInUpdate;

    public event CollectionChangeEventHandler CollectionChanged;

    public int Count
    {
      get { return items.Count; }
    }

    public object this[int index]
    {
      get { return items[index]; }
      set
      {
        items[index] = value;
        OnChanged(CollectionChangeAction.Refresh, null);
      }
    }

    public virtual int Add(object item)
    {
      items.Add(item);
      OnChanged(CollectionChangeAction.Add, item);
      return items.Count - 1;
    }

    public void AddRange(ICollection values)
    {
      foreach (object item in values)
        items.Add(item);
      OnChanged(CollectionChangeAction.Refresh, null);
    }

    public void AddRange(object[] values)
    {
      AddRange((ICollection)values);
    }

    public void Insert(int index, object item)
    {
      items.Insert(index, item);
      OnChanged(CollectionChangeAction.Add, item);
    }

    public void Remove(object item)
    {
      if (items.Remove(item))
        OnChanged(CollectionChangeAction.Remove, item);
    }

    public void RemoveAt(int index)
    {
      object item = items[index];
      items.RemoveAt(index);
      OnChanged(CollectionChangeAction.Remove, item);
    }

    public void Clear()
    {
      items.Clear();
      OnChanged(CollectionChangeAction.Refresh, null);
    }

    public bool Contains(object item)
    {
      return items.Contains(item);
    }

    public virtual int IndexOf(object item)
    {
      return items.IndexOf(item);
    }

    public void Sort(IComparer comparer)
    {
      items.Sort((a, b) => comparer.Compare(a, b));
      OnChanged(CollectionChangeAction.Refresh, null);
    }

    public void BeginUpdate()
    {
      updateCount++;
    }

    public void EndUpdate()
    {
      if (updateCount > 0 && --updateCount == 0 && changedInUpdate)
      {
        changedInUpdate = false;
        OnChanged(CollectionChangeAction.Refresh, null);
      }
    }

    protected void OnChanged(CollectionChangeAction action, object element)
    {
      if (updateCount > 0)
      {
        changedInUpdate = true;
        return;
      }
      if (CollectionChanged != null)
        CollectionChanged(this, new CollectionChangeEventArgs(action, element));
    }

    public object[] ToArray()
    {
      return items.ToArray();
    }

    bool IList.IsFixedSize
    {
      get { return false; }
    }

    bool IList.IsReadOnly
    {
      get { return false; }
    }

    bool ICollection.IsSynchronized
    {
      get { return false; }
    }

    object ICollection.SyncRoot
    {
      get { return this; }
    }

    void ICollection.CopyTo(Array array, int index)
    {
      ((ICollection)items).CopyTo(array, index);
    }

    public IEnumerator GetEnumerator()
    {
      return items.GetEnumerator();
    }
  }

  public class ComboBoxItemCollection : ItemCollectionBase
  {
    public ComboBoxItemCollection()
    {
    }

    public ComboBoxItemCollection(object owner)
    {
    }
  }

  public class ImageComboBoxItemCollection : ComboBoxItemCollection
  {
    public int Add(ImageComboBoxItem item)
    {
      return base.Add(item);
    }

    public void AddRange(ImageComboBoxItem[] values)
    {
      base.AddRange(values);
    }

    public virtual ImageComboBoxItem GetItem(object value)
    {
      foreach (object item in this)
      {
        ImageComboBoxItem imageItem = item as ImageComboBoxItem;
        if (imageItem != null && Equals(imageItem.Value, value))
          return imageItem;
      }
      return null;
    }

    public new ImageComboBoxItem this[int index]
    {
      get { return (ImageComboBoxItem)base[index]; }
    }
  }

  public class ListBoxItemCollection : ItemCollectionBase
  {
  }

  public class ImageListBoxItemCollection : ListBoxItemCollection
  {
    internal ImageListBoxControl Owner { get; set; }

    public int Add(ImageListBoxItem item)
    {
      item.Owner = Owner;
      return base.Add(item);
    }

    /// <summary>Adds an item standing for the value, shown with the image at imageIndex.</summary>
    public int Add(object value, int imageIndex)
    {
      return Add(new ImageListBoxItem(value, imageIndex));
    }

    public void Insert(int index, ImageListBoxItem item)
    {
      item.Owner = Owner;
      base.Insert(index, item);
    }

    public new ImageListBoxItem this[int index]
    {
      get { return (ImageListBoxItem)base[index]; }
    }
  }

  /// <summary>An item of a checked list box changed its check state to State.</summary>
  public class ItemCheckEventArgs : EventArgs
  {
    public ItemCheckEventArgs(int index, System.Windows.Forms.CheckState state)
    {
      Index = index;
      State = state;
    }

    public int Index { get; private set; }

    public System.Windows.Forms.CheckState State { get; private set; }
  }

  public delegate void ItemCheckEventHandler(object sender, ItemCheckEventArgs e);

  public class CheckedListBoxItemCollection : ListBoxItemCollection
  {
    public CheckedListBoxItem Add(object value, bool isChecked)
    {
      CheckedListBoxItem item = new CheckedListBoxItem(value, isChecked);
      base.Add(item);
      return item;
    }

    public new CheckedListBoxItem this[int index]
    {
      get { return (CheckedListBoxItem)base[index]; }
    }
  }
}
