/*
 * Shows a wizard page where the user ticks database objects in a tree (ocSelect) built from a
 * hierarchy the wizard supplies, with an optional box that switches between the default schema
 * view and all objects. Loading with reload drops any previous hierarchy, fetches a new one, binds
 * it to the tree and subscribes to its refresh events. Refresh start and tree Lock raise the
 * shared counter disableControls, which disables the box and Cancel; refresh end, async error and
 * tree Unlock lower it. When the hierarchy finishes refreshing, OnHierarchyRefreshed ticks the
 * wizard's initial object or restores the stored tree. SaveState writes the schema type and the
 * flattened selection back to the wizard.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Devart.Shell.Wizards;
using Devart.Shell;
using Devart.SytaTor;
using DevExpress.XtraEditors;

namespace Devart.SytaTor.Wizards
{
  public partial class ObjectSelectPage : Devart.Shell.Wizards.WizardPage
  {
    #region Variables
    /// <summary>
    /// Holds the tree and the current selection; its Lock and Unlock events drive ocLocked and the
    /// shared suspension counter.
    /// </summary>
    protected ObjectSelectControl ocSelect;
    private CheckEdit chkShowAll;
    private IDataConnectionHierarchy hierarchy;
    private bool ocLocked;
    private object initialObject;
    /// <summary>
    /// Set while OnHierarchyRefreshed runs, so a nested call returns at once; it also makes the
    /// page count as running.
    /// </summary>
    private bool expanding;
    private bool allowShowAll;
    /// <summary>
    /// True from a reload until the tree is first bound, so the show-all handler binds the tree
    /// instead of clearing and refreshing it.
    /// </summary>
    private bool newHierarchy;
    /// <summary>
    /// Stored tree state from a user toggle of the box, restored after the next refresh; after the
    /// first refresh it holds the connected database.
    /// </summary>
    private string oldPath = String.Empty;
    protected bool hierarchyRefreshed;
    protected bool modified;
    /// <summary>
    /// True when the wizard's schema type is OtherSchema; the box is then kept checked and disabled
    /// after resuming.
    /// </summary>
    private bool forceShowAll;
    /// <summary>
    /// Asks the next refresh to restore the stored tree; set by the show-all handler and cleared
    /// once used.
    /// </summary>
    private bool forceRestore;
    /// <summary>
    /// ResumeControls only counts down while this is true; SaveState clears it, so late events
    /// after leaving the page change nothing.
    /// </summary>
    private bool loaded;
    private EventHandler refreshedHandler;
    private EventHandler<NodeEventArgs> refreshStartedHandler;
    private EventHandler<HierarchyAsyncErrorEventArgs> asyncErrorHandler;
    private EventHandler showAllChangedHandler;
    /// <summary>
    /// Nesting count of suspensions; controls are disabled on the step from 0 to 1 and enabled
    /// again on the step back to 0.
    /// </summary>
    private int disableControls;
    private Container components;
    #endregion

    public ObjectSelectPage(IWizard wizard)
      : base(wizard)
    {
      InitializeComponent();
      InitializeStrings();

      // Refresh handlers are built only when a wizard is given, and show-all support is read from
      // the wizard properties.
      if (wizard != null)
      {
        refreshStartedHandler = new EventHandler<NodeEventArgs>(hierarchy_RefreshStarted);
        refreshedHandler = new EventHandler(hierarchy_Refreshed);
        asyncErrorHandler = new EventHandler<HierarchyAsyncErrorEventArgs>(hierarchy_AsyncError);

        if (Wizard.IsPropertySupported("AllowShowAll") && (bool)Wizard.GetProperty("AllowShowAll"))
        {
          allowShowAll = true;
          showAllChangedHandler = new EventHandler(chkShowAll_CheckedChanged);
          chkShowAll.CheckedChanged += showAllChangedHandler;

          if (Wizard.IsPropertySupported("WizardPropertyShowAllText"))
            chkShowAll.Text = (string)Wizard.GetProperty("WizardPropertyShowAllText");
        }
        else
        {
          // Without show-all the box is hidden and disabled.
          ocSelect.UseFullName = false;
          chkShowAll.Visible = chkShowAll.Enabled = false;

          SuspendLayout();
          // The tree starts at y=8, so 8 + 252 = 260 reaches the bottom of the hidden box (244 +
          // 16), taking over its space.
          ocSelect.Height = 252;
          ResumeLayout(false);
        }
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        ocSelect.Lock -= ocSelect_Lock;
        ocSelect.Unlock -= ocSelect_Unlock;
      }
      // Stops any running refresh before the hierarchy is unsubscribed and disposed.
      HierarchyStopRefresh();

      if (hierarchy != null)
        DeleteHierarchy();

      if (disposing && components != null)
        components.Dispose();

      base.Dispose(disposing);
    }

    #region Properties
    public Hashtable SelectedObjects
    {
      get
      {
        return ocSelect.SelectedObjects;
      }
    }

    public bool HasSelectedObjects
    {
      get
      {
        return ocSelect.SelectedObjectsCount > 0;
      }
    }

    public bool Modified
    {
      get
      {
        return modified;
      }
    }

    protected override bool CanContinue
    {
      get
      {
        return !IsRunning && HasSelectedObjects;
      }
    }

    internal IDataConnectionHierarchy Hierarchy
    {
      get
      {
        return hierarchy;
      }
    }

    private bool IsRunning
    {
      get
      {
        // Needs a non-null hierarchy, so it is only valid after LoadStateInternal has created one.
        return ocLocked || expanding || hierarchy.IsRefreshing;
      }
    }

    private SchemaType SchemaType
    {
      get
      {
        // Unchecked box gives Default; checked gives Cache if the wizard holds Cache, else Server,
        // so OtherSchema is saved as Server.
        var schType = (SchemaType)Wizard.GetProperty("SchemaType");
        if (!chkShowAll.Checked)
          return SchemaType.Default;
        if (schType == SchemaType.Cache)
          return SchemaType.Cache;
        return SchemaType.Server;
      }
    }
    #endregion

    #region IWizardPage Members
    public override void SaveState()
    {
      base.SaveState();
      loaded = false;
      HierarchyStopRefresh();

      // SchemaType
      if (Wizard.IsPropertySupported("SchemaType"))
        Wizard.SetProperty("SchemaType", SchemaType);

      // SelectedObjects
      if (Wizard.IsPropertySupported("SelectedObjects"))
      {
        // SelectedObjects maps to SortedLists of nodes; both levels are flattened into one list of
        // the nodes' database objects.
        List<IDbObject> selObjects = new List<IDbObject>();
        foreach (DictionaryEntry de in this.SelectedObjects)
          foreach (DictionaryEntry d in (SortedList)de.Value)
            selObjects.Add((IDbObject)((INode)d.Value).NodeObject);

        Wizard.SetProperty("SelectedObjects", selObjects);
      }
    }

    protected override void LoadStateInternal(bool reload)
    {
      base.LoadStateInternal(reload);
      modified = false;
      loaded = true;

      if (reload)
      {
        // An initial object already held is kept across reloads until a refresh consumes it.
        if (this.initialObject == null && Wizard.IsPropertySupported("InitialObject"))
          this.initialObject = Wizard.GetProperty("InitialObject");
        hierarchyRefreshed = false;
        bool suspended = false;

        try
        {
          if (hierarchy != null)
            DeleteHierarchy();

          hierarchy = (IDataConnectionHierarchy)GetNewHierarchy();
          newHierarchy = true;

          // Suspends before CheckShowAll binds the tree; the matching resume comes from the
          // Refreshed or AsyncError handler.
          SuspendControls();
          suspended = true;
          CheckShowAll();

          hierarchy.RefreshStarted += this.refreshStartedHandler;
          hierarchy.Refreshed += this.refreshedHandler;
          hierarchy.AsyncError += this.asyncErrorHandler;
        }
        catch (Exception e)
        {
          // On failure the page asks to be rebuilt next time and undoes its own suspension, so the
          // counter stays balanced.
          NextTimeReload();
          ServiceManager.HandleException(this, e);
          if (suspended)
            ResumeControls();
        }
      }
      else
        UpdateButtons();
    }
    #endregion

    protected override void UpdateButtons()
    {
      base.UpdateButtons();
      Wizard.SetButtonsState(WizardButtons.Back, !IsRunning);
      Wizard.SetButtonsState(WizardButtons.Next, CanContinue);
    }

    protected virtual object GetNewHierarchy()
    {
      return Wizard.GetProperty("StructureHierarchy");
    }

    #region Hierarchy Events
    protected virtual void OnHierarchyRefreshed()
    {
      // Guards against re-entry, e.g. when checking a node raises events that lead back here.
      if (expanding) return;
      expanding = true;

      try
      {
        if (!hierarchyRefreshed)
        {
          if (this.initialObject != null)
          {
            ocSelect.BeginUpdate();

            try
            {
              ocSelect.CheckNode(initialObject);
            }
            finally
            {
              // If the page was disposed while checking the node, EndUpdate is skipped and the
              // operation is cancelled.
              if (IsDisposed)
                throw new OperationCanceledException();

              ocSelect.EndUpdate();
            }
            // The initial object is used once and cleared here and in the wizard, so later reloads
            // do not tick it again.
            this.initialObject = null;

            if (Wizard.IsPropertySupported("InitialObject"))
              Wizard.SetProperty("InitialObject", null);
          }
          else if (allowShowAll && forceRestore)
          {
            forceRestore = false;
            this.ocSelect.RestoreTree(hierarchy.ConnectionSupport.Database, false);
          }
          oldPath = hierarchy.ConnectionSupport.Database;
          hierarchyRefreshed = true;
        }
        else
        {
          if (forceRestore)
          {
            forceRestore = false;
            // After a box toggle the stored tree is restored, with oldPath only when all objects
            // are shown; the path is then cleared.
            this.ocSelect.RestoreTree(chkShowAll.Checked ? oldPath : String.Empty, false);
          }
          oldPath = String.Empty;
        }
      }
      finally
      {
        expanding = false;
      }
      UpdateButtons();
    }
    #endregion

    #region Utils
    private static string GetOwner(IDbObject dbObject)
    {
      string type = dbObject.ObjectType;
      if (type == "Database" || type == "Schema") return dbObject.Name;
      if (type == "User" || type == "DatabaseRole" || type == "Profile") return null;
      return dbObject.Owner;
    }

    /// <summary>
    /// Sets the show-all box for a new hierarchy from the wizard's schema type and binds the
    /// hierarchy to the tree through the box's handler. An initial object outside the connected
    /// database (OtherSchema) is found only among all objects, so the box is checked and held.
    /// Without the box the tree is bound as it is.
    /// </summary>
    private void CheckShowAll()
    {
      if (!allowShowAll)
      {
        ocSelect.InitializeTree(hierarchy);
        newHierarchy = false;
        return;
      }
      SchemaType schType = (SchemaType)Wizard.GetProperty("SchemaType");
      forceShowAll = schType == SchemaType.OtherSchema;
      // The handler is detached so setting Checked does not fire it, then called directly with
      // null event args to mark a programmatic call.
      chkShowAll.CheckedChanged -= showAllChangedHandler;
      chkShowAll.Checked = forceShowAll || schType == SchemaType.Server || schType == SchemaType.Cache;
      chkShowAll.CheckedChanged += showAllChangedHandler;
      chkShowAll_CheckedChanged(chkShowAll, null);
    }

    private void SuspendControls()
    {
      if (disableControls == 0)
      {
        if (allowShowAll)
          chkShowAll.Enabled = false;
        Wizard.SetButtonsState(WizardButtons.Cancel, false);
      }
      disableControls++;
    }

    private void HierarchyStopRefresh()
    {
      // Calls StopRefresh only while something is suspended.
      if (disableControls != 0)
      {
        ocSelect.StopRefresh(false);
      }
    }

    private void ResumeControls()
    {
      if (loaded)
      {
        // At zero the box is enabled again unless forceShowAll holds it, and the Back and Next
        // states are recomputed.
        disableControls--;
        if (disableControls == 0)
        {
          if (allowShowAll)
            chkShowAll.Enabled = !forceShowAll;
          UpdateButtons();
        }
      }
    }

    private void DeleteHierarchy()
    {
      hierarchy.RefreshStarted -= this.refreshStartedHandler;
      hierarchy.Refreshed -= this.refreshedHandler;
      hierarchy.AsyncError -= this.asyncErrorHandler;

      hierarchy.TryDispose();
      hierarchy = null;
    }
    #endregion

    #region Initialization
    private void InitializeComponent()
    {
      this.ocSelect = new ObjectSelectControl();
      this.chkShowAll = new CheckEdit();
      this.SuspendLayout();

      this.ocSelect.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.ocSelect.Location = new Point(8, 8);
      this.ocSelect.Name = "ocSelect";
      this.ocSelect.ShowHeader = false;
      this.ocSelect.Size = new Size(479, 228);
      this.ocSelect.TabIndex = 0;
      this.ocSelect.UseFullName = true;
      this.ocSelect.Lock += new EventHandler(this.ocSelect_Lock);
      this.ocSelect.Unlock += new EventHandler(this.ocSelect_Unlock);
      this.ocSelect.SelectedObjectsChanged += new EventHandler(this.ocSelect_SelectedObjectsChanged);

      this.chkShowAll.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      this.chkShowAll.Location = new Point(8, 244);
      this.chkShowAll.Name = "chkShowAll";
      this.chkShowAll.Size = new Size(206, 16);
      this.chkShowAll.TabIndex = 1;
      this.chkShowAll.Text = "Show &all objects";

      this.Controls.AddRange(new Control[] { this.ocSelect, this.chkShowAll });
      this.Name = "ObjectSelectPage";
      this.Size = new Size(495, 268);
      this.ResumeLayout(false);
    }

    private void InitializeStrings()
    {
      chkShowAll.Text = ProviderRes.ObjectSelectPage_chkShowAll_Text;
    }
    #endregion

    #region Events
    private void hcObjects_Unlock(object sender, EventArgs e)
    {
      OnHierarchyRefreshed();
    }

    private void hcObjects_Lock(object sender, EventArgs e)
    {
      SuspendControls();
    }

    private void chkShowAll_CheckedChanged(object sender, EventArgs e)
    {
      // Only a user toggle keeps the stored tree path; a programmatic call stores the tree but
      // leaves oldPath as it is.
      if (e != null)
        oldPath = ocSelect.StoreTree();
      else
        ocSelect.StoreTree();

      // While a refresh runs the toggle is undone without firing the handler again.
      if (hierarchy.IsRefreshing)
      {
        chkShowAll.CheckedChanged -= showAllChangedHandler;
        chkShowAll.Checked = !chkShowAll.Checked;
        chkShowAll.CheckedChanged += showAllChangedHandler;
      }
      else
      {
        ServiceManager.Wait.Start();

        try
        {
          hierarchy.SchemaType = SchemaType;
          if (newHierarchy)
          {
            ocSelect.InitializeTree(hierarchy);
            newHierarchy = false;
          }
          else
          {
            // On a bound tree the objects and hierarchy are cleared and a full refresh is started;
            // forceRestore makes the Refreshed handler restore the stored tree.
            ocSelect.ClearObjects();
            ocSelect.SelectFirstNode();
            hierarchy.ClearHierarchy();
            forceRestore = true;
            hierarchy.StartRefresh(null);
          }
        }
        catch (Exception)
        {
          // The page asks to be rebuilt next time and the exception goes on to the caller.
          NextTimeReload();
          throw;
        }
        finally
        {
          ServiceManager.Wait.Stop();
        }
      }
    }
    #endregion

    #region Events Handlers
    private void ocSelect_Lock(object sender, EventArgs e)
    {
      ocLocked = true;
      SuspendControls();
      UpdateButtons();
    }

    private void ocSelect_Unlock(object sender, EventArgs e)
    {
      ocLocked = false;
      ResumeControls();
      UpdateButtons();
    }

    private void hierarchy_RefreshStarted(object sender, NodeEventArgs e)
    {
      SuspendControls();
    }

    private void hierarchy_Refreshed(object sender, EventArgs e)
    {
      OnHierarchyRefreshed();
      ResumeControls();
    }

    private void hierarchy_AsyncError(object sender, HierarchyAsyncErrorEventArgs e)
    {
      ResumeControls();
    }

    private void ocSelect_SelectedObjectsChanged(object sender, EventArgs e)
    {
      // Modified is set when the selection becomes empty or the page can go on.
      if (ocSelect.SelectedObjectsCount == 0 || CanContinue)
        modified = true;

      // The wizard is only told of a change after loading and after the first refresh, so the
      // initial tick of InitialObject does not count.
      if (!IsLoading && hierarchyRefreshed)
        ((Wizard)Wizard).SetModified();

      // Buttons stay as set by the suspension while the counter is above zero.
      if (disableControls == 0)
        UpdateButtons();
    }
    #endregion
  }
}
