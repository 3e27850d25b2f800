/*
 * Connects the shell's window list to the main form's docking manager and tabbed document manager.
 * Initialize looks up the main form, subscribes to docking-panel and document-view events, adds
 * the built-in window menu item, applies the Shell options and registers the window close and
 * window list commands. Shell_BeforeIdeClosed detaches the panel and view handlers when modules
 * unload. Most events end in ChangeActiveWindow or a direct ActiveWindow assignment, so the active
 * window follows focus between tool panels and documents. State shared across handlers includes
 * activeDocWindow (the last activated document window), waitDocumentChanging (a deferred panel
 * activation) and layoutCounter (nested BeginLayout/EndLayout calls).
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using Devart.Common;
using Devart.Shell;
using fE2I;
using D = System.Drawing;
using Devart.Shell.Controls.Docking;

namespace Devart.Shell.Studio
{
	public sealed class StudioWindowService : WindowService, IStudioWindowService
	{
		/// <summary>
		/// Win32 ShowWindow command that shows a window in its current state without activating it.
		/// </summary>
		private const int SW_SHOWNA = 8;

		private IMainForm mainForm;
		private BarManager barManager;
		private ToolTip toolTip;
		private bool autoHideAll;
		private bool unloading;
		/// <summary>
		/// Snapshot taken by the outermost BeginLayout and restored by the matching EndLayout.
		/// </summary>
		private IWindow oldActiveWindow;
		private bool oldActiveWindowVisible;
		/// <summary>
		/// Nesting depth of BeginLayout calls; only the 0→1 and 1→0 transitions do any work.
		/// </summary>
		private int layoutCounter;
		private BarDockingMenuItem builtInWindowMenu;
		private bool isMainFormLoaded;
		/// <summary>
		/// Set when a panel docked as a tabbed document becomes active while more than one document
		/// is open. View_DocumentDeactivated then applies that panel as the active window, and both
		/// document handlers clear the flag.
		/// </summary>
		private bool waitDocumentChanging;
		/// <summary>
		/// Last document window the document manager activated. It is cleared when that window is
		/// removed, closed or starts closing.
		/// </summary>
		private IWindow activeDocWindow;

		#region internal private properties
		/// <summary>
		/// Null when there is no main form or its dock manager is not a CustomDockManager. Most
		/// members dereference it without a check, so they rely on Initialize having found the main
		/// form.
		/// </summary>
		internal CustomDockManager DockingManager
		{
			get
			{
				if (mainForm == null)
					return null;

				return mainForm.DockManager as CustomDockManager;
			}
		}

		internal DocumentManager DocumentManager
		{
			get
			{
				if (mainForm == null)
					return null;

				return mainForm.DocumentManager as DocumentManager;
			}
		}

		#endregion

		protected override bool IsFormLoaded
		{
			get { return isMainFormLoaded; }
		}

		/// <summary>
		/// Initializes lazily, then brackets the base load in BeginInit/EndInit on the docking
		/// manager. The finally keeps that pair balanced when the load throws.
		/// </summary>
		public override void LoadFromCache(Stream stream)
		{
            if (!IsInitialized)
                Initialize();

            if (mainForm == null)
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

        #region Event handlers
        #region DockingManager's events
		/// <summary>
		/// Recursively flattens a container panel into its leaf panels. For example, a tab
		/// container holding one panel and one split of two panels yields three leaves. Every leaf
		/// must carry a Tag, or InvalidOperationException is thrown.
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
					throw new System.InvalidOperationException("Panel tag does not exist.");

				result.Add(panel);
			}

			return result;
		}
		#region Backup Active Document
		/// <summary>
		/// Returns the group that holds the view's active document, or null when no group holds it.
		/// </summary>
		private DocumentGroup GetActiveDocumentGroup()
		{
			StudioTabbedViewController controller = (StudioTabbedViewController)DocumentManager.View.Controller;
			DocumentGroup activeGroup = null;
			foreach (DocumentGroup group in controller.View.DocumentGroups)
				foreach (Document document in group.Items)
					if (document == controller.View.ActiveDocument)
						activeGroup = group;

			return activeGroup;
		}

		/// <summary>
		/// Scans forward from the selected tab for the first tab whose Tag is a document window,
		/// and returns -1 if there is none. For example, selected index 2 with a tool panel at 2
		/// and a document at 3 yields 3.
		/// </summary>
		private int GetActiveDocumentIndex(DocumentGroup activeGroup)
		{
			for (int i = activeGroup.SelectedItemIndex; i < activeGroup.Items.Count; i++)
			{
				if (activeGroup.Items[i].Tag is StudioDocumentWindow)
					return i;
			}

			return -1;
		}
		#endregion

        /// <summary>
        /// The getter rewrites the cached field. It is true only when every StudioToolWindow
        /// auto-hides, and also when there are none. The setter compares against that cached value,
        /// pushes the flag to every tool window and, when enabling, hands focus away through
        /// OnToolWindowHidden.
        /// </summary>
        private bool AutoHideAll
        {
            get
            {
                autoHideAll = true;

	            for (int index = 0; index < InnerList.Count; index++)
	            {
		            StudioToolWindow toolWindow = InnerList[index] as StudioToolWindow;

		            if (toolWindow != null && !toolWindow.AutoHides)
		            {
			            autoHideAll = false;
			            break;
		            }
	            }

                return autoHideAll;
            }
            set
            {
                if (autoHideAll != value)
                {
					autoHideAll = value;

		            for (int index = 0; index < InnerList.Count; index++)
		            {
			            StudioToolWindow toolWindow = InnerList[index] as StudioToolWindow;

			            if (toolWindow != null)
				            toolWindow.AutoHides = autoHideAll;
		            }

	                if (autoHideAll)
		                OnToolWindowHidden();
                }
            }
        }

        internal bool Unloading
        {
            get { return unloading; }
        }

        #endregion

		#region internal methods

		#region Initialization

        /// <summary>
        /// Base initialization runs first. When no IMainForm service exists, nothing else is wired
        /// and the service keeps working without a docking UI.
        /// </summary>
        protected override void Initialize()
		{
			base.Initialize();

            mainForm = ServiceManager.GetService(typeof(IMainForm)) as IMainForm;

			if (mainForm != null)
			{
				barManager = (BarManager)mainForm.BarManager;
				toolTip = mainForm.ToolTip;

				ServiceManager.Documents.DocumentClosed += Documents_DocumentClosed;

				DockingManager.Images = ServiceManager.Images.ImageList;
				DockingManager.VisibilityChanged += dockingManager_VisibilityChanged;
				DockingManager.ClosedPanel += dockingManager_ClosedPanel;
				DockingManager.ClosingPanel += dockingManager_ClosingPanel;
				DockingManager.ActivePanelChanged += dockingManager_ActivePanelChanged;
				DockingManager.Load += dockingManager_Load;

				ServiceManager.Shell.ModulesUnloading += Shell_BeforeIdeClosed;

				ICommandTarget commandTarget = ServiceManager.UIShell as ICommandTarget;

				// Initialize built-in window menu
				MenuBar windowMenu = ServiceManager.CommandBars["CRWindowMenu"] as MenuBar;

				if (windowMenu != null)
				{
					// The docking menu item is inserted at position 0 of the window menu. It is
					// then added to the bar manager's items to obtain an Id and linked into the
					// submenu, so the bar shows it.
					BarDockingMenuItemWrapper item = new BarDockingMenuItemWrapper(windowMenu, 0);
					windowMenu.Controls.Add(item);

					BarSubItem subitem = (windowMenu.NativeItem as SubMenuControl).BarItem as BarSubItem;

					item.BarItem.Id = subitem.Manager.Items.Add(item.BarItem);
					item.BarItemLink = subitem.ItemLinks.Add(item.BarItem);
					builtInWindowMenu = (BarDockingMenuItem)item.BarItem;
				}

				// Applies the current Shell options once before subscribing, so the menu's
				// document limit is set from the start.
				Options_OptionsChanged(null, new OptionsChangedEventArgs("Shell",
					ServiceManager.Options.GetOptionGroup("Shell")));

				ServiceManager.Options.OptionsChanged += Options_OptionsChanged;

				// Only Close and Windows get update handlers; CloseAllButThis and CloseAllWindows
				// register null for update.
				commandTarget.RegisterCommandHandlers("Close", "Standard",
					new CommandHandler(WindowCloseDocumentWindow_Invoke),
					new CommandHandler(WindowCloseDocumentWindow_Update));
				commandTarget.RegisterCommandHandlers("CloseAllButThis", "Standard",
					new CommandHandler(WindowCloseAllButThis_Invoke), null);
				commandTarget.RegisterCommandHandlers("CloseAllWindows", "Standard",
					new CommandHandler(WindowCloseAll_Invoke), null);
				commandTarget.RegisterCommandHandlers("Windows", "Standard",
					new CommandHandler(WindowWindows_Invoke),
					new CommandHandler(WindowWindows_Update));

				InitializeDocumentManager();

				((Form)mainForm).Load += mainForm_Load;
				((Form)mainForm).Activated += MainForm_Activated;
			}
		}

        /// <summary>
        /// New tool windows take the cached auto-hide-all flag, so they match the existing ones.
        /// </summary>
        protected override IToolWindow CreateToolWindow(Guid windowId,
			Guid moduleId, string caption, int icon)
        {
            StudioToolWindow toolWindow = new StudioToolWindow(this,
				windowId, moduleId, caption, icon);

            toolWindow.AutoHides = autoHideAll;

            List.Add(toolWindow);

            return toolWindow;
        }

        private void InitializeDocumentManager()
        {
            DocumentManager.DocumentActivate += DocumentManager_DocumentActivate;
            DocumentManager.View.DocumentActivated += View_DocumentActivated;
            DocumentManager.View.DocumentDeactivated += View_DocumentDeactivated;
            DocumentManager.View.DocumentClosing += tabbedView_DocumentClosing;
            DocumentManager.View.DocumentRemoved += tabbedView_DocumentRemoved;
            DocumentManager.View.DocumentAdded += tabbedView_DocumentAdded;
            DocumentManager.View.GotFocus += TabbedView_GotFocus;
		}

#endregion

		/// <summary>
		/// Sends focus back to the active document window. With no document, it clears the active
		/// window and focuses the main form.
		/// </summary>
		private void OnToolWindowHidden()
		{
			IWindow document = ActiveDocumentWindow;

			if (document != null)
				document.Activate();
			else
			{
				ActiveWindow = null;
				((Form)mainForm).Focus();
			}
		}

        /// <summary>
        /// Enumeration callback: each visible and enabled window is shown without activation, and
        /// returning true continues the enumeration.
        /// </summary>
        private static bool EnumWindowsCallbackProc(IntPtr hWnd, ref object objOut)
        {
			if (UnsafeNativeMethods.IsWindowVisible(hWnd) != 0 && UnsafeNativeMethods.IsWindowEnabled(hWnd))
				UnsafeNativeMethods.ShowWindow(hWnd, SW_SHOWNA);

            return true;
        }

        /// <summary>
        /// Walks backwards because Close can change the list during the loop. Only visible tabbed
        /// tool windows are closed; document windows are left to the document service.
        /// </summary>
        private void CloseAllTabbedWindows(IWindow exclude)
        {
			for (int i = Count - 1; i >= 0; i--)
			{
				IWindow window = (IWindow)List[i];

				if (window != exclude)
				{
					StudioToolWindow toolWindow = window as StudioToolWindow;

					if (toolWindow != null && toolWindow.Tabbed && toolWindow.Visible)
						toolWindow.Close();
				}
			}
        }

        #endregion
#endregion

        #region IWindowService Members

        /// <summary>
        /// Setting a layout also refreshes the main form caption.
        /// </summary>
        public override WindowsLayout Layout
		{
			get { return StudioLayoutManager.Layout; }
			set 
			{ 
				StudioLayoutManager.Layout = value;
				mainForm.UpdateCaption();
			}
		}

		/// <summary>
		/// Resolution order: the base value first. Next comes the remembered activeDocWindow while
		/// a tool-window panel is active, so focus inside a tool panel still reports the last
		/// document. Last comes the view's floating document, then its docked active document,
		/// whose Tag is read as a document window.
		/// </summary>
		public override IWindow ActiveDocumentWindow
		{
			get
			{
				IWindow document = base.ActiveDocumentWindow;

				if (document != null)
					return document;

				if (activeDocWindow != null && DockingManager != null && DockingManager.ActivePanel != null &&
					DockingManager.ActivePanel.Tag is IToolWindow)
				{
					return activeDocWindow;
				}

				if (DocumentManager != null && DocumentManager.View != null)
				{
					DevExpress.XtraBars.Docking2010.Views.BaseDocument baseDocument = DocumentManager.View.ActiveFloatDocument ?? DocumentManager.View.ActiveDocument;

					if (baseDocument != null)
						return baseDocument.Tag as IDocumentWindow;
				}

				return null;
			}
		}

		/// <summary>
		/// Activates the new window by default.
		/// </summary>
		public override IDocumentWindow CreateDocumentWindow(IDocument document)
		{
			return CreateDocumentWindow(document, true);
		}

		/// <summary>
		/// Raises the Unloading flag before anything else, stops listening for closed documents,
		/// and disposes every tool window.
		/// </summary>
		public override void Unload()
		{
			unloading = true;

			IDocumentService service = ServiceManager.TryGetService<IDocumentService>();
			if (service != null)
				service.DocumentClosed -= Documents_DocumentClosed;

			if (mainForm != null)
			{
				foreach (IWindow window in this)
					if (window is IToolWindow)
						((IToolWindow)window).Dispose();
			}
		}

		/// <summary>
		/// Drops the remembered document window when it leaves the list.
		/// </summary>
		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);

			if (activeDocWindow == value)
				activeDocWindow = null;
		}

		#endregion

		#region internal methods

		internal void ActivateWindow(IWindow window)
		{
			window.Activate();
			ChangeActiveWindow(window);
		}

		/// <summary>
		/// Returns the document's existing window when it has one. No window is created while the
		/// document manager is disposing. A new window is docked right after the document tab found
		/// by GetActiveDocumentIndex; for example, index 3 docks it at 4. On any failure the
		/// document is removed from the service, disposed and the exception rethrown. Activation,
		/// list registration, the created notification and the active-window change then run in
		/// that order.
		/// </summary>
		internal IDocumentWindow CreateDocumentWindow(IDocument document, bool aсtivate)
		{
			if (document == null)
				return null;

			StudioDocumentWindow window = document.Window as StudioDocumentWindow;
			if (window == null && !DocumentManager.IsDisposing)
			{
				ServiceManager.Documents.Add(document);

				try
				{
					DocumentGroup activeGroup = GetActiveDocumentGroup();
					int index = -1;

					if (activeGroup != null)
						index = GetActiveDocumentIndex(activeGroup);

					window = new StudioDocumentWindow(this, document);

					if (activeGroup != null && index != -1)
					{
						StudioTabbedViewController controller = (StudioTabbedViewController)DocumentManager.View.Controller;
						controller.Dock(window.NativeDocument, activeGroup, index + 1);
					}
				}
				catch
				{
					if (ServiceManager.Documents.Contains(document))
						ServiceManager.Documents.Remove(document);

					document.Dispose();
					throw;
				}

				if (aсtivate)
					window.Activate();

				List.Add(window);
				OnWindowCreated(window);

				if (aсtivate)
					ChangeActiveWindow(window);
			}

			return window;
		}

		#endregion
#region IStudioWindowService Members
		object IStudioWindowService.DockingManager
		{
			get { return DockingManager; }
		}

		object IStudioWindowService.DocumentManager
		{
			get { return DocumentManager; }
		}
#endregion

		#region IStudioWindowService Members

		public IMainForm MainForm
		{
			get { return mainForm; }
		}

		/// <summary>
		/// Only the outermost call snapshots the active window and whether it is a visible document
		/// window, then suppresses events.
		/// </summary>
		public void BeginLayout()
		{
			if (layoutCounter == 0)
			{
				oldActiveWindow = ActiveWindow;
				oldActiveWindowVisible = oldActiveWindow is IDocumentWindow && oldActiveWindow.Visible;

                suppressEvents = true;
			}

			layoutCounter++;
		}

		/// <summary>
		/// The counter never drops below zero, so a surplus call with the count already at zero
		/// runs the restore block again with an empty snapshot. Restoring reactivates a visible
		/// previous document window, re-enables events, activates any different window that became
		/// active during the layout, and repaints the whole form.
		/// </summary>
		public void EndLayout()
		{
			if (layoutCounter > 0)
				layoutCounter--;

			if (layoutCounter == 0)
			{
				if (oldActiveWindowVisible)
					oldActiveWindow.Activate();

				suppressEvents = false;

				if (ActiveWindow != null && ActiveWindow != oldActiveWindow)
					ActiveWindow.Activate();

				((Form)mainForm).Invalidate(true);

				oldActiveWindow = null;
				oldActiveWindowVisible = false;
			}
		}

		/// <summary>
		/// Closes every floating tool window and every tool window linked to a previous or next
		/// window. After closing a linked window, the index steps back so the loop checks the same
		/// position again.
		/// </summary>
		public void PrepareToSave()
		{
			for (int i = 0; i < Count; i++)
			{
				StudioToolWindow toolWindow = List[i] as StudioToolWindow;

				if (toolWindow != null)
				{
					bool close = toolWindow.Visibility == WindowVisibility.Floating;

					if (toolWindow.PrevWindow != null || toolWindow.NextWindow != null)
					{
						i--;
						close = true;
					}

					if (close)
						toolWindow.Close();
				}
			}
		}

		#endregion

        #region Command handlers
        /// <summary>
        /// Enabled when the command targets a window or a document window is active.
        /// </summary>
        private void WindowCloseDocumentWindow_Update(ICommand command, ref CommandStatus status, object instance)
        {
            command.Enabled = (instance as IWindow ?? ActiveDocumentWindow) != null;
        }

        /// <summary>
        /// Tool windows close directly. Document windows close through the document service, so its
        /// document-closing logic runs.
        /// </summary>
        private void WindowCloseDocumentWindow_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
			IDocumentService documents = ServiceManager.Documents;
			IWindow window = instance as IWindow ?? ActiveDocumentWindow;

			if (window is IToolWindow)
				window.Close();
			else if (window is IDocumentWindow)
				documents.CloseDocuments(new IDocument[] { ((IDocumentWindow)window).Document });
        }

        /// <summary>
        /// Stays enabled and visible as soon as one window is not a tool window or is a visible
        /// tabbed tool window. Otherwise, including an empty list, the command is disabled and
        /// hidden.
        /// </summary>
        private void WindowWindows_Update(ICommand command, ref CommandStatus status, object instance)
        {
            command.Enabled = command.Visible = true;

            foreach (IWindow window in this)
            {
                IToolWindow toolWindow = window as IToolWindow;

                if (toolWindow == null || toolWindow.Visible && toolWindow.Tabbed)
                    return;
            }

            command.Enabled = command.Visible = false;
        }

        private void WindowWindows_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            OpenWindowListForm form = new OpenWindowListForm();
            form.ShowDialog(DialogOwner);
            IWindow window = form.WindowToActivate;
            if (window != null)
				window.Activate();
        }

        /// <summary>
        /// Keeps the active tool window only when it is tabbed; otherwise it keeps the active
        /// document. A dependent document is kept through its parent, together with every dependent
        /// of that parent. If a tool window is kept, the excluded document is null and all
        /// documents are queued for closing. Tool windows are closed only when closing the
        /// documents succeeds.
        /// </summary>
        private void WindowCloseAllButThis_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            IToolWindow wndToExclude = ServiceManager.Windows.ActiveWindow as IToolWindow;
            if (wndToExclude != null && !wndToExclude.Tabbed)
                wndToExclude = null;

            IDocumentService documents = ServiceManager.Documents;

            IDocument docToExclude = null;
            if (wndToExclude == null)
				docToExclude = documents.ActiveDocument;

			if (docToExclude is IDependedDocument)
				docToExclude = ((IDependedDocument)docToExclude).ParentDocument;

			List<IDocument> docs = new List<IDocument>();
			foreach (IDocument document in (System.Collections.IList)documents)
			{
				if (document == docToExclude)
					continue;

				if (document is IDependedDocument && ((IDependedDocument)document).ParentDocument == docToExclude)
					continue;

				docs.Add(document);
			}

			if (documents.CloseDocuments(docs))
				CloseAllTabbedWindows(wndToExclude);
		}

        /// <summary>
        /// Tabbed tool windows close only when CloseDocuments returns true.
        /// </summary>
        private void WindowCloseAll_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
			if (ServiceManager.Documents.CloseDocuments(null))
				CloseAllTabbedWindows(null);
        }
        #endregion

		#region Event handlers
		/// <summary>
		/// When the last document leaves the view, the caption is refreshed and focus returns to
		/// the main form.
		/// </summary>
		private void tabbedView_DocumentRemoved(object sender, DocumentEventArgs e)
		{
			if (ActiveWindow == e.Document.Tag)
				ActiveWindow = null;

			if (DocumentManager.View.Documents.Count == 0)
			{
				ActiveWindow = null;
				MainForm.UpdateCaption();
				((Form)MainForm).Focus();
			}
		}

		/// <summary>
		/// Skipped while a layout loads. A panel docked as a document gets its tool window as the
		/// document Tag, found by panel ID when the panel Tag is not one. A panel that is neither a
		/// tool window nor an IDockPanel throws.
		/// </summary>
		private void tabbedView_DocumentAdded(object sender, DocumentEventArgs e)
		{
			if (!StudioLayoutManager.IsLoading)
			{
                if (e.Document.IsDockPanel)
                {
					DockPanel dockPanel = e.Document.GetDockPanel();

                    IToolWindow toolWindow = dockPanel.Tag as IToolWindow ??
                        ServiceManager.Windows.FindToolWindow(dockPanel.ID);
                    IDockPanel panel = dockPanel.Tag as IDockPanel;

                    if (toolWindow == null && panel == null)
                        throw new InvalidOperationException("Unknown tool window");

                    if (toolWindow != null)
                        e.Document.Tag = toolWindow;
                }
			}
		}

        /// <summary>
        /// Reacts only when the tool window's own panel switches to auto-hide, after its control
        /// exists.
        /// </summary>
        private void dockingManager_VisibilityChanged(object sender, VisibilityChangedEventArgs e)
        {
            StudioToolWindow toolWindow = e.Panel.Tag as StudioToolWindow;

            if (toolWindow != null && toolWindow.IsControlCreated &&
                toolWindow.DockPanel == e.Panel && e.Visibility == DockVisibility.AutoHide)
            {
                OnToolWindowHidden();
            }
        }

        /// <summary>
        /// Notifies each created leaf control that its window has closed.
        /// </summary>
        private void dockingManager_ClosedPanel(object sender, DockPanelEventArgs e)
        {			
            foreach (DockPanel panel in ExtractPanels(e.Panel))
            {
                StudioToolWindow toolWindow = panel.Tag as StudioToolWindow;

                if (toolWindow != null && toolWindow.IsControlCreated)
                    ((IToolWindowControl)toolWindow.HostedControl).OnToolWindowClosed();
                // A tool window closed while active (by its caption button) hands the active window back to the document.
                if (toolWindow != null && ActiveWindow == toolWindow)
                    ActiveWindow = ActiveDocumentWindow;
            }
        }

        /// <summary>
        /// Any created leaf control can veto the close. The first veto cancels the whole close, and
        /// the remaining leaves are not asked.
        /// </summary>
        private void dockingManager_ClosingPanel(object sender, DockPanelCancelEventArgs e)
        {
            foreach (DockPanel panel in ExtractPanels(e.Panel))
            {
                StudioToolWindow toolWindow = panel.Tag as StudioToolWindow;

                if (toolWindow != null && toolWindow.IsControlCreated)
                {
                    if (!((IToolWindowControl)toolWindow.HostedControl).OnToolWindowClosing())
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// For visible tool windows that do not auto-hide, have no control yet, and are untabbed or
        /// currently active: moves the floating location back on screen, then reads HostedControl.
        /// </summary>
        private void dockingManager_Load(object sender, EventArgs e)
        {
	        for (int index = 0; index < Count; index++)
	        {
		        StudioToolWindow toolWindow = List[index] as StudioToolWindow;

		        if (toolWindow != null && !toolWindow.AutoHides && !toolWindow.IsControlCreated && toolWindow.Visible)
		        {
			        if (!toolWindow.Tabbed || ServiceManager.Windows.ActiveWindow == toolWindow)
			        {
				        AdjustWindowLocation(toolWindow);
				        object hostedControl = toolWindow.HostedControl;
			        }
		        }
	        }
        }

        /// <summary>
        /// Builds the union of all screen bounds, which starts from an empty rectangle at the
        /// origin. A floating rectangle outside it is reset to 300,100 with size 300x300. For
        /// example, with one 1920x1080 screen, a float location of 3000,200 is reset.
        /// </summary>
        private void AdjustWindowLocation(StudioToolWindow toolWindow)
        {
            Rectangle s = new D.Rectangle();

            foreach (Screen screen in Screen.AllScreens)
                s = D.Rectangle.Union(s, screen.Bounds);

            Rectangle rect = new D.Rectangle(toolWindow.DockPanel.FloatLocation, toolWindow.DockPanel.FloatSize);

            if (!rect.IntersectsWith(s))
            {
                toolWindow.DockPanel.FloatLocation = toolWindow.DockPanel.FloatForm.Location = new D.Point(300, 100);
                toolWindow.DockPanel.FloatSize = toolWindow.DockPanel.FloatForm.Size = new D.Size(300, 300);
            }
        }

        /// <summary>
        /// Ignores null, layout loading and calls made before the main form loads. For a document
        /// window it also makes its document the active document, and refreshes the caption
        /// explicitly only when that document was already active.
        /// </summary>
        private void ChangeActiveWindow(IWindow window)
        {
            if (window != null && !StudioLayoutManager.IsLoading && IsFormLoaded)
            {
                ActiveWindow = window;

                StudioDocumentWindow docWindow = window as StudioDocumentWindow;
				if (docWindow != null)
				{
				    bool arg = ServiceManager.Documents.ActiveDocument == docWindow.Document;
				    ServiceManager.Documents.ActiveDocument = docWindow.Document;
				    if (arg)
				        MainForm.UpdateCaption();
				}
            }
        }

        /// <summary>
        /// When the document view gains focus with a document window active, it clears an active
        /// panel that is not docked as a tabbed document. Focus in the view therefore no longer
        /// leaves that tool panel active.
        /// </summary>
        private void TabbedView_GotFocus(object sender, EventArgs e)
        {
            StudioTabbedView view = sender as StudioTabbedView;
            DockPanel panel = DockingManager.ActivePanel;
            if (view.ActiveDocument != null && view.ActiveDocument.Tag as IDocumentWindow != null &&
				panel != null && !panel.DockedAsTabbedDocument)
			{
				DockingManager.ActivePanel = null;
            }
        }

        /// <summary>
        /// Always remembers the document window. It forwards the activation unless the docking
        /// manager is suspending active-panel notifications, and it ends any deferred panel
        /// activation.
        /// </summary>
        private void DocumentManager_DocumentActivate(object sender, DocumentEventArgs e)
        {
            if (e.Document != null)
            {
                activeDocWindow = e.Document.Tag as IDocumentWindow;

                if (!DockingManager.SuspendRaiseActivePanelChanged)
                {
                    ChangeActiveWindow(e.Document.Tag as IWindow);
                }
            }

            waitDocumentChanging = false;
        }

        /// <summary>
        /// Sets the active window directly, without changing the service's active document.
        /// </summary>
        private void View_DocumentActivated(object sender, DocumentEventArgs e)
        {
            IWindow window = e.Document.Tag as IWindow;
            if (window != null && !StudioLayoutManager.IsLoading && IsFormLoaded)
            {
				ActiveWindow = window;
            }
        }

        /// <summary>
        /// Completes the activation deferred by dockingManager_ActivePanelChanged.
        /// </summary>
        private void View_DocumentDeactivated(object sender, DocumentEventArgs e)
        {
            if (waitDocumentChanging && DockingManager.ActivePanel != null)
            {
                ChangeActiveWindow(DockingManager.ActivePanel.Tag as IWindow);
            }

            waitDocumentChanging = false;
        }

        /// <summary>
        /// A newly active panel docked as a tabbed document, with more than one document open,
        /// waits for the view's deactivation event; any other panel applies at once. When the
        /// active panel is cleared and the old panel was not a tabbed document, the view's active
        /// document takes over if the view has focus.
        /// </summary>
        private void dockingManager_ActivePanelChanged(object sender, ActivePanelChangedEventArgs e)
        {
            DocumentManager docManager = DocumentManager;

            if (e.Panel != null)
            {
				waitDocumentChanging = e.Panel.DockedAsTabbedDocument && docManager.View.Documents.Count > 1;

				if (!waitDocumentChanging)
	                ChangeActiveWindow(e.Panel.Tag as IWindow);
            }
            else if (e.OldPanel == null || e.OldPanel != null && !e.OldPanel.DockedAsTabbedDocument)
            {
                if (docManager.View.IsFocused && docManager.View.ActiveDocument != null &&
                    docManager.View.ActiveDocument.Tag != null)
                {
                    ChangeActiveWindow((IWindow)docManager.View.ActiveDocument.Tag);
                }
            }
        }

		/// <summary>
		/// With no documents left and no other window active, focus returns to the main form.
		/// </summary>
		private void Documents_DocumentClosed(IDocument document)
		{
			if (document.Window == activeDocWindow)
				activeDocWindow = null;

			if ((ServiceManager.Documents).Count == 0)
				if (ActiveWindow == null || ActiveWindow == document.Window)
				{
					((Form)mainForm).Focus();
				}
		}

		private void Shell_BeforeIdeClosed()
        {
            if (mainForm != null)
            {
                DockingManager.VisibilityChanged -= dockingManager_VisibilityChanged;
                DockingManager.ClosedPanel -= dockingManager_ClosedPanel;
                DockingManager.ClosingPanel -= dockingManager_ClosingPanel;
                DockingManager.ActivePanelChanged -= dockingManager_ActivePanelChanged;

                DocumentManager.DocumentActivate -= DocumentManager_DocumentActivate;
                DocumentManager.View.DocumentActivated -= View_DocumentActivated;
                DocumentManager.View.DocumentDeactivated -= View_DocumentDeactivated;
                DocumentManager.View.DocumentClosing -= tabbedView_DocumentClosing;
                DocumentManager.View.DocumentRemoved -= tabbedView_DocumentRemoved;
                DocumentManager.View.DocumentAdded -= tabbedView_DocumentAdded;
                DocumentManager.View.GotFocus -= TabbedView_GotFocus;
            }
        }

        /// <summary>
        /// Limits how many documents the built-in window menu lists.
        /// </summary>
        private void Options_OptionsChanged(object sender, OptionsChangedEventArgs args)
        {
            if (args.OptionGroupId == "Shell" && builtInWindowMenu != null)
            {
                builtInWindowMenu.MaxDocuments = args.OptionGroup.GetValue<int>("WindowMenuItemsCount");
            }
        }

        /// <summary>
        /// Cancels the view's own close and queues the window's Close through the async operations
        /// target. The window's close logic then decides later whether the tab goes away.
        /// </summary>
        private void tabbedView_DocumentClosing(object sender, DocumentCancelEventArgs e)
        {
			StudioWindow window = null;
			if (e.Document != null)
			{
				window = e.Document.Tag as StudioWindow;
				if (e.Document.Tag == activeDocWindow)
					activeDocWindow = null;
			}

			if (window != null)
			{
				ServiceManager.AsyncOperations.Target.BeginInvoke((Func<bool>)window.Close, null);
				e.Cancel = true;
			}
        }

		/// <summary>
		/// Maps the native focused control to its shell window when the main form is activated
		/// again.
		/// </summary>
		private void MainForm_Activated(object sender, EventArgs e)
		{
			Control control = Control.FromChildHandle(UnsafeNativeMethods.GetFocus());
			if (control != null)
			{
				IWindow window = GetWindowFromControl(control);
				if (window != null)
					ActiveWindow = window;
			}
		}

		/// <summary>
		/// The flag is set first so that ChangeActiveWindow starts accepting changes. Visible tool
		/// windows with created controls then get their activation callback.
		/// </summary>
		private void mainForm_Load(object sender, EventArgs e)
		{
			isMainFormLoaded = true;

			foreach (object window in this)
			{
				IToolWindow toolWindow = window as IToolWindow;
				if (toolWindow != null && toolWindow.Visible && toolWindow.IsControlCreated)
					((IToolWindowControl)toolWindow.HostedControl).OnToolWindowActivated();
			}
		}

		#endregion

	}
}
