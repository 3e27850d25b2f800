/*
 * Lets the user choose what to back up: structure, data, and which objects from a tree built on a
 * connection hierarchy supplied by the wizard. On a reload the page drops any previous hierarchy,
 * takes a new one, loads it into the tree and subscribes to its refresh events. A counter of
 * running refreshes keeps Back/Next disabled while the tree loads or updates. The first completed
 * refresh restores the saved selection, or checks every node when everything was chosen before.
 * SaveState writes the checkbox choices and a copy of the selection back to the wizard.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.Wizards;
using Devart.Shell.Interfaces;
using Devart.SytaTor.DbObjects;

namespace Devart.SytaTor.Wizards
{
  /// <summary>
  /// Represents the wizard page that is used to select objects to backup (structure and/or data).
  /// </summary>
	public class BackupObjectsPage : WizardPage
	{
    private Label lbChoose;
    private CheckBox chkStructure;
    private CheckBox chkData;
    private CheckBox chkAllObjects;
    private ObjectSelectHierarchyControl objectSelectControl;
    private SchemaExportWizard FWizard;

    private IDataConnectionHierarchy hierarchy;
    private bool checkChanging;
    private bool hierarchyRefreshing;
    private bool restoreSelection;
    private bool hierarchyRefreshed;
    /// <summary>
    /// Handlers are kept in fields so the same delegate instances can be detached in Dispose and
    /// LoadStateInternal.
    /// </summary>
    private EventHandler<NodeEventArgs> StructureHierarchyRefreshStarted;
    private EventHandler StructureHierarchyRefreshed;
    private EventHandler<HierarchyAsyncErrorEventArgs> StructureHierarchyAsyncError;
    /// <summary>
    /// Count of hierarchy refreshes in progress; buttons are updated only when it moves from 0 to 1
    /// or from 1 back to 0.
    /// </summary>
    private int refreshCounter;

    public BackupObjectsPage(IWizard wizard)
      : base(wizard)
    {
      InitializeComponent();
      InitializeResources();
      
      FWizard = (SchemaExportWizard)wizard;
      StructureHierarchyRefreshStarted = StructureHierarchy_RefreshStarted;
      StructureHierarchyRefreshed = StructureHierarchy_Refreshed;
      StructureHierarchyAsyncError = StructureHierarchy_AsyncError;
    }

    protected override void Dispose(bool disposing) 
    {
      // Resets the counter and stops the tree's refresh before the hierarchy's handlers are
      // detached.
      StopRefresh();

      if (hierarchy != null)
      {
        hierarchy.RefreshStarted -= StructureHierarchyRefreshStarted;
        hierarchy.Refreshed -= StructureHierarchyRefreshed;
        hierarchy.AsyncError -= StructureHierarchyAsyncError;
        
        hierarchy.TryDispose();
        hierarchy = null;
      }
      
      base.Dispose(disposing);
    }

    private bool IsRunning
    {
      get
      {
        // Navigation is blocked while the tree reports a check change, while a saved selection is
        // being applied, or while the hierarchy refreshes.
        return checkChanging || hierarchyRefreshing || hierarchy.IsRefreshing;
      }
    }

    public override void SaveState()
    {
      base.SaveState();

      FWizard.ExportStructure = chkStructure.Checked;
      FWizard.ExportData = chkData.Checked;
      // A partial (Indeterminate) selection is not treated as exporting everything.
      FWizard.ExportAll = chkAllObjects.CheckState == CheckState.Checked;

      // While this is false, StopRefresh(bool) no longer decrements, so events arriving after
      // leaving the page do not change the counter.
      hierarchyRefreshed = false;
      StopRefresh();

      if (Wizard.IsPropertySupported("SelectedObjects"))
      {
        // save selected objects
        Dictionary<string, IList<string>> selected = new Dictionary<string, IList<string>>();
        foreach (string key in objectSelectControl.SelectedObjects.Keys)
        {
          // Each list is copied, so the saved selection keeps no reference to the control's lists.
          selected[key] = new List<string>(objectSelectControl.SelectedObjects[key]);
        }

        Wizard.SetProperty("SelectedObjects", selected);
      }
    }
    
    protected override void LoadStateInternal(bool reload)
    {
      base.LoadStateInternal(reload);

      // Set before a refresh starts so that the Refreshed and AsyncError handlers can decrement
      // the counter.
      hierarchyRefreshed = true;

      // Without a reload, the current tree is kept and only the button state is refreshed.
      if (!reload)
      {
        UpdateButtons();
        return;
      }

      chkStructure.Checked = FWizard.ExportStructure;
      chkData.Checked = FWizard.ExportData;

      // Makes the next completed refresh apply the saved selection again.
      restoreSelection = false;

      try
      {
        if (hierarchy != null)
        {
          hierarchy.RefreshStarted -= StructureHierarchyRefreshStarted;
          hierarchy.Refreshed -= StructureHierarchyRefreshed;
          hierarchy.AsyncError -= StructureHierarchyAsyncError;

          hierarchy.TryDispose();
          hierarchy = null;
        }

        hierarchy = (IDataConnectionHierarchy)Wizard.GetProperty("StructureHierarchy");

        // Raises the counter from 0 to 1 and disables the buttons; the matching decrement comes
        // from Refreshed or AsyncError, which are attached after InitializeTree.
        StartRefresh();

        objectSelectControl.InitializeTree(hierarchy);

        hierarchy.RefreshStarted += StructureHierarchyRefreshStarted;
        hierarchy.Refreshed += StructureHierarchyRefreshed;
        hierarchy.AsyncError += StructureHierarchyAsyncError;

      }
      catch (Exception ex)
      {
        // On failure the page reloads next time, reports the error and undoes the increment made
        // by StartRefresh.
        NextTimeReload();
        ServiceManager.HandleException(this, ex);
        StopRefresh(false);
      }
    }

    protected virtual void OnHierarchyRefreshed()
    {
      // Guards against re-entry while a selection is being applied.
      if (hierarchyRefreshing)
        return;

      hierarchyRefreshing = true;

      try
      {
        if (!restoreSelection)
        {
          IDictionary<string, IList<string>> selected = (IDictionary<string, IList<string>>)Wizard.GetProperty("SelectedObjects");

          // A saved selection takes precedence; with none, ExportAll checks every node. Either way
          // this runs once per reload.
          if (selected.Count > 0)
          {
            objectSelectControl.CheckNodes(selected);
          }
          else if (FWizard.ExportAll)
          {
            objectSelectControl.CheckAllNodes();
          }

          restoreSelection = true;
        }
      }
      finally
      {
        hierarchyRefreshing = false;
      }

      UpdateButtons();
    }

    protected override void UpdateButtons() 
    {
      FWizard.SetButtonsState(WizardButtons.BackNext, !IsRunning);
    }

    private void StartRefresh()
    {
      // Example: the first start moves the counter from 0 to 1 and disables navigation; a second
      // start only raises it to 2.
      if (refreshCounter == 0)
      {
        UpdateButtons();
      }

      refreshCounter++;
    }

    private void StopRefresh()
    {    
      // Unlike the overload, this clears the counter in one step and also stops the tree's
      // refresh.
      if (refreshCounter != 0)
      {
        this.objectSelectControl.StopRefresh(false);
        refreshCounter = 0;
      }
    }

    private void StopRefresh(bool showLoading)
    {
      // Example: with two refreshes running, the first end moves the counter to 1 with no button
      // change; the second reaches 0 and re-enables navigation.
      if (hierarchyRefreshed && refreshCounter > 0)
      {
        refreshCounter--;

        if (refreshCounter == 0)
        {
          UpdateButtons();
        }
      }
    }
    
    #region Component Designer generated code

    private void InitializeComponent()
    {
      chkAllObjects = new CheckBox();
      this.lbChoose = new System.Windows.Forms.Label();
      this.chkStructure = new System.Windows.Forms.CheckBox();
      this.chkData = new System.Windows.Forms.CheckBox();
      this.objectSelectControl = new Devart.SytaTor.ObjectSelectHierarchyControl();
      this.SuspendLayout();
      // 
      // lbChoose
      // 
      this.lbChoose.AutoSize = true;
      this.lbChoose.FlatStyle = FlatStyle.System;
      this.lbChoose.Location = new System.Drawing.Point(20, 16);
      this.lbChoose.Name = "lbChoose";
      this.lbChoose.Size = new System.Drawing.Size(216, 23);
      this.lbChoose.TabIndex = 0;
      this.lbChoose.Text = "What do you want to backup?";
      // 
      // chkStructure
      // 
      this.chkStructure.Name = "chkStructure";
      this.chkStructure.Location = new System.Drawing.Point(50, 40);
      this.chkStructure.AutoSize = true;
      this.chkStructure.Text = "S&tructure";
      this.chkStructure.FlatStyle = FlatStyle.System;
      this.chkStructure.TabIndex = 1;
      // 
      // chkData
      // 
      this.chkData.Name = "chkData";
      this.chkData.Location = new System.Drawing.Point(50, 65);
      this.chkData.AutoSize = true;
      this.chkData.Text = "&Data";
      this.chkData.FlatStyle = FlatStyle.System;
      this.chkData.TabIndex = 2;
      // 
      // chkAllObjects
      // 
      this.chkAllObjects.FlatStyle = FlatStyle.System;
      this.chkAllObjects.Location = new System.Drawing.Point(40, 100);
      this.chkAllObjects.Name = "chkAllObjects";
      this.chkAllObjects.Size = new System.Drawing.Size(232, 24);
      this.chkAllObjects.TabIndex = 3;
      this.chkAllObjects.CheckedChanged += new EventHandler(chkAllObjects_CheckedChanged);
      this.chkAllObjects.Text = "&Include all objects";

      // 
      // objectSelectControl
      // 
      this.objectSelectControl.Name = "objectSelectControl";
      this.objectSelectControl.Location = new System.Drawing.Point(20, 130);
      this.objectSelectControl.Size = new System.Drawing.Size(450, 130);
      this.objectSelectControl.TabIndex = 4;
      this.objectSelectControl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.objectSelectControl.GetObjectNameFunc = o => o.Name;
      this.objectSelectControl.Lock += new EventHandler(ObjectSelectControl_Lock);
      this.objectSelectControl.Unlock += new EventHandler(objectSelectControl_Unlock);
      this.objectSelectControl.SelectedObjectsChanged += new System.EventHandler(this.objectSelectControl_SelectedObjectsChanged);

      // 
      // ExportObjectsPage
      // 
      this.Name = "ExportObjectsPage";
      this.Controls.Add(this.chkAllObjects);
      this.Controls.Add(this.chkStructure);
      this.Controls.Add(this.chkData);
      this.Controls.Add(this.lbChoose);
      this.Controls.Add(this.objectSelectControl);
      this.Size = new System.Drawing.Size(488, 344);
      this.ResumeLayout();
    }

    private void InitializeResources()
    {
      // Localized texts replace the designer texts set just above.
      lbChoose.Text = ProviderRes.BackupObjectsPage_lbChoose_Text;
      chkStructure.Text = ProviderRes.BackupObjectsPage_chkStructure_Text;
      chkData.Text = ProviderRes.BackupObjectsPage_chkData_Text;
      chkAllObjects.Text = ProviderRes.BackupObjectsPage_chkAllObjects_Text;
    }

    #endregion

    #region Event Handlers

    void ObjectSelectControl_Lock(object sender, EventArgs e)
    {
      // Lock and Unlock bracket the tree's own check changes; the flag stops
      // chkAllObjects_CheckedChanged from pushing them back into the tree.
      checkChanging = true;
    }

    void objectSelectControl_Unlock(object sender, EventArgs e)
    {
      try
      {
        // Mirrors the tree: all objects checked gives Checked, some gives Indeterminate, none
        // gives Unchecked.
        if (objectSelectControl.AllObjectsSelected)
        {
          chkAllObjects.CheckState = CheckState.Checked;
        }
        else if (objectSelectControl.HasSelectedObjects)
        {
          chkAllObjects.CheckState = CheckState.Indeterminate;
        }
        else
        {
          chkAllObjects.CheckState = CheckState.Unchecked;
        }
      }
      finally
      {
        checkChanging = false;
      }

      UpdateButtons();
    }


    void StructureHierarchy_RefreshStarted(object sender, NodeEventArgs e)
    {
      StartRefresh();
    }

    void StructureHierarchy_Refreshed(object sender, EventArgs e)
    {
      OnHierarchyRefreshed();
      // The selection is restored before the counter is decremented, so the buttons are updated
      // with the final selection.
      StopRefresh(false);
    }

    void StructureHierarchy_AsyncError(object sender, HierarchyAsyncErrorEventArgs e)
    {
      // An error ends the refresh just like success, but restores no selection.
      StopRefresh(false);
    }



    private void objectSelectControl_SelectedObjectsChanged(object sender, System.EventArgs e)
    {
      // During a refresh this is skipped, because the buttons are updated when the counter returns
      // to 0.
      if (refreshCounter == 0)
      {
        UpdateButtons();
      }
    }

    private void chkAllObjects_CheckedChanged(object sender, EventArgs e)
    {
      // Reacts only to user clicks, not to changes made while the page loads or by the Unlock
      // handler.
      if (false == IsLoading && checkChanging == false)
      {
        if (chkAllObjects.Checked)
        {
          objectSelectControl.CheckAllNodes();
        }
        else
        {
          objectSelectControl.UncheckAllNodes();
        }

        UpdateButtons();
      }
    }

    #endregion
	}
}
