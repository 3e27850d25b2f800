using System;
using System.Collections;
using System.ComponentModel;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// An image combo box whose edit value is the item chosen last (the connection lists, the category selector). Its
  /// list ends with an active item (Properties.ActiveItem: "Refresh...", "Manage connections..."): choosing it does not
  /// change the value but runs the box's action (OnActiveItemPressed, ActiveItemPressed) with the value it keeps.
  /// </summary>
  public class ComboBoxWithActiveItem : ImageComboBoxEdit
  {
    public new RepositoryItemImageComboBoxWithActiveItem Properties
    {
      get { return (RepositoryItemImageComboBoxWithActiveItem)base.Properties; }
    }

    protected override RepositoryItem CreateRepositoryItem()
    {
      return new RepositoryItemImageComboBoxWithActiveItem();
    }

    /// <summary>Raised when the active item was chosen.</summary>
    public event EventHandler<ActiveItemPressedEventArgs> ActiveItemPressed;

    private int editValueChangedLock;

    /// <summary>Raised before the list is filled (Properties.Initialize).</summary>
    public event CancelEventHandler Initialize
    {
      add { Properties.Initialize += value; }
      remove { Properties.Initialize -= value; }
    }

    public Func<bool, ICollection> ObjectsGetter
    {
      get { return Properties.ObjectsGetter; }
      set { Properties.ObjectsGetter = value; }
    }

    public bool ForceRefresh
    {
      get { return Properties.ForceRefresh; }
      set { Properties.ForceRefresh = value; }
    }

    public bool CanBeEmpty
    {
      get { return Properties.CanBeEmpty; }
      set { Properties.CanBeEmpty = value; }
    }

    /// <summary>Choosing the active item empties the list and the value, so the next popup fills the list again.</summary>
    public bool ClearOnActiveItem { get; set; }

    public bool Initialized
    {
      get { return Properties.Initialized; }
      set { Properties.Initialized = value; }
    }

    /// <summary>Empties the list and the value; the next popup fills the list again.</summary>
    public void Clear()
    {
      Properties.Clear();
      EditValue = null;
    }

    /// <summary>Chooses a value, filling the list first if it was not.</summary>
    public void SetValue(object value)
    {
      Properties.SetValue(value);
    }

    /// <summary>Holds EditValueChanged back until the matching UnLockEditValueChanged.</summary>
    protected void LockEditValueChanged()
    {
      editValueChangedLock++;
    }

    protected void UnLockEditValueChanged()
    {
      editValueChangedLock--;
    }

    protected override void OnEditValueChanged()
    {
      if (editValueChangedLock == 0)
        base.OnEditValueChanged();
    }

    protected override void OnPopupShowing()
    {
      if (!Properties.Initialized && !Properties.InitializeObjects())
      {
        BeginInvokeOrRun(ClosePopup);
        return;
      }
      Properties.EnsureActiveItem();
      base.OnPopupShowing();
    }

    protected override void OnEditValueChanging(ChangingEventArgs e)
    {
      if (Properties.IsActiveItem(e.NewValue))
      {
        e.Cancel = true;
        object oldValue = e.OldValue is ImageComboBoxItem ? ((ImageComboBoxItem)e.OldValue).Value : e.OldValue;
        BeginInvokeOrRun(() => OnActiveItemPressed(oldValue));
        return;
      }
      base.OnEditValueChanging(e);
    }

    /// <summary>Runs the active item's action; the box's value stays oldValue.</summary>
    protected virtual void OnActiveItemPressed(object oldValue)
    {
      if (ClearOnActiveItem)
        Clear();
      EventHandler<ActiveItemPressedEventArgs> handler = ActiveItemPressed;
      if (handler != null)
        handler(this, new ActiveItemPressedEventArgs(oldValue));
    }

    private void BeginInvokeOrRun(Action action)
    {
      // The action may rebuild the list, which the list's own selection change must not see half done.
      if (IsHandleCreated)
        BeginInvoke(action);
      else
        action();
    }
  }
}
