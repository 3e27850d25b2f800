/*
 * Holds an optional getter that returns named groups of objects, and when it is set, fills the
 * combo box with each group's header followed by its members. Otherwise loading falls back to the
 * base repository item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Devart.Shell;
using Devart.Shell.Controls;
using DevExpress.XtraEditors.Registrator;

namespace Devart.SytaTor.Controls
{
  public class RepositoryItemComboBoxGroupEdit : RepositoryItemRefreshableComboBoxWithActiveItem
  {
    [DefaultValue(null)]
    public Func<bool, Dictionary<string, ICollection>> GroupedObjectsGetter { get; set; }

    protected override bool InitializeObjectsInternal()
    {
      if (GroupedObjectsGetter != null)
      {
        return InitializeObjectGroups(GroupedObjectsGetter);
      }

      return base.InitializeObjectsInternal();
    }

    protected override EditorClassInfo EditorClassInfo
    {
      get { return ComboBoxGroupEdit.GroupComboBoxClassInfo; }
    }

    /// <summary>
    /// Passes ForceRefresh to the getter and skips groups with no members, so no header appears
    /// without items under it. An exception is reported through ServiceManager and yields false.
    /// ForceRefresh, Initialized and EndInit are still applied in both cases.
    /// </summary>
    protected bool InitializeObjectGroups(Func<bool, Dictionary<string, ICollection>> groupedObjectsGetter)
    {
      Clear();
      BeginInit();
      try
      {
        foreach (KeyValuePair<string, ICollection> groupedObject in groupedObjectsGetter.Invoke(ForceRefresh))
        {
          if (groupedObject.Value.Count > 0)
          {
            Items.Add(new ComboBoxGroupItem(groupedObject.Key));
            Items.AddRange(groupedObject.Value);
          }
        }
        // Runs after all groups are added so the current text can be matched against the full item
        // list.
        SelectItemByText();
      }
      catch (Exception e)
      {
        ServiceManager.HandleException(this, e);
        return false;
      }
      finally
      {
        ForceRefresh = false;
        Initialized = true;
        EndInit();
      }
      return true;
    }
  }
}
