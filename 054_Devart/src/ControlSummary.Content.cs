/*
 * Handles the summary window's painting, toolbar commands and outside events, and finishes its
 * background loads. Each command has two handlers. The execute handler switches the view type,
 * navigates or reloads. The update handler sets Enabled and Checked on the command and on its
 * toolbar button. Hierarchy and object-manager events do not load anything directly. They set
 * summaryTimer.Tag and start summaryTimer, and its tick calls GetSummaryInfo, so a burst of events
 * ends in one load. GetSummaryInfoCompleted hides the wait indicator, stores and displays the
 * result, and takes the finished controller off the controllers list.
 */
using System;
using System.Collections.Generic;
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

internal partial class SummaryWindow2
{
  /// <summary>
  /// Paint handler for summaryContainer. ControlVisibleChanged runs first, so a pending reload
  /// starts on the first paint whose clip is not empty. The message is drawn only when an object is
  /// shown and its SupportedTypes has no bit in common with the current view type. For example, an
  /// object that supports only QuickSummary and Ddl, viewed in Data mode, gives None here and gets
  /// the centered message in the skin's control text color.
  /// </summary>
  private void DrawBackground(object sender, PaintEventArgs e)
  {
    ControlVisibleChanged(e.Graphics.IsVisibleClipEmpty);

    if (summaryObject != null && (summaryObject.SupportedTypes & GetCurrentType()) == SummaryTypes.None)
    {
      Color color = CommonSkins.GetSkin(UserLookAndFeel.Default).Colors[CommonColors.ControlText];
      TextRenderer.DrawText(e.Graphics, CommonServicesSR.SummaryViewNotSupportedBySummaryObject, Font, ClientRectangle, color, textFormattingRules);
    }
  }

  /// <summary>
  /// Returns early while waitControl is not assigned.
  /// </summary>
  private void SummaryContainerResize(object sender, EventArgs e0)
  {
    if (waitControl == null)
      return;

    PanelControl container = (PanelControl)sender;

    // Centers the wait indicator. For example, a 400x300 container and a 200x50 indicator give
    // Left 100 and Top 125.
    waitControl.Left = (container.Width - waitControl.Width) / 2;
    waitControl.Top = (container.Height - waitControl.Height) / 2;

    // Repaints so DrawBackground centers its message in the new size.
    container.Invalidate();
  }

  /// <summary>
  /// Each command name is registered under a category ("Summary" or "Standard") with its execute
  /// and update handlers. InitializeToolbar binds buttons to the same name and category pairs, so
  /// the strings must match in both places. Print is registered here but gets no toolbar button in
  /// InitializeToolbar.
  /// </summary>
  private void RegisterCommands()
  {
    RegisterCommandHandlers(
      "SummaryViewProperties", "Summary",
      CommandViewProperties,
      UpdateCommandViewProperties);

    RegisterCommandHandlers(
      "SummaryViewDdl", "Summary",
      CommandViewDdl,
      UpdateCommandViewDdl);

    RegisterCommandHandlers(
      "SummaryViewData", "Summary",
      CommandViewData,
      UpdateCommandViewData);

    RegisterCommandHandlers(
      "NavigateBack", "Summary",
      CommandNavigateBack,
      UpdateCommandNavigateBack);

    RegisterCommandHandlers(
      "NavigateForward", "Summary",
      CommandNavigateForward,
      UpdateCommandNavigateForward);

    RegisterCommandHandlers(
      "NavigateUp", "Summary",
      CommandNavigateUp,
      UpdateCommandNavigateUp);

    RegisterCommandHandlers(
      "SynchronizeWithDbExplorer", "Summary",
      CommandSynchronizeWithDbExplorer,
      UpdateCommandSynchronizeWithDbExplorer);

    RegisterCommandHandlers(
      "Refresh", "Standard",
      CommandRefresh,
      UpdateCommandRefresh);

    RegisterCommandHandlers(
      "StopRefresh", "Standard",
      CommandStopRefresh,
      UpdateCommandStopRefresh);

    RegisterCommandHandlers(
      "Print", "Standard",
      CommandPrint,
      UpdateCommandPrint);
  }

  #region Toolbar

  protected override void InitializeToolbar()
  {
    // Makes toolPanel the host of the bar manager before the base toolbar setup runs.
    barManager.Form = toolPanel;

    base.InitializeToolbar();

    BindButton(barButtonProperties, "SummaryViewProperties", "Summary", true, true);
    BindButton(barButtonDdl, "SummaryViewDdl", "Summary", true, true);
    BindButton(barButtonData, "SummaryViewData", "Summary", true, true);
    BindButton(barButtonBack, "NavigateBack", "Summary", true, true);
    BindButton(barButtonForeward, "NavigateForward", "Summary", true, true);
    BindButton(barButtonUp, "NavigateUp", "Summary", true, true);
    BindButton(barButtonSyncWithDbExplorer, "SynchronizeWithDbExplorer", "Summary", true, true);
    BindButton(barButtonRefresh, "Refresh", "Standard", true, true);
    BindButton(barButtonStopRefresh, "StopRefresh", "Standard", true, true);
  }

  #endregion

  #region Commands

  private void CommandPrint(ICommand command, ref CommandStatus status, object commandArg)
  {
    // The panel for the current type is always present, because the constructor and
    // SetCurrentSummaryObject create it before the type can be used.
    summaryControls[GetCurrentType()].Print();
  }

  private void UpdateCommandPrint(ICommand command, ref CommandStatus status, object arg)
  {
    // Enables Print while the window can take focus and is on screen; in any other case this
    // handler leaves command.Enabled as it was.
    if (CanFocus && IsOnScreen)
    {
      command.Enabled = true;
    }
  }

  private void CommandRefresh(ICommand command, ref CommandStatus status, object commandArg)
  {
    GetSummaryInfo(UpdateMode.CommandRefresh);
  }

  private void UpdateCommandRefresh(ICommand command, ref CommandStatus status, object commandArg)
  {
    // IsGetSummaryInfoWorking is true while any controller is busy or the current panel reports
    // IsRefreshing, so Refresh and Stop are always in opposite states.
    barButtonRefresh.Enabled = command.Enabled = !IsGetSummaryInfoWorking;
  }

  private void CommandStopRefresh(ICommand command, ref CommandStatus status, object commandArg)
  {
    CancelGetSummaryInfoThread();
  }

  private void UpdateCommandStopRefresh(ICommand command, ref CommandStatus status, object commandArg)
  {
    barButtonStopRefresh.Enabled = command.Enabled = IsGetSummaryInfoWorking;
  }

  private void CommandViewProperties(ICommand command, ref CommandStatus status, object commandArg)
  {
    // SetCurrentType creates the panel if needed and reloads in CommandViewControl mode. That mode
    // neither adds a history entry nor forces a reload when the view already has a cached result.
    SetCurrentType(SummaryTypes.QuickSummary);
  }

  private void UpdateCommandViewProperties(ICommand command, ref CommandStatus status, object commandArg)
  {
    // Down and Checked are true only for the active view, so the three view buttons behave as one
    // exclusive group.
    barButtonProperties.Enabled = command.Enabled = (summaryObject != null);
    barButtonProperties.Down = command.Checked = (GetCurrentType() == SummaryTypes.QuickSummary);
  }

  private void CommandViewDdl(ICommand command, ref CommandStatus status, object commandArg)
  {
    SetCurrentType(SummaryTypes.Ddl);
  }

  private void UpdateCommandViewDdl(ICommand command, ref CommandStatus status, object commandArg)
  {
    barButtonDdl.Enabled = command.Enabled = (summaryObject != null);
    barButtonDdl.Down = command.Checked = (GetCurrentType() == SummaryTypes.Ddl);
  }

  private void CommandViewData(ICommand command, ref CommandStatus status, object commandArg)
  {
    SetCurrentType(SummaryTypes.Data);
  }

  private void UpdateCommandViewData(ICommand command, ref CommandStatus status, object commandArg)
  {
    barButtonData.Enabled = command.Enabled = (summaryObject != null);
    barButtonData.Down = command.Checked = (GetCurrentType() == SummaryTypes.Data);
  }

  private void CommandNavigateBack(ICommand command, ref CommandStatus status, object commandArg)
  {
    // Back, Forward and Up call DoGetSummaryInfo directly, skipping the on-screen and
    // hierarchy-refresh checks in GetSummaryInfo.
    DoGetSummaryInfo(UpdateMode.CommandNavigateBack);
  }

  private void UpdateCommandNavigateBack(ICommand command, ref CommandStatus status, object commandArg)
  {
    // Disabled while a load runs, so the history position cannot move in the middle of a request.
    command.Enabled = barButtonBack.Enabled = (!IsGetSummaryInfoWorking && summaryObjectHistory.CanGoBack);
  }

  private void CommandNavigateForward(ICommand command, ref CommandStatus status, object commandArg)
  {
    DoGetSummaryInfo(UpdateMode.CommandNavigateForward);
  }

  private void UpdateCommandNavigateForward(ICommand command, ref CommandStatus status, object commandArg)
  {
    command.Enabled = barButtonForeward.Enabled = (!IsGetSummaryInfoWorking && summaryObjectHistory.CanGoForward);
  }

  private void CommandNavigateUp(ICommand command, ref CommandStatus status, object commandArg)
  {
    DoGetSummaryInfo(UpdateMode.CommandNavigateUp);
  }

  private void UpdateCommandNavigateUp(ICommand command, ref CommandStatus status, object commandArg)
  {
    bool canNavToParent = false;

    if (summaryObject != null)
    {
      // Up is enabled only when a controller is registered for the object's runtime type and
      // returns a parent for it.
      ISummaryController summaryController
        = ServiceManager.GetService<ISummaryWindowService>().GetController(summaryObject.GetType());
      if (summaryController != null)
      {
        canNavToParent = (summaryController.GetParent(summaryObject) != null);
      }
    }

    barButtonUp.Enabled = command.Enabled = canNavToParent;
  }

  private void CommandSynchronizeWithDbExplorer(ICommand command, ref CommandStatus status, object commandArg)
  {
    // Does nothing when the explorer service or its hierarchy window is not available.
    IExplorerService explorerService = ServiceManager.TryGetService<IExplorerService>();
    IHierarchyWindow hierarchyWindow = null;
    if (explorerService != null) hierarchyWindow = explorerService.HierarchyWindow;

    if (hierarchyWindow == null) return;

    // A connection-level object selects its connection node directly. Database objects and
    // collections are located through a path expanded in the connection's hierarchy.
    if (summaryObject is IDataConnectionSupport)
    {
      hierarchyWindow.SelectNode(((IDataConnectionSupport)summaryObject).DataConnection, true);
    }
    else
    {
      string path = null;
      IDataConnectionSupport connectionSupport;

      if (summaryObject is IDbObject)
      {
        IDbObject dbObject = (IDbObject)summaryObject;
        connectionSupport = dbObject.ConnectionSupport;
        path = dbObject.GetPath();
      }
      else
      {
        // Any object that is neither a connection support nor an IDbObject must be an
        // IDbObjectCollection at this point, or the cast throws.
        IDbObjectCollection dbObjectCollection = (IDbObjectCollection)summaryObject;
        connectionSupport = dbObjectCollection.OwnerObject.ConnectionSupport;

        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        BuildPath(sb, dbObjectCollection);
        path = sb.ToString();
      }

      // Expands the connection node first when it is collapsed, then walks the path.
      if (!connectionSupport.DataConnection.IsExpanded)
        hierarchyWindow.ExpandNode(connectionSupport.DataConnection);

      INode node = connectionSupport.Hierarchy.ExpandPath(path, false, false, false);
      // ExpandPath can return null, and a node is selected only when it was found.
      if (node != null) hierarchyWindow.SelectNode(node, true);
    }
  }

  private static void BuildPath(System.Text.StringBuilder pathBuilder, IDbObjectCollection collection)
  {
    IDbObject dbObject = collection.OwnerObject as IDbObject;
    if (dbObject != null)
    {
      pathBuilder.Append(dbObject.GetPath());
      pathBuilder.Append('\u0001');
    }
    else
    {
      IDbObjectCollection dbObjectCollection = collection.OwnerObject as IDbObjectCollection;

      if (dbObjectCollection != null)
      {
        BuildPath(pathBuilder, dbObjectCollection);
        pathBuilder.Append('\u0001');
      }
    }

    pathBuilder.Append(collection.ItemType);
  }

  private void UpdateCommandSynchronizeWithDbExplorer(ICommand command, ref CommandStatus status, object commandArg)
  {
    barButtonSyncWithDbExplorer.Enabled = command.Enabled = (summaryObject != null);
  }
  #endregion

  #region Handlers

  private void HierarchySelectionChanged(object sender, EventArgs e)
  {
    // Ignored before the handle exists and after disposal.
    if ((!IsHandleCreated) || IsDisposed)
      return;

    if (IsOnScreen)
    {
      UpdateFocusedControl();
    }
    else
    {
      // Off screen, the change is only remembered. The next visible paint reloads through
      // ControlVisibleChanged.
      needRefreshOnActivate = true;
    }
  }

  private void HierarchyNodeChanged(object sender, NodeEventArgs e)
  {
    // While the timer is already pending, further node changes are absorbed into that pending
    // tick.
    if (summaryTimer.Enabled) return;

    IDataConnection connection = e.Node as IDataConnection;
    // A change on a connection node is ignored while a load for that same connection support is
    // running.
    if (connection != null && GetSummaryInfoThread != null && ReferenceEquals(connection.ConnectionSupport, ConnectionSupport)) return;

    if (connection == null || connection.IsOpen)
    {
      // A non-null Tag makes SummaryTimerTick reload in CommandRefresh mode; for a closed
      // connection the Tag stays unset and the tick uses None.
      summaryTimer.Tag = e.Node;
    }
    summaryTimer.Start();
  }

  private void HierarchyRefreshStarted(object sender, NodeEventArgs e)
  {
    // Reacts only when the refreshing node maps to the object now shown and no load is running.
    if (!ReferenceEquals(GetSummaryObject(e.Node, null), CurrentSummaryObject) || IsGetSummaryInfoWorking)
      return;

    // Cancelling also sets cancelGetSummaryInfoThreadByRefresh, which lets the next
    // DoGetSummaryInfo go ahead. The flag set below makes timer ticks wait until the hierarchy
    // raises Refreshed or AsyncError.
    CancelGetSummaryInfoThread();
    updateByHierarchyRefreshProcess = true;
    if (!summaryTimer.Enabled)
    {
      if (ServiceManager.Windows.ActiveWindow == Window)
      {
        // A forced refresh is queued only when this window is the active one; otherwise the tick
        // re-reads the selection.
        summaryTimer.Tag = CurrentSummaryObject;
      }

      summaryTimer.Start();
    }
  }

  private void DataConnectionClosing(object sender, EventArgs e)
  {
    // Cancels loads only while the summary window service is loaded.
    if (ServiceManager.IsServiceLoaded<ISummaryWindowService>())
    {
      CancelGetSummaryInfoThread();
    }
  }

  private void DbObjectManagerObjectModified(object sender, DbObjectEventArgs e)
  {
    if (IsGetSummaryInfoWorking)
      return;

    // Reacts to a change of the shown object itself or of an object it directly owns.
    if (ReferenceEquals(summaryObject, e.DbObject) || ReferenceEquals(summaryObject, e.DbObject.OwnerObject))
    {
      summaryTimer.Tag = e.DbObject;
      summaryTimer.Start();
    }
  }

  private void DataConnectionHierarchyRefreshed(object sender, EventArgs e)
  {
    // Subscribed to both Refreshed and AsyncError, so the flag is cleared even when the refresh
    // fails.
    updateByHierarchyRefreshProcess = false;
  }

  private void SummaryTimerTick(object sender, EventArgs e)
  {
    // While a hierarchy refresh is in progress, the timer keeps ticking every 300 ms and each tick
    // returns here.
    if (updateByHierarchyRefreshProcess) return;

    summaryTimer.Stop();

    UpdateMode updateMode = UpdateMode.None;
    // A Tag set by an event means a forced reload. A null Tag gives None, and then
    // DoGetSummaryInfo re-reads the explorer selection.
    if (summaryTimer.Tag != null)
      updateMode = UpdateMode.CommandRefresh;

    // Tag is cleared before the load so the next event starts from a clean state.
    summaryTimer.Tag = null;
    GetSummaryInfo(updateMode);
  }

  /// <summary>
  /// waitTimer starts with each async request and is stopped on completion, so the indicator
  /// appears only for loads that take longer than one 300 ms interval.
  /// </summary>
  private void WaitTimerTick(object sender, EventArgs e)
  {
    waitControl.Visible = true;
    waitControl.Update();
  }

  private void WindowActivated(IWindow currentWindow)
  {
    IToolWindow toolWindow = currentWindow as IToolWindow;

    // Only activation of the tool window with id KnownGuids.IndiaGuid is handled, and it is
    // treated like a selection change.
    if (toolWindow != null && toolWindow.Id == KnownGuids.IndiaGuid)
    {
      HierarchySelectionChanged(currentWindow, EventArgs.Empty);
    }
  }
  #endregion

  #region GetSummaryInfoThread

  private void GetSummaryInfoCompleted(object sender, GetSummaryInfoEventArgs e)
  {
    // Cleared first, so a timer that was waiting for a hierarchy refresh can run again.
    updateByHierarchyRefreshProcess = false;

    // Only requests started with this window as the state object are handled. Others return before
    // the controller is removed.
    if (e.UserState != this)
      return;

    if (e.Cancelled)
    {
      // After a cancel, the indicator stays visible when another controller in the list is still
      // busy, because that load has not finished yet.
      bool hasBusyControllers = false;
      for (int i = 0; i < controllers.Count; i++)
      {
        ISummaryController summaryController = controllers[i];

        if (!ReferenceEquals(summaryController, sender) && summaryController.IsBusy)
        {
          hasBusyControllers = true;
          break;
        }
      }

      if (!hasBusyControllers)
      {
        waitTimer.Stop();
        waitControl.Visible = false;
      }
    }
    else if (!e.Cancelled)
    {
      waitTimer.Stop();
      waitControl.Visible = false;
    }

    if (!e.Cancelled)
    {
      if (e.Error != null)
      {
        // Reports the error through a deferred invocation on ServiceManager.AsyncOperations.Target
        // instead of inside this callback.
        ServiceManager.AsyncOperations.Target.BeginInvoke(new Action<Exception>(delegate(Exception ex)
        {
          ServiceManager.HandleException(this, e.Error);
        }), new Exception[] { e.Error });
      }
      else
      {
        // The panel is shown only when SupportedTypes contains every bit of the current type.
        if (e.SummaryObject != null)
        {
          ((Control)summaryControls[GetCurrentType()]).Visible = ((e.SummaryObject.SupportedTypes & GetCurrentType()) == GetCurrentType());
        }

        // Assigning a different object disposes and clears the cached results; SetSummaryInfo then
        // caches and displays the new one.
        CurrentSummaryObject = e.SummaryObject;
        SetSummaryInfo(e.SummaryObject, e.SummaryInfo);
        ConnectionListHandlers.MarkConnectionListStale();
      }
    }

    // exit from thread
    ISummaryController controller1 = (ISummaryController)sender;
    // The list holds one entry per started request, so one controller can appear twice. Remove
    // takes out a single entry, and the handler is detached only when no entry is left. For
    // example, after two requests the first completion keeps the subscription and the second
    // removes it.
    controllers.Remove(controller1);

    if (!controllers.Contains(controller1))
    {
      controller1.GetSummaryInfoCompleted -= GetSummaryInfoCompleted;
    }

    UpdateControls();
  }

  /// <summary>
  /// Subscribed to history changes in the constructor.
  /// </summary>
  private void ControlFilterChanged(object sender, EventArgs e)
  {
    UpdateControls();
  }

  #endregion

  private void StyleChanged(object sender, EventArgs e)
  {
    // The sender must be the IVisualStyleService; VisualStyleService_Created passes the service
    // itself.
    IVisualStyleService styleService = (IVisualStyleService)sender;
    pnHeaderInfo.BackColor = labelDescription.BackColor = styleService.GetColor(SkinColors.WorkspaceBackColor);
    labelDescription.ForeColor = pnHeaderInfo.ForeColor = styleService.GetColor(SkinColors.WorkspaceForeColor);
  }
}
