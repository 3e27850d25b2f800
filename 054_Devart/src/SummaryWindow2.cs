/*
 * Summary tool window that shows the object selected in the database explorer in one of three
 * views: quick summary grid, DDL text or data. It keeps back/forward history and can move to a
 * parent object. Selection changes and other events reach GetSummaryInfo, which checks the handle,
 * visibility and hierarchy-refresh state before calling DoGetSummaryInfo. DoGetSummaryInfo
 * resolves the object and its ISummaryController. It then reuses a result cached in summaryInfos
 * or starts GetSummaryInfoAsync, whose completion arrives in GetSummaryInfoCompleted and ends in
 * SetSummaryInfo. View panels are created on first use and kept in summaryControls. The cache is
 * dropped whenever the shown object changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Devart.SytaTor;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Utils;

internal partial class SummaryWindow2 : ConnectableToolWindowControl, ITextSearchProvider, ISummaryWindowControl
{
  private System.ComponentModel.Container components;

  PanelControl headerPanel;
  PanelControl toolPanel;
  PanelControl pnHeaderInfo;
  PanelControl summaryContainer;

  Devart.Shell.Controls.BorderControl borderTop;
  Devart.Shell.Controls.TextLabel labelDescription;
  PictureBox pictureBox;

  Timer summaryTimer;
  Devart.Shell.Controls.WaitControl waitControl;
  Timer waitTimer;

  BarButtonItem barButtonProperties;
  BarButtonItem barButtonDdl;
  BarButtonItem barButtonData;
  BarButtonItem barButtonBack;
  BarButtonItem barButtonForeward;
  BarButtonItem barButtonUp;
  BarButtonItem barButtonSyncWithDbExplorer;
  BarButtonItem barButtonRefresh;
  BarButtonItem barButtonStopRefresh;

  /// <summary>
  /// The object shown now, or null. Change it only through CurrentSummaryObject, so the cache stays
  /// tied to it.
  /// </summary>
  ISummaryObject summaryObject;
  string currentCaption;
  /// <summary>
  /// Cached result for each view type of the current object. It is created on the first change of
  /// object and emptied, with its values disposed, on every later change.
  /// </summary>
  IDictionary<SummaryTypes, ISummaryInfo> summaryInfos;
  /// <summary>
  /// One entry per request in flight. The same controller can appear more than once.
  /// </summary>
  IList<ISummaryController> controllers;
  /// <summary>
  /// Text drawn by OnPaint when no object is shown. SetSummaryInfo empties it once content is
  /// displayed.
  /// </summary>
  string noSummaryInfoText;
  Dictionary<SummaryTypes, ISummaryPanel> summaryControls;
  SummaryHistory summaryObjectHistory;
  /// <summary>
  /// Set by OnClosing and cleared by OnToolWindowActivated. While it is set, GetSummaryInfo and
  /// SetSummaryInfo do nothing.
  /// </summary>
  bool internalLoadingFlag;
  /// <summary>
  /// While true, GetSummaryInfo only starts summaryTimer and SummaryTimerTick skips its work.
  /// </summary>
  bool updateByHierarchyRefreshProcess;
  /// <summary>
  /// Set by CancelGetSummaryInfoThread and cleared when DoGetSummaryInfo goes ahead. It lets a new
  /// load start while a controller being cancelled still reports busy.
  /// </summary>
  bool cancelGetSummaryInfoThreadByRefresh;
  /// <summary>
  /// True only during Window.Activate in ShowSummaryObject, so InternalReload does not replace the
  /// requested object.
  /// </summary>
  bool changeSummaryMode;
  SummaryTypes currentSummaryType = SummaryTypes.QuickSummary;
  TextFormatFlags textFormattingRules = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak;
  /// <summary>
  /// A reload owed to the window. The next paint with a visible clip consumes it.
  /// </summary>
  bool needRefreshOnActivate = true;

  public SummaryWindow2()
    : base(Guid.Empty)
  {
    // The controls must exist before commands are registered and before the first panel is added
    // to summaryContainer.
    this.InitializeComponent();
    ConnectOnActivate = false;
    HelpKeyword = DbHelpKeywords.SummaryWindow;

    this.labelDescription.BringToFront();

    this.summaryControls = new System.Collections.Generic.Dictionary<SummaryTypes, ISummaryPanel>();
    this.controllers = new System.Collections.Generic.List<ISummaryController>(2);
    this.noSummaryInfoText = CommonServicesSR.NoSummaryInfo;

    RegisterCommands();

    summaryObjectHistory = new SummaryHistory();
    summaryObjectHistory.AddHistoryChanged(ControlFilterChanged);
    currentSummaryType = SummaryTypes.QuickSummary;
    // The QuickSummary panel is created up front, so summaryControls always holds the current
    // type.
    CreateAndShowSummaryInfoControl(currentSummaryType);

    // The style hook waits until the visual style service exists.
    MiscUtils.DoWhenServiceCreated<IVisualStyleService>(VisualStyleService_Created);
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing && !this.IsDisposed)
    {
      if (ConnectionSupport != null)
      {
        DetachConnectionSupportEvent(ConnectionSupport);
      }

      // TryGetService is used here because the services may already be gone during shutdown.
      IExplorerService explorerSvc = ServiceManager.TryGetService<IExplorerService>();

      if (explorerSvc != null && explorerSvc.HierarchyWindow != null)
      {
        explorerSvc.HierarchyWindow.SelectionChanged -= HierarchySelectionChanged;
      }

      IDataConnectionService conn = ServiceManager.TryGetService<IDataConnectionService>();
      if (conn != null)
      {
        conn.NodeChanged -= HierarchyNodeChanged;
      }

      IWindowService windowSvc = ServiceManager.TryGetService<IWindowService>();
      if (windowSvc != null)
      {
        windowSvc.WindowActivated -= WindowActivated;
      }

      IVisualStyleService visualStyleService = ServiceManager.TryGetService<IVisualStyleService>();
      if (visualStyleService != null)
      {
        visualStyleService.StyleChanged -= StyleChanged;
      }

      // Loads are cancelled before the list is cleared, so CancelAsync still reaches every busy
      // controller.
      CancelGetSummaryInfoThread();
      controllers.Clear();

      if (summaryTimer != null)
      {
        summaryTimer.Tick -= SummaryTimerTick;
        summaryTimer.Stop();
        summaryTimer = null;
      }

      if (waitTimer != null)
      {
        waitTimer.Tick -= WaitTimerTick;
        waitTimer.Stop();
        waitTimer = null;
      }

      if (summaryObjectHistory != null)
      {
        summaryObjectHistory.RemoveHistoryChanged(ControlFilterChanged);
        summaryObjectHistory.Dispose();
        summaryObjectHistory = null;
      }

      // Disposes the cached results only if an object was still shown.
      FreeSummaryObject();
      summaryControls.Clear();

      if (components != null)
      {
        components.Dispose();
      }
    }
    base.Dispose(disposing);
  }

  #region ISummaryControl
  public SummaryTypes GetCurrentType()
  {
    return currentSummaryType;
  }

  public void SetCurrentType(SummaryTypes value)
  {
    this.SetCurrentSummaryObject(value, true);
  }
  #endregion

  public override string ShortcutContext
  {
    get { return "ObjectViewer"; }
  }

  public override Guid Provider
  {
    get { return Guid.Empty; }
  }

  ISummaryObject CurrentSummaryObject
  {
    get
    {
      return summaryObject;
    }
    set
    {
      // Assigning the same reference does nothing and keeps the cache. The first real change only
      // creates the dictionary; later changes dispose the cached infos and clear every panel.
      if (!ReferenceEquals(summaryObject, value))
      {
        summaryObject = value;
        if (this.summaryInfos == null)
          this.summaryInfos = new Dictionary<SummaryTypes, ISummaryInfo>();
        else
        {
          foreach (IDisposable disposable in this.summaryInfos.Values)
          {
            if (disposable != null)
              disposable.Dispose();
          }
          this.summaryInfos.Clear();

          ClearPanels();
        }
      }
    }
  }

  bool IsGetSummaryInfoWorking
  {
    get
    {
      // A busy controller or a current panel that refreshes itself (as the Data panel does) counts
      // as a running load.
      bool working = GetSummaryInfoThread != null;
      if (!working)
      {
        if (summaryControls.ContainsKey(GetCurrentType()))
        {
          ISummaryPanel summaryControl = summaryControls[GetCurrentType()];
          if (summaryControl != null)
          {
            working = summaryControl.IsRefreshing;
          }
        }
      }

      return working;
    }
  }

  ISummaryController GetSummaryInfoThread
  {
    get
    {
      // Returns the first busy controller in list order, or null when none is busy.
      for (int i = 0; i < this.controllers.Count; i++)
      {
        ISummaryController thread = this.controllers[i];
        if (thread.IsBusy)
        {
          return thread;
        }
      }

      return null;
    }
  }

  public override void OnClosing()
  {
    ClearPanels();
    this.CurrentSummaryObject = null;

    // Blocks later loads and displays until the window is activated again.
    internalLoadingFlag = true;
    if (this.summaryTimer != null)
      this.summaryTimer.Stop();

    if (IsGetSummaryInfoWorking)
      CancelGetSummaryInfoThread();
    base.OnClosing();
  }

  public override void OnToolWindowClosed()
  {
    base.OnToolWindowClosed();
    needRefreshOnActivate = true;
  }

  public override void OnToolWindowActivated()
  {
    internalLoadingFlag = false;
    base.OnToolWindowActivated();
  }

  public void ShowSummaryObject(ISummaryObject newSummaryObject, SummaryTypes newSummaryType)
  {
    // Any InternalReload that runs during activation sees changeSummaryMode and keeps the
    // requested object. Clearing needRefreshOnActivate prevents a second load from the next paint.
    changeSummaryMode = true;
    try
    {
      needRefreshOnActivate = false;
      Window.Activate();
    }
    finally
    {
      changeSummaryMode = false;
    }

    CurrentSummaryObject = newSummaryObject;
    // Sets the view type without reloading; the single load happens below.
    SetCurrentSummaryObject(newSummaryType, false);
    UpdateControls();
    // justToolWindowActivated skips the IsOnScreen check, which may still be false right after
    // activation.
    GetSummaryInfo(UpdateMode.ToolWindowActivate, true);
  }

  protected override void CreateHandle()
  {
    base.CreateHandle();

    IExplorerService explorerSvc = ServiceManager.GetService<IExplorerService>();
    // Removing the handler before adding it keeps a single subscription when the handle is created
    // again. GetService is used, so these services must exist at this point.
    explorerSvc.HierarchyWindow.SelectionChanged -= HierarchySelectionChanged;
    explorerSvc.HierarchyWindow.SelectionChanged += HierarchySelectionChanged;

    IDataConnectionService conns = ServiceManager.GetService<IDataConnectionService>();
    conns.NodeChanged -= HierarchyNodeChanged;
    conns.NodeChanged += HierarchyNodeChanged;

    IWindowService windowSvc = ServiceManager.GetService<IWindowService>();
    windowSvc.WindowActivated -= WindowActivated;
    windowSvc.WindowActivated += WindowActivated;
  }

  protected override void OnPaint(PaintEventArgs e)
  {
    this.ControlVisibleChanged(e.Graphics.IsVisibleClipEmpty);
    base.OnPaint(e);

    // Draws noSummaryInfoText centered while no object is shown.
    if (CurrentSummaryObject == null)
    {
      Color color = CommonSkins.GetSkin(UserLookAndFeel.Default).Colors[CommonColors.ControlText];
      TextRenderer.DrawText(e.Graphics, noSummaryInfoText, this.Font, ClientRectangle, color, textFormattingRules);
    }
  }

  protected override void OnSizeChanged(EventArgs e)
  {
    base.OnSizeChanged(e);
    this.Invalidate();

    // Keeps an 8-pixel right margin. For example, a panel 300 wide with the label at Left 36 gives
    // a width of 256.
    labelDescription.Width = pnHeaderInfo.Width - labelDescription.Left - 8;
  }

  protected override void SetConnectionSupport(IDataConnectionSupport newConnectionSupport, bool silent)
  {
    // Handlers move from the old connection support to the new one only when the reference
    // actually changes.
    if (!ReferenceEquals(ConnectionSupport, newConnectionSupport))
    {
      if (ConnectionSupport != null)
      {
        DetachConnectionSupportEvent(ConnectionSupport);
      }

      base.SetConnectionSupport(newConnectionSupport, silent);

      if (ConnectionSupport != null)
      {
        ConnectionSupport.DbObjectManager.ObjectModified += DbObjectManagerObjectModified;
        ConnectionSupport.Hierarchy.RefreshStarted += HierarchyRefreshStarted;
        // AsyncError and Refreshed share one handler, so a failed hierarchy refresh also unblocks
        // the timer.
        ConnectionSupport.Hierarchy.AsyncError += DataConnectionHierarchyRefreshed;
        ConnectionSupport.Hierarchy.Refreshed += DataConnectionHierarchyRefreshed;
        ConnectionSupport.Closing += DataConnectionClosing;
      }
    }
  }

  protected override void InternalReload()
  {
    base.InternalReload();

    if (!changeSummaryMode)
    {
      // Unless ShowSummaryObject is in progress, the connection itself becomes the shown object,
      // or null when it is not an ISummaryObject.
      this.CurrentSummaryObject = ConnectionSupport as ISummaryObject;

      if (ConnectionSupport != null)
      {
        // With the flag set, GetSummaryInfo only starts the timer, and the Tag makes that tick a
        // forced refresh. The flag is cleared in finally, so the tick loads about 300 ms later.
        updateByHierarchyRefreshProcess = true;
        try
        {
          this.summaryTimer.Tag = this.CurrentSummaryObject;
          GetSummaryInfo(UpdateMode.CommandRefresh);
        }
        finally
        {
          updateByHierarchyRefreshProcess = false;
        }
      }
    }
  }

  private void DetachConnectionSupportEvent(IDataConnectionSupport connSupport)
  {
    connSupport.DbObjectManager.ObjectModified -= this.DbObjectManagerObjectModified;
    connSupport.Hierarchy.RefreshStarted -= this.HierarchyRefreshStarted;
    connSupport.Hierarchy.AsyncError -= this.DataConnectionHierarchyRefreshed;
    connSupport.Hierarchy.Refreshed -= this.DataConnectionHierarchyRefreshed;
    connSupport.Closing -= this.DataConnectionClosing;
  }

  private void CreateAndShowSummaryInfoControl(SummaryTypes type)
  {
    ISummaryPanel control;

    // Data uses SummaryDataControl, QuickSummary uses the grid, which calls SetSummaryObject when
    // it picks an object, and every other type uses the text panel.
    if (type == SummaryTypes.Data)
    {
      control = new SummaryDataControl(this);
    }
    else
      if (type == SummaryTypes.QuickSummary)
      {
        control = new SummaryGridControl(SetSummaryObject);
      }
      else
      {
        control = new SummaryTextControl();
      }

    Control c = (Control)control;
    this.summaryContainer.Controls.Add(c);
    c.Dock = DockStyle.Fill;

    // Dictionary.Add throws on a duplicate type, so callers check ContainsKey first.
    summaryControls.Add(type, control);
  }

  private void FreeSummaryObject()
  {
    CurrentSummaryObject = null;
  }

  private void ClearPanels()
  {
    foreach (SummaryTypes type in summaryControls.Keys)
    {
      summaryControls[type].ClearContents();
    }
  }

  private bool UpdateCurrentConnectionSupport(UpdateMode updateMode)
  {
    IExplorerService explorerService = ServiceManager.GetService<IExplorerService>();
    ISummaryObject newObject = null;

    // The connection is switched only when exactly one node is selected. With none or several
    // selected, newObject stays null.
    if (explorerService.HierarchyWindow.SelectedNodes.Count == 1)
    {
      // Set ConnectionSupport to the current active connection.
      IDataConnection connection = explorerService.CurrentConnection;

      if (connection != null)
      {
        SetConnectionSupport(connection.ConnectionSupport, true);
        ConnectionListHandlers.MarkConnectionListStale();
      }

      // A closed connection yields an object only on a forced refresh.
      if (connection != null && (updateMode == UpdateMode.CommandRefresh || connection.IsOpen))
      {
        // Get a new selected object
        INode selectedNode = explorerService.HierarchyWindow.SelectedNodes[0];
        newObject = GetSummaryObject(selectedNode, connection);
      }
    }
    else
    {   // zero or several objects are selected.
      labelDescription.Text = CommonServicesSR.NoSummaryInfo;
    }

    // Returns whether the shown object changed. DoGetSummaryInfo maps true to None (a fresh load)
    // and false to CommandRefresh (a reload of the same object).
    bool changed = !ReferenceEquals(CurrentSummaryObject, newObject);
    CurrentSummaryObject = newObject;
    return changed;
  }

  ISummaryObject GetSummaryObject(INode node, IDataConnection connection)
  {
    if (node == null)
      return null;
    // The connection node stands for its connection support. When connection is null, as in
    // HierarchyRefreshStarted, the node object is used.
    if (ReferenceEquals(node, connection))
    {
      return connection.ConnectionSupport as ISummaryObject;
    }
    else
    {
      return node.NodeObject as ISummaryObject;
    }
  }

  private void GetSummaryInfo(UpdateMode updateMode)
  {
    GetSummaryInfo(updateMode, false);
  }

  private void GetSummaryInfo(UpdateMode updateMode, bool justToolWindowActivated)
  {
    if (!IsHandleCreated || IsDisposed || internalLoadingFlag)
      return;

    // Off screen, the request becomes needRefreshOnActivate. During a hierarchy refresh it only
    // ensures the timer is pending.
    if (justToolWindowActivated || IsOnScreen)
    {
      if (updateByHierarchyRefreshProcess)
      {
        if (!summaryTimer.Enabled)
          summaryTimer.Start();
      }
      else
      {
        DoGetSummaryInfo(updateMode);
      }
    }
    else
    {
      needRefreshOnActivate = true;
    }
  }

  private void DoGetSummaryInfo(UpdateMode updateMode)
  {
    // summaryTimer is null after disposal.
    if (summaryTimer == null) return;

    summaryTimer.Stop();
    summaryTimer.Tag = null;

    ISummaryController controller = GetSummaryInfoThread;

    if (controller != null)
    {
      // A Refresh that arrives while a load runs and no cancel is pending is dropped.
      if (updateMode == UpdateMode.CommandRefresh && !cancelGetSummaryInfoThreadByRefresh)
      {
        return;
      }

      // Any other request cancels the running load and starts the timer. The timer runs again
      // after the completion clears the flag, with UpdateMode.None because the Tag was cleared
      // above, not with the original mode.
      if (!cancelGetSummaryInfoThreadByRefresh)
      {
        updateByHierarchyRefreshProcess = true;
        CancelGetSummaryInfoThread();
        if (!summaryTimer.Enabled)
          summaryTimer.Start();
        return;
      }
    }
    cancelGetSummaryInfoThreadByRefresh = false;

    if (updateMode != UpdateMode.CommandViewControl)
    {
      // Except when switching views, a non-current panel that is not ready for update becomes the
      // current view. SetCurrentType then reloads, and this call ends.
      foreach (SummaryTypes summaryType in summaryControls.Keys)
      {
        ISummaryPanel control = summaryControls[summaryType];

        if (!control.ReadyForUpdate() && GetCurrentType() != summaryType)
        {
          this.SetCurrentType(summaryType);
          return;
        }
      }
    }

    ISummaryPanel controlToShow = null;
    // Hides every panel except the current type's, which is kept in controlToShow.
    foreach (SummaryTypes summaryType in summaryControls.Keys)
    {
      ISummaryPanel control = summaryControls[summaryType];

      if (summaryType != GetCurrentType())
      {
        ((Control)control).Visible = false;
      }
      else
      {
        controlToShow = control;
      }
    }

    // Taken before updateMode is rewritten below, so it reflects whether the caller asked for a
    // reload.
    bool changeObject = (updateMode == UpdateMode.CommandRefresh);

    // With no object (history moves excepted) or mode None, the selection is read again. A new
    // selection leaves mode None, so the result is loaded and recorded in history. The same
    // selection becomes CommandRefresh, which reloads without a history entry.
    if ((summaryObject == null && updateMode != UpdateMode.CommandNavigateBack && updateMode != UpdateMode.CommandNavigateForward) || updateMode == UpdateMode.None)
    {
      updateMode = UpdateCurrentConnectionSupport(updateMode) ? UpdateMode.None : UpdateMode.CommandRefresh;
    }

    if (updateMode == UpdateMode.CommandNavigateBack || updateMode == UpdateMode.CommandNavigateForward)
    {
      // History moves load by names stored in the entry, switch to that entry's connection and add
      // no new history entry.
      SummaryHistoryEntry historyEntry = null;

      if (updateMode == UpdateMode.CommandNavigateBack)
        historyEntry = this.summaryObjectHistory.MoveBack();
      else
        historyEntry = this.summaryObjectHistory.MoveForward();

      controller = historyEntry.Controller;
      pictureBox.Image = ServiceManager.Images.GetImage(historyEntry.Index);

      waitTimer.Start();

      // Subscribes only when the controller is not already in the list. Every request adds one
      // entry, and each completion removes one.
      if (!controllers.Contains(controller))
      {
        controller.GetSummaryInfoCompleted += GetSummaryInfoCompleted;
      }

      controllers.Add(controller);

      IDataConnectionSupport entryConnectionSupport = historyEntry.ConnectionSupport;
      if (!ReferenceEquals(entryConnectionSupport, ConnectionSupport))
      {
        SetConnectionSupport(entryConnectionSupport, true);
        ConnectionListHandlers.MarkConnectionListStale();
      }

      controller.GetSummaryInfoAsync(this, historyEntry.ConnectionSupport, historyEntry.OwnerName, historyEntry.OwnerType,
        historyEntry.ObjectName, historyEntry.ItemType, GetCurrentType(), changeObject);

      UpdateControls();
      return;
    }

    ISummaryInfo summaryInfo = null;
    ISummaryObject newSummaryObject = summaryObject;

    if (newSummaryObject != null)
    {
      ISummaryWindowService summaryWindowService = ServiceManager.GetService<ISummaryWindowService>();
      Type objectType = newSummaryObject.GetType();

      if (updateMode == UpdateMode.CommandNavigateUp)
      {//navigate up by logical structure
        // Keeps the child's caption for DisplayContents; SetSummaryInfo clears it afterwards.
        currentCaption = (summaryObject != null) ? summaryObject.Caption : null;
        controller = summaryWindowService.GetController(objectType);

        newSummaryObject = controller.GetParent(newSummaryObject);
        objectType = newSummaryObject.GetType();
        this.CurrentSummaryObject = newSummaryObject;
      }

      controller = summaryWindowService.GetController(objectType);
      if (controller == null)
      {
        // Any object type without a registered controller throws.
        throw new InvalidOperationException("Unknown object for summary window.");
      }

      int iconIndex = controller.GetIconIndex(newSummaryObject);

      pictureBox.Image = ServiceManager.Images.GetImage(iconIndex);

      // The view is supported only when SupportedTypes contains every bit of the current type.
      if ((newSummaryObject.SupportedTypes & GetCurrentType()) == GetCurrentType())
      {
        ((Control)controlToShow).Visible = true;

        // A forced refresh of the Data view is done by the panel itself, not by a controller.
        if ((updateMode == UpdateMode.CommandRefresh) && (GetCurrentType() == SummaryTypes.Data))
        {
          if (!controlToShow.IsRefreshing)
            controlToShow.StartRefresh();
          UpdateControls();
          return;
        }

        // The cached result is used only when this is not a forced refresh and the current type
        // has an entry.
        if (!((updateMode == UpdateMode.CommandRefresh) ||
          (!this.summaryInfos.ContainsKey(GetCurrentType()))))
        {
          summaryInfo = this.summaryInfos[GetCurrentType()];
        }
        else
        {
          // Every mode except Refresh and view switching adds a history entry, NavigateUp and
          // ToolWindowActivate included.
          switch (updateMode)
          {
            case UpdateMode.CommandRefresh:
              break;
            case UpdateMode.CommandViewControl:
              break;
            default:
              summaryObjectHistory.Push(newSummaryObject, iconIndex);
              break;
          }

          waitTimer.Start();

          if (!controllers.Contains(controller))
          {
            controller.GetSummaryInfoCompleted += GetSummaryInfoCompleted;
          }

          controllers.Add(controller);
          controller.GetSummaryInfoAsync(this, newSummaryObject, GetCurrentType(), changeObject);

          UpdateControls();
          return;
        }
      }
      else
      {
        // An unsupported view still records history. Its panel is hidden so DrawBackground can
        // draw the not-supported message.
        switch (updateMode)
        {
          case UpdateMode.CommandRefresh:
            break;
          case UpdateMode.CommandViewControl:
            break;
          default:
            summaryObjectHistory.Push(newSummaryObject, iconIndex);
            break;
        }

        ((Control)controlToShow).Visible = false;
      }
    }

    // Reached with a cached result, an unsupported view or no object at all.
    SetSummaryInfo(newSummaryObject, summaryInfo);
    UpdateControls();
  }

  void SetSummaryInfo(ISummaryObject summaryObject, ISummaryInfo summaryInfo)
  {
    if (internalLoadingFlag)
      return;

    if (summaryInfos != null)
    {
      // A null result is cached as well.
      summaryInfos[GetCurrentType()] = summaryInfo;
    }

    ((ISelectedObjectsContainer)ServiceManager.Windows.FindToolWindow(KnownGuids.MikeGuid)).SelectedObject = null;

    ServiceManager.StatusBar.SetText(GlossaryRes.Ready);

    // With an object, the container and description are shown. Without one, the container is
    // hidden and OnPaint draws a message that depends on whether several nodes are selected.
    if (summaryObject != null)
    {
      summaryContainer.Visible = true;

      summaryControls[GetCurrentType()].DisplayContents(summaryInfo, currentCaption);
      noSummaryInfoText = String.Empty;

      labelDescription.Text = summaryObject.Description;
    }
    else
    {
      labelDescription.Text = CommonServicesSR.NoSummaryInfo;
      summaryContainer.Visible = false;

      if (ServiceManager.GetService<IExplorerService>().HierarchyWindow.SelectedNodes.Count > 1)
        noSummaryInfoText = CommonServicesSR.NoSummaryInfoForSeveralObjects;
      else
        noSummaryInfoText = CommonServicesSR.NoSummaryInfo;

      Invalidate();
    }

    currentCaption = null;
    SuspendLayout();
    ResumeLayout(false);
  }

  private void SetSummaryObject(ISummaryObject newSummaryObject)
  {
    // Called by the grid panel. Null throws, and the same object does nothing.
    if (newSummaryObject == null)
      throw new ArgumentNullException("newSummaryObject");
    if (!ReferenceEquals(CurrentSummaryObject, newSummaryObject))
    {
      CurrentSummaryObject = newSummaryObject;
      // The setter has just emptied the cache, so a supported view is always loaded again and
      // recorded in history.
      DoGetSummaryInfo(UpdateMode.ToolWindowActivate);
    }
  }

  private void UpdateFocusedControl()
  {
    if (Enabled)
    {
      if (IsOnScreen)
      {
        // On screen with a current connection, the timer restarts on each call, so rapid selection
        // changes end in one load 300 ms after the last. Every other case loads at once with None.
        summaryTimer.Stop();
        if (SytaTorUtils.GetCurrentConnection(false) != null)
        {
          summaryTimer.Start();
        }
        else
        {
          GetSummaryInfo(UpdateMode.None);
        }
      }
      else
      {
        GetSummaryInfo(UpdateMode.None);
      }
    }
    else
    {
      GetSummaryInfo(UpdateMode.None);
    }
  }

  private void ControlVisibleChanged(bool notVisible)
  {
    try
    {
      // Paint handlers pass IsVisibleClipEmpty. The first visible paint after a deferred request
      // reloads once.
      if (needRefreshOnActivate && (!notVisible))
      {
        needRefreshOnActivate = false;
        DoGetSummaryInfo(UpdateMode.None);
      }
    }
    catch (Exception ex)
    {
      // Exceptions are reported and not rethrown, because this runs inside painting.
      ServiceManager.HandleException(this, ex);
    }
  }

  private void CancelGetSummaryInfoThread()
  {
    // Set first, so the next DoGetSummaryInfo goes ahead instead of waiting for busy controllers.
    cancelGetSummaryInfoThreadByRefresh = true;
    for (int i = 0; i < this.controllers.Count; i++)
    {
      ISummaryController thread = this.controllers[i];

      if (thread.IsBusy)
        thread.CancelAsync(this);
    }

    if (summaryControls.ContainsKey(GetCurrentType()))
    {
      ISummaryPanel summaryControl = summaryControls[GetCurrentType()];
      
      if (summaryControl != null)
      {
        // Also stops a panel that refreshes itself, such as the Data view.
        summaryControl.StopRefresh();
      }
    }
  }

  private void SetCurrentSummaryObject(SummaryTypes newSummaryType, bool viaCommand)
  {
    currentSummaryType = newSummaryType;

    // Panels are created when a type is first chosen.
    if (!summaryControls.ContainsKey(currentSummaryType))
      CreateAndShowSummaryInfoControl(currentSummaryType);

    if (viaCommand)
    {
      UpdateControls();
      // CommandViewControl skips the readiness scan and adds no history entry.
      GetSummaryInfo(UpdateMode.CommandViewControl);
    }
  }

  public override void OnConnectionChanging(bool deleting)
  {
    base.OnConnectionChanging(deleting);
    // Only deletion of the connection stops the timer and cancels loads.
    if (deleting)
    {
      summaryTimer.Stop();
      this.CancelGetSummaryInfoThread();
    }
  }

  /// <summary>
  /// Both timers use a 300 ms interval: summaryTimer groups reloads and waitTimer delays the wait
  /// indicator. The toolbar starts a new group before Properties, Back and Refresh.
  /// </summary>
  void InitializeComponent()
  {
    this.components = new System.ComponentModel.Container();

    this.summaryTimer = new System.Windows.Forms.Timer();
    this.waitTimer = new System.Windows.Forms.Timer();

    this.headerPanel = new DevExpress.XtraEditors.PanelControl();
    this.pnHeaderInfo = new DevExpress.XtraEditors.PanelControl();
    this.toolPanel = new DevExpress.XtraEditors.PanelControl();
    this.summaryContainer = new DevExpress.XtraEditors.PanelControl();
    this.labelDescription = new Devart.Shell.Controls.TextLabel();
    this.pictureBox = new System.Windows.Forms.PictureBox();
    this.waitControl = new Devart.Shell.Controls.WaitControl();
    this.borderTop = new Devart.Shell.Controls.BorderControl();

    this.barButtonProperties = new DevExpress.XtraBars.BarButtonItem();
    this.barButtonDdl = new DevExpress.XtraBars.BarButtonItem();
    this.barButtonData = new DevExpress.XtraBars.BarButtonItem();
    this.barButtonBack = new DevExpress.XtraBars.BarButtonItem();
    this.barButtonForeward = new DevExpress.XtraBars.BarButtonItem();
    this.barButtonUp = new DevExpress.XtraBars.BarButtonItem();
    this.barButtonSyncWithDbExplorer = new DevExpress.XtraBars.BarButtonItem();
    this.barButtonRefresh = new DevExpress.XtraBars.BarButtonItem();
    this.barButtonStopRefresh = new DevExpress.XtraBars.BarButtonItem();

    ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
    ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).BeginInit();
    this.SuspendLayout();

    // ************barManager**************
    this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[]{
              this.barButtonProperties,
              this.barButtonDdl,
              this.barButtonData,
              this.barButtonBack,
              this.barButtonForeward,
              this.barButtonUp,
              this.barButtonSyncWithDbExplorer,
              this.barButtonRefresh,
              this.barButtonStopRefresh});
    this.barManager.MaxItemId = 7;

    toolBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
              new DevExpress.XtraBars.LinkPersistInfo(this.barButtonProperties, true),
              new DevExpress.XtraBars.LinkPersistInfo(this.barButtonDdl),
              new DevExpress.XtraBars.LinkPersistInfo(this.barButtonData),
              new DevExpress.XtraBars.LinkPersistInfo(this.barButtonBack, true),
              new DevExpress.XtraBars.LinkPersistInfo(this.barButtonForeward),
              new DevExpress.XtraBars.LinkPersistInfo(this.barButtonUp),
              new DevExpress.XtraBars.LinkPersistInfo(this.barButtonSyncWithDbExplorer),
              new DevExpress.XtraBars.LinkPersistInfo(this.barButtonRefresh, true),
              new DevExpress.XtraBars.LinkPersistInfo(this.barButtonStopRefresh)});

    // 
    // barButtonProperties
    // 
    this.barButtonProperties.Id = 1;
    this.barButtonProperties.Name = "btProperties";
    this.barButtonProperties.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
    this.barButtonProperties.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;

    // 
    // barButtonDdl
    // 
    this.barButtonDdl.Id = 2;
    this.barButtonDdl.Name = "btDdl";
    this.barButtonDdl.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
    this.barButtonDdl.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;

    // 
    // barButtonData
    // 
    this.barButtonData.Id = 3;
    this.barButtonData.Name = "btData";
    this.barButtonData.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
    this.barButtonData.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;

    // 
    // barButtonBack
    // 
    this.barButtonBack.Id = 4;
    this.barButtonBack.Name = "btBack";

    // 
    // barButtonForeward
    // 
    this.barButtonForeward.Id = 5;
    this.barButtonForeward.Name = "btForeward";

    // 
    // barButtonUp
    // 
    this.barButtonUp.Id = 7;
    this.barButtonUp.Name = "btUp";

    // 
    // barButtonSyncWithDbExplorer
    // 
    this.barButtonSyncWithDbExplorer.Id = 8;
    this.barButtonSyncWithDbExplorer.Name = "btSyncWithDbExplorer";
    
    // 
    // barButtonRefresh
    // 
    this.barButtonRefresh.Id = 9;
    this.barButtonRefresh.Name = "btRefresh";

    this.barButtonStopRefresh.Id = 10;
    this.barButtonStopRefresh.Name = "btStopRefresh";

    // 
    // summaryTimer
    // 
    this.summaryTimer.Interval = 300;
    this.summaryTimer.Tick += new System.EventHandler(this.SummaryTimerTick);

    // 
    // waitTimer
    // 
    this.waitTimer.Interval = 300;
    this.waitTimer.Tick += new System.EventHandler(this.WaitTimerTick);

    //labelDescription
    this.labelDescription.Name = "lbDescription";
    this.labelDescription.Location = new Point(36, 3);
    this.labelDescription.Size = new Size(56, 21);
    this.labelDescription.AutoSize = true;
    this.labelDescription.WordWrap = false;

    //pictureBox
    this.pictureBox.Location = new System.Drawing.Point(8, 3);
    this.pictureBox.Name = "pictureBox";
    this.pictureBox.Size = new System.Drawing.Size(16, 16);
    this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
    this.pictureBox.TabStop = false;

    //pnHeaderInfo
    this.pnHeaderInfo.Name = "pnHeaderInfo";

    pnHeaderInfo.Controls.Add(this.pictureBox);
    pnHeaderInfo.Controls.Add(this.labelDescription);
    pnHeaderInfo.Location = new Point(0, 0);
    pnHeaderInfo.Size = new Size(100, 21);
    pnHeaderInfo.Dock = DockStyle.Fill;
    pnHeaderInfo.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;

    //borderTop
    this.borderTop.Name = "borderTop";
    this.borderTop.Height = 1;
    this.borderTop.Dock = DockStyle.Top;

    //headerPanel
    this.headerPanel.Name = "pnHeader";
    this.headerPanel.Controls.Add(this.pnHeaderInfo);
    this.headerPanel.Location = new Point(0, 0);
    this.headerPanel.Size = new Size(1, 22);
    this.headerPanel.Dock = DockStyle.Top;
    this.headerPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;

    // 
    // toolPanel
    // 
    this.toolPanel.Name = "pnToolbar";
    this.toolPanel.AutoSize = true;
    this.toolPanel.Location = new System.Drawing.Point(0, 0);
    this.toolPanel.Size = new System.Drawing.Size(1, 24);
    this.toolPanel.Dock = System.Windows.Forms.DockStyle.Top;
    this.toolPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;

    // 
    // summaryContainer
    // 
    this.summaryContainer.Name = "pnSummary";
    this.summaryContainer.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
    this.summaryContainer.Dock = DockStyle.Fill;

    this.summaryContainer.Resize += new EventHandler(this.SummaryContainerResize);
    this.summaryContainer.Paint += DrawBackground;
    // 
    // waitControl
    // 
    this.waitControl.Name = "waitControl";
    this.waitControl.Visible = false;
    this.waitControl.Caption = CommonServicesSR.PleaseWait;
    this.waitControl.Description = CommonServicesSR.SummaryInfoLoading;

    // adding to container
    summaryContainer.Controls.Add(this.waitControl);
    // 
    // SummaryWindow2
    // 
    this.Name = "SummaryContainerControl";
    this.Size = new System.Drawing.Size(560, 286);
    this.Controls.Add(this.summaryContainer);
    this.Controls.Add(this.borderTop);
    this.Controls.Add(this.headerPanel);

    this.Controls.Add(this.toolPanel);

    ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).EndInit();
    ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();

    this.ResumeLayout(false);
  }

  public int ItemCount
  {
    get
    {
      // Search is delegated to the current panel when it provides one; otherwise the count is 0.
      if (SearchTarget == null)
        return 0;
      return SearchTarget.ItemCount;
    }
  }

  public ITextSearchProvider NextTarget
  {
    get
    {
      return null;
    }
  }

  public virtual ITextSearchProvider SearchTarget
  {
    get
    {
      // Only panels that implement ITextSearchProvider take part in search.
      ITextSearchProvider provider = summaryControls[GetCurrentType()] as ITextSearchProvider;
      if (provider != null)
        return provider.SearchTarget;
      return null;
    }
  }

  public ITextSearchProvider GetSearchTargetByName(string targetName)
  {
    return null;
  }

  public void SetSearchFilter(string filter)
  {
  }

  private void VisualStyleService_Created(IVisualStyleService visualSytle)
  {
    // Applies the current style immediately after subscribing, so the header does not wait for the
    // first style change.
    visualSytle.StyleChanged += StyleChanged;
    StyleChanged(visualSytle, EventArgs.Empty);
  }
}
