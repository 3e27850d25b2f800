/*
 * A wizard page where the user chooses whether to export structure and data and which database
 * objects to include, using a tree control built from the connection hierarchy that the wizard
 * supplies as "StructureHierarchy". LoadStateInternal disposes any earlier hierarchy, builds the
 * tree from the new one and subscribes to its refresh, completion and async-error events. A
 * counter rises when a refresh starts and falls when it completes or fails, and the wizard buttons
 * are re-evaluated when that counter moves between zero and nonzero, after selection changes and
 * after refresh handling. When the first refresh completes, the saved selection is reapplied to
 * the tree, or every node is checked if ExportAll is set. SaveState writes the checkbox values and
 * a copy of the chosen objects back to the wizard.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Devart.Shell;
using Devart.Shell.Wizards;
using Devart.Shell.Utils;
using Devart.SytaTor.DbObjects;

namespace Devart.SytaTor.Wizards
{
  /// <summary>
  /// The constructor casts its wizard to SchemaExportWizard, so hosting this page in any other
  /// wizard type throws InvalidCastException.
  /// </summary>
  public class SchemaExportObjectsPage : WizardPage
  {
    private LabelControl lbChoose;
    private CheckEdit chkStructure;
    private CheckEdit chkData;
    private CheckEdit chkAllObjects;
    protected ObjectSelectHierarchyControl objectSelectControl;

    private Panel pnWarning;
    private PictureBox pbWarning;
    protected LabelControl lbWarning;

    private SchemaExportWizard exportWizard;
    private IDataConnectionHierarchy hierarchy;
    /// <summary>
    /// True between the tree control's Lock and Unlock events; while it is set, changes to
    /// chkAllObjects are not pushed back into the tree.
    /// </summary>
    private bool isSelectionLocked;
    /// <summary>
    /// Set while OnHierarchyRefreshed runs, both to block reentry and to keep IsLocked true during
    /// that time.
    /// </summary>
    private bool isHandlingRefresh;
    /// <summary>
    /// Becomes true once the saved selection, or the check-all default, has been applied to the
    /// tree after a load.
    /// </summary>
    private bool isSelectionInitialized;
    /// <summary>
    /// Clearing this makes the next LoadStateInternal rebuild the hierarchy and the selection
    /// instead of only refreshing the buttons.
    /// </summary>
    private bool isInitialized;
    /// <summary>
    /// Limits the Old-schema clear-and-refresh in OnHierarchyRefreshed to once per load.
    /// </summary>
    private bool isHierarchyReloaded;
    /// <summary>
    /// The three handler delegates are kept so the same instances can be detached in Dispose and
    /// LoadStateInternal.
    /// </summary>
    private EventHandler refreshedHandler;
    private EventHandler<NodeEventArgs> refreshStartedHandler;
    private EventHandler<HierarchyAsyncErrorEventArgs> asyncErrorHandler;
    /// <summary>
    /// Counts refreshes still outstanding: raised by SuspendControls and lowered by ResumeControls,
    /// never below zero.
    /// </summary>
    int suspendCount;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public SchemaExportObjectsPage(IWizard wizard) : base(wizard)
    {
      InitializeComponent();
      
      LocalizeComponent();

      exportWizard = (SchemaExportWizard)(wizard);
      refreshStartedHandler = new EventHandler<NodeEventArgs>(hierarchy_RefreshStarted);
      refreshedHandler = new EventHandler(hierarchy_Refreshed);
      asyncErrorHandler = new EventHandler<HierarchyAsyncErrorEventArgs>(hierarchy_AsyncError);
      pbWarning.Image = Shell.ServiceManager.Images.GetImage(24);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void Dispose(bool disposing)
    {
      StopRefresh();  // need to stop refresh before event unsubscribing to
      // correct decrement of suspendCount field if hierarchy was not completely refreshed before wizard closing
      if (hierarchy != null)
      {
        hierarchy.RefreshStarted -= refreshStartedHandler;
        hierarchy.Refreshed -= refreshedHandler;
        hierarchy.AsyncError -= asyncErrorHandler;
        // Handlers are detached before disposal so the old hierarchy raises no further events into
        // this page.
        hierarchy.TryDispose();
        hierarchy = null;
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Reads hierarchy without a null check, so UpdateButtons throws if it runs before
    /// LoadStateInternal has assigned a hierarchy.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private bool IsLocked()
    {
      // IsLocked - allows to prevent unexpected switching to another tab
      return isSelectionLocked || isHandlingRefresh || hierarchy.IsRefreshing;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void SaveState()
    {
      base.SaveState();
      exportWizard.ExportStructure = chkStructure.Checked;
      exportWizard.ExportData = chkData.Checked;
      // Only a fully checked box counts as export-all; the Indeterminate state used for a partial
      // selection yields false.
      exportWizard.ExportAll = chkAllObjects.CheckState == CheckState.Checked;

      // A tree still loading may not hold the full selection, so leaving the page mid-refresh
      // forces the next load to start over.
      if (hierarchy.IsRefreshing)
      {
        isInitialized = false;
        StopRefresh();  // should reinitialize selection next time 
      }

      if (Wizard.IsPropertySupported("SelectedObjects"))
      {
        Dictionary<string, IList<string>> objectsForExport = new Dictionary<string, IList<string>>();

        // Each list is copied, so the dictionary stored in the wizard does not share list
        // instances with the control.
        foreach (string key in objectSelectControl.SelectedObjects.Keys)
          objectsForExport[key] = new List<string>(objectSelectControl.SelectedObjects[key]);
        
        Wizard.SetProperty("SelectedObjects", objectsForExport);
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      lbChoose.Text = (string) Wizard.GetProperty("WizardPropertyChooseContentText");
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void LoadStateInternal(bool reload)
    {
      base.LoadStateInternal(reload);
      // On a revisit that is not a reload, the existing tree and selection are kept and only the
      // button state is recomputed.
      if (!reload && isInitialized)
      {
        UpdateButtons();
        return;
      }
      isInitialized = true;

      // Both flags are reset so the next completed refresh reapplies the selection and may perform
      // the one-time Old-schema reload.
      isHierarchyReloaded = false;
      isSelectionInitialized = false;
      chkStructure.Checked = exportWizard.ExportStructure;
      chkData.Checked = exportWizard.ExportData;
      // Records whether SuspendControls ran, so the catch block undoes exactly that one increment
      // and no other.
      bool suspended = false;
      try
      {
        if (hierarchy != null)
        {
          hierarchy.RefreshStarted -= refreshStartedHandler;
          hierarchy.Refreshed -= refreshedHandler;
          hierarchy.AsyncError -= asyncErrorHandler;
          hierarchy.TryDispose();
          hierarchy = null;
        }

        hierarchy = (IDataConnectionHierarchy)Wizard.GetProperty("StructureHierarchy");
        // The counter is raised before the tree is built; if InitializeTree throws, the catch
        // lowers it again.
        SuspendControls();
        suspended = true;
        objectSelectControl.InitializeTree(hierarchy);
        hierarchy.RefreshStarted += refreshStartedHandler;
        hierarchy.Refreshed += refreshedHandler;
        hierarchy.AsyncError += asyncErrorHandler;
      }
      catch (Exception ex)
      {
        //Workaround. When we cancel creating backup job, we do not call SaveState
        NextTimeReload();
        ServiceManager.HandleException(this, ex);
        if (suspended)
          ResumeControls();
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected virtual void OnHierarchyRefreshed()
    {
      // Returns immediately if a Refreshed event arrives while a previous one is still being
      // handled.
      if (isHandlingRefresh)
        return;
      isHandlingRefresh = true;
      try
      {
        if (!isSelectionInitialized)
        {
          // With the Old schema type, the first completed refresh clears the tree and the
          // hierarchy and starts a new refresh; the selection is applied only when that second
          // refresh completes.
          if (!isHierarchyReloaded && exportWizard.ConnectionSupport.SchemaType == SchemaType.Old)
          {
            isHierarchyReloaded = true;
            objectSelectControl.ClearObjects();
            objectSelectControl.SelectFirstNode();
            hierarchy.ClearHierarchy();
            hierarchy.StartRefresh(null);
            // The finally block still runs, but UpdateButtons below is skipped on this path.
            return;
          }
          // A non-empty saved selection checks exactly those nodes; with an empty one, all nodes
          // are checked if ExportAll is set, and none otherwise.
          IDictionary<string,IList<string>> selectedObjects =
            (IDictionary<string, IList<string>>) (object) Wizard.GetProperty("SelectedObjects");
          if (selectedObjects.Count > 0)
            objectSelectControl.CheckNodes(selectedObjects);
          else
          {
            if (exportWizard.ExportAll)
              objectSelectControl.CheckAllNodes();
          }

          isSelectionInitialized = true;
        }
      }
      finally
      {
        // Cleared even if CheckNodes throws, so the page does not stay locked.
        isHandlingRefresh = false;
      }

      // Runs after the flag is cleared, so IsLocked no longer counts the refresh being handled.
      UpdateButtons();
    }

    // Disables/Enables next/back/cancel/finish buttons
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void UpdateButtons()
    {
      // Every button is set to the same enabled state at once.
      exportWizard.SetButtonsState(WizardButtons.All, !IsLocked());
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected void ShowWarning(bool show)
    {
      // Skips repeated calls, so controls are never shifted twice in the same direction.
      if (pnWarning.Visible == show)
        return;

      int nDelta = 8;
      int nWarningHeight = 22;

      if (!show)
      {
        nWarningHeight *= -1;
        nDelta *= -1;
      }

      // When showing: 22 + 8 = 30, so the tree shrinks by 30 and the checkbox moves up 30, with
      // the panel placed 8 below it. Hiding negates both values, which reverses the shift.
      objectSelectControl.Height -= nWarningHeight + nDelta;
      chkAllObjects.Top -= nWarningHeight + nDelta;

      pnWarning.Top = chkAllObjects.Bottom + nDelta;
      pnWarning.Height = nWarningHeight;
      pnWarning.Visible = show;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void SuspendControls()
    {
      // Buttons are re-evaluated only on the zero-to-one transition, and before the increment, so
      // IsLocked sees only the hierarchy's own refreshing flag.
      if (suspendCount == 0)
        UpdateButtons();
      suspendCount++;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void StopRefresh()
    {
      // The tree is asked to stop only when a refresh is counted as outstanding.
      if (suspendCount != 0)
        objectSelectControl.StopRefresh(false);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void ResumeControls()
    {
      // When nothing is suspended, decrementing here would take the count below zero.
      if (suspendCount > 0)
      {
        suspendCount--;
        // Buttons are re-evaluated only when the last outstanding refresh is released.
        if (suspendCount == 0)
          UpdateButtons();
      }
    }
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.


    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void InitializeComponent()
    {
      this.chkAllObjects = new DevExpress.XtraEditors.CheckEdit();
      this.lbChoose = new DevExpress.XtraEditors.LabelControl();
      this.chkStructure = new DevExpress.XtraEditors.CheckEdit();
      this.chkData = new DevExpress.XtraEditors.CheckEdit();
      this.objectSelectControl = new Devart.SytaTor.ObjectSelectHierarchyControl();
      this.pnWarning = new System.Windows.Forms.Panel();
      this.pbWarning = new System.Windows.Forms.PictureBox();
      this.lbWarning = new DevExpress.XtraEditors.LabelControl();
      this.pnWarning.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pbWarning)).BeginInit();
      this.SuspendLayout();
      // 
      // lbChoose
      // 
      this.lbChoose.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
      this.lbChoose.Location = new System.Drawing.Point(20, 16);
      this.lbChoose.Name = "lbChoose";
      this.lbChoose.TabIndex = 0;
      // 
      // chkStructure
      // 
      this.chkStructure.Location = new System.Drawing.Point(50, 40);
      this.chkStructure.Name = "chkStructure";
      this.chkStructure.Properties.AutoWidth = true;
      this.chkStructure.TabIndex = 1;
      this.chkStructure.Text = "S&tructure";
      // 
      // chkData
      // 
      this.chkData.Location = new System.Drawing.Point(50, 65);
      this.chkData.Name = "chkData";
      this.chkData.Properties.AutoWidth = true;
      this.chkData.TabIndex = 2;
      this.chkData.Text = "&Data";
      // 
      // objectSelectControl
      // 
      this.objectSelectControl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.objectSelectControl.Location = new System.Drawing.Point(20, 100);
      this.objectSelectControl.Name = "objectSelectControl";
      this.objectSelectControl.Size = new System.Drawing.Size(450, 130);
      this.objectSelectControl.TabIndex = 3;
      this.objectSelectControl.Lock += new System.EventHandler(this.objectSelectControl_Lock);
      this.objectSelectControl.Unlock += new System.EventHandler(this.objectSelectControl_Unlock);
      this.objectSelectControl.SelectedObjectsChanged += new System.EventHandler(this.objectSelectControl_SelectedObjectsChanged);
      // 
      // chkAllObjects
      // 
      this.chkAllObjects.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.chkAllObjects.Location = new System.Drawing.Point(20, 238);
      this.chkAllObjects.Name = "chkAllObjects";
      this.chkAllObjects.Properties.AutoWidth = true;
      this.chkAllObjects.TabIndex = 4;
      this.chkAllObjects.Text = "&Include all objects";
      this.chkAllObjects.CheckedChanged += new System.EventHandler(this.chkAllObjects_CheckedChanged);
      // 
      // pnWarning
      // 
      this.pnWarning.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.pnWarning.BackColor = System.Drawing.SystemColors.Info;
      this.pnWarning.Controls.Add(this.lbWarning);
      this.pnWarning.Controls.Add(this.pbWarning);
      this.pnWarning.Location = new System.Drawing.Point(20, 238);
      this.pnWarning.Margin = new System.Windows.Forms.Padding(3, 3, 12, 3);
      this.pnWarning.Name = "pnWarning";
      this.pnWarning.Size = new System.Drawing.Size(450, 22);
      this.pnWarning.TabIndex = 5;
      this.pnWarning.Visible = false;
      // 
      // pbWarning
      // 
      this.pbWarning.Location = new System.Drawing.Point(3, 3);
      this.pbWarning.Name = "pbWarning";
      this.pbWarning.Size = new System.Drawing.Size(16, 16);
      this.pbWarning.TabIndex = 0;
      this.pbWarning.TabStop = false;
      // 
      // lbWarning
      // 
      this.lbWarning.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.lbWarning.Appearance.Options.UseTextOptions = true;
      this.lbWarning.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
      this.lbWarning.AutoSize = true;
      this.lbWarning.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
      this.lbWarning.Location = new System.Drawing.Point(25, 2);
      this.lbWarning.Name = "lbWarning";
      this.lbWarning.Size = new System.Drawing.Size(391, 17);
      this.lbWarning.TabIndex = 1;
      // 
      // SchemaExportObjectsPage
      // 
      this.Name = "SchemaExportObjectsPage";
      this.Controls.Add(this.pnWarning);
      this.Controls.Add(this.chkAllObjects);
      this.Controls.Add(this.chkStructure);
      this.Controls.Add(this.chkData);
      this.Controls.Add(this.lbChoose);
      this.Controls.Add(this.objectSelectControl);
      this.Size = new System.Drawing.Size(488, 344);
      this.pnWarning.ResumeLayout(false);
      this.pnWarning.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pbWarning)).EndInit();
      this.ResumeLayout();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void LocalizeComponent()
    {
      // Runs after InitializeComponent, so these resource strings replace the designer's default
      // captions.
      chkStructure.Text = ProviderRes.SchemaExportObjectsPage_chkStructure_Text;
      chkData.Text = ProviderRes.SchemaExportObjectsPage_chkData_Text;
      chkAllObjects.Text = ProviderRes.SchemaExportObjectsPage_chkAllObjects_Text;
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void objectSelectControl_Lock(object c, EventArgs e)
    {
      isSelectionLocked = true;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void objectSelectControl_Unlock(object c, EventArgs e)
    {
      try
      {
        // Maps the tree's selection to a tri-state box: all selected gives Checked, some gives
        // Indeterminate, none gives Unchecked. isSelectionLocked is still set, so
        // chkAllObjects_CheckedChanged does not push this back into the tree.
        if (objectSelectControl.AllObjectsSelected)
          chkAllObjects.CheckState = CheckState.Checked;
        else if (objectSelectControl.HasSelectedObjects)
          chkAllObjects.CheckState = CheckState.Indeterminate;
        else
          chkAllObjects.CheckState = CheckState.Unchecked;
      }
      finally
      {
        isSelectionLocked = false;
      }

      UpdateButtons();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void hierarchy_RefreshStarted(object c, NodeEventArgs e)
    {
      SuspendControls();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void hierarchy_Refreshed(object c, EventArgs e)
    {
      // The selection is restored before the counter drops, so the button update at zero sees the
      // final state.
      OnHierarchyRefreshed();
      ResumeControls();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void hierarchy_AsyncError(object c, HierarchyAsyncErrorEventArgs e)
    {
      // A failed refresh also releases its count, so the page does not stay suspended after an
      // error.
      ResumeControls();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void objectSelectControl_SelectedObjectsChanged(object c, EventArgs e)
    {
      // While refreshes are outstanding, button updates are left to ResumeControls.
      if (suspendCount == 0)
        UpdateButtons();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void chkAllObjects_CheckedChanged(object c, EventArgs e)
    {
      // Only changes made by the user propagate to the tree; changes made programmatically while
      // IsLoading or isSelectionLocked is set are ignored.
      if (!IsLoading && !isSelectionLocked)
      {
        if (chkAllObjects.Checked)
          objectSelectControl.CheckAllNodes();
        else
          objectSelectControl.UncheckAllNodes();

        UpdateButtons();
      }
    }
  }

}
