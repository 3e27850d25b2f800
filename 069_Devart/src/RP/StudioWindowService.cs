/*
 * Hosts the studio's tool and document windows on the main form's DevExpress dock and document
 * managers, on top of WindowServiceBase. Initialize wires up the bar manager, the window menu, the
 * standard close and "Windows" command handlers, and the form load events. The create methods
 * build ToolWindow and DocumentWindow objects, hook their events through
 * AssignDockingStyleHandlers, and record them in the shared toolWindows list, which the close,
 * load and unload paths walk. Two nesting counters batch work: one suspends layout, and the other
 * defers activation to a single pending window.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using Devart.Shell;
using Devart.Shell.Common;

namespace RP
{
  internal sealed class StudioWindowService : WindowServiceBase, IDockingManagerHost, IWindowService
  {
    private BarManager VSCommandBarManager;
    private BarDockingMenuItem m_windowMenuItem;
    /// <summary>
    /// Set only by OnMainFormLoaded; until then AfterDocumentSetActive ignores activation requests.
    /// </summary>
    private bool m_IsFormLoaded;
    private CommandTargetHelper m_StudioCommandsFilter;
    private StudioLayoutResource m_studioLayoutResource;
    /// <summary>
    /// Set to true by Unload and never cleared.
    /// </summary>
    private bool m_IsFormClosing;
    private readonly StudioMainForm m_MainForm;

    public StudioWindowService()
    {
      // Resolved once at construction; the cast throws if the registered IStudioMainForm is not a
      // StudioMainForm.
      m_MainForm = (StudioMainForm)ServiceManager.GetService<IStudioMainForm>();
    }

    #region UI
    /// <summary>
    /// Both managers are null when there is no main form or when the form's manager is not of the
    /// expected type.
    /// </summary>
    internal ExtendDockManager DockingManager { get { return MainForm != null ? MainForm.DockManager as ExtendDockManager : null; } }
    internal DocumentManager DocumentManager { get { return MainForm != null ? MainForm.DocumentManager as DocumentManager : null; } }

    object IDockingManagerHost.DockingManager { get { return DockingManager; } }
    object IDockingManagerHost.DocumentManager { get { return DocumentManager; } }

    protected override bool IsFormLoaded
    {
      get { return m_IsFormLoaded; }
    }

    internal bool IsFormClosing
    {
      get { return m_IsFormClosing; }
      private set { m_IsFormClosing = value; }
    }
    #endregion

    #region StudioMainForm
    internal StudioMainForm MainForm { get { return m_MainForm; } }

    /// <summary>
    /// Called after a layout change, an active-window change or a dock-state change, so the form
    /// recomputes its layout.
    /// </summary>
    private void RefreshMainFormLayout()
    {
      MainForm.FormResizeBegin();
    }
    #endregion

    #region BeginLayout/EndLayout (suspend/resume)

    private int suspendCounter = 0;
    private bool wasDocumentVisible;
    private IWindow suspendActiveWindow;

    /// <summary>
    /// Calls nest, and only the outermost pair does the work: Begin, Begin, End, End moves the
    /// counter 1, 2, 1, 0. The window is captured and layout suspended on the first Begin, and
    /// resumed only on the last End.
    /// </summary>
    public void BeginLayout()
    {
      if (suspendCounter == 0)
      {
        suspendActiveWindow = ActiveWindow;
        // Records whether the captured window was a visible document, so EndLayout can show it
        // again before layout resumes.
        wasDocumentVisible = suspendActiveWindow is IDocumentWindow && suspendActiveWindow.Visible;
        SuspendLayout(true);
      }
      suspendCounter++;
    }

    public void EndLayout()
    {
      // The counter never goes below zero; a call made while it is already zero still runs the
      // resume block.
      if (suspendCounter > 0)
        suspendCounter--;

      if (suspendCounter == 0)
      {
        // The captured document is shown first, then layout resumes, then any window that became
        // active meanwhile is shown, so it ends up in front.
        if (wasDocumentVisible)
          suspendActiveWindow.Show();
        SuspendLayout(false);
        if (ActiveWindow != null && ActiveWindow != suspendActiveWindow)
          ActiveWindow.Show();
        MainForm.Invalidate(true);
        suspendActiveWindow = null;
      }
    }

    #endregion

    #region Layout
    public override WindowsLayout Layout
    {
      get { return ChromeManager.Layout; }
      set
      {
        ChromeManager.Layout = value;
        RefreshMainFormLayout();
      }
    }

    /// <summary>
    /// Initializes lazily and returns without loading when there is no main form; EndInit sits in
    /// finally, so the dock manager leaves init mode even if the base load throws.
    /// </summary>
    public override void LoadFromCache(Stream stream)
    {
      if (!IsInitialized)
        Initialize();
      if (MainForm == null)
        return;

      DockingManager.BeginInit();
      try
      {
        base.LoadFromCache(stream);
      }
      finally
      {
        DockingManager.EndInit();
      }
    }
    #endregion

    #region ActiveWindow
    public override IWindow ActiveWindow
    {
      protected set
      {
        // Only a real change refreshes the layout and raises the change event; setting the same
        // window again does nothing.
        if (base.ActiveWindow != value)
        {
          base.ActiveWindow = value;
          RefreshMainFormLayout();
          OnActiveWindowChanged(value);
        }
      }
    }

    private int suspendActiveWindowCounter = 0;
    private IWindow pendingActiveWindow;

    private bool IsActiveWindowChangeSuspended
    {
      get { return suspendActiveWindowCounter != 0; }
    }

    /// <summary>
    /// While the counter is nonzero, AfterDocumentSetActive only remembers the latest window.
    /// Activating A and then B during suspension applies only B, once the counter returns to zero.
    /// </summary>
    public void BeginActiveWindowChangeLayout()
    {
      suspendActiveWindowCounter++;
    }

    public void EndActiveWindowChangeLayout()
    {
      if (suspendActiveWindowCounter > 0)
        suspendActiveWindowCounter--;
      if (suspendActiveWindowCounter == 0)
      {
        // The pending window is skipped when it is already active, and it is cleared either way.
        if (pendingActiveWindow != null && pendingActiveWindow != ActiveWindow)
          AfterDocumentSetActive(pendingActiveWindow);
        pendingActiveWindow = null;
      }
    }

    public void AfterDocumentSetActive(IWindow window)
    {
      if (IsActiveWindowChangeSuspended)
      {
        pendingActiveWindow = window;
        return;
      }
      // Outside suspension, requests made while the chrome manager applies a layout, or before the
      // form has loaded, are dropped, not queued.
      if (!ChromeManager.IsInApplyLayout && IsFormLoaded)
        ActiveWindow = window;
    }
    #endregion

    #region OnInitializing
    protected override void Initialize()
    {
      base.Initialize();
      if (MainForm != null)
      {
        // Runs only after base initialization; everything below needs the main form.
        VSCommandBarManager = CommandBarService.CreateBarManager(MainForm);

        DockingManager.Images = ServiceManager.Images.ImageList;

        // The dock manager's Load event repairs off-screen float positions, and the form's Load
        // event (hooked at the end) finishes setup.
        DockingManager.Load += OnMainFormLoad;
        ServiceManager.Shell.Unload += OnShellUnload;

        // The docking submenu is added only when the "CRWindowMenu" item exists and is a
        // WindowShowMenu; the cast to CommandBarService throws for any other command bar service.
        var mi = ((CommandBarService)ServiceManager.CommandBars).GetItem("CRWindowMenu") as WindowShowMenu;
        if (mi != null)
        {
          var wsbMenu = new DockingMenuBarSubItem(mi, 0);
          mi.Controls.Add(wsbMenu);
          m_windowMenuItem = (BarDockingMenuItem)wsbMenu.BarItem;
        }

        // The command filter and the four standard command handlers are installed only when the
        // shell's IdeType differs from (IdeType)3.
        if (ServiceManager.Shell.IdeType != (IdeType)3)
        {
          m_StudioCommandsFilter = new CommandTargetHelper();
          ((IFilterCommands)ServiceManager.UIShell).AddCommandsFilter(m_StudioCommandsFilter);
          m_studioLayoutResource = new StudioLayoutResource(m_StudioCommandsFilter);

          m_StudioCommandsFilter.RegisterCommandHandlers("Close", "Standard", CloseCommandHandler, CloseCommandStatusHandler);
          // CloseAllButThis and CloseAllWindows get no status handler.
          m_StudioCommandsFilter.RegisterCommandHandlers("CloseAllButThis", "Standard", CloseAllButThisCommandHandler, null);
          m_StudioCommandsFilter.RegisterCommandHandlers("CloseAllWindows", "Standard", CloseAllWindowsCommandHandler, null);
          m_StudioCommandsFilter.RegisterCommandHandlers("Windows", "Standard", WindowsCommandHandler, WindowsCommandStatusHandler);
        }

        MainForm.Load += OnMainFormLoaded;
      }
    }
    #endregion  OnInitializing

    #region Commands
    private void CloseCommandStatusHandler(ICommand command, ref CommandStatus status, object parameter)
    {
      // && binds tighter than ||: the command is enabled for an explicit window parameter, or when
      // a document is active and the main form has focus.
      command.Enabled = parameter is IWindow || ActiveWindow is IDocumentWindow && MainForm.ContainsFocus;
    }

    private void CloseCommandHandler(ICommand command, ref CommandStatus status, object parameter)
    {
      IDocumentService documents = ServiceManager.Documents;
      // An explicit window parameter wins over the active window. Tool windows close directly,
      // documents close through the document service, and any other window is ignored.
      IWindow window = parameter as IWindow ?? ActiveWindow;
      if (window is IToolWindow)
      {
        window.Close();
        return;
      }
      if (window is IDocumentWindow)
        documents.CloseDocuments(new IDocument[] { ((IDocumentWindow)window).Document }, default(SaveOptions));
    }

    private void WindowsCommandStatusHandler(ICommand command, ref CommandStatus status, object parameter)
    {
      // Shown and enabled as soon as an entry is not an IToolWindow, or is a visible tabbed tool
      // window. Otherwise, including when the list is empty, it is hidden and disabled.
      command.Enabled = command.Visible = true;
      foreach (IWindow window in toolWindows)
      {
        IToolWindow toolWindow = window as IToolWindow;
        if (toolWindow == null || toolWindow.Visible && toolWindow.IsTabbed)
          return;
      }
      command.Enabled = command.Visible = false;
    }

    private void WindowsCommandHandler(ICommand command, ref CommandStatus status, object parameter)
    {
      using (WindowsDialog dialog = new WindowsDialog())
      {
        dialog.ShowDialog(DialogOwner);
        // The chosen window is shown only when the dialog returns OK.
        if (dialog.DialogResult == DialogResult.OK)
          dialog.GetSelectedWindow().Show();
      }
    }

    private void CloseAllButThisCommandHandler(ICommand command, ref CommandStatus status, object parameter)
    {
      // A non-tabbed active tool window is not kept. In that case the active document is kept
      // instead, and a depended document is replaced by its parent.
      IToolWindow activeToolWindow = ServiceManager.Windows.ActiveWindow as IToolWindow;
      if (activeToolWindow != null && !activeToolWindow.IsTabbed)
        activeToolWindow = null;

      IDocumentService documents = ServiceManager.Documents;
      IDocument activeDocument = null;
      if (activeToolWindow == null)
        activeDocument = documents.ActiveDocument;
      if (activeDocument is IDependedDocument)
        activeDocument = ((IDependedDocument)activeDocument).ParentDocument;

      List<IDocument> documentsToClose = new List<IDocument>();
      foreach (IDocument document in (IEnumerable<IDocument>)documents)
      {
        if (document != activeDocument)
        {
          // Documents whose parent is the kept document also stay open. If D is active with parent
          // P, then P and every document whose parent is P remain.
          if (!(document is IDependedDocument) || ((IDependedDocument)document).ParentDocument != activeDocument)
            documentsToClose.Add(document);
        }
      }

      // Tabbed tool windows are closed only when the document service reports that closing
      // succeeded.
      if (documents.CloseDocuments(documentsToClose, default(SaveOptions)))
        CloseAllMdiWindows(activeToolWindow);
    }

    private void CloseAllWindowsCommandHandler(ICommand command, ref CommandStatus status, object parameter)
    {
      if (ServiceManager.Documents.CloseDocuments(null, default(SaveOptions)))
        CloseAllMdiWindows(null);
    }
    #endregion Commands

    #region CreateToolWindow
    protected override IToolWindow CreateToolWindow(ToolWindowInfo info)
    {
      ToolWindow toolWindow = new ToolWindow(this, info);
      AssignDockingStyleHandlers(toolWindow, true);

      ToolWindow masterToolWindow = null;

      // Looks for an existing window with the same Id and appends the new one to the end of its
      // master/slave chain. With A→B already present, a new C gets B as its master and
      // B.SlaveToolWindow becomes C.
      foreach (IWindow window in toolWindows)
      {
        IToolWindow tw = window as IToolWindow;
        if (tw != null && tw.ID == info.Id)
        {
          masterToolWindow = tw as ToolWindow;
          break;
        }
      }

      if (masterToolWindow != null)
      {
        while (masterToolWindow.SlaveToolWindow != null)
          masterToolWindow = masterToolWindow.SlaveToolWindow;
        masterToolWindow.SlaveToolWindow = toolWindow;
        toolWindow.MasterToolWindow = masterToolWindow;
      }

      toolWindow.AutoHides = false;

      toolWindows.Add(toolWindow);
      return toolWindow;
    }
    #endregion CreateToolWindow

    #region EnableTrackProperties
    private void EnableTabbedMdiManager()
    {
      // Hooked from OnMainFormLoaded and unhooked in OnShellUnload.
      DocumentManager.View.DocumentClosing += DocumentManager_View_DocumentClosing;
      DocumentManager.View.DocumentAdded += DocumentManager_View_DocumentAdded;
    }
    #endregion EnableTrackProperties
    #region CloseAllMdiWindows
    private void CloseAllMdiWindows(IWindow except)
    {
      // Walks backwards, so entries removed from toolWindows while closing do not shift indexes
      // that have not been visited yet.
      for (int i = toolWindows.Count - 1; i >= 0; i--)
      {
        IWindow window = toolWindows[i];
        if (window == except)
          continue;
        ToolWindow toolWindow = window as ToolWindow;
        if (toolWindow != null && toolWindow.IsTabbed && toolWindow.Visible)
          toolWindow.Close();
      }
    }

    private void CloseAllOpenedToolWindows()
    {
      // Collected into a separate list first, because closing can modify toolWindows. Each window
      // is then closed, releases its hosted control and is disposed.
      List<ToolWindow> hostedToolWindows = new List<ToolWindow>();
      foreach (IWindow window in toolWindows)
      {
        ToolWindow toolWindow = window as ToolWindow;
        if (toolWindow != null && toolWindow.HostedControl != null)
          hostedToolWindows.Add(toolWindow);
      }
      hostedToolWindows.ForEach(toolWindow =>
      {
        toolWindow.Close();
        toolWindow.ReleaseHostedControl();
        toolWindow.Dispose();
      });
    }
    #endregion CloseAllMdiWindows
    #region EventHandlers
    private void OnShellUnload(object sender, EventArgs e)
    {
      if (MainForm != null)
      {
        Trace.WriteLine("StudioWindowService Unload");
        CloseAllOpenedToolWindows();
        if (DockingManager == null)
          Trace.WriteLine("StudioWindowService Unload - DockingManager is null");
        if (DocumentManager == null)
          Trace.WriteLine("StudioWindowService Unload - DocumentManager is null");
        if (DocumentManager.View == null)
          Trace.WriteLine("StudioWindowService Unload - DocumentManager.View is null");
        DocumentManager.View.DocumentClosing -= DocumentManager_View_DocumentClosing;
        DocumentManager.View.DocumentAdded -= DocumentManager_View_DocumentAdded;
        Trace.WriteLine("StudioWindowService Unload - finished");
      }
    }

    #endregion

    #region InternalMethods

    #region CreateDocument
    public override IDocumentWindow CreateDocumentWindow(IDocument document)
    {
      return createDocumentWindow(document, true);
    }

    /// <summary>
    /// Reuses the document's existing DocumentWindow. Otherwise, unless the manager is disposing,
    /// it docks a new one into the group holding the active document, records it and raises the
    /// created event. It returns null for a null document, or when no window exists and the manager
    /// is disposing.
    /// </summary>
    internal IDocumentWindow createDocumentWindow(IDocument document, bool activate)
    {
      if (document == null)
        return null;

      DocumentWindow documentWindow = document.Window as DocumentWindow;
      if (documentWindow == null && !DocumentManager.IsDisposing)
      {
        var tabbedViewController = DocumentManager.View.Controller as TabbedViewController;
        var suitableGroup = FindSuitableGroup(tabbedViewController);
        documentWindow = new DocumentWindow(this, document);
        AssignDockingStyleHandlers(documentWindow, true);
        tabbedViewController.Dock(documentWindow.GetDockPanel(), suitableGroup, 0);
        toolWindows.Add(documentWindow);
        OnWindowCreated(documentWindow);
      }
      if (activate && documentWindow != null)
      {
        documentWindow.Show();
        // Activation goes through AfterDocumentSetActive so that suspension and the load checks
        // still apply.
        AfterDocumentSetActive(documentWindow);
      }

      return documentWindow;
    }

    private DocumentGroup FindSuitableGroup(TabbedViewController tabbedViewController)
    {
      if (tabbedViewController == null)
        return null;

      // Returns null when no group contains the active document, in which case Dock receives a
      // null group.
      return tabbedViewController.View.DocumentGroups.FirstOrDefault(group =>
        group.Items.Contains(tabbedViewController.View.ActiveDocument));
    }
    #endregion CreateDocument

    #region AssignDockingStyleHandlers
    private void AssignDockingStyleHandlers(DockableWindow window, bool assign)
    {
      if (assign)
      {
        window.DockStateChanged += Window_DockStateChanged;
        if (window is DocumentWindow)
        {
          var docWindow = (DocumentWindow)window;
          docWindow.WindowReady += OnWindowReady;
          docWindow.DocumentActivated += DocumentWindow_DocumentActivated;
          // Closed is hooked only for document windows, so only they are removed from toolWindows
          // by Window_Closed.
          window.Closed += Window_Closed;
        }
      }
      else
      {
        window.DockStateChanged -= Window_DockStateChanged;
        if (window is DocumentWindow)
        {
          var docWindow = (DocumentWindow)window;
          docWindow.WindowReady -= OnWindowReady;
          docWindow.DocumentActivated -= DocumentWindow_DocumentActivated;
          window.Closed -= Window_Closed;
        }
      }
    }
    #endregion AssignDockingStyleHandlers
    #region ExtractPanels

    /// <summary>
    /// Recursively flattens a panel tree into its leaf panels; a container with two leaves yields
    /// those two. A leaf without a Tag throws.
    /// </summary>
    private static List<DockPanel> ExtractPanels(DockPanel panel)
    {
      if (panel == null)
        throw new ArgumentNullException("panel");

      List<DockPanel> result = new List<DockPanel>();
      if (panel.Count > 0)
      {
        for (int i = 0; i < panel.Count; i++)
        {
          result.AddRange(ExtractPanels(panel[i]));
        }

      }
      else
      {
        if (panel.Tag == null)
          throw new InvalidOperationException("Panel tag does not exist.");

        result.Add(panel);
      }

      return result;
    }

    #endregion ExtractPanels

    #endregion InternalMethods

    #region Overrides

    #region Unload
    public override void Unload()
    {
      // The flag is set before disposal. Each IToolWindow entry is cast to IDisposable, which
      // throws if an entry does not implement it.
      m_IsFormClosing = true;
      if (MainForm != null)
      {
        foreach (IWindow toolWindow in toolWindows)
        {
          if (toolWindow is IToolWindow)
            ((IDisposable)toolWindow).Dispose();
        }
      }
    }
    #endregion Unload

    #endregion

    #region EventHandlers

    #region MainFormEvents

    private void OnMainFormLoad(object sender, EventArgs e)
    {
      // Checks visible, non-auto-hidden windows with no hosted control that are floating or
      // active. Their float rectangle is tested against the union of all screen bounds and reset
      // to 300×300 at (300,100) when it misses every screen.
      for (int i = 0; i < toolWindows.Count; i++)
      {
        ToolWindow dock = toolWindows[i] as ToolWindow;
        if (dock != null && !dock.AutoHides && dock.HostedControl == null && dock.Visible)
        {
          if (!dock.IsTabbed || ServiceManager.Windows.ActiveWindow == dock)
          {
            Rectangle screen = new Rectangle();
            // The union starts from an empty rectangle at the origin, so one screen at
            // (1920,0,1920,1080) gives a union of (0,0,3840,1080).
            foreach (Screen scr in Screen.AllScreens)
              screen = Rectangle.Union(screen, scr.Bounds);
            Rectangle tw = new Rectangle(dock.DockPanel.FloatLocation, dock.DockPanel.FloatSize);
            if (!tw.IntersectsWith(screen))
            {
              dock.DockPanel.FloatLocation = new Point(300, 100);
              dock.DockPanel.FloatSize = new Size(300, 300);
              if (dock.DockPanel.FloatForm != null)
              {
                dock.DockPanel.FloatForm.Size = new Size(300, 300);
                dock.DockPanel.FloatForm.Location = new Point(300, 100);
              }
            }
          }
        }
      }
    }

    private void DocumentManager_View_DocumentClosing(object sender, DocumentCancelEventArgs e)
    {
      DockableWindow window = null;
      if (e.Document != null)
      {
        // The tag is set by DocumentManager_View_DocumentAdded; documents without a DockableWindow
        // tag close normally.
        window = e.Document.Tag as DockableWindow;
      }

      if (window != null)
      {
        ((ISynchronizeInvoke)ServiceManager.SyncInvoke).BeginInvoke(
          new MethodInvoker(() => ServiceManager.Commands.InvokeCommand("Close", "Standard", window)), null);
        // The view's own close is cancelled. The "Close" command is posted asynchronously with the
        // window as its parameter, so CloseCommandHandler runs after this event returns.
        e.Cancel = true;
      }
    }

    #endregion MainFormEvents

    #region OnMainFormLoaded
    private void OnMainFormLoaded(object sender, EventArgs e)
    {
      m_IsFormLoaded = true;
      // The form is marked loaded before hosted controls are notified, so activations they trigger
      // are not dropped.
      EnableTabbedMdiManager();

      // Any change to toolWindows while the loop runs throws, naming the action and the affected
      // captions. The catch block rethrows it with the caption of the last window processed.
      var suppressLayoutErrors = new NotifyCollectionChangedEventHandler((_, arg) =>
      {
        string message = $"Inappropriate collection modification.\r\nAction = {arg.Action}";

        // Reset carries no item list; Add reads NewItems, and every other action reads OldItems.
        if (arg.Action != NotifyCollectionChangedAction.Reset)
          message += "\r\nChanged Items = " + string.Join(", ",
            (arg.Action == NotifyCollectionChangedAction.Add ? arg.NewItems : arg.OldItems).Cast<IWindow>().Select(window => window.Caption));

        throw new InvalidOperationException(message);
      });
      toolWindows.CollectionChanged += suppressLayoutErrors;
      string lastTitle = null;
      try
      {
        foreach (IWindow window in toolWindows)
        {
          lastTitle = window.Caption;
          IToolWindow tw = window as IToolWindow;
          if (tw != null && tw.Visible)
          {
            IToolWindowControlInteraction controlInteraction = tw.HostedControl as IToolWindowControlInteraction;
            controlInteraction?.OnToolWindowActivated();
          }
        }
      }
      catch (InvalidOperationException ex)
      {
        throw new InvalidOperationException(ex.Message + Environment.NewLine + "Last processed window = " + lastTitle, ex);
      }
      finally
      {
        // Removed in finally, so the check applies only during this loop.
        toolWindows.CollectionChanged -= suppressLayoutErrors;
      }
    }
    #endregion OnMainFormLoaded

    #region DocumentManager_View_DocumentAdded
    void DocumentManager_View_DocumentAdded(object sender, DocumentEventArgs e)
    {
      // Ignored while the chrome manager applies a layout.
      if (ChromeManager.IsInApplyLayout)
        return;

      if (e.Document.IsDockPanel)
      {
        DockPanel docPanel = e.Document.GetDockPanel();
        // Uses the panel's tag, or looks the tool window up by panel ID. It throws when the panel
        // is neither a known tool window nor an IDockPanel, and copies a found tool window into
        // the document tag for DocumentClosing.
        IToolWindow docPanelTag = docPanel.Tag as IToolWindow ??
                                  ServiceManager.Windows.FindToolWindow(docPanel.ID);
        IDockPanel staticDockPanelTag = docPanel.Tag as IDockPanel;

        if (docPanelTag == null && staticDockPanelTag == null)
          throw new InvalidOperationException("Unknown tool window");

        if (docPanelTag != null)
          e.Document.Tag = docPanelTag;
      }
    }
    #endregion DocumentManager_View_DocumentAdded

    #region Window_Closed
    private void Window_Closed(object sender, EventArgs e)
    {
      // Unhooks the window's events before removing it and raising the closed event, so no handler
      // refers to a removed window.
      DockableWindow wnd = (DockableWindow)sender;
      AssignDockingStyleHandlers(wnd, false);
      toolWindows.Remove(wnd);
      OnWindowClosed(wnd);
    }

    private void Window_DockStateChanged(object sender, EventArgs e)
    {
      RefreshMainFormLayout();
    }
    #endregion Window_Closed
    #region DocumentWindow_DocumentActivated
    private void DocumentWindow_DocumentActivated(IDocumentWindow window, IDocumentView oldView, IDocumentView newView)
    {
      // Forwards to the base handling first, then raises the active-window change for the same
      // window.
      document_DocumentActivated(window, oldView, newView);
      OnActiveWindowChanged(window);
    }
    #endregion DocumentWindow_DocumentActivated
    #region Window_Updated
    private void OnWindowReady(object sender, EventArgs e)
    {
      OnWindowReady((IWindow)sender);
    }
    #endregion Window_Updated

    #endregion

  }
}
