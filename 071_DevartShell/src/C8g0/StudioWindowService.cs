/*
 * Keeps the shell's list of open document and tool windows and ties them to the main form's dock
 * and document managers. Tool windows are rebuilt from a cached stream by LoadFromCache, which on
 * first use also hooks the dock manager load, shell unload and main form load events. SaveToCache
 * writes matching records for the tool windows found by discovery. Each window created here is
 * subscribed to change and close events, and the close handler unsubscribes it, removes it from
 * the list and disposes it. Activation notifications pass through a nestable lock (o8qZ/M8qW), and
 * once the main form has loaded, a new active window refreshes the caption and status bar.
 */
using C8g0;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using DevExpress.XtraEditors;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Core.Interfaces.Behavior;
using Devart.Shell.Studio.Services.Windows;

namespace C8g0
{
    internal sealed class StudioWindowService : WindowService, ICacheable, IDockingManager
    {
        /// <summary>
        /// Active window captured when the outermost lock begins, so that M8qW can show it again on
        /// the final unlock.
        /// </summary>
        private IWindow savedActiveWindow;
        private readonly O72q mainWindow;
        private bool restoreSavedWindow;
        /// <summary>
        /// Nesting depth of o8qZ calls; only the step from 0 to 1 and the step back to 0 save and
        /// restore state.
        /// </summary>
        private int lockCount;
        /// <summary>
        /// Windows created or reused by this service. The close handler removes entries, and
        /// DiscardLoadedData removes tool windows.
        /// </summary>
        private readonly ObservableCollection<IWindow> windows;
        /// <summary>
        /// Set only by OnMainFormLoad; until then the ActiveWindow setter ignores every assignment.
        /// </summary>
        private bool mainFormLoaded;
        private bool initialized;
        private bool unloading;
        private bool locked;

        public StudioWindowService()
        {
            windows = new ObservableCollection<IWindow>();
            mainWindow = ServiceManager.GetService<O72q>();
        }

        public override IWindow ActiveWindow
        {
            protected set
            {
                // The assignment is ignored when Q7gs.D7NG() is true, before the main form loads,
                // or when the value is unchanged, so the caption and status bar refresh only on a
                // real change.
                if (!Q7gs.D7NG() && IsMainFormLoaded() && base.ActiveWindow != value)
                {
                    ((ISuspendable)ServiceManager.UIContexts).Suspend();
                    // UI contexts are suspended around the change, and finally resumes them even
                    // if the base setter throws.
                    try
                    {
                        base.ActiveWindow = value;
                    }
                    finally
                    {
                        ((ISuspendable)ServiceManager.UIContexts).Resume();
                    }
                    UpdateCaption();
                    UpdateStatusBar(value);
                }
            }
        }

        /// <summary>
        /// Returns the first focusable form owned by this thread that contains focus, or else the
        /// last such form in Application.OpenForms. For example, with the main form and a focused
        /// dialog open, the dialog is returned.
        /// </summary>
        public override IWin32Window DialogOwner
        {
            get
            {
                Form fwin = null;
                foreach (Form f in Application.OpenForms)
                {
                    if (!f.InvokeRequired && f.CanFocus)
                    {
                        fwin = f;
                        if (f.ContainsFocus)
                            break;
                    }
                }
                if (fwin != null)
                    return fwin;
                // With no usable form, a call from a thread other than the sync-invoke one throws.
                // The main window is returned only once its handle exists, otherwise null.
                if (((ISynchronizeInvoke)ServiceManager.SyncInvoke).InvokeRequired)
                    throw new InvalidOperationException("Can not obtain dialog owner from the secondary thread.");
                if (ServiceManager.MainWindow.Handle != IntPtr.Zero)
                    return ServiceManager.MainWindow;
                return null;
            }
        }

        public override int Count => WindowList().Count;

        internal K8sV O8qE() => mainWindow.DockManager as K8sV;

        internal DevExpress.XtraBars.Docking2010.DocumentManager G8qD() => mainWindow.DocumentManager as DevExpress.XtraBars.Docking2010.DocumentManager;

        private ObservableCollection<IWindow> WindowList() => windows;

        private bool IsMainFormLoaded() => mainFormLoaded;

        private void SetMainFormLoaded(bool value) => mainFormLoaded = value;

        private bool IsInitialized() => initialized;

        private void SetInitialized(bool value) => initialized = value;

        public override IEnumerator<IWindow> GetEnumerator() => WindowList().GetEnumerator();

        /// <summary>
        /// Collects from a snapshot, so the window list may change while windows close. Each
        /// collected window is closed, then s8t7 is called, then it is disposed, in that order.
        /// </summary>
        private void CloseHostedToolWindows()
        {
            var qList = new List<W8t8>();
            foreach (var window in WindowList().ToArray())
            {
                if (window is W8t8 tWindow && tWindow.HostedControl != null)
                    qList.Add(tWindow);
            }
            qList.ForEach(toolWindow =>
            {
                toolWindow.Close();
                toolWindow.s8t7();
                toolWindow.Dispose();
            });
        }

        /// <summary>
        /// Recursively flattens a dock panel tree into its leaf panels, those with no children.
        /// Every leaf must carry a Tag or the walk throws. For example, a split panel holding a
        /// two-panel tab container and one plain panel yields three leaves.
        /// </summary>
        private static List<DockPanel> GetLeafPanels(DockPanel panel)
        {
            if (panel == null)
                throw new ArgumentNullException("panel");
            var list = new List<DockPanel>();
            if (panel.Count > 0)
            {
                for (int i = 0; i < panel.Count; i++)
                    list.AddRange(GetLeafPanels(panel[i]));
            }
            else
            {
                if (panel.Tag == null)
                    throw new InvalidOperationException("Panel tag does not exist.");
                list.Add(panel);
            }
            return list;
        }

        internal bool l8Cx() => unloading;

        private void SetUnloading(bool value) => unloading = value;

        /// <summary>
        /// Splits the input into documents and other windows. Documents close through the document
        /// service with SaveOptions.SaveNo. If that returns false, no other window is closed and
        /// false is returned; otherwise base closes the rest.
        /// </summary>
        public override bool Close(IEnumerable<IWindow> windows)
        {
            var qList = new List<IDocument>();
            var toolWindowList = new List<IWindow>();
            foreach (IWindow window in windows)
            {
                if (window is IDocumentWindow document)
                    qList.Add(document.Document);
                else
                    toolWindowList.Add(window);
            }
            if (qList.Count > 0 && !ServiceManager.Documents.CloseDocuments(qList, SaveOptions.SaveNo))
                return false;
            return base.Close(toolWindowList);
        }

        /// <summary>
        /// Marks itself initialized before the null check, so with no main form it still runs only
        /// once and hooks nothing.
        /// </summary>
        private void Initialize()
        {
            SetInitialized(true);
            if (MainForm == null)
                return;
            O8qE().Load += OnDockManagerLoad;
            ServiceManager.Shell.Unload += OnShellUnload;
            MainForm.Load += OnMainFormLoad;
        }

        /// <summary>
        /// Every tool window restored from the cache starts with AutoHides off.
        /// </summary>
        private IToolWindow CreateToolWindow(ToolWindowInfo info)
        {
            var window = new n8u4(this, info);
            Subscribe(window, true);
            window.AutoHides = false;
            WindowList().Add(window);
            return window;
        }

        /// <summary>
        /// Called from OnMainFormLoad; OnShellUnload removes this handler.
        /// </summary>
        private void SubscribeDocumentAdded()
        {
            G8qD().View.DocumentAdded += OnDocumentAdded;
        }

        private void AttachControllers()
        {
            // Both controllers are constructed with this service and not stored here.
            new C8uC(this);
            new L83H(this);
        }

        private void OnShellUnload(object sender, EventArgs e)
        {
            if (MainForm == null)
                return;
            // Sets unloading first, then closes tool windows that host a control, then stops
            // listening for added documents.
            SetUnloading(true);
            CloseHostedToolWindows();
            if (G8qD().View != null)
                G8qD().View.DocumentAdded -= OnDocumentAdded;
        }

        public override WindowsLayout Layout
        {
            get
            {
                return Q7gs.Layout;
            }
            set
            {
                // Changing the layout also refreshes the main window caption.
                Q7gs.Layout = value;
                UpdateCaption();
            }
        }

        private bool IsLocked() => locked;

        private void SetLocked(bool value) => locked = value;

        public override IDocumentWindow CreateDocumentWindow(IDocument document)
        {
            return e8qH(document, true);
        }

        public override IToolWindow FindToolWindow(Guid id)
        {
            // Linear search that returns the first tool window with the given ID, or null.
            for (int index = 0, c = WindowList().Count; index < c; index++)
            {
                if (WindowList()[index] is IToolWindow v && v.ID == id)
                    return v;
            }
            return null;
        }

        public override void Load()
        {
        }

        public override void Unload()
        {
            if (MainForm == null)
                return;
            // Disposes tool windows over a snapshot but leaves them in the list, unlike
            // DiscardLoadedData.
            foreach (var window in WindowList().ToArray())
            {
                if (window is IToolWindow tWindow)
                    tWindow.Dispose();
            }
        }

        /// <summary>
        /// Reuses the document's existing X83D window. Otherwise, unless the document manager is
        /// disposing, it creates one, subscribes it and docks it at index 0 of the group that holds
        /// the active document. Returns null for a null document or when no window is obtained.
        /// With show true, the window is shown and made active.
        /// </summary>
        internal IDocumentWindow e8qH(IDocument document, bool show)
        {
            if (document == null)
                return null;
            var window = document.Window as X83D;
            if (window == null && !G8qD().IsDisposing)
            {
                var controller = G8qD().View.Controller as ITabbedViewController;
                // FindActiveGroup returns null when no group contains the active document, and
                // that value is passed to Dock as it is.
                var group = FindActiveGroup((TabbedView)controller.View);
                window = new X83D(this, document);
                Subscribe(window, true);
                controller.Dock(window.R8tp(), group, 0);
            }
            if (window == null)
                return null;
            // A reused window is already listed, so it is added only once.
            if (!WindowList().Contains(window))
                WindowList().Add(window);
            if (show)
            {
                window.Show();
                SetActiveWindow(window);
            }
            return window;
        }

        private DocumentGroup FindActiveGroup(TabbedView view)
        {
            return view.DocumentGroups.FirstOrDefault(group => group.Items.Contains(view.ActiveDocument));
        }

        /// <summary>
        /// Every window gets the change callback through I8qj and loses it through k8qS. X83D
        /// windows also get the view-change and close handlers; V83b windows get only the close
        /// handler. Each subscription is undone by the matching false call in OnWindowClosing.
        /// </summary>
        private void Subscribe(X8qN window, bool subscribe)
        {
            if (subscribe)
            {
                window.I8qj(OnWindowChanged);
                if (window is X83D)
                {
                    X83D eEditor = (X83D)window;
                    eEditor.ActiveViewChanged += OnActiveViewChanged;
                    window.Closed += OnWindowClosing;
                }
                else if (window is V83b)
                {
                    window.Closed += OnWindowClosing;
                }
            }
            else
            {
                window.k8qS(OnWindowChanged);
                if (window is X83D)
                {
                    X83D eEditor = (X83D)window;
                    eEditor.ActiveViewChanged -= OnActiveViewChanged;
                    window.Closed -= OnWindowClosing;
                }
                else if (window is V83b)
                {
                    window.Closed -= OnWindowClosing;
                }
            }
        }

        protected override void OnWindowActivated(IWindow window)
        {
            // While locked, activation and deactivation notifications are dropped, so a batch of
            // window changes raises none of them.
            if (!IsLocked())
                base.OnWindowActivated(window);
        }

        protected override void OnWindowDeactivated(IWindow window)
        {
            if (!IsLocked())
                base.OnWindowDeactivated(window);
        }

        /// <summary>
        /// Docks the new panel at a side; the overload below floats it at a point instead.
        /// </summary>
        public IToolWindow AddPanel(DockingSide side, string caption, IToolWindowControl hostedControl, int imageIndex)
        {
            var window = new V83b(this, side, caption, hostedControl, imageIndex);
            Subscribe(window, true);
            WindowList().Add(window);
            return window;
        }

        public IToolWindow AddPanel(Point point, string caption, IToolWindowControl hostedControl, int imageIndex)
        {
            var window = new V83b(this, point, caption, hostedControl, imageIndex);
            Subscribe(window, true);
            WindowList().Add(window);
            return window;
        }

        internal XtraForm MainForm => (XtraForm)mainWindow;

        /// <summary>
        /// The outermost call records the active window and whether it is a visible document window
        /// to show again later. Nested calls only raise the count.
        /// </summary>
        public void o8qZ()
        {
            if (lockCount == 0)
            {
                savedActiveWindow = ActiveWindow;
                restoreSavedWindow = savedActiveWindow is IDocumentWindow && savedActiveWindow.Visible;
                SetLocked(true);
            }
            lockCount++;
        }

        public void M8qW()
        {
            // A call with no matching o8qZ leaves the count at 0 but still runs the unlock steps
            // below.
            if (lockCount > 0)
                lockCount--;
            if (lockCount == 0)
            {
                // The saved document window is shown first, then the lock is released. Next, the
                // active window is shown if it changed during the lock, and finally the main form
                // repaints with its children.
                if (restoreSavedWindow)
                    savedActiveWindow.Show();
                SetLocked(false);
                if (ActiveWindow != null && ActiveWindow != savedActiveWindow)
                    ActiveWindow.Show();
                MainForm.Invalidate(true);
                savedActiveWindow = null;
                restoreSavedWindow = false;
            }
        }

        /// <summary>
        /// Writes the count, then for each tool window its Guid, control type, caption, image id,
        /// restore-visibility flag and pinned flag. LoadFromCache reads the same order, so the two
        /// methods must change together.
        /// </summary>
        public void SaveToCache(Stream stream)
        {
            var detectToolWindows = ToolWindowInfo.DetectToolWindows<ToolWindowInfo>();
            StreamHelper.WriteInt(stream, detectToolWindows.Count);
            foreach (var info in detectToolWindows)
            {
                StreamHelper.WriteGuid(stream, info.Id);
                StreamHelper.WriteString(stream, info.ControlType);
                StreamHelper.WriteString(stream, info.Caption);
                StreamHelper.WriteInt(stream, info.ImageId);
                StreamHelper.WriteBool(stream, info.RestoreVisibility);
                StreamHelper.WriteBool(stream, info.Pinned);
            }
        }

        public void LoadFromCache(Stream stream)
        {
            if (!IsInitialized())
                Initialize();
            if (MainForm == null)
                return;
            // Tool window creation is wrapped in BeginInit/EndInit. EndInit sits in finally, so a
            // stream that fails partway still ends initialization.
            O8qE().BeginInit();
            try
            {
                var count = StreamHelper.ReadInt(stream);
                for (int index = 0; index < count; ++index)
                {
                    // C# evaluates arguments left to right, so the reads follow the write order
                    // used by SaveToCache.
                    var info = new ToolWindowInfo(StreamHelper.ReadGuid(stream), StreamHelper.ReadString(stream),
                        StreamHelper.ReadString(stream), StreamHelper.ReadInt(stream), StreamHelper.ReadBool(stream),
                        StreamHelper.ReadBool(stream));
                    CreateToolWindow(info);
                }
            }
            finally
            {
                O8qE().EndInit();
            }
        }

        public void DiscardLoadedData()
        {
            // Walks backwards so that RemoveAt does not shift unvisited entries; document windows
            // stay in the list.
            for (int index = WindowList().Count - 1; index >= 0; --index)
            {
                if (WindowList()[index] is IToolWindow)
                {
                    WindowList()[index]?.Dispose();
                    WindowList().RemoveAt(index);
                }
            }
        }

        private void UpdateCaption()
        {
            mainWindow.UpdateCaption();
        }

        /// <summary>
        /// Chooses the status bar user. For a document window it tries the active view's control,
        /// then the document, then a dependent document's parent. For a tool window it uses the
        /// hosted control. Then either the async operation service's G8dp(false) runs or the text
        /// is set to Ready, and finally the user fills in its info if UseStatusBar is set.
        /// </summary>
        private void UpdateStatusBar(IWindow activeWindow)
        {
            ServiceManager.StatusBar.Clear();
            IStatusBarUser user = null;
            if (activeWindow is IDocumentWindow window)
            {
                if (window.ActiveView != null)
                    user = window.ActiveView.Control as IStatusBarUser;
                if (user == null)
                    user = window.Document as IStatusBarUser;
                if (user == null)
                {
                    if (window.Document is IDependedDocument document1)
                        user = document1.ParentDocument as IStatusBarUser;
                }
            }
            else if (activeWindow is IToolWindow window1 && window1.HostedControl != null)
                user = window1.HostedControl as IStatusBarUser;
            // The cast to q8dK happens only when the async operation service is already loaded.
            var service = ServiceManager.IsServiceLoaded<IAsyncOperationService>() ? (q8dK) ServiceManager.AsyncOperations : null;
            if (service != null)
                service.G8dp(false);
            else
                ServiceManager.StatusBar.SetText(GlossaryRes.Ready);
            if (user != null && user.UseStatusBar)
                user.SetInfo();
        }

        private void OnWindowClosing(object sender, EventArgs e)
        {
            // Unsubscribes, removes the window from the list, raises the closed notification and
            // disposes the window, in that order.
            var x = (X8qN) sender;
            Subscribe(x, false);
            WindowList().Remove(x);
            OnWindowClosed(x);
            x.Dispose();
        }

        private void OnDocumentAdded(object sender, DevExpress.XtraBars.Docking2010.Views.DocumentEventArgs e)
        {
            // Handles only documents that are dock panels. The document is tagged with the panel
            // itself when it is a tool window, else with the registered tool window that has the
            // panel's ID, and otherwise an exception is thrown.
            if (Q7gs.D7NG() || !e.Document.IsDockPanel)
                return;
            var dockPanel = ((L8st) e.Document).k8sC();
            e.Document.Tag = dockPanel as IToolWindow ?? ServiceManager.Windows.FindToolWindow(dockPanel.ID) ??
                             throw new InvalidOperationException("Unknown tool window");
        }

        private void OnDockManagerLoad(object sender, EventArgs e)
        {
            for (int index = 0, c = WindowList().Count; index < c; index++)
            {
                // Checks only visible, non-auto-hiding panels with no hosted control; a tabbed
                // panel is checked only when it is the active window.
                if (!(WindowList()[index] is W8t8 panel) || panel.AutoHides || panel.HostedControl != null ||
                    !panel.Visible || panel.IsTabbed &&
                    ServiceManager.Windows.ActiveWindow != panel) continue;
                // Starting from an empty rectangle at (0,0) means the union of all screen bounds
                // always reaches the origin.
                var workingArea = new Rectangle();
                foreach (Screen s in Screen.AllScreens)
                    workingArea = Rectangle.Union(workingArea, s.Bounds);
                var floatWindow = new Rectangle(panel.DockPanel.FloatLocation, panel.DockPanel.FloatSize);
                // A float rectangle off every screen is reset to 300x300 at (300,100). For
                // example, a float at (5000,0) with one 1920x1080 screen is reset.
                if (!floatWindow.IntersectsWith(workingArea))
                {
                    panel.DockPanel.FloatLocation = new Point(300, 100);
                    panel.DockPanel.FloatSize = new Size(300, 300);
                    if (panel.DockPanel.FloatForm != null)
                    {
                        panel.DockPanel.FloatForm.Size = new Size(300, 300);
                        panel.DockPanel.FloatForm.Location = new Point(300, 100);
                    }
                }
            }
        }

        private void OnMainFormLoad(object sender, EventArgs e)
        {
            // Marks the form loaded, which enables the ActiveWindow setter, then hooks added
            // documents and attaches controllers. Last, it notifies the hosted controls of visible
            // tool windows that implement IToolWindowControlInteraction.
            SetMainFormLoaded(true);
            SubscribeDocumentAdded();
            AttachControllers();
            foreach (var window in WindowList().ToArray())
            {
                if (window is IToolWindow tWindow && tWindow.Visible && tWindow.HostedControl != null)
                    (tWindow.HostedControl as IToolWindowControlInteraction)?.OnToolWindowActivated();
            }
        }

        private void OnWindowChanged(object sender, EventArgs e)
        {
            UpdateCaption();
        }

        private void OnActiveViewChanged(IDocumentWindow window, IDocumentView oldView, IDocumentView newView)
        {
            // The base notification is raised first, then the status bar is rebuilt for this
            // window.
            OnWindowActiveViewChanged(window, oldView, newView);
            UpdateStatusBar(window);
        }
    }
}
