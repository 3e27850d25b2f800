using System;
using System.Collections;
using System.ComponentModel;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// The settings of a combo box with an active item: the active item (a text or value shown last in the list) that,
  /// chosen, runs the box's action instead of becoming its value; the list, filled once (InitializeObjects) before a
  /// value is set, of items made from the listed objects (CreateComboBoxItem); the chosen object (SelectedItem).
  /// </summary>
  public class RepositoryItemImageComboBoxWithActiveItem : RepositoryItemImageComboBox
  {
    private object activeItem;
    private bool isActive = true;
    private object selectedItem;

    /// <summary>Whether the active item is listed and runs its action.</summary>
    public virtual bool IsActive
    {
      get { return isActive; }
      set
      {
        isActive = value;
        if (value)
          EnsureActiveItem();
        else
          RemoveActiveItem();
      }
    }

    /// <summary>Whether the list was filled (set false, the next popup fills it again).</summary>
    public bool Initialized { get; set; }

    /// <summary>The object chosen in the box (the value of its item).</summary>
    public object SelectedItem
    {
      get
      {
        object value = OwnerEdit != null ? OwnerEdit.EditValue : selectedItem;
        ImageComboBoxItem item = value as ImageComboBoxItem;
        return item != null ? item.Value : value;
      }
      set
      {
        selectedItem = value;
        if (OwnerEdit != null)
          OwnerEdit.EditValue = value;
      }
    }

    /// <summary>Raised before the list is filled; a handler that fills it itself (or waits for it) cancels.</summary>
    public event CancelEventHandler Initialize;

    /// <summary>Lists the objects (the argument: whether to read them anew instead of from a cache).</summary>
    public Func<bool, ICollection> ObjectsGetter { get; set; }

    /// <summary>Whether a listed object matches a text typed or set in the box (the owner's rule, e.g. ignoring case).</summary>
    public Func<object, string, bool> ItemsComparer { get; set; }

    /// <summary>Whether the next fill reads the objects anew; reset after each fill.</summary>
    public bool ForceRefresh { get; set; }

    /// <summary>Whether the box may stay empty once filled; otherwise it takes the first object.</summary>
    public bool CanBeEmpty { get; set; } = true;

    /// <summary>Fills the list: a handler of Initialize may cancel, else ObjectsGetter lists the objects;
    /// without one the base lists what Items holds; the active item comes last.</summary>
    public virtual bool InitializeObjects()
    {
      CancelEventArgs e = new CancelEventArgs();
      if (Initialize != null)
        Initialize(this, e);
      if (e.Cancel)
        return false;
      if (ObjectsGetter != null)
        return InitializeObjects(ObjectsGetter);
      Initialized = true;
      EnsureActiveItem();
      return true;
    }

    /// <summary>Fills the list with the objects that getter lists (given ForceRefresh), keeping the chosen object.</summary>
    public bool InitializeObjects(Func<bool, ICollection> getter)
    {
      object selected = SelectedItem;
      BeginUpdate();
      try
      {
        Items.Clear();
        foreach (object item in getter(ForceRefresh))
          Items.Add(CreateComboBoxItem(item));
        Initialized = true;
        EnsureActiveItem();
      }
      finally
      {
        ForceRefresh = false;
        EndUpdate();
      }
      if (selected != null && Items.GetItem(selected) != null)
        SelectedItem = selected;
      else if (!CanBeEmpty && Items.Count > (activeItem != null && IsActive ? 1 : 0))
        SelectedItem = ((ImageComboBoxItem)Items[0]).Value;
      return true;
    }

    /// <summary>Shows the items' texts anew in the box (after an item's description changed).</summary>
    public void RefreshText()
    {
      OnPropertiesChanged();
    }

    /// <summary>Empties the list and the choice; the next popup or SetValue fills it again.</summary>
    public virtual void Clear()
    {
      Items.Clear();
      Initialized = false;
      selectedItem = null;
      EnsureActiveItem();
    }

    /// <summary>Chooses a value, filling the list first if it was not; no value needs no list (the database box of a
    /// new connection does not go to a server that is not chosen yet).</summary>
    public virtual void SetValue(object value)
    {
      if (!Initialized && value != null && !"".Equals(value))
        InitializeObjects();
      SelectedItem = value;
    }

    /// <summary>The list item for an object: an item stays itself, any other object is shown by its text.</summary>
    protected virtual object CreateComboBoxItem(object item)
    {
      return item as ImageComboBoxItem ?? new ImageComboBoxItem(System.Convert.ToString(item), item);
    }

    private void RemoveActiveItem()
    {
      ImageComboBoxItem old = activeItem == null ? null : Items.GetItem(activeItem);
      if (old != null)
        Items.Remove(old);
    }

    public object ActiveItem
    {
      get { return activeItem; }
      set
      {
        RemoveActiveItem();
        activeItem = value;
        EnsureActiveItem();
      }
    }

    /// <summary>Puts the active item at the end of the list when a refill of the list dropped it.</summary>
    public void EnsureActiveItem()
    {
      if (activeItem == null || !IsActive)
        return;
      ImageComboBoxItem item = Items.GetItem(activeItem);
      if (item != null && Items.IndexOf(item) == Items.Count - 1)
        return;
      if (item != null)
        Items.Remove(item);
      Items.Add(new ImageComboBoxItem(activeItem.ToString(), activeItem));
    }

    /// <summary>Whether a value chosen from the list (the item or its value) is the active item.</summary>
    public bool IsActiveItem(object value)
    {
      if (activeItem == null || value == null || !IsActive)
        return false;
      ImageComboBoxItem item = value as ImageComboBoxItem;
      return Equals(item != null ? item.Value : value, activeItem);
    }

    public override BaseEdit CreateEditor()
    {
      return new ImageComboBoxWithActiveItem();
    }
  }
}
