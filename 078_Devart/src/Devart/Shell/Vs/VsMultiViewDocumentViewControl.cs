using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Devart.Common;
using Devart.Shell.Utils;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using MSXML;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
using OleUndo = Devart.Ole.UndoManager;
using VSConstants = Microsoft.VisualStudio.VSConstants;
using VsMenus = Microsoft.VisualStudio.Shell.VsMenus;

namespace Devart.Shell.Vs
{
	/// <summary>
	/// The control exposes one COM-visible identity for the whole editor, so the shell can query
	/// any of these interfaces on the same object. Only the pane, persistence, outline and command
	/// members carry their own logic. Nearly every text-buffer, code-window and find interface is
	/// forwarded to whatever editor objects are cached for the active view.
	/// </summary>
	[System.Runtime.InteropServices.Guid("C528272C-A6FE-46f2-87A9-276B3F642C09")]
	internal sealed class VsMultiViewDocumentViewControl : 
		VsMultiViewDocumentViewControlBase, 
		IVsWindowPane,
		IOleCommandTarget,
		IVsStatusbarUser,
		IVsMultiViewDocumentView,
		IVsDocOutlineProvider,
		IVsSupportCodeDefView,
		IVsCommitGestureSink,
		IVsDocDataFileChangeControl,
		IVsPersistDocData,
		IVsPersistDocData2,
		IVsTextReplaceEvents,
		IVsUserData,
		Microsoft.VisualStudio.Shell.Interop.IPersistFileFormat,
		IPersist,
		IVsFileBackup,
		IVsDropdownBarManager,
		IVsToolboxUser,
		IVsLastChangeTimeProvider,
		IVsSplitRoot,
		IVsWindowFrameNotify,
		IVsWindowFrameNotify2,
		IVsUndoRedoClusterWithCommitEvents,
		IVsBackForwardNavigation,
		IVsCodeWindow,
		IVsCodeWindowEx,
		IVsFindTarget,
		IVsFindTarget2,
		IVsTextFind,
		IVsTextImage,
		IVsTextImage2,
		IVsExpansion,
		IVsTextEditorPropertyContainer,
		IVsTextLines,
		IVsTextBuffer,
		IVsTextLines2,
		IVsTextBufferEx,
		IVsTextLayer,
		IVsTextLayer2,
		IVsTextStream,
		IVsTextScanner,
		IVsFullTextScanner,
		IVsTextBufferTempInit,
		IVsBatchUpdate,
		IVsHighlight,
		IVsTextColorState,
		IVsCompoundAction,
		IVsCompoundViewChange,
		IVsLinkedUndoClient
	{
		#region Nested Types

		/// <summary>
		/// Snapshot of the fallback searchable's state, handed out as the opaque find-state object
		/// by GetFindState. SetFindState's fallback path only checks that a searchable exists and
		/// does not copy these fields back.
		/// </summary>
		internal class FindTargetState
		{
			public ISearchable Searchable;
			public TextSearchOptions SearchOptions;
			public bool FirstSearch;
			/// <summary>
			/// Stays Rectangle.Empty when the searchable had no target selection at the time
			/// GetFindState ran.
			/// </summary>
			public Rectangle targetSelectionRectangle;
			public string Moniker;
			public string ViewName;
			public string CurrentText;
		}

		/// <summary>
		/// The last pattern and option bits seen by the fallback path of IVsFindTarget.Find. A
		/// change in either one forces the searchable into FirstSearch mode, so the next call runs
		/// a fresh Find instead of FindNext.
		/// </summary>
		internal class SearchState
		{
			public string CurrentText;
			public uint SearchOptions;
		}

		#endregion Nested Types

		#region Constants

		/// <summary>
		/// Win32 key message codes and the F6 virtual key. TranslateAccelerator swallows the F6
		/// key-down and replays the matching key-up as a key-down through ProcessKeyPreview, so F6
		/// is handled once per press.
		/// </summary>
		private const int WM_KEYDOWN = 0x0100;
		private const int WM_KEYUP = 0x0101;
		private const int VK_F6 = 0x75;

		// SWP_NOMOVE | SWP_NOZORDER | SWP_NOACTIVATE
		private const uint SetWindowPosFlags = 0x0016;

		/// <summary>
		/// VARIANT type codes. GetUndoLevel reads them from the incoming VARIANT, and ProcessUndo
		/// combines them into VT_ARRAY | VT_BSTR (0x2008) to mark the description array it writes
		/// back.
		/// </summary>
		private const int VT_I4 = 3;
		private const int VT_BSTR = 8;
		private const int VT_UI4 = 19;
		private const int VT_ARRAY = 0x2000;

		/// <summary>
		/// Command id in the standard 97 group. Exec answers it by showing the encoding dialog, and
		/// QueryStatus reports it invisible when the workspace window does not support encodings.
		/// </summary>
		private const uint EncodingCommandId = 959;

		/// <summary>
		/// Hierarchy property id that stores the extender object for this item. OnRegisterDocData
		/// and RenameDocData set it, and ClosePane and RenameDocData clear it on the old location.
		/// </summary>
		private const int ExtObjectPropertyId = -4015;

		/// <summary>
		/// Bits of grfAttribs in RenameDocData. A change of hierarchy or item id counts as a move,
		/// while the file bit alone only updates the save name.
		/// </summary>
		private const uint RenameHierarchyChanged = 1;
		private const uint RenameItemIdChanged = 2;
		private const uint RenameFileChanged = 4;

		/// <summary>
		/// Bits tested on grfOptions in the fallback path of Find to build TextSearchOptions. For
		/// example, 0x2001 yields MatchCase and RegEx, plus the Wrap flag that is always added.
		/// </summary>
		private const uint FindMatchCase = 0x0001;
		private const uint FindWholeWord = 0x0002;
		private const uint FindHidden = 0x0004;
		private const uint FindBackwards = 0x0008;
		private const uint FindSelection = 0x0010;
		private const uint FindStringLiterals = 0x0100;
		private const uint FindCharLiterals = 0x0200;
		private const uint FindCommentLiterals = 0x0400;
		private const uint FindRegularExpression = 0x2000;

		/// <summary>
		/// Capability masks that GetCapabilities ORs together for a searchable view. The three base
		/// masks always give 0x0003357F, and a searchable that supports whole-word matching raises
		/// this to 0x000B357F.
		/// </summary>
		private const uint FindBasicCapabilities = 0x0000007F;
		private const uint FindExtendedCapabilities = 0x00030500;
		private const uint FindSyntaxCapabilities = 0x00003000;
		private const uint FindCommentLiteralsCapability = 0x00100000;
		private const uint FindStringLiteralsCapability = 0x00200000;
		private const uint FindCannedRegularExpressionsCapability = 0x00C00000;
		private const uint FindWholeWordCapability = 0x00080000;

		#endregion Constants

		#region Fields

		/// <summary>
		/// Set by SetSite. It is used to look up the window frame and is also stored into the
		/// active editor's user data by OnTextEditorChanged.
		/// </summary>
		private IOleServiceProvider serviceProvider;
		/// <summary>
		/// Parent window given in CreatePaneWindow. UpdateSize fills that window's client area, and
		/// while this is zero no resizing happens.
		/// </summary>
		private IntPtr parentHandle = IntPtr.Zero;
		/// <summary>
		/// Reported by GetActiveLogicalView and IsLogicalViewActive. ActivateLogicalView stores
		/// whatever GUID it receives, and OnActiveViewChanged derives the value from the new view's
		/// name.
		/// </summary>
		private Guid logicalViewGuid = VSConstants.LOGVIEWID_Primary;

		/// <summary>
		/// Running document table cookie, hierarchy and item id, set together by OnRegisterDocData
		/// and partly replaced by RenameDocData. They are used to publish the extender object and
		/// cookie on the hierarchy item.
		/// </summary>
		private uint docCookie = 0;
		private IVsHierarchy hierarchy = null;
		private uint itemId = VSConstants.VSITEMID_NIL; // ID of the document from the hierarchy

		/// <summary>
		/// The workspace window's outline control while it is parented into outlineLabel, and null
		/// otherwise. RemoveOutlineControl relies on outlineLabel still existing whenever this is
		/// non-null.
		/// </summary>
		private Control outlineControl = null;
		/// <summary>
		/// Host label for the document outline, created lazily by GetOutline and disposed by
		/// ReleaseOutline.
		/// </summary>
		private Label outlineLabel;
		/// <summary>
		/// Editor buffer and code window objects pulled from the editor's user data in
		/// OnTextEditorChanged. They are read only through the TextLinesObject and CodeWindowObject
		/// properties, which hide them while the editor is inactive or invisible.
		/// </summary>
		private object textLinesObject;
		private object codeWindowObject;
		/// <summary>
		/// The active editor as IVsUserData. It is also tested as a Control, whose Visible state
		/// gates the forwarding properties and whose Focused state decides whether Exec and
		/// QueryStatus may use the code window.
		/// </summary>
		private IVsUserData mainEditorUserData;
		private IVsWindowFrame windowFrame;
		private VsMultiViewDocumentView documentView;
		private IEditorController editorController;
		/// <summary>
		/// True when the active view's control is a VsCoreEditorPane. When false, both forwarding
		/// properties return null, and GetLineText answers S_FALSE instead of E_NOTIMPL.
		/// </summary>
		private bool coreEditorActive;
		/// <summary>
		/// The moniker captured by the latest UpdateNewDocumentMoniker call. SaveCompleted reads it
		/// before refreshing it, so OnDocumentSaved receives the name the document had before the
		/// save.
		/// </summary>
		string newDocumentMoniker = string.Empty;

        /// <summary>
        /// UI contexts reported active between Close and ClosePane. The list is created on the
        /// first report and keeps duplicates, and ClosePane re-activates each entry and then drops
        /// the list.
        /// </summary>
        private System.Collections.ArrayList uiContextsWereNotActive;

        /// <summary>
        /// Editor of the "Code" view, found on the first GetTextEditor call that sees such a view
        /// and kept from then on, regardless of which view is active.
        /// </summary>
        private Devart.Shell.ITextEditor textEditor;

		/// <summary>
		/// The fallback search state; see SearchState.
		/// </summary>
		SearchState searchState = new SearchState();

        /// <summary>
        /// Started in the constructor and ticks every 300 ms. The first tick that finds this
        /// control with a nonzero width and height disables the timer and moves focus to the main
        /// window.
        /// </summary>
        private System.Windows.Forms.Timer selectionDelayTimer;

        private const int selectionDelayTimerInterval = 300;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Requires a document view and throws when it is null. The editor controller may be null,
		/// in which case accelerator translation and the editor type GUID fall back to nothing or
		/// Guid.Empty.
		/// </summary>
		public VsMultiViewDocumentViewControl(IEditorController editorController, VsMultiViewDocumentView view)
		{
			if (view == null)
			{
				throw new ArgumentNullException("window");
			}
			this.editorController = editorController;
			this.documentView = view;

			// Activation is only tracked when the shell package is available. AddWebTab runs on
			// each activation of this document's window, and Dispose unsubscribes through
			// TryGetService.
			if (ShellPackage.IsAvailable())
			{
				ServiceManager.Windows.WindowActivated += Windows_WindowActivated;
			}

            selectionDelayTimer = new System.Windows.Forms.Timer();
            selectionDelayTimer.Interval = selectionDelayTimerInterval;
            selectionDelayTimer.Tick += onSelectionDelayTimerTick;
            selectionDelayTimer.Start();
		}

		#endregion Constructors

		#region Properties

		internal IOleServiceProvider ServiceProvider
		{
			get { return serviceProvider; }
		}

		/// <summary>
		/// Returns null when the core editor is not the active view or its control is hidden, and
		/// this makes every buffer-forwarding member below fall back to its not-implemented result.
		/// </summary>
		public object TextLinesObject
		{
			get
			{
				if (!coreEditorActive || (mainEditorUserData is Control && !((Control) mainEditorUserData).Visible))
					return null;
				return textLinesObject;
			}
		}

		/// <summary>
		/// Same gating as TextLinesObject, applied to the code window object used by the
		/// split-root, dropdown, toolbox, caption and find forwarding.
		/// </summary>
		public object CodeWindowObject
		{
			get
			{
				Control textView = mainEditorUserData as Control;
				if (!coreEditorActive || (textView != null && !textView.Visible))
					return null;
				return codeWindowObject;
			}
		}

		///<summary>
		///Accesses the IVsHierarchy interface of the document view.
		///</summary>
		public IVsHierarchy OwningHierarchy
		{
			get { return hierarchy; }
		}

		///<summary>
		///Accesses the item ID of the document view.
		///</summary>
		public uint ItemId
		{
			get { return itemId; }
		}

		public uint DocCookie
		{
			get { return docCookie; }
			set { docCookie = value; }
		}
		
		#endregion Properties

		#region Methods

		#region Protected Methods

		/// <summary>
		/// On explicit disposal, detaches the window activation handler and disposes the selection
		/// delay timer before the base control tears down its views.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				IWindowService windowService = ServiceManager.TryGetService<IWindowService>();
				if (windowService != null)
				{
					windowService.WindowActivated -= Windows_WindowActivated;
				}
				if (selectionDelayTimer != null)
				{
					selectionDelayTimer.Dispose();
				}
			}

            base.Dispose(disposing);
		}

		/// <summary>
		/// ApplyOutlineMenu needs both a window handle and finished initialization, so it is called
		/// from here and from EndInitialize. Whichever of the two happens last does the work.
		/// </summary>
		protected override void CreateHandle()
		{
			base.CreateHandle();

			ApplyOutlineMenu();
		}

		protected override void EndInitialize()
		{
			base.EndInitialize();

			ApplyOutlineMenu();
		}

		/// <summary>
		/// Leaving a view clears the cached editor objects and turns off the "VsCoreEditor" UI
		/// context, so no stale buffer is forwarded while the next view is set up.
		/// </summary>
		protected override void OnActiveViewChanging(IDocumentView viewBefore)
		{
			base.OnActiveViewChanging(viewBefore);

			if (viewBefore != null && viewBefore != ActiveView)
			{
				OnTextEditorChanged(null);
			}
		}

		/// <summary>
		/// With no active view, only the base handling runs. Otherwise the editor cache, logical
		/// view, UI contexts, outline and surrounding pane size are all refreshed before the base
		/// class is notified.
		/// </summary>
		protected override void OnActiveViewChanged(IList<IDocumentView> oldViews, IDocumentView viewBefore, IDocumentView viewAfter)
		{
			if (ActiveView == null)
			{
				base.OnActiveViewChanged(oldViews, viewBefore, viewAfter);
				return;
			}

			// Must be set before OnTextEditorChanged and any forwarding call, because both
			// forwarding properties test it.
			coreEditorActive = ActiveView.Control is VsCoreEditorPane;

			OnTextEditorChanged(this.FindTextEditor(ActiveView.Control as Control));
			// Logical view and UI context switching only apply when the active view is the one
			// being switched to. A view named "Text" maps to LOGVIEWID_TextView, "Code" to
			// LOGVIEWID_Code, and any other name to LOGVIEWID_Primary.
			if (ActiveView == viewAfter)
			{
                if (viewAfter.Name == "Text")
				    logicalViewGuid = VSConstants.LOGVIEWID_TextView;
                else if (viewAfter.Name == "Code")
				    logicalViewGuid = VSConstants.LOGVIEWID_Code;
                else
				    logicalViewGuid = VSConstants.LOGVIEWID_Primary;

                // The previous view's context is switched off only when it differs from the new
                // one, so a context shared by both views is never briefly turned off.
                if (viewBefore != null && viewBefore.UIContext != null && viewBefore.UIContext != viewAfter.UIContext)
                    ServiceManager.UIContexts.SetUIContextActive(viewBefore.UIContext, false);

                if (viewAfter.UIContext != null)
                    ServiceManager.UIContexts.SetUIContextActive(viewAfter.UIContext, true);

			}

			ProcessViewBar();

			// Walks at most four ancestors of the active view's window. Index 0 is the control
			// itself and is skipped. The first ancestor whose class is "GenericPane" is resized to
			// its own parent's client area without moving or reordering it, and the walk stops
			// there.
			IntPtr hWnd = (ActiveView.Control as Control).Handle;

			// The class name is read into at most Capacity - 1 characters, which is 31 for this
			// builder.
			StringBuilder builder = new StringBuilder(32);
			for (int i = 0; i < 5 && hWnd != IntPtr.Zero; hWnd = UnsafeNativeMethods.GetParent(hWnd), i++)
			{
				if (i > 0)
				{
					UnsafeNativeMethods.GetClassName(hWnd.ToInt32(), builder, builder.Capacity - 1);
					if (String.Compare(builder.ToString(), "GenericPane", StringComparison.OrdinalIgnoreCase) == 0)
					{
						IntPtr upperWndHandle = UnsafeNativeMethods.GetParent(hWnd);
						Rectangle rect = Rectangle.Empty;
						UnsafeNativeMethods.GetClientRect(upperWndHandle, ref rect);
						UnsafeNativeMethods.SetWindowPos(hWnd, new IntPtr(-1), 0, 0, rect.Width, rect.Height, SetWindowPosFlags);
						break;
					}
				}
			}

			base.OnActiveViewChanged(oldViews, viewBefore, viewAfter);
		}

        /// <summary>
        /// Shows a web content strip docked at the bottom while the "OpenVisualStudioGalleyLink"
        /// command is enabled and visible, and removes it when the command is enabled but hidden.
        /// The control name is the key, so at most one instance is added.
        /// </summary>
        private void AddWebTab()
        {
            if (!ShellPackage.IsAvailable())
            {
                return;
            }

            ShellPackage package = ShellPackage.GetInstance();
            ICommand command = ServiceManager.Commands.FindCommand("OpenVisualStudioGalleyLink", "Standard");
            if (((ICommandTarget)ServiceManager.Commands).UpdateCommand(command, package) == CommandStatus.Enabled)
            {
                if (command.Visible)
                {
                    if (!Controls.ContainsKey(typeof(WebContentControl).Name))
                    {
                        // ctrl_VisibleChanged is attached so that the strip removes itself the
                        // first time its visibility changes.
                        WebContentControl ctrl = new WebContentControl(package);
                        ctrl.VisibleChanged += ctrl_VisibleChanged;
                        ctrl.Dock = DockStyle.Bottom;
                        ctrl.Name = typeof(WebContentControl).Name;
                        Controls.Add(ctrl);
                    }
                }
                else if (Controls.ContainsKey(typeof(WebContentControl).Name))
                {
                    Controls.RemoveByKey(typeof(WebContentControl).Name);
                }
            }
        }

        /// <summary>
        /// Only activation of this document's own window triggers the web strip check.
        /// </summary>
        private void Windows_WindowActivated(IWindow window)
        {
            if (window == this.documentView)
            {
                AddWebTab();
            }
        }

        /// <summary>
        /// Any visibility change of the strip detaches the handler, removes and disposes the strip,
        /// and stops listening for window activation so the strip is not added again. The
        /// unsubscribe is skipped while the service manager is unloading.
        /// </summary>
        private void ctrl_VisibleChanged(object sender, EventArgs e)
        {
            WebContentControl sender1 = (WebContentControl)sender;
            sender1.VisibleChanged -= ctrl_VisibleChanged;
            Controls.Remove(sender1);
            sender1.Dispose();

            if (!ServiceManager.IsUnloading)
            {
                ServiceManager.Windows.WindowActivated -= Windows_WindowActivated;
            }
        }

		/// <summary>
		/// Runs only once the handle exists and initialization has ended. For documents with more
		/// than one view whose active view is the initial one, it replays the view change handlers
		/// so that view's setup runs once everything is ready.
		/// </summary>
		private void ApplyOutlineMenu()
		{
			if (!this.IsHandleCreated || IsInitializing())
			{
				return;
			}

			if (((ICollection)workspaceWindow.Views).Count > 1 && ActiveView.Name == workspaceWindow.InitialView)
			{
				HandleViewChanging(null, ActiveView);
				HandleActiveViewChanged(ActiveView);
			}
		}

		/// <summary>
		/// Re-parents the workspace window's current outline control into the outline host label.
		/// Any previously hosted control is detached first, and nothing is hosted until GetOutline
		/// has created the label.
		/// </summary>
		private void ProcessViewBar()
		{
			// remove OutlineControl
			RemoveOutlineControl();

			// process OutlineControl
			if (outlineLabel != null)
			{
				outlineControl = workspaceWindow.OutlineControl;
				if (outlineControl != null)
				{
					outlineControl.Location = new Point(1, 1);
					// Insets the control by one pixel on every side. A 100x100 label gets a 98x98
					// control at (1,1), and the dark label background shows as a thin border
					// around it.
					outlineControl.Size = new Size(outlineLabel.Width - 2, outlineLabel.Height - 2);
					outlineControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					outlineControl.Parent = outlineLabel;
					outlineControl.BringToFront();
					outlineLabel.BackColor = SystemColors.ControlDark;
				}
			}
		}

		/// <summary>
		/// Detaches the hosted outline control and restores the label's normal background. It does
		/// nothing when no control is hosted.
		/// </summary>
		private void RemoveOutlineControl()
		{
			if (outlineControl != null)
			{
				outlineControl.Parent = null;
				outlineControl = null;
				outlineLabel.BackColor = SystemColors.Control;
			}
		}

		/// <summary>
		/// A client rectangle starts at (0,0), so its Right and Bottom are the parent's width and
		/// height. Before CreatePaneWindow sets a parent, the size is left alone.
		/// </summary>
		public void UpdateSize()
		{
			if (this.parentHandle != IntPtr.Zero)
			{
				Rectangle r = new Rectangle();
				UnsafeNativeMethods.GetClientRect(this.parentHandle, ref r);
				this.Width = r.Right;
				this.Height = r.Bottom;
			}
		}

		/// <summary>
		/// Depth-first search for the first control that implements IVsUserData, returned as
		/// ITextEditor. If such a control is not an ITextEditor, the search returns null for that
		/// branch without looking at its children, and the caller moves on to the next sibling.
		/// </summary>
		private ITextEditor FindTextEditor(Control control)
		{
			if (control == null)
			{
				return null;
			}
			if (control is IVsUserData)
			{
				return control as ITextEditor;
			}

			for (int i = 0; i < control.Controls.Count; i++)
			{
				ITextEditor vsTextEditor = FindTextEditor(control.Controls[i]);
				if (vsTextEditor != null)
				{
					return vsTextEditor;
				}
			}
			return null;
		}

		/// <summary>
		/// Rebinds the cached editor objects to a new editor, or clears them when given null. A
		/// null editor also turns off the "VsCoreEditor" UI context.
		/// </summary>
		private void OnTextEditorChanged(ITextEditor vsTextEditor)
		{
            // Clearing first ensures that a null editor, or one lacking some user data, leaves no
            // objects from the previous view behind.
            textLinesObject = null;
            codeWindowObject = null;
			mainEditorUserData = null;

			if (vsTextEditor == null)
			{
				ServiceManager.UIContexts.SetUIContextActive("VsCoreEditor", false);
				return;
			}

			mainEditorUserData = vsTextEditor as IVsUserData;

            // The buffer and code window are looked up in the editor's user data by interface
            // GUID. Either may come back null and then simply disables the related forwarding.
            textLinesObject = VsHelper.GetUserData(mainEditorUserData, typeof(IVsTextLines).GUID);
            codeWindowObject = VsHelper.GetUserData(mainEditorUserData, typeof(IVsCodeWindow).GUID);
			IVsWindowFrame frame = VsServiceProvider.GetService(serviceProvider, typeof(SVsWindowFrame)) as IVsWindowFrame;

			// Publishes the window frame, this control as IVsUserData, and the service provider
			// into the editor's user data, so the editor reaches the shell through this pane.
			VsHelper.SetUserData(mainEditorUserData, typeof(IVsWindowFrame).GUID, frame);
			VsHelper.SetUserData(mainEditorUserData, typeof(IVsUserData).GUID, this);
			VsHelper.SetUserData(mainEditorUserData, typeof(IOleServiceProvider).GUID, this.serviceProvider);
			ServiceManager.UIContexts.SetUIContextActive("VsCoreEditor", true);
			// Keyboard focus goes straight to the editor's native window once it is bound and its
			// UI context is active.
			UnsafeNativeMethods.SetFocus(((IWin32Window) vsTextEditor).Handle);
		}

		/// <summary>
		/// Lazily caches the editor of the "Code" view, which may not be the active one. Several
		/// IVsCodeWindow and IVsTextBuffer members prefer it over the active view's objects and
		/// cast it to VsCoreEditorPane.
		/// </summary>
		private ITextEditor GetTextEditor()
		{
			if (this.textEditor == null)
			{
				IDocumentView view = this.workspaceWindow.Views["Code"];
				if (view != null)
					this.textEditor = view.Control as ITextEditor;
			}

			return this.textEditor;
		}

		/// <summary>
		/// Returns the active view's control as ISearchable, or the search target of its
		/// ITextSearchProvider. It returns null when neither exists or there is no active view, and
		/// the find fallbacks then report not implemented.
		/// </summary>
		private ISearchable GetSearchable()
		{
			IDocumentView view = ActiveView;
			if (view == null)
				return null;

			ISearchable searchable = view.Control as ISearchable;
			if (searchable == null)
			{
				ITextSearchProvider textSearchProvider = view.Control as ITextSearchProvider;
				if (textSearchProvider != null)
					searchable = textSearchProvider.SearchTarget as ISearchable;
			}
			return searchable;
		}

		/// <summary>
		/// Attached to window UI context events by Close and detached by ClosePane. It records
		/// every context that becomes active during that period, and deactivations are ignored.
		/// </summary>
		private void OnUIContextActive(IUIContext context, bool isActive)
		{
			if (!isActive)
				return;

			if (this.uiContextsWereNotActive == null)
			{
				this.uiContextsWereNotActive = new System.Collections.ArrayList();
			}
				
			this.uiContextsWereNotActive.Add(context);
		}

        /// <summary>
        /// Same recording as OnUIContextActive, fed by general UI context change events. A context
        /// reported by both handlers is stored twice.
        /// </summary>
        private void UIContextMonitor_UIContextActive(IUIContext context, bool isActive)
        {
            if (!isActive)
                return;

            if (this.uiContextsWereNotActive == null)
            {
                this.uiContextsWereNotActive = new System.Collections.ArrayList();
            }

            this.uiContextsWereNotActive.Add(context);
        }

		#endregion Protected Methods

		#region IVsWindowPane Members
	    /// <summary>
	    /// Stores the site and resolves the hosting window frame. It hands the frame and the
	    /// selection tracking service to the document view before any pane window is created.
	    /// </summary>
	    int IVsWindowPane.SetSite(IOleServiceProvider psp)
	    {
	        this.serviceProvider = psp;
	        this.windowFrame = VsServiceProvider.GetService(this.serviceProvider, typeof(SVsWindowFrame)) as IVsWindowFrame;
	        this.documentView.SetVsWindowFrame(this.windowFrame);

	        this.documentView.SetVsTrackSelectionEx(VsServiceProvider.GetService(this.serviceProvider, typeof(SVsTrackSelectionEx)) as IVsTrackSelectionEx);
	        return VSConstants.S_OK;
	    }

	    /// <summary>
	    /// Tries handlers in a fixed order: the F6 special cases, the editor controller's
	    /// accelerator table, the active code window pane, and the WinForms pre-processing of the
	    /// target control. The first handler that claims the message ends the search, and S_FALSE
	    /// tells the shell nobody did.
	    /// </summary>
	    int IVsWindowPane.TranslateAccelerator(MSG[] lpmsg)
	    {
	        // Swallows the F6 key-down here, because F6 is acted on when its key-up arrives.
	        if (lpmsg[0].message == WM_KEYDOWN && (int) lpmsg[0].wParam == VK_F6)
	        {
	            return VSConstants.S_OK;
	        }

	        Guid cmdUI;
	        uint cmdId;
	        // The F6 key-up is rebuilt as a key-down and passed to ProcessKeyPreview, so WinForms
	        // key handling sees one F6 press.
	        if (lpmsg[0].message == WM_KEYUP && (int) lpmsg[0].wParam == VK_F6)
	        {
	            Message m = new Message();
	            m.HWnd = lpmsg[0].hwnd;
	            m.Msg = WM_KEYDOWN;
	            m.WParam = lpmsg[0].wParam;
	            m.LParam = lpmsg[0].lParam;
	            ProcessKeyPreview(ref m);
	            return VSConstants.S_OK;
	        }
	        // When the editor controller maps the key to a command, the command is run immediately
	        // through the command service against the workspace window and the active view
	        // control.
	        if (TranslateAccelerator(lpmsg[0], out cmdUI, out cmdId))
	        {
	            // execute the command within the environment RIGHT NOW
	            //	since the message loop for this app doesnt know it
	            //	could take a while if this is a heavy command
	            if (cmdUI != Guid.Empty)
	            {
                    IVsCommandService vsExecCommand = ServiceManager.Commands as IVsCommandService;
	                OLECMD[] olecmd = new OLECMD[1];
	                olecmd[0].cmdf = 0;
	                olecmd[0].cmdID = cmdId;
                    // The command only runs when both bits are set. For example, cmdf 0x3
                    // (supported and enabled) runs it, while 0x1 (supported only) does not.
                    uint supportedAndEnabled = (uint)OLECMDF.OLECMDF_SUPPORTED | (uint)OLECMDF.OLECMDF_ENABLED;
                    if (vsExecCommand.QueryStatus(ref cmdUI, 1, olecmd, IntPtr.Zero, this.workspaceWindow as ICommandTarget, this.documentView.ActiveView.Control as ICommandTarget) == VSConstants.S_OK &&
                        ((olecmd[0].cmdf & supportedAndEnabled) == supportedAndEnabled))
                    {
                        vsExecCommand.Exec(ref cmdUI, cmdId, 0, IntPtr.Zero, IntPtr.Zero, this.workspaceWindow as ICommandTarget, this.documentView.ActiveView.Control as ICommandTarget);
                    }
	            }
	            // A mapped accelerator counts as handled even when its command group is empty or
	            // the command is disabled, so the key goes no further.
	            return VSConstants.S_OK;
	        }

	        IVsWindowPane codeWindowPane;
	        // The code window gets the message next. A negative HRESULT from it lets the message
	        // fall through to the WinForms control.
	        if ((codeWindowPane = this.CodeWindowObject as IVsWindowPane) != null)
	        {
	            int result = codeWindowPane.TranslateAccelerator(lpmsg);
	            if (result >= 0)
	            {
	                return result;
	            }
	        }

	        // Lets the WinForms control under the message pre-process it. The possibly rewritten
	        // message, wParam and lParam are copied back into lpmsg for the shell.
	        Control control = Control.FromHandle(lpmsg[0].hwnd);
	        if (control != null)
	        {
	            Message m = Message.Create(
	                lpmsg[0].hwnd,
	                (int) lpmsg[0].message,
	                lpmsg[0].wParam,
	                lpmsg[0].lParam);
	            Boolean fPreProcessRes = control.PreProcessMessage(ref m);
	            lpmsg[0].message = (uint) m.Msg;
	            lpmsg[0].wParam = m.WParam;
	            lpmsg[0].lParam = m.LParam;
	            if (fPreProcessRes)
	            {
	                return VSConstants.S_OK;
	            }
	        }
	        return VSConstants.S_FALSE;
	    }

	    /// <summary>
	    /// Returns false with an empty group and zero command when there is no editor controller.
	    /// Otherwise the controller translates the message against the window of this pane's frame.
	    /// </summary>
	    private bool TranslateAccelerator(MSG msg, out Guid commandGroup, out uint command)
	    {
	        commandGroup = Guid.Empty;
	        command = 0;

	        return editorController != null && editorController.TranslateAccelerator(GetVsWindowFrame().Window, msg, out commandGroup, out command);
	    }

	    int IVsWindowPane.SaveViewState(IStream pStream)
	    {
	        return VSConstants.E_NOTIMPL;
	    }

	    int IVsWindowPane.LoadViewState(IStream pStream)
	    {
	        return VSConstants.E_NOTIMPL;
	    }

	    /// <summary>
	    /// Reports a fixed default size of 100 by 100 and rejects a missing or empty output array.
	    /// </summary>
	    int IVsWindowPane.GetDefaultSize(SIZE[] psize)
	    {
	        if (psize == null || psize.Length < 1)
	        {
	            return VSConstants.E_INVALIDARG;
	        }
	        psize[0].cx = psize[0].cy = 100;
	        return VSConstants.S_OK;
	    }

	    /// <summary>
	    /// Reads Handle, which creates the control's window if needed, and re-parents that window
	    /// under the shell's pane window. The parent is remembered so UpdateSize and OnShow can
	    /// fill it.
	    /// </summary>
	    int IVsWindowPane.CreatePaneWindow(IntPtr hwndParent, int x, int y, int cx, int cy, out IntPtr hwnd)
	    {
	        parentHandle = hwndParent;
	        hwnd = Handle;
	        UnsafeNativeMethods.SetParent(hwnd, hwndParent);
	        UpdateSize();
	        return VSConstants.S_OK;
	    }

	    /// <summary>
	    /// Tears the pane down. The workspace window is notified first, every view's UI context is
	    /// turned off, and the workspace window is destroyed. If the document manager aborts,
	    /// E_FAIL is returned before any of the cleanup below runs.
	    /// </summary>
	    public int ClosePane()
		{
			try
			{
				this.workspaceWindow.OnClose();
				foreach (IDocumentView view in this.workspaceWindow.Views)
				{
					if (view.UIContext != null)
					{
						ServiceManager.UIContexts.SetUIContextActive(view.UIContext, false);
					}
				}
				((VSDocumentManager)ServiceManager.Documents).DestroyWorkspaceWindow(this.workspaceWindow);
			}
			catch (OperationAbortedException)
			{
				return VSConstants.E_FAIL;
			}

			// Clears the extender object and cookie from the hierarchy item and forgets the
			// hierarchy, so it no longer points at this document.
			if (hierarchy != null)
			{
				hierarchy.SetProperty(itemId, ExtObjectPropertyId, null);
				hierarchy.SetProperty(itemId, (int)__VSHPROPID.VSHPROPID_ItemDocCookie, 0u);
				hierarchy = null;
			}
			Hide();
			Dispose(true);

            // Releases the frame registration and detaches the two recorders attached by Close.
            VXWindows vxWindows = (VXWindows)ServiceManager.Windows;
            vxWindows.UnregisterFrame(this.windowFrame, this.documentView);

            vxWindows.WindowUIContextActive -= this.OnUIContextActive;

            VXUIContexts vxUIContexts = (VXUIContexts)ServiceManager.UIContexts;
            vxUIContexts.UIContextChanged -= this.UIContextMonitor_UIContextActive;

            // Re-activates every context that reported activation while UI context changes were
            // suspended between Close and ClosePane, then drops the list.
            if (this.uiContextsWereNotActive != null)
            {
                foreach (IUIContext uiContext in this.uiContextsWereNotActive)
                {
                    ServiceManager.UIContexts.SetUIContextActive(uiContext.Name, true);
                }

                this.uiContextsWereNotActive.Clear();
                this.uiContextsWereNotActive = null;
            }

            // Ends the UI context suspension. Close suspends and resumes it as well, so this call
            // only guarantees changes are not left suspended after the pane is gone.
            ServiceManager.UIContexts.SetUIContextChangesSuspense(false);

			return VSConstants.S_OK;
		}

		#endregion IVsWindowPane Members

		#region IVsMultiViewDocumentView Members

		/// <summary>
		/// Always records the requested GUID, even one that maps to no view. The Code, Debugging
		/// and TextView logical views all switch to the "Code" view, failures are only traced, and
		/// the shell always receives S_OK.
		/// </summary>
		public int ActivateLogicalView(ref Guid rguidLogicalView)
		{
			logicalViewGuid = rguidLogicalView;

			try
			{
                if (rguidLogicalView == VSConstants.LOGVIEWID_Code ||
                    rguidLogicalView == VSConstants.LOGVIEWID_Debugging ||
                    rguidLogicalView == VSConstants.LOGVIEWID_TextView)
					this.documentView.ActiveView = this.workspaceWindow.Views["Code"];
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
			}

			return VSConstants.S_OK;
		}

		public int GetActiveLogicalView(out Guid rguidLogicalView)
		{
			rguidLogicalView = logicalViewGuid;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// pfIsActive is 1 only for the GUID last stored by ActivateLogicalView or
		/// OnActiveViewChanged.
		/// </summary>
		public int IsLogicalViewActive(ref Guid rguidLogicalView, out int pfIsActive)
		{
			pfIsActive = (logicalViewGuid == rguidLogicalView) ? 1 : 0;
			return VSConstants.S_OK;
		}

		#endregion IVsMultiViewDocumentView Members

		#region IVsStatusbarUser Members

		int IVsStatusbarUser.SetInfo()
		{
			return VSConstants.S_OK;
		}

		#endregion IVsStatusbarUser Members

		#region IOleCommandTarget Members
		/// <summary>
		/// Fills the output VARIANT with a SAFEARRAY of BSTR descriptions, one per undo or redo
		/// unit in enumeration order. Nothing is written unless a VARIANT pointer is given and its
		/// type is VT_ARRAY on entry.
		/// </summary>
		private void ProcessUndo(OleUndo.IEnumOleUndoUnits aEnum, IntPtr lPar)
		{
			if (lPar == IntPtr.Zero || aEnum == null)
				return;

			VariantData lParExt = (VariantData)System.Runtime.InteropServices.Marshal.PtrToStructure(lPar, typeof(VariantData));
			if (lParExt.VarType != VT_ARRAY)
				return;

			List<string> descriptions = new List<string>();
			int nFetched;
			OleUndo.IOleUndoUnit[] pundo = new OleUndo.IOleUndoUnit[1];
			aEnum.Reset();
			// Walks the whole enumerator one unit at a time from the start and stops as soon as
			// Next fails or returns no unit.
			while ((0 == aEnum.Next(1, pundo, out nFetched)) && (nFetched == 1))
			{
				string description;
				pundo[0].GetDescription(out description);
				descriptions.Add(description);
			}

			IntPtr[] pStrings = new IntPtr[1];
			int nCount = descriptions.Count;
			// The one-dimensional bound is marshalled into temporary unmanaged memory only for
			// SafeArrayCreate and freed right after it.
			SafeArrayBound bound = new SafeArrayBound();
			bound.LowerBound = 0;
			bound.ElementCount = nCount;
			IntPtr pBound = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(SafeArrayBound)));
			System.Runtime.InteropServices.Marshal.StructureToPtr(bound, pBound, true);
			IntPtr pArray = OleAutomation.SafeArrayCreate(VT_BSTR, 1, pBound);
			System.Runtime.InteropServices.Marshal.FreeHGlobal(pBound);
			int nElementSize = OleAutomation.SafeArrayGetElementSize(pArray);
			// SafeArrayAccessData puts the element data address into pStrings[0]. Element i sits
			// at that address plus i times the element size, so with 4-byte elements the third
			// BSTR lands at offset 8.
			OleAutomation.SafeArrayAccessData(pArray, pStrings);

			for (int i = 0; i < nCount; i++)
			{
				IntPtr tmpStrPtr = new IntPtr(pStrings[0].ToInt32() + i * nElementSize);
				System.Runtime.InteropServices.Marshal.WriteIntPtr(tmpStrPtr, System.Runtime.InteropServices.Marshal.StringToBSTR(descriptions[i]));
			}
			OleAutomation.SafeArrayUnaccessData(pArray);

			// The VARIANT is rewritten as VT_ARRAY | VT_BSTR, pointing at the new array, and
			// copied back over the caller's structure.
			lParExt.VarType = VT_ARRAY | VT_BSTR;
			lParExt.Value = pArray.ToInt32();
			System.Runtime.InteropServices.Marshal.StructureToPtr(lParExt, lPar, true);
		}

		/// <summary>
		/// Picks the undo or redo unit to roll back to. The level defaults to 1 and can be
		/// overridden by an I4 or UI4 VARIANT, and it counts from 1 in enumeration order, so level
		/// 3 returns the third unit. Null comes back when the enumerator is missing, has fewer
		/// units, or the level is zero or negative.
		/// </summary>
		private OleUndo.IOleUndoUnit GetUndoLevel(OleUndo.IEnumOleUndoUnits aEnum, IntPtr lpPar)
		{
			if (aEnum == null)
				return null;

			int nLevel = 1;

			if (lpPar != IntPtr.Zero)
			{
				VariantData lParExt = (VariantData)System.Runtime.InteropServices.Marshal.PtrToStructure(lpPar, typeof(VariantData));
				if (lParExt.VarType == VT_I4 || lParExt.VarType == VT_UI4)
				{
					nLevel = lParExt.Value;
				}
			}

			int nNumberFetched;
			OleUndo.IOleUndoUnit[] pundo = new OleUndo.IOleUndoUnit[1];

			aEnum.Reset();
			while ((0 == aEnum.Next(1, pundo, out nNumberFetched)) && (nNumberFetched == 1))
			{
				if (--nLevel == 0)
					return pundo[0];
			}
			return null;
		}

        /// <summary>
        /// Routes a command through up to four handlers. The first result that is neither "not
        /// supported" nor "unknown group" is returned, and if none claims the command the result is
        /// OLECMDERR_E_UNKNOWNGROUP.
        /// </summary>
        public int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr vaIn, IntPtr pvaOut)
        {
            int res;
            IOleCommandTarget hostCommandTarget = null;

            // The code window is only a candidate target while the editor control has keyboard
            // focus, so clipboard and undo commands reach the editor only when the user is typing
            // in it.
            if (this.mainEditorUserData is Control && ((Control)this.mainEditorUserData).Focused)
                hostCommandTarget = this.CodeWindowObject as IOleCommandTarget;

            // Clipboard and undo commands (see MustBeCommandTargetDelegated) go to the focused
            // code window first, so the text editor's own undo stack and clipboard handling win.
            if (hostCommandTarget != null && MustBeCommandTargetDelegated(ref pguidCmdGroup, nCmdID))
            {
                res = hostCommandTarget.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, vaIn, pvaOut);
                if (res != (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED && res != (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP)
                    return res;
            }

            if (pguidCmdGroup == VsMenus.guidStandardCommandSet97)
            {
                switch (nCmdID)
                {
                    case (uint)VSConstants.VSStd97CmdID.Undo:
                    case (uint)VSConstants.VSStd97CmdID.MultiLevelUndo:
                    {
                        // Without an OLE undo manager, the workspace window's own Undo runs one
                        // step. Otherwise UndoTo rolls back to the unit chosen by GetUndoLevel, so
                        // a multi-level request of 3 undoes three units.
                        OleUndo.IOleUndoManager undoManager = this.workspaceWindow.UndoManager as OleUndo.IOleUndoManager;
                        if (undoManager == null)
                        {
                            this.workspaceWindow.Undo();
                        }
                        else
                        {
                            OleUndo.IEnumOleUndoUnits undoEnum;
                            undoManager.EnumUndoable(out undoEnum);
                            undoManager.UndoTo(GetUndoLevel(undoEnum, vaIn));
                        }
                        return VSConstants.S_OK;
                    }
                    case (uint)VSConstants.VSStd97CmdID.Redo:
                    case (uint)VSConstants.VSStd97CmdID.MultiLevelRedo:
                    {
                        OleUndo.IOleUndoManager redoManager = this.workspaceWindow.UndoManager as OleUndo.IOleUndoManager;
                        if (redoManager == null)
                        {
                            this.workspaceWindow.Redo();
                        }
                        else
                        {
                            OleUndo.IEnumOleUndoUnits redoEnum;
                            redoManager.EnumRedoable(out redoEnum);
                            redoManager.RedoTo(GetUndoLevel(redoEnum, vaIn));
                        }
                        return VSConstants.S_OK;
                    }
                    // The list commands fill the caller's VARIANT with descriptions for the undo
                    // or redo dropdown. Without an OLE undo manager they report success and leave
                    // the VARIANT alone.
                    case (uint)VSConstants.VSStd97CmdID.MultiLevelUndoList:
                    {
                        OleUndo.IOleUndoManager undomgr = this.workspaceWindow.UndoManager as OleUndo.IOleUndoManager;
                        if (undomgr != null)
                        {
                            OleUndo.IEnumOleUndoUnits undoenum;
                            undomgr.EnumUndoable(out undoenum);
                            ProcessUndo(undoenum, pvaOut);
                        }
                        return VSConstants.S_OK;
                    }
                    case (uint)VSConstants.VSStd97CmdID.MultiLevelRedoList:
                    {
                        OleUndo.IOleUndoManager redomgr = this.workspaceWindow.UndoManager as OleUndo.IOleUndoManager;
                        if (redomgr != null)
                        {
                            OleUndo.IEnumOleUndoUnits redoenum;
                            redomgr.EnumRedoable(out redoenum);
                            ProcessUndo(redoenum, pvaOut);
                        }
                        return VSConstants.S_OK;
                    }
                    // Saves directly only when the document belongs to a project and is the item
                    // returned by GetChild(null, 0) on that project. Any other item goes on to the
                    // general routing below.
                    case (uint)VSConstants.VSStd97CmdID.SaveProjectItem:
                        if (this.workspaceWindow.Hierarchy is IProject && this.workspaceWindow.Item == this.workspaceWindow.Hierarchy.GetChild((INode)null, 0))
                        {
                            this.workspaceWindow.Save();
                            return VSConstants.S_OK;
                        }
                        break;
                    case EncodingCommandId:
                        ISupportEncoding supportEncoding = this.workspaceWindow as ISupportEncoding;

                        if (supportEncoding != null)
                        {
                            using (EncodingDialog dialog = new EncodingDialog())
                            {
                                dialog.Encoding = supportEncoding.Encoding;
                                // Shows the document's Name while it is new and unsaved, and its
                                // Moniker once it has one.
                                dialog.SetFileName(this.workspaceWindow.IsNew ? this.workspaceWindow.Name : this.workspaceWindow.Moniker);
                                // OK applies the chosen encoding and Cancel leaves it unchanged.
                                // Any other dialog result throws.
                                DialogResult ret = dialog.ShowDialog(ServiceManager.Windows.DialogOwner);
                                if (ret == DialogResult.OK)
                                {
                                    supportEncoding.Encoding = dialog.Encoding;
                                }
                                else if (ret != DialogResult.Cancel)
                                    throw new InvalidOperationException(string.Format("Unexprected dialog result '{0}'", ret));
                            }
                        }
                        // Returns S_OK even when the workspace window has no encoding support, so
                        // the command is treated as handled.
                        return VSConstants.S_OK;
                }
            }

            // General routing goes through the shell command service, with the workspace window
            // and the active view control as the two command targets.
            ICommandTarget workspaceWindowTarget = this.workspaceWindow as ICommandTarget;
            ICommandTarget textEditoTarget = this.documentView.ActiveView.Control  as ICommandTarget;

            res = ((IVsCommandService)ServiceManager.Commands).Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, vaIn, pvaOut, workspaceWindowTarget, textEditoTarget);
            if (res != (int) Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED && res != (int) Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP)
                return res;

            // As a last resort the focused code window gets the command, even for commands that
            // are not on the delegation list.
            if (hostCommandTarget != null)
            {
                res = hostCommandTarget.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, vaIn, pvaOut);
                if (res != (int) Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED && res != (int) Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP)
                    return res;
            }
            
            return (int) Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;
        }

        /// <summary>
        /// Only single-command queries are answered, and batches get E_FAIL. The handler order
        /// mirrors Exec.
        /// </summary>
        public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            if (cCmds != 1)
                return VSConstants.E_FAIL;

            int res;
            uint cmdId = prgCmds[0].cmdID;
            IOleCommandTarget hostCommandTarget = null;

            if (this.mainEditorUserData is Control && ((Control)this.mainEditorUserData).Focused)
                hostCommandTarget = this.CodeWindowObject as IOleCommandTarget;

            if (hostCommandTarget != null && MustBeCommandTargetDelegated(ref pguidCmdGroup, prgCmds[0].cmdID))
            {
                res = hostCommandTarget.QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText);
                if (res != (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED && 
                    res != (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP)
                    return res;
            }

            if (pguidCmdGroup == VsMenus.guidStandardCommandSet97)
            {
                switch (cmdId)
                {
                    case (uint) VSConstants.VSStd97CmdID.Undo:
                    case (uint) VSConstants.VSStd97CmdID.MultiLevelUndo:
                    {
                        // Undo is always reported supported. It is enabled when, without an OLE
                        // undo manager, the workspace window can undo, or when the manager has a
                        // last undo description.
                        prgCmds[0].cmdf = (uint) OLECMDF.OLECMDF_SUPPORTED;
                        OleUndo.IOleUndoManager undoManager = this.workspaceWindow.UndoManager as OleUndo.IOleUndoManager;
                        string undoDescription;
                        if ((undoManager == null && this.workspaceWindow.CanUndo) ||
                            (undoManager != null && undoManager.GetLastUndoDescription(out undoDescription) == VSConstants.S_OK))
                        {
                            prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_ENABLED;
                        }
                        return VSConstants.S_OK;
                    }
                    case (uint) VSConstants.VSStd97CmdID.Redo:
                    case (uint) VSConstants.VSStd97CmdID.MultiLevelRedo:
                    {
                        prgCmds[0].cmdf = (uint) OLECMDF.OLECMDF_SUPPORTED;
                        OleUndo.IOleUndoManager undomgr = this.workspaceWindow.UndoManager as OleUndo.IOleUndoManager;
                        string redoDescription;
                        if ((undomgr == null && this.workspaceWindow.CanRedo) ||
                            (undomgr != null && undomgr.GetLastRedoDescription(out redoDescription) == VSConstants.S_OK))
                        {
                            prgCmds[0].cmdf |= (uint) OLECMDF.OLECMDF_ENABLED;
                        }
                        return VSConstants.S_OK;
                    }
                    // For documents that do not implement the persistence format, Save As is
                    // reported supported but never enabled. Otherwise the query continues to the
                    // command service.
                    case (uint) VSConstants.VSStd97CmdID.SaveProjectItemAs:
                        if (!(this.workspaceWindow is Devart.Shell.IPersistFileFormat))
                        {
                            prgCmds[0].cmdf = (uint) OLECMDF.OLECMDF_SUPPORTED;
                            return VSConstants.S_OK;
                        }
                        break;
                }
            }

            ICommandTarget workspaceWindowTarget = this.workspaceWindow as ICommandTarget;
            ICommandTarget textEditoTarget = this.documentView.ActiveView.Control as ICommandTarget;

            res = ((IVsCommandService) ServiceManager.Commands).QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText, workspaceWindowTarget, textEditoTarget);
            
            if (res != (int) Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED && res != (int) Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP)
                return res;

            if (hostCommandTarget != null)
            {
                // The encoding command is answered here only when a focused code window is
                // present. It is reported supported and enabled, and becomes invisible if the
                // document cannot change its encoding.
                if (pguidCmdGroup == VsMenus.guidStandardCommandSet97
                    && prgCmds[0].cmdID == EncodingCommandId)
                {
                    prgCmds[0].cmdf = (uint) OLECMDF.OLECMDF_SUPPORTED | (uint) OLECMDF.OLECMDF_ENABLED;
                    if (!(this.workspaceWindow is ISupportEncoding))
                    {
                        // Assignment rather than OR, so the result is exactly invisible, without
                        // the supported and enabled bits.
                        prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_INVISIBLE;
                    }
                    return VSConstants.S_OK;
                }
                res = hostCommandTarget.QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText);
                if (res != (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED && 
                    res != (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP)
                    return res;
            }

            return (int) Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;
        }

        /// <summary>
        /// The clipboard and undo/redo commands that the focused text editor should handle first:
        /// Cut, Copy and Paste in both the 97 and 2K groups, plus the undo and redo commands with
        /// their multi-level and list forms in the 97 group.
        /// </summary>
        private bool MustBeCommandTargetDelegated(ref Guid commandGroup, uint commandId)
        {
            if(commandGroup == VsMenus.guidStandardCommandSet97)
            {
                if (	   commandId == (uint)VSConstants.VSStd97CmdID.Cut
						|| commandId == (uint)VSConstants.VSStd97CmdID.Copy
						|| commandId == (uint)VSConstants.VSStd97CmdID.Paste
						|| commandId == (uint)VSConstants.VSStd97CmdID.Undo
						|| commandId == (uint)VSConstants.VSStd97CmdID.MultiLevelUndo
						|| commandId == (uint)VSConstants.VSStd97CmdID.MultiLevelUndoList
                        || commandId == (uint)VSConstants.VSStd97CmdID.Redo
                        || commandId == (uint)VSConstants.VSStd97CmdID.MultiLevelRedo
                        || commandId == (uint)VSConstants.VSStd97CmdID.MultiLevelRedoList
                        )
                {
                    return true;
                }                
            }

            if(commandGroup == VsMenus.guidStandardCommandSet2K)
            {
                if (
                       commandId == (uint)VSConstants.VSStd2KCmdID.CUT
                    || commandId == (uint)VSConstants.VSStd2KCmdID.COPY
                    || commandId == (uint)VSConstants.VSStd2KCmdID.PASTE
                    )
                {
                    return true;
                }
            }
            return false;
        }

		#endregion IOleCommandTarget Members

		#region IVsPersistDocData Members

        /// <summary>
        /// Before the handle exists or while initializing, the document is reported clean, so the
        /// shell does not prompt about a half-built document.
        /// </summary>
        public int IsDocDataDirty(out int pfDirty)
		{
            if (!this.IsHandleCreated || IsInitializing())
            {
                pfDirty = 0;
                return VSConstants.S_OK;
            }

            pfDirty = (this.workspaceWindow.Modified) ? 1 : 0;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Silent saves are not supported. Save As and normal saves go through the document
		/// manager, a failed or declined save is reported as cancelled, and the document's current
		/// moniker is always returned as the new name.
		/// </summary>
		public int SaveDocData(VSSAVEFLAGS dwSave, out string pbstrMkDocumentNew, out int pfSaveCanceled)
		{
			pbstrMkDocumentNew = null;
			pfSaveCanceled = 0;

			if (dwSave == VSSAVEFLAGS.VSSAVE_SilentSave)
			{
				return VSConstants.E_NOTIMPL;
			}

            SaveOptions options = dwSave == VSSAVEFLAGS.VSSAVE_SaveAs ? SaveOptions.SaveAs : SaveOptions.Default;
            bool saved = ((VSDocumentManager)ServiceManager.Documents).SaveDocument(this.workspaceWindow, options, null, false);

            pfSaveCanceled = saved ? 0 : 1;
			pbstrMkDocumentNew = this.workspaceWindow.Moniker;

			return VSConstants.S_OK;
		}

		/// <summary>
		/// Returns S_OK without loading anything; IPersistFileFormat.Load calls this before
		/// applying the read-only flag.
		/// </summary>
		public int LoadDocData(string pszMkDocument)
		{
			return VSConstants.S_OK;
		}

		/// <summary>
		/// The untitled path becomes the workspace window's name, which GetCurFile and the encoding
		/// dialog use while the document is new.
		/// </summary>
		public int SetUntitledDocPath(string pszDocDataPath)
		{
            this.workspaceWindow.Name = pszDocDataPath;
			return VSConstants.S_OK;
		}

		public int GetGuidEditorType(out Guid pClassID)
		{
			pClassID = this.editorController == null ? Guid.Empty : this.editorController.GetEditorTypeGuid(this.documentView);
			return VSConstants.S_OK;
		}

		/// <summary>
		/// First half of shutdown. UI context changes are suspended while the two recorders are
		/// attached, and Dispose is queued to run later through the synchronizing invoker.
		/// ClosePane later replays what the recorders collected.
		/// </summary>
		public int Close()
		{
            ServiceManager.UIContexts.SetUIContextChangesSuspense(true);

            VXWindows vxWindows = (VXWindows)ServiceManager.Windows;
            vxWindows.WindowUIContextActive += this.OnUIContextActive;

            VXUIContexts vxUIContexts = (VXUIContexts)ServiceManager.UIContexts;
            vxUIContexts.UIContextChanged += this.UIContextMonitor_UIContextActive;

            ((ISynchronizeInvoke)ServiceManager.SyncInvoke).BeginInvoke(new MethodInvoker(this.Dispose), null);

            ServiceManager.UIContexts.SetUIContextChangesSuspense(false);
			return VSConstants.S_OK;
		}

		public int IsDocDataReloadable(out int pfReloadable)
		{
            pfReloadable = 0;
			return VSConstants.S_OK;
		}

		public int ReloadDocData(uint grfFlags)
		{
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Order matters here: the extender object is cleared on the old hierarchy item before the
		/// hierarchy or item id is replaced, and then published with the cookie on the new item.
		/// For example, grfAttribs of 4 alone moves nothing and only updates the save name and
		/// disables reload detection.
		/// </summary>
		public int RenameDocData(uint grfAttribs, IVsHierarchy pHier, uint itemid, string pszMkDocumentNew)
		{
			bool documentMoved = (grfAttribs & (RenameHierarchyChanged | RenameItemIdChanged)) != 0;
			if (documentMoved && hierarchy != null)
			{ // indicates that the IVsPersistDocData is being moved to a different hierarchy
				// clear the extender object from the old hierarchy and set the extender object into the new hierarchy
				hierarchy.SetProperty(itemId, ExtObjectPropertyId, null);
			}
			if ((grfAttribs & RenameHierarchyChanged) != 0)
			{
				hierarchy = pHier;
			}
			if ((grfAttribs & RenameItemIdChanged) != 0)
			{
				itemId = itemid;
			}
			if (documentMoved && hierarchy != null)
			{
				hierarchy.SetProperty(itemId, ExtObjectPropertyId, this.workspaceWindow);
				hierarchy.SetProperty(itemId, (int) __VSHPROPID.VSHPROPID_ItemDocCookie, this.docCookie);
				this.documentView.SetHierarchy(hierarchy as IVsUIHierarchy, itemId);
			}
			if ((grfAttribs & RenameFileChanged) != 0)
			{
                hierarchy.SetProperty(itemId, (int)__VSHPROPID.VSHPROPID_SaveName, pszMkDocumentNew);
                this.documentView.DetectReloadable = false;
			}
			
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Stores the cookie and location, publishes the document view's Document as the item's
		/// extender object along with the cookie, and records the current moniker for
		/// SaveCompleted.
		/// </summary>
		public int OnRegisterDocData(uint docCookie, IVsHierarchy pHierNew, uint itemidNew)
		{
			this.docCookie = docCookie;
			this.hierarchy = pHierNew;
			this.itemId = itemidNew;
			hierarchy.SetProperty(itemId, ExtObjectPropertyId, this.documentView.Document);
			hierarchy.SetProperty(itemId, (int) __VSHPROPID.VSHPROPID_ItemDocCookie, this.docCookie);
			UpdateNewDocumentMoniker();
			return VSConstants.S_OK;
		}

		public int IsDocDataReadOnly(out int pfReadOnly)
		{
            pfReadOnly = 0; 
			return VSConstants.S_OK;
		}

		public int SetDocDataReadOnly(int fReadOnly)
		{
			return VSConstants.S_OK;
		}

		public int SetDocDataDirty(int fDirty)
		{
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Refreshes and returns newDocumentMoniker. Before the handle exists or while
		/// initializing, it returns an empty string and leaves the stored moniker unchanged.
		/// </summary>
		private string UpdateNewDocumentMoniker()
		{
            if (!this.IsHandleCreated || IsInitializing())
            {
                return string.Empty;
            }

			newDocumentMoniker = this.workspaceWindow.Moniker;
			return newDocumentMoniker;
		}

		#endregion IVsPersistDocData Members

		#region IVsPersistDocData2 Members

		/// <summary>
		/// Reports the editor type GUID as the class id, but only for documents that implement the
		/// persistence format; others get E_NOTIMPL with Guid.Empty.
		/// </summary>
		public int GetClassID(out Guid pClassID)
		{
            if (this.workspaceWindow is Devart.Shell.IPersistFileFormat)
            {
                GetGuidEditorType(out pClassID);
                return VSConstants.S_OK;
            }
            else
            {
                pClassID = Guid.Empty;
                return VSConstants.E_NOTIMPL;
            }
		}

		#endregion IVsPersistDocData2 Members

		#region IPersistFileFormat Members

		/// <summary>
		/// The IPersistFileFormat members only work when the workspace window implements the
		/// persistence format, and otherwise answer E_NOTIMPL.
		/// </summary>
		int Microsoft.VisualStudio.Shell.Interop.IPersistFileFormat.IsDirty(out int pfIsDirty)
		{
			if (this.workspaceWindow is Devart.Shell.IPersistFileFormat)
			{
				pfIsDirty = (this.workspaceWindow.Modified) ? 1 : 0;
				return VSConstants.S_OK;
			}
			else
			{
				pfIsDirty = 0;
                return VSConstants.E_NOTIMPL;
			}
		}

		int Microsoft.VisualStudio.Shell.Interop.IPersistFileFormat.InitNew(uint nFormatIndex)
		{
			if (this.workspaceWindow is Devart.Shell.IPersistFileFormat)
			{
				return VSConstants.S_OK;
			}
			else
				return VSConstants.E_NOTIMPL;
		}

		/// <summary>
		/// Loading goes through the no-op LoadDocData. A nonzero fReadOnly marks the workspace
		/// window read-only, and zero leaves its current state alone.
		/// </summary>
		int Microsoft.VisualStudio.Shell.Interop.IPersistFileFormat.Load(string pszFilename, uint grfMode, int fReadOnly)
		{
			if (this.workspaceWindow is Devart.Shell.IPersistFileFormat)
			{
				((IVsPersistDocData)this).LoadDocData(pszFilename);
				if (fReadOnly != 0)
				{
					this.workspaceWindow.ReadOnly = true;
				}
				return VSConstants.S_OK;
			}
			else
				return VSConstants.E_NOTIMPL;
		}

		/// <summary>
		/// Checks the request in order: the format list must be non-empty, the format index inside
		/// it, fRemember nonzero and the file name non-empty. It then resolves the target path and
		/// saves through the document manager, and a failed save gives E_FAIL.
		/// </summary>
		int Microsoft.VisualStudio.Shell.Interop.IPersistFileFormat.Save(string pszFilename, int fRemember, uint nFormatIndex)
		{
            Devart.Shell.IPersistFileFormat document = this.workspaceWindow as Devart.Shell.IPersistFileFormat;
            if (document == null)
                return VSConstants.E_NOTIMPL;

            ArrayList list = new ArrayList();
            int tempNum = 0;
            try
            {
                // A failing format list is only traced, leaving the list empty, which is then
                // rejected as not implemented.
                document.GetFormatList(list, ref tempNum);
            }
            catch (Exception ex)
            {
                Tracer.WriteException(ex);
            }

            if (list.Count == 0)
            {
                return VSConstants.E_NOTIMPL;
            }


            if ((int)nFormatIndex >= list.Count)
            {
                return VSConstants.E_INVALIDARG;
            }


            if (fRemember == 0)
            {
                return VSConstants.E_INVALIDARG;
            }

            // A null name means the document's current file name, while an explicit empty name is
            // rejected.
            if (pszFilename == null)
            {
                pszFilename = document.FileName;
            }

            if (pszFilename == string.Empty)
            {
                return VSConstants.E_INVALIDARG;
            }

            // A bare file name borrows the folder of the current file. For example, "new.sql" with
            // a current file "docs\old.sql" resolves to "docs\new.sql", and with no folder on
            // either it stays "new.sql".
            string fileName = Path.GetFileName(pszFilename);

            string dirPath = Path.GetDirectoryName(pszFilename);

            string result = String.Empty;

            if (String.Empty == dirPath)
            {
                dirPath = Path.GetDirectoryName(document.FileName);
            }

            if (String.Empty != dirPath)
            {
                result = dirPath;
            }

            result = Path.Combine(result, fileName);

            bool saved = ((VSDocumentManager)ServiceManager.Documents).SaveDocument(this.workspaceWindow, document, result, (int)nFormatIndex);
            if (!saved)
                return VSConstants.E_FAIL;

			return VSConstants.S_OK;
		}

		/// <summary>
		/// Marks the document unmodified, then clears the save status of each text editor buffer by
		/// reflection. It reads the buffer's non-public "_textDocument" field, from the object or
		/// its base type, and invokes "UpdateSaveStatus" with an empty temporary file. Any failure
		/// is swallowed and the temporary file is always deleted.
		/// </summary>
		int Microsoft.VisualStudio.Shell.Interop.IPersistFileFormat.SaveCompleted(string pszFilename)
		{
            ((Devart.Shell.Utils.Document)this.workspaceWindow).SetModified(false);
            string tempfile = Path.Combine(FileUtils.GetTempFolderPath(true), Guid.NewGuid().ToString());
            try
            {
                File.Create(tempfile).Close();
                foreach (IDocumentView view in GetViewTextEditors().Keys)
                {
                    ITextEditor editor = FindTextEditor(view.Control as Control);
                    if (editor != null)
                    {
                        object o = VsHelper.GetUserData(editor, typeof(IVsTextLines).GUID);
                        FieldInfo fieldInfo = o.GetType().GetField("_textDocument", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (fieldInfo == null)
                            fieldInfo = o.GetType().BaseType.GetField("_textDocument", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (fieldInfo != null)
                        {
                            object textDocument = fieldInfo.GetValue(o);
                            if (textDocument != null)
                            {
                                MethodInfo method = textDocument.GetType().GetMethod("UpdateSaveStatus", BindingFlags.NonPublic | BindingFlags.Instance);
                                if (method != null)
                                {
                                    method.Invoke(textDocument, new object[] { tempfile, false } );
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                //do nothing
            }
            finally
            {
                try
                {
                    File.Delete(tempfile);
                }
                catch
                {
                    //do nothing
                }
            }
            // The previous moniker is captured before the refresh, so OnDocumentSaved can tell a
            // rename-on-save from a plain save.
            string loastName = newDocumentMoniker;
			UpdateNewDocumentMoniker();
            ((DocumentManagerBase)ServiceManager.Documents).OnDocumentSaved(this.workspaceWindow, loastName);

            this.documentView.OnDocumentStateChanged();
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Reports the new document's Name or the saved file name, plus the format index chosen by
		/// GetFormatList. A NotImplementedException maps to E_NOTIMPL, and any other failure is
		/// reported through the service manager and gives E_FAIL.
		/// </summary>
		int Microsoft.VisualStudio.Shell.Interop.IPersistFileFormat.GetCurFile(out string ppszFilename, out uint pnFormatIndex)
		{
			ppszFilename = string.Empty;
            pnFormatIndex = 0;

            Devart.Shell.IPersistFileFormat document = this.workspaceWindow as Devart.Shell.IPersistFileFormat;
            if (document == null)
                return VSConstants.E_NOTIMPL;

                int formatIndex = 0;
                ArrayList list = new ArrayList();
                try
                {
                    document.GetFormatList(list, ref formatIndex);
                }
                catch (NotImplementedException)
                {
                    return VSConstants.E_NOTIMPL;
                }
                catch (Exception ex)
                {
                    ServiceManager.HandleException(document, ex);
                    return VSConstants.E_FAIL;
                }

                if (this.workspaceWindow.IsNew)
                    ppszFilename = this.workspaceWindow.Name;
                else
                    ppszFilename = document.FileName;
                pnFormatIndex = (uint)formatIndex;

			return VSConstants.S_OK;
		}

		/// <summary>
		/// Builds the shell's newline-separated filter string. Each entry is split on '|', and only
		/// entries with an even number of parts are kept. "SQL files|*.sql" adds "SQL
		/// files\n*.sql\n", while "a|b|c" is skipped.
		/// </summary>
		int Microsoft.VisualStudio.Shell.Interop.IPersistFileFormat.GetFormatList(out string ppszFormatList)
		{
			ppszFormatList = string.Empty;
			if (this.workspaceWindow is Devart.Shell.IPersistFileFormat)
			{
				int filterIndex = 0;
				ArrayList list = new ArrayList();
                ((Devart.Shell.IPersistFileFormat)(this.workspaceWindow)).GetFormatList(list, ref filterIndex);
				foreach (object item in list)
				{
					string[] strs = ((string)item).Split(new char[] { '|' });
					if ((strs.Length & 1) == 0)
					{
						foreach (string s in strs)
						{
							ppszFormatList += (s + '\n');
						}
					}
				}
				return VSConstants.S_OK;
			}
			else
			{
                return VSConstants.E_NOTIMPL;
			}
		}

		#endregion IPersistFileFormat Members

		#region IVsDocDataFileChangeControl Members

		/// <summary>
		/// Like the other buffer pass-throughs, this forwards only while the core editor is active
		/// and visible, and otherwise reports not implemented.
		/// </summary>
		int IVsDocDataFileChangeControl.IgnoreFileChanges(int fIgnore)
		{
			if (!(this.TextLinesObject is IVsDocDataFileChangeControl))
				return VSConstants.E_NOTIMPL;
			return (this.TextLinesObject as IVsDocDataFileChangeControl).IgnoreFileChanges(fIgnore);
		}

		#endregion IVsDocDataFileChangeControl Members

		#region IVsDocOutlineProvider Members

		/// <summary>
		/// Creates the outline host label on first use, with a centered placeholder caption as a
		/// child. It returns the label's window and this control as the command target, then hosts
		/// the current outline control in it.
		/// </summary>
		public int GetOutline(out IntPtr phwndOutline, out IOleCommandTarget ppCmdTarget)
		{
			if (outlineLabel == null)
			{
				outlineLabel = new Label();
				outlineLabel.Dock = DockStyle.Fill;
				outlineLabel.CreateControl();
				outlineLabel.Visible = true;
				outlineLabel.Size = new Size(100, 100);
				Label label = new Label();
				label.Visible = true;
				label.Text = VsShellSR.EmptyViewOutline;
				label.TextAlign = ContentAlignment.TopCenter;
				// Fixed placeholder position inside the 100x100 host. The anchor lets the caption
				// stretch with the label's width.
				label.Location = new Point(28, 26);
				label.Size = new Size(44, 100);
				label.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
				label.Parent = outlineLabel;
			}
			if (outlineLabel == null)
			{
				phwndOutline = IntPtr.Zero;
				ppCmdTarget = null;
				return VSConstants.E_NOTIMPL;
			}
			phwndOutline = outlineLabel.Handle;
			ppCmdTarget = this;
			ProcessViewBar();
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Fills the caption with the document name but still returns E_NOTIMPL.
		/// </summary>
		public int GetOutlineCaption(VSOUTLINECAPTION dwFlags, out string pbstrCaption)
		{
			pbstrCaption = workspaceWindow.Name;
			return VSConstants.E_NOTIMPL;
		}

		/// <summary>
		/// Detaches any hosted outline control before disposing the host label, so the workspace
		/// window's control survives the label's disposal.
		/// </summary>
		public int ReleaseOutline(IntPtr hwndOutline, IOleCommandTarget pCmdTarget)
		{
			RemoveOutlineControl();

			if (outlineLabel != null)
			{
				outlineLabel.Dispose();
				outlineLabel = null;
			}

			return VSConstants.S_OK;
		}

		public int OnOutlineStateChange(uint grfOutlineStateFlags, uint dwState)
		{
			return VSConstants.S_OK;
		}

		#endregion IVsDocOutlineProvider Members

		#region IVsCommitGestureSink Members

		/// <summary>
		/// Commit gesture notifications are passed on to the buffer when it supports them and
		/// otherwise dropped silently.
		/// </summary>
		void IVsCommitGestureSink.FlushCommitEventIfCurrentClusterIsOutermost()
		{
			if (!(this.TextLinesObject is IVsCommitGestureSink))
				return;
			(this.TextLinesObject as IVsCommitGestureSink).FlushCommitEventIfCurrentClusterIsOutermost();
		}

		void IVsCommitGestureSink.OnCommitGesture(uint aeGestureType)
		{
			if (!(this.TextLinesObject is IVsCommitGestureSink))
				return;
			(this.TextLinesObject as IVsCommitGestureSink).OnCommitGesture(aeGestureType);
		}

		#endregion IVsCommitGestureSink Members

		#region IVsTextReplaceEvents Members

		int IVsTextReplaceEvents.OnReplace(ChangeInput[] rgChangeInputs)
		{
			if (!(this.TextLinesObject is IVsTextReplaceEvents))
				return VSConstants.E_NOTIMPL;
			return (this.TextLinesObject as IVsTextReplaceEvents).OnReplace(rgChangeInputs);
		}

		#endregion IVsTextReplaceEvents Members

		#region IVsUserData Members

		/// <summary>
		/// The IDocument key is answered with the workspace window itself. Other keys go to the
		/// active editor's user data first and then to the buffer, so editor-level data wins over
		/// buffer-level data.
		/// </summary>
		int IVsUserData.GetData(ref Guid riKey, out object pvtData)
		{
			if (riKey == typeof(IDocument).GUID)
			{
				pvtData = this.workspaceWindow;
				return VSConstants.S_OK;
			}
			if (this.mainEditorUserData != null && this.mainEditorUserData.GetData(ref riKey, out pvtData) == VSConstants.S_OK)
				return VSConstants.S_OK;

			if (!(this.TextLinesObject is IVsUserData))
			{
				pvtData = null;
				return VSConstants.E_NOTIMPL;
			}
			return (this.TextLinesObject as IVsUserData).GetData(ref riKey, out pvtData);
		}

		/// <summary>
		/// Writes go only to the buffer, never to the editor user data that GetData consults first.
		/// </summary>
		int IVsUserData.SetData(ref Guid riKey, object pvtData)
		{
			if (!(this.TextLinesObject is IVsUserData))
				return VSConstants.E_NOTIMPL;
			return (this.TextLinesObject as IVsUserData).SetData(ref riKey, pvtData);
		}

        /// <summary>
        /// Waits until the control has a real size before moving focus to the main window. Then it
        /// disables itself so this happens once.
        /// </summary>
        private void onSelectionDelayTimerTick(object sender, EventArgs e)
        {
            if (this.Width != 0 && this.Height != 0)
            {
                selectionDelayTimer.Enabled = false;
                UnsafeNativeMethods.SetFocus(ServiceManager.MainWindow.Handle);
            }
        }

		#endregion IVsUserData Members

		#region IVsFileBackup Members

		int IVsFileBackup.BackupFile(string lpszFilename)
		{
			if (!(this.TextLinesObject is IVsFileBackup))
				return VSConstants.E_NOTIMPL;
			return (this.TextLinesObject as IVsFileBackup).BackupFile(lpszFilename);
		}

		int IVsFileBackup.IsBackupFileObsolete(out int fObsolete)
		{
			if (!(this.TextLinesObject is IVsFileBackup))
			{
				fObsolete = 0;
				return VSConstants.E_NOTIMPL;
			}
			return (this.TextLinesObject as IVsFileBackup).IsBackupFileObsolete(out fObsolete);
		}

		#endregion IVsFileBackup Members

		#region IVsSplitRoot Members

		/// <summary>
		/// Split-root queries go to the code window of the active core editor, and otherwise report
		/// not implemented.
		/// </summary>
		int IVsSplitRoot.GetPane(PANETYPE rtType, out IVsSplitPane ppPane)
		{
			IVsSplitRoot splitRoot = this.CodeWindowObject as IVsSplitRoot;
			if (splitRoot == null)
			{
				ppPane = null;
				return VSConstants.E_NOTIMPL;
			}
			return splitRoot.GetPane(rtType, out ppPane);
		}

		int IVsSplitRoot.GetRootSplitter(out IVsSplitter ppSplitter)
		{
			IVsSplitRoot splitRoot = this.CodeWindowObject as IVsSplitRoot;
			if (splitRoot == null)
			{
				ppSplitter = null;
				return VSConstants.E_NOTIMPL;
			}
			return splitRoot.GetRootSplitter(out ppSplitter);
		}

		int IVsSplitRoot.GetWindowHandle(out IntPtr phwnd)
		{
			IVsSplitRoot splitRoot = this.CodeWindowObject as IVsSplitRoot;
			if (splitRoot == null)
			{
				phwnd = IntPtr.Zero;
				return VSConstants.E_NOTIMPL;
			}
			return splitRoot.GetWindowHandle(out phwnd);
		}

		#endregion IVsSplitRoot Members

		#region IVsLastChangeTimeProvider Members

		int IVsLastChangeTimeProvider.GetLastChangeTime(FILETIME[] arrLastChangeTime)
		{
			if (!(this.TextLinesObject is IVsLastChangeTimeProvider))
				return VSConstants.E_NOTIMPL;
			return (this.TextLinesObject as IVsLastChangeTimeProvider).GetLastChangeTime(arrLastChangeTime);
		}

		#endregion IVsLastChangeTimeProvider Members

		#region IVsDropdownBarManager Members

		/// <summary>
		/// The navigation dropdown bar is managed by the active code window, so adding, reading and
		/// removing it all fail with not implemented when no visible core editor exists.
		/// </summary>
		int IVsDropdownBarManager.AddDropdownBar(int cCombos, IVsDropdownBarClient pClient)
		{
			IVsDropdownBarManager dropdownBarManager = this.CodeWindowObject as IVsDropdownBarManager;
			if (dropdownBarManager == null)
			{
				return VSConstants.E_NOTIMPL;
			}
			return dropdownBarManager.AddDropdownBar(cCombos, pClient);
		}

		int IVsDropdownBarManager.GetDropdownBar(out IVsDropdownBar ppDropdownBar)
		{
			IVsDropdownBarManager dropdownBarManager = this.CodeWindowObject as IVsDropdownBarManager;
			if (dropdownBarManager == null)
			{
				ppDropdownBar = null;
				return VSConstants.E_NOTIMPL;
			}
			return dropdownBarManager.GetDropdownBar(out ppDropdownBar);
		}

		int IVsDropdownBarManager.RemoveDropdownBar()
		{
			IVsDropdownBarManager dropdownBarManager = this.CodeWindowObject as IVsDropdownBarManager;
			if (dropdownBarManager == null)
			{
				return VSConstants.E_NOTIMPL;
			}
			return dropdownBarManager.RemoveDropdownBar();
		}

		#endregion IVsDropdownBarManager Members

		#region IVsToolboxUser Members

		/// <summary>
		/// Toolbox support and item drops are decided by the active code window. With no visible
		/// core editor, both report not implemented.
		/// </summary>
		int IVsToolboxUser.IsSupported(Microsoft.VisualStudio.OLE.Interop.IDataObject pDO)
		{
			IVsToolboxUser toolboxUser = this.CodeWindowObject as IVsToolboxUser;
			if (toolboxUser == null)
			{
				return VSConstants.E_NOTIMPL;
			}
			return toolboxUser.IsSupported(pDO);
		}

		int IVsToolboxUser.ItemPicked(Microsoft.VisualStudio.OLE.Interop.IDataObject pDO)
		{
			IVsToolboxUser toolboxUser = this.CodeWindowObject as IVsToolboxUser;
			if (toolboxUser == null)
			{
				return VSConstants.E_NOTIMPL;
			}
			return toolboxUser.ItemPicked(pDO);
		}

		#endregion IVsToolboxUser Members

		#region IVsWindowFrameNotify Members

		int IVsWindowFrameNotify.OnDockableChange(int fDockable)
		{
			return VSConstants.S_OK;
		}

		int IVsWindowFrameNotify.OnMove()
		{
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Showing the frame turns on "VsDocument", the active view's own context and, when a code
		/// window is bound, "VsCoreEditor". Hiding the frame, deactivating its tab or destroying a
		/// multi-instance frame turns them off. The pane is resized in every case.
		/// </summary>
		int IVsWindowFrameNotify.OnShow(int fShow)
		{
			if (fShow != (int)__FRAMESHOW.FRAMESHOW_WinHidden &&
				fShow != (int)__FRAMESHOW.FRAMESHOW_TabDeactivated &&
				fShow != (int)__FRAMESHOW.FRAMESHOW_DestroyMultInst)
			{
                if (this.CodeWindowObject != null)
                    ServiceManager.UIContexts.SetUIContextActive("VsCoreEditor", true);
				ServiceManager.UIContexts.SetUIContextActive("VsDocument", true);
				if (ActiveView != null && ActiveView.UIContext != null)
					ServiceManager.UIContexts.SetUIContextActive(ActiveView.UIContext, true);
			}
			else
			{
                if (this.CodeWindowObject != null)
                    ServiceManager.UIContexts.SetUIContextActive("VsCoreEditor", false);
				ServiceManager.UIContexts.SetUIContextActive("VsDocument", false);
				if (ActiveView != null && ActiveView.UIContext != null)
					ServiceManager.UIContexts.SetUIContextActive(ActiveView.UIContext, false);
			}

			UpdateSize();

			return VSConstants.S_OK;
		}

		int IVsWindowFrameNotify.OnSize()
		{
			return VSConstants.S_OK;
		}

		#endregion IVsWindowFrameNotify Members

		#region IVsWindowFrameNotify2 Members

		/// <summary>
		/// The code window is notified first and its result ignored. The document manager then
		/// decides whether the close is cancelled. If not, the frame's save flag becomes
		/// SaveOptions, the workspace window may change it in OnClosing, and the masked result is
		/// mapped back into pgrfSaveOptions.
		/// </summary>
		int IVsWindowFrameNotify2.OnClose(ref uint pgrfSaveOptions)
		{
			IVsWindowFrameNotify2 windowFrameNotify = this.CodeWindowObject as IVsWindowFrameNotify2;
			if (windowFrameNotify != null)
			{
				windowFrameNotify.OnClose(ref pgrfSaveOptions);
			}

			bool closeCancelled = false;
			try
			{
				closeCancelled = ((VSDocumentManager)ServiceManager.Documents).CloseDocument(this.workspaceWindow);
				if (!closeCancelled && this.workspaceWindow != null)
				{
					SaveOptions options = SaveOptions.Default;
					__FRAMECLOSE closeValue = (__FRAMECLOSE)pgrfSaveOptions;
					// PromptSave maps to PromptUser, SaveIfDirty to SaveIfDirty, and NoSave or any
					// unlisted flag to Default. For example, PromptSave changed by OnClosing to
					// SaveIfDirty goes back to the shell as FRAMECLOSE_SaveIfDirty.
					if (closeValue == __FRAMECLOSE.FRAMECLOSE_PromptSave)
					{
						options = SaveOptions.PromptUser;
					}
					else if (closeValue == __FRAMECLOSE.FRAMECLOSE_SaveIfDirty)
					{
						options = SaveOptions.SaveIfDirty;
					}
					else if (closeValue == __FRAMECLOSE.FRAMECLOSE_NoSave)
					{
						options = SaveOptions.Default;
					}
					this.workspaceWindow.OnClosing(ref options);
					options &= SaveOptions.SaveAsMask;

					if (options == SaveOptions.SaveIfDirty)
					{
						pgrfSaveOptions = (uint)__FRAMECLOSE.FRAMECLOSE_SaveIfDirty;
					}
					else if (options == SaveOptions.PromptUser)
					{
						pgrfSaveOptions = (uint)__FRAMECLOSE.FRAMECLOSE_PromptSave;
					}
					else
					{
						// Any option left after masking other than SaveIfDirty or PromptUser,
						// including Default, tells the shell not to save.
						pgrfSaveOptions = (uint)__FRAMECLOSE.FRAMECLOSE_NoSave;
					}
				}
			}
			catch (OperationAbortedException)
			{
				closeCancelled = true;
			}
			catch (Exception ex)
			{
				ServiceManager.HandleException(this.workspaceWindow, ex);
			}
			// An aborted operation and a cancel from CloseDocument both report the save prompt as
			// cancelled, which keeps the frame open. Other exceptions are reported and the close
			// goes ahead.
			return closeCancelled ? VSConstants.OLE_E_PROMPTSAVECANCELLED : VSConstants.S_OK;
		}

		#endregion IVsWindowFrameNotify2 Members

		#region IVsUndoRedoClusterWithCommitEvents Members

		void IVsUndoRedoClusterWithCommitEvents.OnUndoRedoClusterClosingWithCommitGesture(uint dwCluId, TextSpan[] pCustomSpan)
		{
			IVsUndoRedoClusterWithCommitEvents aUndoRedoClusterWithCommitEvents = this.TextLinesObject as IVsUndoRedoClusterWithCommitEvents;
			if (aUndoRedoClusterWithCommitEvents == null)
				return;
			aUndoRedoClusterWithCommitEvents.OnUndoRedoClusterClosingWithCommitGesture(dwCluId, pCustomSpan);
		}

		#endregion IVsUndoRedoClusterWithCommitEvents Members

		#region IVsBackForwardNavigation Members

		/// <summary>
		/// Back/forward navigation entries are compared and restored by the active code window;
		/// without one, pfEqual is 0 and E_NOTIMPL is returned.
		/// </summary>
		int IVsBackForwardNavigation.IsEqual(IVsWindowFrame pWindowFrame, string lpszMkDocument, object punkDocView, out int pfEqual)
		{
			if (!(this.CodeWindowObject is IVsBackForwardNavigation))
			{
				pfEqual = 0;
				return VSConstants.E_NOTIMPL;
			}
			return (this.CodeWindowObject as IVsBackForwardNavigation).IsEqual(pWindowFrame, lpszMkDocument, punkDocView, out pfEqual);
		}

		int IVsBackForwardNavigation.NavigateTo(IVsWindowFrame pWindowFrame, string lpszMkDocument, object punkDocView)
		{
			if (!(this.CodeWindowObject is IVsBackForwardNavigation))
				return VSConstants.E_NOTIMPL;
			return (this.CodeWindowObject as IVsBackForwardNavigation).NavigateTo(pWindowFrame, lpszMkDocument, punkDocView);
		}

		#endregion IVsBackForwardNavigation Members

		#region IVsCodeWindow

		/// <summary>
		/// With no code window there is nothing to close, so S_OK is returned instead of not
		/// implemented.
		/// </summary>
		int IVsCodeWindow.Close()
		{
			IVsCodeWindow codeWindow = this.CodeWindowObject as IVsCodeWindow;
			if (codeWindow == null)
				return VSConstants.S_OK;
			return codeWindow.Close();
		}

		/// <summary>
		/// Prefers the "Code" view editor's document view even when another view is active, and
		/// falls back to the active code window.
		/// </summary>
		int IVsCodeWindow.GetBuffer(out IVsTextLines ppBuffer)
		{
			ITextEditor vsTextEditor = this.GetTextEditor();
			if (vsTextEditor != null)
			{
				return ((VsCoreEditorPane)vsTextEditor).DocView.GetBuffer(out ppBuffer);
			}

			IVsCodeWindow codeWindow = this.CodeWindowObject as IVsCodeWindow;
			if (codeWindow == null)
			{
				ppBuffer = null;
				return VSConstants.E_NOTIMPL;
			}
			return codeWindow.GetBuffer(out ppBuffer);
		}

		/// <summary>
		/// The "Code" view editor answers only while that view is visible and has a control.
		/// Otherwise the active code window, if any, supplies the caption.
		/// </summary>
		int IVsCodeWindow.GetEditorCaption(READONLYSTATUS dwReadOnly, out string pbstrEditorCaption)
		{
			IDocumentView codeView = this.workspaceWindow.Views["Code"];
			if (codeView != null && codeView.Visible && codeView.Control != null)
			{
				ITextEditor vsTextEditor = this.GetTextEditor();
				if (vsTextEditor != null)
				{
					return ((VsCoreEditorPane)vsTextEditor).DocView.GetEditorCaption(dwReadOnly, out pbstrEditorCaption);
				}
			}

			IVsCodeWindow codeWindow = this.CodeWindowObject as IVsCodeWindow;
			if (codeWindow == null)
			{
				pbstrEditorCaption = string.Empty;
				return VSConstants.E_NOTIMPL;
			}
			return codeWindow.GetEditorCaption(dwReadOnly, out pbstrEditorCaption);
		}

		int IVsCodeWindow.GetLastActiveView(out IVsTextView ppView)
		{
			IDocumentView codeView = this.workspaceWindow.Views["Code"];
			if (codeView != null && codeView.Visible && codeView.Control != null)
			{
				ITextEditor vsTextEditor = this.GetTextEditor();
				if (vsTextEditor != null)
				{
					return ((VsCoreEditorPane)vsTextEditor).DocView.GetLastActiveView(out ppView);
				}
			}

			IVsCodeWindow codeWindow = this.CodeWindowObject as IVsCodeWindow;
			if (codeWindow == null)
			{
				ppView = null;
				return VSConstants.E_NOTIMPL;
			}
			return codeWindow.GetLastActiveView(out ppView);
		}

		/// <summary>
		/// The "Code" view editor supplies the primary view only when "Code" is the document's
		/// initial view.
		/// </summary>
		int IVsCodeWindow.GetPrimaryView(out IVsTextView ppView)
		{
			if (this.workspaceWindow.InitialView == "Code")
			{
				ITextEditor vsTextEditor = this.GetTextEditor();
				if (vsTextEditor != null)
				{
					return ((VsCoreEditorPane)vsTextEditor).DocView.GetPrimaryView(out ppView);
				}
			}

			IVsCodeWindow codeWindow = this.CodeWindowObject as IVsCodeWindow;
			if (codeWindow == null)
			{
				ppView = null;
				return VSConstants.E_NOTIMPL;
			}
			return codeWindow.GetPrimaryView(out ppView);
		}

		int IVsCodeWindow.GetSecondaryView(out IVsTextView ppView)
		{
			IDocumentView codeView = this.workspaceWindow.Views["Code"];
			if (codeView != null && codeView.Visible && codeView.Control != null)
			{
				ITextEditor vsTextEditor = this.GetTextEditor();
				if (vsTextEditor != null)
				{
					return ((VsCoreEditorPane)vsTextEditor).DocView.GetSecondaryView(out ppView);
				}
			}

			IVsCodeWindow codeWindow = this.CodeWindowObject as IVsCodeWindow;
			if (codeWindow == null)
			{
				ppView = null;
				return VSConstants.E_NOTIMPL;
			}
			return codeWindow.GetSecondaryView(out ppView);
		}

		/// <summary>
		/// Prefers the "Code" view editor's view class and falls back to the active code window,
		/// whose absence gives Guid.Empty and E_NOTIMPL.
		/// </summary>
		int IVsCodeWindow.GetViewClassID(out Guid pclsidView)
		{
			ITextEditor vsTextEditor = this.GetTextEditor();
			if (vsTextEditor != null)
			{
				return ((VsCoreEditorPane)vsTextEditor).DocView.GetViewClassID(out pclsidView);
			}

			IVsCodeWindow codeWindow = this.CodeWindowObject as IVsCodeWindow;
			if (codeWindow == null)
			{
				pclsidView = Guid.Empty;
				return VSConstants.E_NOTIMPL;
			}
			return codeWindow.GetViewClassID(out pclsidView);
		}

		/// <summary>
		/// Setters go only to the active code window, never to the "Code" view editor that the
		/// getters above prefer.
		/// </summary>
		int IVsCodeWindow.SetBaseEditorCaption(string[] rgpszBaseEditorCaption)
		{
			IVsCodeWindow codeWindow = this.CodeWindowObject as IVsCodeWindow;
			if (codeWindow == null)
			{
				return VSConstants.E_NOTIMPL;
			}
			return codeWindow.SetBaseEditorCaption(rgpszBaseEditorCaption);
		}

		int IVsCodeWindow.SetBuffer(IVsTextLines pBuffer)
		{
			IVsCodeWindow codeWindow = this.CodeWindowObject as IVsCodeWindow;
			if (codeWindow == null)
				return VSConstants.E_NOTIMPL;
			return codeWindow.SetBuffer(pBuffer);
		}

		int IVsCodeWindow.SetViewClassID(ref Guid clsidView)
		{
			IVsCodeWindow codeWindow = this.CodeWindowObject as IVsCodeWindow;
			if (codeWindow == null)
				return VSConstants.E_NOTIMPL;
			return codeWindow.SetViewClassID(ref clsidView);
		}

		#endregion IVsCodeWindow

		#region IVsCodeWindowEx

		int IVsCodeWindowEx.Initialize(uint grfStatusBar, VSUSERCONTEXTATTRIBUTEUSAGE vsuaUsage, string szNameMkDocument, string szCaption3, uint InitViewFlags, INITVIEW[] pInitView)
		{
			IVsCodeWindowEx codeWindowEx = this.CodeWindowObject as IVsCodeWindowEx;
			if (codeWindowEx == null)
				return VSConstants.E_NOTIMPL;
			return codeWindowEx.Initialize(grfStatusBar, vsuaUsage, szNameMkDocument, szCaption3, InitViewFlags, pInitView);
		}

		/// <summary>
		/// Read-only state comes from the "Code" view editor's document view when one exists, and
		/// otherwise from the active code window.
		/// </summary>
		int IVsCodeWindowEx.IsReadOnly()
		{
			ITextEditor vsTextEditor = this.GetTextEditor();
			if (vsTextEditor != null)
			{
				return (((VsCoreEditorPane)vsTextEditor).DocView as IVsCodeWindowEx).IsReadOnly();
			}

			IVsCodeWindowEx codeWindowEx = this.CodeWindowObject as IVsCodeWindowEx;
			if (codeWindowEx == null)
				return VSConstants.E_NOTIMPL;
			return codeWindowEx.IsReadOnly();
		}

		#endregion IVsCodeWindowEx

		#region IVsTextFind

		/// <summary>
		/// Buffer-level text search, forwarded to the active buffer; outputs are zeroed when there
		/// is none.
		/// </summary>
		int IVsTextFind.Find(string pszText, int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, int fOptions, out int piEndLine, out int piEndIndex)
		{
			IVsTextFind textSearch = this.TextLinesObject as IVsTextFind;
			if (textSearch == null)
			{
				piEndLine = piEndIndex = 0;
				return VSConstants.E_NOTIMPL;
			}
			return textSearch.Find(pszText, iStartLine, iStartIndex, iEndLine, iEndIndex, fOptions, out piEndLine, out piEndIndex);
		}

		#endregion IVsTextFind

		#region IVsTextImage

		/// <summary>
		/// The IVsTextImage members forward to the active buffer, zeroing or clearing their out
		/// parameters and returning E_NOTIMPL when no visible core editor is bound.
		/// </summary>
		int IVsTextImage.AdviseTextImageEvents(IVsTextImageEvents pSink, out uint pdwCookie)
		{
			IVsTextImage textImage = this.TextLinesObject as IVsTextImage;
			if (textImage == null)
			{
				pdwCookie = 0;
				return VSConstants.E_NOTIMPL;
			}
			return textImage.AdviseTextImageEvents(pSink, out pdwCookie);
		}

		int IVsTextImage.GetCharSize(out int pnCharSize)
		{
			IVsTextImage textImage = this.TextLinesObject as IVsTextImage;
			if (textImage == null)
			{
				pnCharSize = 0;
				return VSConstants.E_NOTIMPL;
			}
			return textImage.GetCharSize(out pnCharSize);
		}

		int IVsTextImage.GetLine(uint dwLockCookie, int iTextBuffOffset, int cchText, int iFormatBuffOffset, LINEDATAEX[] pLineData)
		{
			IVsTextImage textImage = this.TextLinesObject as IVsTextImage;
			if (textImage == null)
				return VSConstants.E_NOTIMPL;
			return textImage.GetLine(dwLockCookie, iTextBuffOffset, cchText, iFormatBuffOffset, pLineData);
		}

		int IVsTextImage.GetLineLength(int cLine, out int pcchText)
		{
			IVsTextImage textImage = this.TextLinesObject as IVsTextImage;
			if (textImage == null)
			{
				pcchText = 0;
				return VSConstants.E_NOTIMPL;
			}
			return textImage.GetLineLength(cLine, out pcchText);
		}

		int IVsTextImage.GetLineSize(out int pcLine)
		{
			IVsTextImage textImage = this.TextLinesObject as IVsTextImage;
			if (textImage == null)
			{
				pcLine = 0;
				return VSConstants.E_NOTIMPL;
			}
			return textImage.GetLineSize(out pcLine);
		}

		int IVsTextImage.GetOffsetOfTextAddress(TextAddress ta, out int piTextBuffOffset)
		{
			IVsTextImage textImage = this.TextLinesObject as IVsTextImage;
			if (textImage == null)
			{
				piTextBuffOffset = 0;
				return VSConstants.E_NOTIMPL;
			}
			return textImage.GetOffsetOfTextAddress(ta, out piTextBuffOffset);
		}

		int IVsTextImage.GetSpanLength(TextSpan[] pSpan, out int pcchSpanLen)
		{
			IVsTextImage textImage = this.TextLinesObject as IVsTextImage;
			if (textImage == null)
			{
				pcchSpanLen = 0;
				return VSConstants.E_NOTIMPL;
			}
			return textImage.GetSpanLength(pSpan, out pcchSpanLen);
		}

		int IVsTextImage.GetText(TextSpan[] pSpan, int fFlatten, ushort[] pbstrText)
		{
			IVsTextImage textImage = this.TextLinesObject as IVsTextImage;
			if (textImage == null)
				return VSConstants.E_NOTIMPL;
			return textImage.GetText(pSpan, fFlatten, pbstrText);
		}

		int IVsTextImage.GetTextAddressOfOffset(int iTextBuffOffset, TextAddress[] pta)
		{
			IVsTextImage textImage = this.TextLinesObject as IVsTextImage;
			if (textImage == null)
				return VSConstants.E_NOTIMPL;
			return textImage.GetTextAddressOfOffset(iTextBuffOffset, pta);
		}

		int IVsTextImage.GetTextBSTR(TextSpan[] pSpan, out string pbstrText)
		{
			IVsTextImage textImage = this.TextLinesObject as IVsTextImage;
			if (textImage == null)
			{
				pbstrText = string.Empty;
				return VSConstants.E_NOTIMPL;
			}
			return textImage.GetTextBSTR(pSpan, out pbstrText);
		}

		int IVsTextImage.LockImage(uint dwLockFlags)
		{
			IVsTextImage textImage = this.TextLinesObject as IVsTextImage;
			if (textImage == null)
				return VSConstants.E_NOTIMPL;
			return textImage.LockImage(dwLockFlags);
		}

		int IVsTextImage.ReleaseLine(LINEDATAEX[] pLineData)
		{
			IVsTextImage textImage = this.TextLinesObject as IVsTextImage;
			if (textImage == null)
				return VSConstants.E_NOTIMPL;
			return textImage.ReleaseLine(pLineData);
		}

		int IVsTextImage.Replace(uint dwReserved, TextSpan[] pSpanNew, int cchText, string pszText, TextSpan[] pSpanOld)
		{
			IVsTextImage textImage = this.TextLinesObject as IVsTextImage;
			if (textImage == null)
				return VSConstants.E_NOTIMPL;
			return textImage.Replace(dwReserved, pSpanNew, cchText, pszText, pSpanOld);
		}

		int IVsTextImage.UnadviseTextImageEvents(uint dwCookie)
		{
			IVsTextImage textImage = this.TextLinesObject as IVsTextImage;
			if (textImage == null)
				return VSConstants.E_NOTIMPL;
			return textImage.UnadviseTextImageEvents(dwCookie);
		}

		int IVsTextImage.UnlockImage(uint dwLockFlags)
		{
			IVsTextImage textImage = this.TextLinesObject as IVsTextImage;
			if (textImage == null)
				return VSConstants.E_NOTIMPL;
			return textImage.UnlockImage(dwLockFlags);
		}

		#endregion IVsTextImage

		#region IVsTextImage2

		/// <summary>
		/// The end-of-line queries forward to the buffer's IVsTextImage2 support, with zero or
		/// empty results when it is missing.
		/// </summary>
		int IVsTextImage2.GetEolLengthEx(LINEDATAEX[] pLineData, out uint pcch)
		{
			IVsTextImage2 textImage = this.TextLinesObject as IVsTextImage2;
			if (textImage == null)
			{
				pcch = 0;
				return VSConstants.E_NOTIMPL;
			}
			return textImage.GetEolLengthEx(pLineData, out pcch);
		}

		int IVsTextImage2.GetEolTextEx(LINEDATAEX[] pLineData, out string pbstrEol)
		{
			IVsTextImage2 textImage = this.TextLinesObject as IVsTextImage2;
			if (textImage == null)
			{
				pbstrEol = string.Empty;
				return VSConstants.E_NOTIMPL;
			}
			return textImage.GetEolTextEx(pLineData, out pbstrEol);
		}

		int IVsTextImage2.GetEolTypeEx(LINEDATAEX[] pLineData, out uint peEolType)
		{
			IVsTextImage2 textImage = this.TextLinesObject as IVsTextImage2;
			if (textImage == null)
			{
				peEolType = 0;
				return VSConstants.E_NOTIMPL;
			}
			return textImage.GetEolTypeEx(pLineData, out peEolType);
		}

		#endregion IVsTextImage2

		#region IVsExpansion

		/// <summary>
		/// Snippet insertion runs on the active buffer. Without one, no expansion session is
		/// created and ppSession is null.
		/// </summary>
		int IVsExpansion.InsertExpansion(TextSpan pTS, TextSpan pTSInView, IVsExpansionClient pSink, Guid guidLangSvcTypeGuid, out IVsExpansionSession ppSession)
		{
			IVsExpansion expansion = this.TextLinesObject as IVsExpansion;
			if (expansion == null)
			{
				ppSession = null;
				return VSConstants.E_NOTIMPL;
			}
			return expansion.InsertExpansion(pTS, pTSInView, pSink, guidLangSvcTypeGuid, out ppSession);
		}

		int IVsExpansion.InsertNamedExpansion(string bstrTitle, string bstrPath, TextSpan pTS, IVsExpansionClient pSink, Guid guidLangSvcTypeGuid, int fShowDisambiguationUI, out IVsExpansionSession ppSession)
		{
			IVsExpansion expansion = this.TextLinesObject as IVsExpansion;
			if (expansion == null)
			{
				ppSession = null;
				return VSConstants.E_NOTIMPL;
			}
			return expansion.InsertNamedExpansion(bstrTitle, bstrPath, pTS, pSink, guidLangSvcTypeGuid, fShowDisambiguationUI, out ppSession);
		}

		int IVsExpansion.InsertSpecificExpansion(IXMLDOMNode pSnippetNode, TextSpan pTS, IVsExpansionClient pSink, Guid guidLangSvcTypeGuid, string pSnippetPath, out IVsExpansionSession ppSession)
		{
			IVsExpansion expansion = this.TextLinesObject as IVsExpansion;
			if (expansion == null)
			{
				ppSession = null;
				return VSConstants.E_NOTIMPL;
			}
			return expansion.InsertSpecificExpansion(pSnippetNode, pTS, pSink, guidLangSvcTypeGuid, pSnippetPath, out ppSession);
		}

		#endregion IVsExpansion

		#region IVsTextEditorPropertyContainer

		/// <summary>
		/// Editor properties live on the active code window, not on the buffer.
		/// </summary>
		int IVsTextEditorPropertyContainer.GetProperty(VSEDITPROPID propid, out object pvar)
		{
			IVsTextEditorPropertyContainer textEditorPropertyContainer = this.CodeWindowObject as IVsTextEditorPropertyContainer;
			if (textEditorPropertyContainer == null)
			{
				pvar = null;
				return VSConstants.E_NOTIMPL;
			}
			return textEditorPropertyContainer.GetProperty(propid, out pvar);
		}

		int IVsTextEditorPropertyContainer.RemoveProperty(VSEDITPROPID propid)
		{
			IVsTextEditorPropertyContainer textEditorPropertyContainer = this.CodeWindowObject as IVsTextEditorPropertyContainer;
			if (textEditorPropertyContainer == null)
				return VSConstants.E_NOTIMPL;
			return textEditorPropertyContainer.RemoveProperty(propid);
		}

		int IVsTextEditorPropertyContainer.SetProperty(VSEDITPROPID propid, object var)
		{
			IVsTextEditorPropertyContainer textEditorPropertyContainer = this.CodeWindowObject as IVsTextEditorPropertyContainer;
			if (textEditorPropertyContainer == null)
				return VSConstants.E_NOTIMPL;
			return textEditorPropertyContainer.SetProperty(propid, var);
		}

		#endregion IVsTextEditorPropertyContainer

		#region IVsTextLines

		/// <summary>
		/// The public IVsTextLines members forward to the active buffer. Callers hold the returned
		/// cookie to unadvise later through UnadviseTextLinesEvents on the same buffer.
		/// </summary>
		public int AdviseTextLinesEvents(IVsTextLinesEvents pSink, out uint pdwCookie)
		{
			IVsTextLines textLines = this.TextLinesObject as IVsTextLines;
			if (textLines == null)
			{
				pdwCookie = 0;
				return VSConstants.E_NOTIMPL;
			}
			return textLines.AdviseTextLinesEvents(pSink, out pdwCookie);
		}

		public int CanReplaceLines(int aFromLineIndex, int aFromLinePos, int aToLineIndex, int aToLinePos, int aCount)
		{
			IVsTextLines textLines = this.TextLinesObject as IVsTextLines;
			if (textLines == null)
				return VSConstants.E_NOTIMPL;
			return textLines.CanReplaceLines(aFromLineIndex, aFromLinePos, aToLineIndex, aToLinePos, aCount);
		}

		public int CopyLineText(int iSrcLine, int iSrcOffset, int iSrcLen, int iDstLine, IntPtr dstPtr, ref int iDstLen)
		{
			IVsTextLines textLines = this.TextLinesObject as IVsTextLines;
			if (textLines == null)
				return VSConstants.E_NOTIMPL;
			return textLines.CopyLineText(iSrcLine, iSrcOffset, iSrcLen, iDstLine, dstPtr, ref iDstLen);
		}

		public int CreateEditPoint(int line, int index, out object ppEditPoint)
		{
			IVsTextLines textLines = this.TextLinesObject as IVsTextLines;
			if (textLines == null)
			{
				ppEditPoint = null;
				return VSConstants.E_NOTIMPL;
			}
			return textLines.CreateEditPoint(line, index, out ppEditPoint);
		}

		/// <summary>
		/// Line markers are created on the "Code" view editor's buffer whenever that editor exists,
		/// even if another view is active, and only otherwise on the active buffer.
		/// </summary>
		public int CreateLineMarker(int iMarkType, int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, IVsTextMarkerClient pClient, IVsTextLineMarker[] ppMarker)
		{
			ITextEditor textEditor = this.GetTextEditor();
			if (textEditor != null)
			{
				return (((VsCoreEditorPane)textEditor).DocData as IVsTextLines).CreateLineMarker(iMarkType, iStartLine, iStartIndex, iEndLine, iEndIndex, pClient, ppMarker);
			}

			IVsTextLines textLines = this.TextLinesObject as IVsTextLines;
			if (textLines == null)
				return VSConstants.E_NOTIMPL;
			return textLines.CreateLineMarker(iMarkType, iStartLine, iStartIndex, iEndLine, iEndIndex, pClient, ppMarker);
		}

		public int CreateTextPoint(int line, int index, out object ppTextPoint)
		{
			IVsTextLines textLines = this.TextLinesObject as IVsTextLines;
			if (textLines == null)
			{
				ppTextPoint = null;
				return VSConstants.E_NOTIMPL;
			}
			return textLines.CreateTextPoint(line, index, out ppTextPoint);
		}

		public int EnumMarkers(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, int iMarkerType, uint dwFlags, out IVsEnumLineMarkers ppEnum)
		{
			IVsTextLines textLines = this.TextLinesObject as IVsTextLines;
			if (textLines == null)
			{
				ppEnum = null;
				return VSConstants.E_NOTIMPL;
			}
			return textLines.EnumMarkers(iStartLine, iStartIndex, iEndLine, iEndIndex, iMarkerType, dwFlags, out ppEnum);
		}

		public int FindMarkerByLineIndex(int iMarkerType, int iLine, int iIndex, uint dwFlags, out IVsTextLineMarker ppMarker)
		{
			IVsTextLines textLines = this.TextLinesObject as IVsTextLines;
			if (textLines == null)
			{
				ppMarker = null;
				return VSConstants.E_NOTIMPL;
			}
			return textLines.FindMarkerByLineIndex(iMarkerType, iLine, iIndex, dwFlags, out ppMarker);
		}

		public int GetLineData(int iLine, LINEDATA[] pLineData, MARKERDATA[] pMarkerData)
		{
			IVsTextLines textLines = this.TextLinesObject as IVsTextLines;
			if (textLines == null)
				return VSConstants.E_NOTIMPL;
			return textLines.GetLineData(iLine, pLineData, pMarkerData);
		}

		public int GetLineDataEx(uint dwFlags, int iLine, int iStartIndex, int iEndIndex, LINEDATAEX[] pLineData, MARKERDATA[] pMarkerData)
		{
			IVsTextLines textLines = this.TextLinesObject as IVsTextLines;
			if (textLines == null)
				return VSConstants.E_NOTIMPL;
			return textLines.GetLineDataEx(dwFlags, iLine, iStartIndex, iEndIndex, pLineData, pMarkerData);
		}

		/// <summary>
		/// Without a buffer the text is empty. The result is S_FALSE when the core editor is not
		/// the active view, and E_NOTIMPL when it is active but hidden.
		/// </summary>
		public int GetLineText(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, out string pbstrBuf)
		{
			IVsTextLines textLines = this.TextLinesObject as IVsTextLines;
			if (textLines == null)
			{
                pbstrBuf = string.Empty;
                if (!this.coreEditorActive)
                    return VSConstants.S_FALSE;
                return VSConstants.E_NOTIMPL;
			}
			return textLines.GetLineText(iStartLine, iStartIndex, iEndLine, iEndIndex, out pbstrBuf);
		}

		public int GetMarkerData(int iMarkerType, int iMarkerId, MARKERDATA[] pMarkerData)
		{
			IVsTextLines textLines = this.TextLinesObject as IVsTextLines;
			if (textLines == null)
				return VSConstants.E_NOTIMPL;
			return textLines.GetMarkerData(iMarkerType, iMarkerId, pMarkerData);
		}

		public int GetPairExtents(TextSpan[] pStart, TextSpan[] pEnd)
		{
			IVsTextLines textLines = this.TextLinesObject as IVsTextLines;
			if (textLines == null)
				return VSConstants.E_NOTIMPL;
			return textLines.GetPairExtents(pStart, pEnd);
		}

		public int IVsTextLinesReserved1(int aLineIndex, LINEDATA[] aLineInfoArray, int aIsReload)
		{
			IVsTextLines textLines = this.TextLinesObject as IVsTextLines;
			if (textLines == null)
				return VSConstants.E_NOTIMPL;
			return textLines.IVsTextLinesReserved1(aLineIndex, aLineInfoArray, aIsReload);
		}

		public int ReleaseLineData(LINEDATA[] pLineData)
		{
			IVsTextLines textLines = this.TextLinesObject as IVsTextLines;
			if (textLines == null)
				return VSConstants.E_NOTIMPL;
			return textLines.ReleaseLineData(pLineData);
		}

		public int ReleaseLineDataEx(LINEDATAEX[] pLineData)
		{
			IVsTextLines textLines = this.TextLinesObject as IVsTextLines;
			if (textLines == null)
				return VSConstants.E_NOTIMPL;
			return textLines.ReleaseLineDataEx(pLineData);
		}

		public int ReleaseMarkerData(MARKERDATA[] pMarkeData)
		{
			IVsTextLines textLines = this.TextLinesObject as IVsTextLines;
			if (textLines == null)
				return VSConstants.E_NOTIMPL;
			return textLines.ReleaseMarkerData(pMarkeData);
		}

		public int ReloadLines(int iFirstLine, int iFirstIndex, int iLastLine, int iLastIndex, IntPtr pBuffer, int iBufLen, TextSpan[] pChangedSpan)
		{
			IVsTextLines textLines = this.TextLinesObject as IVsTextLines;
			if (textLines == null)
				return VSConstants.E_NOTIMPL;
			return textLines.ReloadLines(iFirstLine, iFirstIndex, iLastLine, iLastIndex, pBuffer, iBufLen, pChangedSpan);
		}

		public int ReplaceLines(int aFromLineIndex, int aFromLinePos, int aToLineIndex, int aToLinePos, IntPtr pText, int aCount, TextSpan[] aChangedSpan)
		{
			IVsTextLines textLines = this.TextLinesObject as IVsTextLines;
			if (textLines == null)
				return VSConstants.E_NOTIMPL;
			return textLines.ReplaceLines(aFromLineIndex, aFromLinePos, aToLineIndex, aToLinePos, pText, aCount, aChangedSpan);
		}

		public int ReplaceLinesEx(uint dwOptions, int iFirstLine, int iFirstIndex, int iLastLine, int iLastIndex, IntPtr pText, int iCount, TextSpan[] pSpanArray)
		{
			IVsTextLines textLines = this.TextLinesObject as IVsTextLines;
			if (textLines == null)
				return VSConstants.E_NOTIMPL;
			return textLines.ReplaceLinesEx(dwOptions, iFirstLine, iFirstIndex, iLastLine, iLastIndex, pText, iCount, pSpanArray);
		}

		public int UnadviseTextLinesEvents(uint dwCookie)
		{
			IVsTextLines textLines = this.TextLinesObject as IVsTextLines;
			if (textLines == null)
				return VSConstants.E_NOTIMPL;
			return textLines.UnadviseTextLinesEvents(dwCookie);
		}

		#endregion IVsTextLines

		#region IVsTextLines2

		int IVsTextLines2.GetEolLengthEx(LINEDATAEX[] pLineData, out uint pcch)
		{
			IVsTextLines2 textLines = this.TextLinesObject as IVsTextLines2;
			if (textLines == null)
			{
				pcch = 0;
				return VSConstants.E_NOTIMPL;
			}
			return textLines.GetEolLengthEx(pLineData, out pcch);
		}

		int IVsTextLines2.GetEolTextEx(LINEDATAEX[] pLineData, out string pbstrEol)
		{
			IVsTextLines2 textLines = this.TextLinesObject as IVsTextLines2;
			if (textLines == null)
			{
				pbstrEol = string.Empty;
				return VSConstants.E_NOTIMPL;
			}
			return textLines.GetEolTextEx(pLineData, out pbstrEol);
		}

		int IVsTextLines2.GetEolTypeEx(LINEDATAEX[] pLineData, out uint peEolType)
		{
			IVsTextLines2 textLines = this.TextLinesObject as IVsTextLines2;
			if (textLines == null)
			{
				peEolType = 0;
				return VSConstants.E_NOTIMPL;
			}
			return textLines.GetEolTypeEx(pLineData, out peEolType);
		}

		#endregion IVsTextLines2

		#region IVsTextBuffer

		/// <summary>
		/// Like GetLastLineIndex and GetLengthOfLine below, this asks the "Code" view editor's
		/// buffer first and the active buffer second.
		/// </summary>
		public int GetLanguageServiceID(out Guid pguidLangService)
		{
			ITextEditor textEditor = this.GetTextEditor();
			if (textEditor != null)
			{
				return ((VsCoreEditorPane)textEditor).DocData.GetLanguageServiceID(out pguidLangService);
			}

			IVsTextBuffer textBuffer = this.TextLinesObject as IVsTextBuffer;
			if (textBuffer == null)
			{
				pguidLangService = Guid.Empty;
				return VSConstants.E_NOTIMPL;
			}
			return textBuffer.GetLanguageServiceID(out pguidLangService);
		}

		public int GetLastLineIndex(out int piLine, out int piIndex)
		{
			ITextEditor vsTextEditor = this.GetTextEditor();
			if (vsTextEditor != null)
			{
				return ((VsCoreEditorPane)vsTextEditor).DocData.GetLastLineIndex(out piLine, out piIndex);
			}

			IVsTextBuffer textBuffer = this.TextLinesObject as IVsTextBuffer;
			if (textBuffer == null)
			{
				piLine = piIndex = 0;
				return VSConstants.E_NOTIMPL;
			}
			return textBuffer.GetLastLineIndex(out piLine, out piIndex);
		}

		public int GetLengthOfLine(int iLine, out int piLength)
		{
			ITextEditor vsTextEditor = this.GetTextEditor();
			if (vsTextEditor != null)
			{
				return ((VsCoreEditorPane)vsTextEditor).DocData.GetLengthOfLine(iLine, out piLength);
			}

			IVsTextBuffer textBuffer = this.TextLinesObject as IVsTextBuffer;
			if (textBuffer == null)
			{
				piLength = 0;
				return VSConstants.E_NOTIMPL;
			}
			return textBuffer.GetLengthOfLine(iLine, out piLength);
		}

		/// <summary>
		/// With no buffer this still reports success with a line count of zero, unlike the
		/// neighbouring members, which report not implemented.
		/// </summary>
		public int GetLineCount(out int piLineCount)
		{
			IVsTextBuffer textBuffer = this.TextLinesObject as IVsTextBuffer;
			if (textBuffer == null)
			{
				piLineCount = 0;
				return VSConstants.S_OK;
			}
			return textBuffer.GetLineCount(out piLineCount);
		}

		public int GetLineIndexOfPosition(int iPosition, out int piLine, out int piColumn)
		{
			IVsTextBuffer textBuffer = this.TextLinesObject as IVsTextBuffer;
			if (textBuffer == null)
			{
				piLine = piColumn = 0;
				return VSConstants.E_NOTIMPL;
			}
			return textBuffer.GetLineIndexOfPosition(iPosition, out piLine, out piColumn);
		}

		public int GetPositionOfLine(int iLine, out int piPosition)
		{
			IVsTextBuffer textBuffer = this.TextLinesObject as IVsTextBuffer;
			if (textBuffer == null)
			{
				piPosition = 0;
				return VSConstants.E_NOTIMPL;
			}
			return textBuffer.GetPositionOfLine(iLine, out piPosition);
		}

		public int GetPositionOfLineIndex(int iLine, int iIndex, out int piPosition)
		{
			IVsTextBuffer textBuffer = this.TextLinesObject as IVsTextBuffer;
			if (textBuffer == null)
			{
				piPosition = 0;
				return VSConstants.E_NOTIMPL;
			}
			return textBuffer.GetPositionOfLineIndex(iLine, iIndex, out piPosition);
		}

		public int GetSize(out int piLength)
		{
			IVsTextBuffer textBuffer = this.TextLinesObject as IVsTextBuffer;
			if (textBuffer == null)
			{
				piLength = 0;
				return VSConstants.E_NOTIMPL;
			}
			return textBuffer.GetSize(out piLength);
		}

		public int GetStateFlags(out uint pdwReadOnlyFlags)
		{
			IVsTextBuffer textBuffer = this.TextLinesObject as IVsTextBuffer;
			if (textBuffer == null)
			{
				pdwReadOnlyFlags = 0;
				return VSConstants.E_NOTIMPL;
			}
			return textBuffer.GetStateFlags(out pdwReadOnlyFlags);
		}

		public int GetUndoManager(out IOleUndoManager ppUndoManager)
		{
			IVsTextBuffer textBuffer = this.TextLinesObject as IVsTextBuffer;
			if (textBuffer == null)
			{
				ppUndoManager = null;
				return VSConstants.E_NOTIMPL;
			}
			return textBuffer.GetUndoManager(out ppUndoManager);
		}

		/// <summary>
		/// InitializeContent and the following members test the type with 'is' and cast with 'as'
		/// separately. A non-buffer object therefore gives E_NOTIMPL, just like a missing one.
		/// </summary>
		public int InitializeContent(string pszText, int iLength)
		{
			IVsTextBuffer textBuffer = this.TextLinesObject as IVsTextBuffer;
			if (!(this.TextLinesObject is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;
			return textBuffer.InitializeContent(pszText, iLength);
		}

		public int LockBuffer()
		{
			IVsTextBuffer textBuffer = this.TextLinesObject as IVsTextBuffer;
			if (!(this.TextLinesObject is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;
			return textBuffer.LockBuffer();
		}

		public int LockBufferEx(uint dwFlags)
		{
			IVsTextBuffer textBuffer = this.TextLinesObject as IVsTextBuffer;
			if (!(this.TextLinesObject is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;
			return textBuffer.LockBufferEx(dwFlags);
		}

		public int Reload(int fUndoable)
		{
			IVsTextBuffer textBuffer = this.TextLinesObject as IVsTextBuffer;
			if (!(this.TextLinesObject is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;
			return textBuffer.Reload(fUndoable);
		}

		/// <summary>
		/// The reserved slots exist only to complete the interface and are passed straight to the
		/// active buffer.
		/// </summary>
		public int Reserved1()
		{
			IVsTextBuffer textBuffer = this.TextLinesObject as IVsTextBuffer;
			if (!(this.TextLinesObject is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;
			return textBuffer.Reserved1();
		}

		public int Reserved10()
		{
			IVsTextBuffer textBuffer = this.TextLinesObject as IVsTextBuffer;
			if (!(this.TextLinesObject is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;
			return textBuffer.Reserved10();
		}

		public int Reserved2()
		{
			IVsTextBuffer textBuffer = this.TextLinesObject as IVsTextBuffer;
			if (!(this.TextLinesObject is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;
			return textBuffer.Reserved2();
		}

		public int Reserved3()
		{
			IVsTextBuffer textBuffer = this.TextLinesObject as IVsTextBuffer;
			if (!(this.TextLinesObject is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;
			return textBuffer.Reserved3();
		}

		public int Reserved4()
		{
			IVsTextBuffer textBuffer = this.TextLinesObject as IVsTextBuffer;
			if (!(this.TextLinesObject is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;
			return textBuffer.Reserved4();
		}

		public int Reserved5()
		{
			IVsTextBuffer textBuffer = this.TextLinesObject as IVsTextBuffer;
			if (!(this.TextLinesObject is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;
			return textBuffer.Reserved5();
		}

		public int Reserved6()
		{
			IVsTextBuffer textBuffer = this.TextLinesObject as IVsTextBuffer;
			if (!(this.TextLinesObject is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;
			return textBuffer.Reserved6();
		}

		public int Reserved7()
		{
			IVsTextBuffer textBuffer = this.TextLinesObject as IVsTextBuffer;
			if (!(this.TextLinesObject is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;
			return textBuffer.Reserved7();
		}

		public int Reserved8()
		{
			IVsTextBuffer textBuffer = this.TextLinesObject as IVsTextBuffer;
			if (!(this.TextLinesObject is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;
			return textBuffer.Reserved8();
		}

		public int Reserved9()
		{
			IVsTextBuffer textBuffer = this.TextLinesObject as IVsTextBuffer;
			if (!(this.TextLinesObject is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;
			return textBuffer.Reserved9();
		}

		public int SetLanguageServiceID(ref Guid rguidLangService)
		{
			IVsTextBuffer textBuffer = this.TextLinesObject as IVsTextBuffer;
			if (!(this.TextLinesObject is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;
			return textBuffer.SetLanguageServiceID(ref rguidLangService);
		}

		public int SetStateFlags(uint dwReadOnlyFlags)
		{
			IVsTextBuffer textBuffer = this.TextLinesObject as IVsTextBuffer;
			if (!(this.TextLinesObject is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;
			return textBuffer.SetStateFlags(dwReadOnlyFlags);
		}

		public int UnlockBuffer()
		{
			IVsTextBuffer textBuffer = this.TextLinesObject as IVsTextBuffer;
			if (!(this.TextLinesObject is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;
			return textBuffer.UnlockBuffer();
		}

		public int UnlockBufferEx(uint dwFlags)
		{
			IVsTextBuffer textBuffer = this.TextLinesObject as IVsTextBuffer;
			if (!(this.TextLinesObject is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;
			return textBuffer.UnlockBufferEx(dwFlags);
		}

		#endregion IVsTextBuffer

		#region IVsTextBufferEx

		/// <summary>
		/// Change tracking queries forward to the buffer's IVsTextBufferEx support. Without it,
		/// pfTrackChanges is 0 with E_NOTIMPL.
		/// </summary>
		int IVsTextBufferEx.GetTrackChanges(out int pfTrackChanges)
		{
			if (!(this.TextLinesObject is IVsTextBufferEx))
			{
				pfTrackChanges = 0;
				return VSConstants.E_NOTIMPL;
			}
			return (this.TextLinesObject as IVsTextBufferEx).GetTrackChanges(out pfTrackChanges);
		}

		int IVsTextBufferEx.SetTrackChangesSuppression(int fSuppressTrackChanges)
		{
			if (!(this.TextLinesObject is IVsTextBufferEx))
				return VSConstants.E_NOTIMPL;
			return (this.TextLinesObject as IVsTextBufferEx).SetTrackChangesSuppression(fSuppressTrackChanges);
		}

		#endregion IVsTextBufferEx

		#region IVsTextLayer

		/// <summary>
		/// The IVsTextLayer members translate between this layer and base or deeper layers through
		/// the active buffer. Missing support zeroes the outputs and returns E_NOTIMPL.
		/// </summary>
		int IVsTextLayer.BaseLineIndexToLocal(int iLine, int iIndex, out int piLine, out int piIndex)
		{
			IVsTextLayer textLayer = this.TextLinesObject as IVsTextLayer;
			if (textLayer == null)
			{
				piLine = piIndex = 0;
				return VSConstants.E_NOTIMPL;
			}
			return textLayer.BaseLineIndexToLocal(iLine, iIndex, out piLine, out piIndex);
		}

		int IVsTextLayer.CanReplaceLines(int iFirstLine, int iFirstIndex, int iLastLine, int iLastIndex, int iCount)
		{
			IVsTextLayer textLayer = this.TextLinesObject as IVsTextLayer;
			if (textLayer == null)
				return VSConstants.E_NOTIMPL;
			return textLayer.CanReplaceLines(iFirstLine, iFirstIndex, iLastLine, iLastIndex, iCount);
		}

		int IVsTextLayer.CopyLineText(int iSrcLine, int iSrcOffset, int iSrcLen, int iDstLine, IntPtr dstPtr, ref int iDstLen)
		{
			IVsTextLayer textLayer = this.TextLinesObject as IVsTextLayer;
			if (textLayer == null)
				return VSConstants.E_NOTIMPL;
			return textLayer.CopyLineText(iSrcLine, iSrcOffset, iSrcLen, iDstLine, dstPtr, ref iDstLen);
		}

		int IVsTextLayer.CreateTrackingPoint(int iLine, int iIndex, out IVsTextTrackingPoint pTrackingPoint)
		{
			IVsTextLayer textLayer = this.TextLinesObject as IVsTextLayer;
			if (textLayer == null)
			{
				pTrackingPoint = null;
				return VSConstants.E_NOTIMPL;
			}
			return textLayer.CreateTrackingPoint(iLine, iIndex, out pTrackingPoint);
		}

		int IVsTextLayer.DeeperLayerLineIndexToLocal(uint dwBufferId, IVsTextLayer pLayer, int iBufferLine, int iBufferIndex, out int aLayerLine, out int aLayerIndex)
		{
			IVsTextLayer textLayer = this.TextLinesObject as IVsTextLayer;
			if (textLayer == null)
			{
				aLayerLine = aLayerIndex = 0;
				return VSConstants.E_NOTIMPL;
			}
			return textLayer.DeeperLayerLineIndexToLocal(dwBufferId, pLayer, iBufferLine, iBufferIndex, out aLayerLine, out aLayerIndex);
		}

		int IVsTextLayer.EnumLayerMarkers(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, int iMarkerType, uint dwFlags, out IVsEnumLayerMarkers ppEnum)
		{
			IVsTextLayer textLayer = this.TextLinesObject as IVsTextLayer;
			if (textLayer == null)
			{
				ppEnum = null;
				return VSConstants.E_NOTIMPL;
			}
			return textLayer.EnumLayerMarkers(iStartLine, iStartIndex, iEndLine, iEndIndex, iMarkerType, dwFlags, out ppEnum);
		}

		int IVsTextLayer.GetBaseBuffer(out IVsTextLines ppBaseBuffer)
		{
			IVsTextLayer textLayer = this.TextLinesObject as IVsTextLayer;
			if (textLayer == null)
			{
				ppBaseBuffer = null;
				return VSConstants.E_NOTIMPL;
			}
			return textLayer.GetBaseBuffer(out ppBaseBuffer);
		}

		int IVsTextLayer.GetLastLineIndex(out int piLine, out int piIndex)
		{
			IVsTextLayer textLayer = this.TextLinesObject as IVsTextLayer;
			if (textLayer == null)
			{
				piLine = piIndex = 0;
				return VSConstants.E_NOTIMPL;
			}
			return textLayer.GetLastLineIndex(out piLine, out piIndex);
		}

		int IVsTextLayer.GetLengthOfLine(int iLine, out int piLength)
		{
			IVsTextLayer textLayer = this.TextLinesObject as IVsTextLayer;
			if (textLayer == null)
			{
				piLength = 0;
				return VSConstants.E_NOTIMPL;
			}
			return textLayer.GetLengthOfLine(iLine, out piLength);
		}

		int IVsTextLayer.GetLineCount(out int piLineCount)
		{
			IVsTextLayer textLayer = this.TextLinesObject as IVsTextLayer;
			if (textLayer == null)
			{
				piLineCount = 0;
				return VSConstants.E_NOTIMPL;
			}
			return textLayer.GetLineCount(out piLineCount);
		}

		int IVsTextLayer.GetLineDataEx(uint dwFlags, int iLine, int iStartIndex, int iEndIndex, LINEDATAEX[] pLineData, MARKERDATA[] pMarkerData)
		{
			IVsTextLayer textLayer = this.TextLinesObject as IVsTextLayer;
			if (textLayer == null)
				return VSConstants.E_NOTIMPL;
			return textLayer.GetLineDataEx(dwFlags, iLine, iStartIndex, iEndIndex, pLineData, pMarkerData);
		}

		int IVsTextLayer.GetLineText(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, out string pbstrBuf)
		{
			IVsTextLayer textLayer = this.TextLinesObject as IVsTextLayer;
			if (textLayer == null)
			{
				pbstrBuf = string.Empty;
				return VSConstants.E_NOTIMPL;
			}
			return textLayer.GetLineText(iStartLine, iStartIndex, iEndLine, iEndIndex, out pbstrBuf);
		}

		int IVsTextLayer.GetMarkerData(int iMarkerType, int iMarkerId, MARKERDATA[] pMarkerData)
		{
			IVsTextLayer textLayer = this.TextLinesObject as IVsTextLayer;
			if (textLayer == null)
				return VSConstants.E_NOTIMPL;
			return textLayer.GetMarkerData(iMarkerType, iMarkerId, pMarkerData);
		}

		int IVsTextLayer.LocalLineIndexToBase(int iLine, int iIndex, out int piLine, out int piIndex)
		{
			IVsTextLayer textLayer = this.TextLinesObject as IVsTextLayer;
			if (textLayer == null)
			{
				piLine = piIndex = 0;
				return VSConstants.E_NOTIMPL;
			}
			return textLayer.LocalLineIndexToBase(iLine, iIndex, out piLine, out piIndex);
		}

		int IVsTextLayer.LocalLineIndexToDeeperLayer(IVsTextLayer pLayer, int iLayerLine, int iLayerIndex, out int aBufferLine, out int aBufferIndex)
		{
			IVsTextLayer textLayer = this.TextLinesObject as IVsTextLayer;
			if (textLayer == null)
			{
				aBufferLine = aBufferIndex = 0;
				return VSConstants.E_NOTIMPL;
			}
			return textLayer.LocalLineIndexToDeeperLayer(pLayer, iLayerLine, iLayerIndex, out aBufferLine, out aBufferIndex);
		}

		int IVsTextLayer.LockBufferEx(uint dwFlags)
		{
			IVsTextLayer textLayer = this.TextLinesObject as IVsTextLayer;
			if (textLayer == null)
				return VSConstants.E_NOTIMPL;
			return textLayer.LockBufferEx(dwFlags);
		}

		int IVsTextLayer.MapLocalSpansToTextOriginatingLayer(uint dwBufferId, IVsEnumTextSpans pSpans, out IVsTextLayer ppOriginatingLayer, out IVsEnumTextSpans ppOriginatingSpans)
		{
			IVsTextLayer textLayer = this.TextLinesObject as IVsTextLayer;
			if (textLayer == null)
			{
				ppOriginatingLayer = null;
				ppOriginatingSpans = null;
				return VSConstants.E_NOTIMPL;
			}
			return textLayer.MapLocalSpansToTextOriginatingLayer(dwBufferId, pSpans, out ppOriginatingLayer, out ppOriginatingSpans);
		}

		int IVsTextLayer.ReleaseLineDataEx(LINEDATAEX[] pLineData)
		{
			IVsTextLayer textLayer = this.TextLinesObject as IVsTextLayer;
			if (textLayer == null)
				return VSConstants.E_NOTIMPL;
			return textLayer.ReleaseLineDataEx(pLineData);
		}

		int IVsTextLayer.ReleaseMarkerData(MARKERDATA[] pMarkeData)
		{
			IVsTextLayer textLayer = this.TextLinesObject as IVsTextLayer;
			if (textLayer == null)
				return VSConstants.E_NOTIMPL;
			return textLayer.ReleaseMarkerData(pMarkeData);
		}

		int IVsTextLayer.ReplaceLines(int iFirstLine, int iFirstIndex, int iLastLine, int iLastIndex, IntPtr pBuffer, int iBufLen, TextSpan[] pChangedSpan)
		{
			IVsTextLayer textLayer = this.TextLinesObject as IVsTextLayer;
			if (textLayer == null)
				return VSConstants.E_NOTIMPL;
			return textLayer.ReplaceLines(iFirstLine, iFirstIndex, iLastLine, iLastIndex, pBuffer, iBufLen, pChangedSpan);
		}

		int IVsTextLayer.ReplaceLinesEx(uint dwOptions, int iFirstLine, int iFirstIndex, int iLastLine, int iLastIndex, IntPtr pText, int iCount, TextSpan[] pSpanArray)
		{
			IVsTextLayer textLayer = this.TextLinesObject as IVsTextLayer;
			if (textLayer == null)
				return VSConstants.E_NOTIMPL;
			return textLayer.ReplaceLinesEx(dwOptions, iFirstLine, iFirstIndex, iLastLine, iLastIndex, pText, iCount, pSpanArray);
		}

		int IVsTextLayer.UnlockBufferEx(uint dwFlags)
		{
			IVsTextLayer textLayer = this.TextLinesObject as IVsTextLayer;
			if (textLayer == null)
				return VSConstants.E_NOTIMPL;
			return textLayer.UnlockBufferEx(dwFlags);
		}

		#endregion IVsTextLayer

		#region IVsTextLayer2

		/// <summary>
		/// Layer end-of-line queries mirror the IVsTextImage2 forwarding above.
		/// </summary>
		int IVsTextLayer2.GetEolLengthEx(LINEDATAEX[] pLineData, out uint pcch)
		{
			IVsTextLayer2 textLayer = this.TextLinesObject as IVsTextLayer2;
			if (textLayer == null)
			{
				pcch = 0;
				return VSConstants.E_NOTIMPL;
			}
			return textLayer.GetEolLengthEx(pLineData, out pcch);
		}

		int IVsTextLayer2.GetEolTextEx(LINEDATAEX[] pLineData, out string pbstrEol)
		{
			IVsTextLayer2 textLayer = this.TextLinesObject as IVsTextLayer2;
			if (textLayer == null)
			{
				pbstrEol = string.Empty;
				return VSConstants.E_NOTIMPL;
			}
			return textLayer.GetEolTextEx(pLineData, out pbstrEol);
		}

		int IVsTextLayer2.GetEolTypeEx(LINEDATAEX[] pLineData, out uint peEolType)
		{
			IVsTextLayer2 textLayer = this.TextLinesObject as IVsTextLayer2;
			if (textLayer == null)
			{
				peEolType = 0;
				return VSConstants.E_NOTIMPL;
			}
			return textLayer.GetEolTypeEx(pLineData, out peEolType);
		}

		#endregion IVsTextLayer2

		#region IVsTextStream

		/// <summary>
		/// Stream-based (character position) access to the same active buffer. The event cookie
		/// from here must be released through UnadviseTextStreamEvents.
		/// </summary>
		int IVsTextStream.AdviseTextStreamEvents(IVsTextStreamEvents pSink, out uint pdwCookie)
		{
			IVsTextStream textStream = this.TextLinesObject as IVsTextStream;
			if (textStream == null)
			{
				pdwCookie = 0;
				return VSConstants.E_NOTIMPL;
			}
			return textStream.AdviseTextStreamEvents(pSink, out pdwCookie);
		}

		int IVsTextStream.CanReplaceStream(int iFirstPos, int iLim, int cchNew)
		{
			IVsTextStream textStream = this.TextLinesObject as IVsTextStream;
			if (textStream == null)
				return VSConstants.E_NOTIMPL;
			return textStream.CanReplaceStream(iFirstPos, iLim, cchNew);
		}

		int IVsTextStream.CreateEditPoint(int iPos, out object ppEditPoint)
		{
			IVsTextStream textStream = this.TextLinesObject as IVsTextStream;
			if (textStream == null)
			{
				ppEditPoint = null;
				return VSConstants.E_NOTIMPL;
			}
			return textStream.CreateEditPoint(iPos, out ppEditPoint);
		}

		int IVsTextStream.CreateStreamMarker(int iMarkType, int iStartPos, int iEndPos, IVsTextMarkerClient pClient, IVsTextStreamMarker[] ppMarker)
		{
			IVsTextStream textStream = this.TextLinesObject as IVsTextStream;
			if (textStream == null)
				return VSConstants.E_NOTIMPL;
			return textStream.CreateStreamMarker(iMarkType, iStartPos, iEndPos, pClient, ppMarker);
		}

		int IVsTextStream.CreateTextPoint(int iPos, out object ppTextPoint)
		{
			IVsTextStream textStream = this.TextLinesObject as IVsTextStream;
			if (textStream == null)
			{
				ppTextPoint = null;
				return VSConstants.E_NOTIMPL;
			}
			return textStream.CreateTextPoint(iPos, out ppTextPoint);
		}

		int IVsTextStream.EnumMarkers(int iStartPos, int iEndPos, int iMarkerType, uint dwFlags, out IVsEnumStreamMarkers ppEnum)
		{
			IVsTextStream textStream = this.TextLinesObject as IVsTextStream;
			if (textStream == null)
			{
				ppEnum = null;
				return VSConstants.E_NOTIMPL;
			}
			return textStream.EnumMarkers(iStartPos, iEndPos, iMarkerType, dwFlags, out ppEnum);
		}

		int IVsTextStream.FindMarkerByPosition(int iMarkerType, int iPos, uint dwFlags, out IVsTextStreamMarker ppMarker)
		{
			IVsTextStream textStream = this.TextLinesObject as IVsTextStream;
			if (textStream == null)
			{
				ppMarker = null;
				return VSConstants.E_NOTIMPL;
			}
			return textStream.FindMarkerByPosition(iMarkerType, iPos, dwFlags, out ppMarker);
		}

		int IVsTextStream.GetStream(int iPos, int cchToCopy, IntPtr pDst)
		{
			IVsTextStream textStream = this.TextLinesObject as IVsTextStream;
			if (textStream == null)
				return VSConstants.E_NOTIMPL;
			return textStream.GetStream(iPos, cchToCopy, pDst);
		}

		int IVsTextStream.ReloadStream(int iPos, int cch, IntPtr pBuffer, int iCount)
		{
			IVsTextStream textStream = this.TextLinesObject as IVsTextStream;
			if (textStream == null)
				return VSConstants.E_NOTIMPL;
			return textStream.ReloadStream(iPos, cch, pBuffer, iCount);
		}

		int IVsTextStream.ReplaceStream(int dwPos, int iCount, IntPtr pText, int iCountIn)
		{
			IVsTextStream textStream = this.TextLinesObject as IVsTextStream;
			if (textStream == null)
				return VSConstants.E_NOTIMPL;
			return textStream.ReplaceStream(dwPos, iCount, pText, iCountIn);
		}

		int IVsTextStream.ReplaceStreamEx(uint dwOptions, int iFirstPos, int iLim, IntPtr pText, int iCount, out int pcch)
		{
			IVsTextStream textStream = this.TextLinesObject as IVsTextStream;
			if (textStream == null)
			{
				pcch = 0;
				return VSConstants.E_NOTIMPL;
			}
			return textStream.ReplaceStreamEx(dwOptions, iFirstPos, iLim, pText, iCount, out pcch);
		}

		int IVsTextStream.UnadviseTextStreamEvents(uint dwCookie)
		{
			IVsTextStream textStream = this.TextLinesObject as IVsTextStream;
			if (textStream == null)
				return VSConstants.E_NOTIMPL;
			return textStream.UnadviseTextStreamEvents(dwCookie);
		}

		#endregion IVsTextStream

		#region IVsTextScanner

		/// <summary>
		/// A scan is opened, read and closed on the active buffer. If the active view changes
		/// between calls, later calls reach a different buffer or none.
		/// </summary>
		int IVsTextScanner.CloseScan()
		{
			IVsTextScanner textScanner = this.TextLinesObject as IVsTextScanner;
			if (textScanner == null)
				return VSConstants.E_NOTIMPL;
			return textScanner.CloseScan();
		}

		int IVsTextScanner.OpenScan()
		{
			IVsTextScanner textScanner = this.TextLinesObject as IVsTextScanner;
			if (textScanner == null)
				return VSConstants.E_NOTIMPL;
			return textScanner.OpenScan();
		}

		int IVsTextScanner.Read(out string pbstrBuf, out int aLength)
		{
			IVsTextScanner textScanner = this.TextLinesObject as IVsTextScanner;
			if (textScanner == null)
			{
				pbstrBuf = string.Empty;
				aLength = 0;
				return VSConstants.E_NOTIMPL;
			}
			return textScanner.Read(out pbstrBuf, out aLength);
		}

		#endregion IVsTextScanner

		#region IVsFullTextScanner

		/// <summary>
		/// Full-text scanning mirrors the plain scanner, with the same dependence on the buffer
		/// staying bound between open, read and close.
		/// </summary>
		int IVsFullTextScanner.CloseFullTextScan()
		{
			IVsFullTextScanner fullTextScanner = this.TextLinesObject as IVsFullTextScanner;
			if (fullTextScanner == null)
				return VSConstants.E_NOTIMPL;
			return fullTextScanner.CloseFullTextScan();
		}

		int IVsFullTextScanner.FullTextRead(out string pbstrBuff, out int pcch)
		{
			IVsFullTextScanner fullTextScanner = this.TextLinesObject as IVsFullTextScanner;
			if (fullTextScanner == null)
			{
				pbstrBuff = string.Empty;
				pcch = 0;
				return VSConstants.E_NOTIMPL;
			}
			return fullTextScanner.FullTextRead(out pbstrBuff, out pcch);
		}

		int IVsFullTextScanner.OpenFullTextScan()
		{
			IVsFullTextScanner fullTextScanner = this.TextLinesObject as IVsFullTextScanner;
			if (fullTextScanner == null)
				return VSConstants.E_NOTIMPL;
			return fullTextScanner.OpenFullTextScan();
		}

		#endregion IVsFullTextScanner

		#region IVsTextBufferTempInit

		/// <summary>
		/// Extended content initialization goes to the active buffer and is not implemented when
		/// none is bound.
		/// </summary>
		int IVsTextBufferTempInit.InitializeContentEx(BUFFERINITEX[] pBuffInit)
		{
			IVsTextBufferTempInit textBufferTempInit = this.TextLinesObject as IVsTextBufferTempInit;
			if (textBufferTempInit == null)
				return VSConstants.E_NOTIMPL;
			return textBufferTempInit.InitializeContentEx(pBuffInit);
		}

		#endregion IVsTextBufferTempInit

		#region IVsBatchUpdate Members

		/// <summary>
		/// Pending buffer updates are flushed only through a bound buffer that supports batch
		/// updates.
		/// </summary>
		int IVsBatchUpdate.FlushPendingUpdates(uint dwOptions)
		{
			IVsBatchUpdate aBatchUpdate = this.TextLinesObject as IVsBatchUpdate;
			if (aBatchUpdate == null)
				return VSConstants.E_NOTIMPL;
			return aBatchUpdate.FlushPendingUpdates(dwOptions);
		}

		#endregion IVsBatchUpdate Members

		#region IVsHighlight

		/// <summary>
		/// The highlight rectangle is queried on the active code window, not on the buffer.
		/// </summary>
		int IVsHighlight.GetHighlightRect(RECT[] rect)
		{
			IVsHighlight highlight = this.CodeWindowObject as IVsHighlight;
			if (highlight == null)
				return VSConstants.E_NOTIMPL;
			return highlight.GetHighlightRect(rect);
		}

		#endregion IVsHighlight

		#region IVsTextColorState

		/// <summary>
		/// Colorizer state is read and reset on the active buffer; with none, the color state is 0.
		/// </summary>
		int IVsTextColorState.GetColorStateAtStartOfLine(int iLinenum, out int pdwColorState)
		{
			IVsTextColorState textColorState = this.TextLinesObject as IVsTextColorState;
			if (textColorState == null)
			{
				pdwColorState = 0;
				return VSConstants.E_NOTIMPL;
			}
			return textColorState.GetColorStateAtStartOfLine(iLinenum, out pdwColorState);
		}

		int IVsTextColorState.ReColorizeLines(int iFirstLine, int iLastLine)
		{
			IVsTextColorState textColorState = this.TextLinesObject as IVsTextColorState;
			if (textColorState == null)
				return VSConstants.E_NOTIMPL;
			return textColorState.ReColorizeLines(iFirstLine, iLastLine);
		}

		#endregion IVsTextColorState

		#region IVsCompoundAction Members

		/// <summary>
		/// Compound actions open and close on the active buffer. A switch of view between Open and
		/// Close sends the calls to different buffers.
		/// </summary>
		int IVsCompoundAction.AbortCompoundAction()
		{
			IVsCompoundAction compoundAction = this.TextLinesObject as IVsCompoundAction;
			if (compoundAction == null)
				return VSConstants.E_NOTIMPL;
			return compoundAction.AbortCompoundAction();
		}

		int IVsCompoundAction.CloseCompoundAction()
		{
			IVsCompoundAction compoundAction = this.TextLinesObject as IVsCompoundAction;
			if (compoundAction == null)
				return VSConstants.E_NOTIMPL;
			return compoundAction.CloseCompoundAction();
		}

		int IVsCompoundAction.FlushEditActions()
		{
			IVsCompoundAction compoundAction = this.TextLinesObject as IVsCompoundAction;
			if (compoundAction == null)
				return VSConstants.E_NOTIMPL;
			return compoundAction.FlushEditActions();
		}

		int IVsCompoundAction.OpenCompoundAction(string bstrDescription)
		{
			IVsCompoundAction compoundAction = this.TextLinesObject as IVsCompoundAction;
			if (compoundAction == null)
				return VSConstants.E_NOTIMPL;
			return compoundAction.OpenCompoundAction(bstrDescription);
		}

		#endregion IVsCompoundAction Members

		#region IVsCompoundViewChange Members

		/// <summary>
		/// Compound view changes follow the same buffer-bound open and close pairing as compound
		/// actions.
		/// </summary>
		int IVsCompoundViewChange.CloseCompoundViewChange()
		{
			IVsCompoundViewChange compoundViewChange = this.TextLinesObject as IVsCompoundViewChange;
			if (compoundViewChange == null)
				return VSConstants.E_NOTIMPL;
			return compoundViewChange.CloseCompoundViewChange();
		}

		int IVsCompoundViewChange.OpenCompoundViewChange()
		{
			IVsCompoundViewChange compoundViewChange = this.TextLinesObject as IVsCompoundViewChange;
			if (compoundViewChange == null)
				return VSConstants.E_NOTIMPL;
			return compoundViewChange.OpenCompoundViewChange();
		}

		#endregion IVsCompoundViewChange Members

		#region IVsLinkedUndoClient Members

		/// <summary>
		/// Linked undo notifications reach the buffer only when it supports them.
		/// </summary>
		int IVsLinkedUndoClient.OnInterveningUnitBlockingLinkedUndo()
		{
			IVsLinkedUndoClient linkedUndoClient = this.TextLinesObject as IVsLinkedUndoClient;
			if (linkedUndoClient == null)
				return VSConstants.E_NOTIMPL;
			return linkedUndoClient.OnInterveningUnitBlockingLinkedUndo();
		}

		#endregion IVsLinkedUndoClient Members

		#region IVsFindTarget

		#region Private Methods

		/// <summary>
		/// Picks the shell find target. A core editor view uses the cached code window. A view
		/// exposing a core editor through ITextSearchProvider uses that editor's document view. Any
		/// other view gets null, which sends the find members to their ISearchable fallback.
		/// </summary>
		private IVsFindTarget GetFindTarget()
		{
			VsCoreEditorPane editor = base.ActiveView.Control as VsCoreEditorPane;
			if (editor == null)
			{
				ITextSearchProvider textSearchProvider = base.ActiveView.Control as ITextSearchProvider;
				if (textSearchProvider != null)
				{
					editor = textSearchProvider.SearchTarget as VsCoreEditorPane;
					if(editor != null)
						return editor.DocView as IVsFindTarget;
				}
				return null;
			}
			return CodeWindowObject as IVsFindTarget;
		}

		#endregion Private Methods

		#region Internal Methods

		/// <summary>
		/// The fallback tracks whether the pattern or options changed since the previous call. The
		/// first search of a pattern maps the option bits and calls Find, and later calls with the
		/// same pattern call FindNext. No searchable still returns S_OK with no match.
		/// </summary>
		int IVsFindTarget.Find(string pszSearch, uint grfOptions, int fResetStartPoint, IVsFindHelper pHelper, out uint pResult)
		{
			IVsFindTarget findTarget = GetFindTarget();
			if (findTarget != null)
			{
				return findTarget.Find(pszSearch, grfOptions, fResetStartPoint, pHelper, out pResult);
			}

			pResult = 0;
			ISearchable searchable = GetSearchable();
			if (searchable == null)
			{
				return VSConstants.S_OK;
			}
			if (searchState.CurrentText != pszSearch || searchState.SearchOptions != grfOptions)
			{
				searchState.CurrentText = pszSearch;
				searchState.SearchOptions = grfOptions;
				searchable.FirstSearch = true;
			}
			
			bool flag = false;
			if (!searchable.FirstSearch)
			{
				flag = searchable.FindNext();
			}
			else
			{
				uint searchOptions = grfOptions;
				TextSearchOptions options = TextSearchOptions.Default;
				if ((searchOptions & FindBackwards) != 0 )
				{
					options |= TextSearchOptions.Backward;
				}
				if ((searchOptions & FindMatchCase) != 0)
				{
					options |= TextSearchOptions.MatchCase;
				}

				// Wrap is always added regardless of the shell's options, so the fallback search
				// wraps around the document.
				options |= TextSearchOptions.Wrap;
				if ((searchOptions & FindCommentLiterals) != 0)
				{
					options |= TextSearchOptions.MatchInCommentLiterals;
				}
				if ((searchOptions & FindStringLiterals) != 0)
				{
					options |= TextSearchOptions.MatchInStringLiterals;
				}
				if ((searchOptions & FindCharLiterals) != 0)
				{
					options |= TextSearchOptions.MatchInCharLiterals;
				}
				if ((searchOptions & FindRegularExpression) != 0)
				{
					options |= TextSearchOptions.RegEx;
				}
				if ((searchOptions & FindHidden) != 0)
				{
					options |= TextSearchOptions.InHidden;
				}
				if ((searchOptions & FindSelection) != 0)
				{
					options |= TextSearchOptions.InSelection;
				}
				if ((searchOptions & FindWholeWord) != 0)
				{
					options |= TextSearchOptions.WholeWord;
				}
				Regex regEx = null;
				// With the regular expression bit set, the pattern is compiled here, and a
				// malformed pattern makes the Regex constructor throw out of Find.
				if ((options & TextSearchOptions.RegEx) != 0)
				{
					regEx = new Regex(pszSearch);
				}
				flag = searchable.Find(pszSearch, options, regEx);
			}
			if (flag)
			{
				pResult = (uint)__VSFINDRESULT.VSFR_Found;
			}
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Reports no full regular expression support. The capability mask is written into the
		/// first slot of the canned expressions array: the three base masks plus the bits the
		/// searchable's supported operations allow.
		/// </summary>
		int IVsFindTarget.GetCapabilities(bool[] pfSupportsRegularExpressions, uint[] pCannedRegExpressions)
		{
			IVsFindTarget findTarget = GetFindTarget();
			if (findTarget != null)
			{
				return findTarget.GetCapabilities(pfSupportsRegularExpressions, pCannedRegExpressions);
			}

			ISearchable searchable = GetSearchable();
			if (searchable == null)
				return VSConstants.E_NOTIMPL;

			FindReplaceOperations operations = searchable.SupportedOperations;
			uint options = FindBasicCapabilities;
			options |= FindExtendedCapabilities;
			options |= FindSyntaxCapabilities;
			if ((operations & FindReplaceOperations.MatchInCommentLiterals) != 0)
			{
				options |= FindCommentLiteralsCapability;
			}
			if ((operations & FindReplaceOperations.MatchInStringLiterals) != 0)
			{
				options |= FindStringLiteralsCapability;
			}
			if ((operations & FindReplaceOperations.CannedRegularExpressions) != 0)
			{
				options |= FindCannedRegularExpressionsCapability;
			}
			if ((operations & FindReplaceOperations.WholeWord) != 0)
			{
				options |= FindWholeWordCapability;
			}
			if (pfSupportsRegularExpressions != null)
			{
				pfSupportsRegularExpressions[0] = false;
			}
			if (pCannedRegExpressions != null)
			{
				pCannedRegExpressions[0] = options;
			}
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Maps the searchable's target selection rectangle to a span, top and left as the start
		/// line and index, bottom and right as the end. Without a selection the span is all zeros.
		/// </summary>
		int IVsFindTarget.GetCurrentSpan(TextSpan[] pCurrentSpan)
		{
			IVsFindTarget findTarget = GetFindTarget();
			if (findTarget != null)
			{
				return findTarget.GetCurrentSpan(pCurrentSpan);
			}

			ISearchable searchable = GetSearchable();
			if (searchable == null)
				return VSConstants.E_NOTIMPL;

			TextSpan textSpan = new TextSpan();
			if (searchable.TargetSelection != null)
			{
				textSpan.iStartLine = searchable.TargetSelection.SelectionRectangle.Top;
				textSpan.iStartIndex = searchable.TargetSelection.SelectionRectangle.Left;
				textSpan.iEndLine = searchable.TargetSelection.SelectionRectangle.Bottom;
				textSpan.iEndIndex = searchable.TargetSelection.SelectionRectangle.Right;
			}
			pCurrentSpan[0] = textSpan;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Returns a FindTargetState snapshot of the searchable as the opaque find state, or
		/// E_NOTIMPL with null when the view is not searchable.
		/// </summary>
		int IVsFindTarget.GetFindState(out object ppunk)
		{
			IVsFindTarget findTarget = GetFindTarget();
			if (findTarget != null)
			{
				return findTarget.GetFindState(out ppunk);
			}

			ppunk = null;
			ISearchable searchable = GetSearchable();
			if (searchable == null)
			{
				return VSConstants.E_NOTIMPL;
			}
		
			FindTargetState state = new FindTargetState();
			state.Searchable = searchable;
			state.SearchOptions = searchable.Options;
			state.FirstSearch = searchable.FirstSearch;
			state.CurrentText = searchable.CurrentText;
			state.Moniker = searchable.DocumentMoniker;
			state.ViewName = searchable.DocumentView;
			if (searchable.TargetSelection != null)
				state.targetSelectionRectangle = searchable.TargetSelection.SelectionRectangle;
			ppunk = state;
			
			return VSConstants.S_OK;
		}

		/// <summary>
		/// The match rectangle copies the same selection rectangle as GetCurrentSpan, field by
		/// field, or all zeros without a selection.
		/// </summary>
		int IVsFindTarget.GetMatchRect(RECT[] pRect)
		{
			IVsFindTarget findTarget = GetFindTarget();
			if (findTarget != null)
			{
				return findTarget.GetMatchRect(pRect);
			}

			ISearchable searchable = GetSearchable();
			if (searchable == null)
				return VSConstants.E_NOTIMPL;
			
			RECT rect = new RECT();
			if (searchable.TargetSelection != null)
			{
				rect.top = searchable.TargetSelection.SelectionRectangle.Top;
				rect.left = searchable.TargetSelection.SelectionRectangle.Left;
				rect.bottom = searchable.TargetSelection.SelectionRectangle.Bottom;
				rect.right = searchable.TargetSelection.SelectionRectangle.Right;
			}
			pRect[0] = rect;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// The document name, window frame and disk-file flag are answered here before any
		/// delegation, so they always describe this document. Remaining properties go to the find
		/// target, or to the searchable fallback.
		/// </summary>
		int IVsFindTarget.GetProperty(uint propid, out object pvar)
		{
			if (propid == (uint)__VSFTPROPID.VSFTPROPID_DocName)
			{
				pvar = workspaceWindow.Moniker;
				return VSConstants.S_OK;
			}
			if (propid == (uint)__VSFTPROPID.VSFTPROPID_WindowFrame)
			{
				pvar = windowFrame;
				return VSConstants.S_OK;
			}
			if (propid == (uint)__VSFTPROPID.VSFTPROPID_IsDiskFile)
			{
				pvar = ServiceManager.Documents.IsFileDocument(workspaceWindow.Moniker);
				return VSConstants.S_OK;
			}

			IVsFindTarget findTarget = GetFindTarget();
			if (findTarget != null)
			{
				return findTarget.GetProperty(propid, out pvar);
			}

			pvar = null;
			ISearchable searchable = GetSearchable();
			if (searchable == null)
				return VSConstants.E_NOTIMPL;

			if (propid == (uint)__VSFTPROPID.VSFTPROPID_BlockName)
			{
				pvar = string.Empty;
				return VSConstants.S_OK;
			}
			if (propid == (uint)__VSFTPROPID.VSFTPROPID_InitialPattern)
			{
				pvar = searchable.CurrentText;
				return VSConstants.S_OK;
			}
			if (propid == (uint)__VSFTPROPID.VSFTPROPID_InitialPatternAggressive)
			{
				pvar = searchable.CurrentText;
				return VSConstants.S_OK;
			}
			if (propid == (uint)__VSFTPROPID.VSFTPROPID_IsFindInFilesForegroundOnly)
			{
				pvar = true;
				return VSConstants.S_OK;
			}
			// Any other property is reported as success with a null value.
			return VSConstants.S_OK;
		}

		int IVsFindTarget.GetSearchImage(uint grfOptions, IVsTextSpanSet[] rgTextSpans, out IVsTextImage ppTextImage)
		{
			IVsFindTarget findTarget = GetFindTarget();
			if (findTarget != null)
			{
				return findTarget.GetSearchImage(grfOptions, rgTextSpans, out ppTextImage);
			}

			ppTextImage = null;
			return VSConstants.E_NOTIMPL;
		}

		int IVsFindTarget.MarkSpan(TextSpan[] pMarkSpan)
		{
			IVsFindTarget findTarget = GetFindTarget();
			if (findTarget != null)
			{
				return findTarget.MarkSpan(pMarkSpan);
			}

			if (GetSearchable() == null)
			{
				return VSConstants.E_NOTIMPL;
			}
			return VSConstants.S_OK;
		}

		int IVsFindTarget.NavigateTo(TextSpan[] pSpan)
		{
			IVsFindTarget findTarget = GetFindTarget();
			if (findTarget != null)
			{
				return findTarget.NavigateTo(pSpan);
			}

			if (GetSearchable() == null)
			{
				return VSConstants.E_NOTIMPL;
			}
			return VSConstants.S_OK;
		}

		int IVsFindTarget.NotifyFindTarget(uint notification)
		{
			IVsFindTarget findTarget = GetFindTarget();
			if (findTarget != null)
			{
				return findTarget.NotifyFindTarget(notification);
			}

			return VSConstants.S_OK;
		}

		/// <summary>
		/// The fallback path does not replace anything. It reports no change and still returns
		/// S_OK.
		/// </summary>
		int IVsFindTarget.Replace(string pszSearch, string pszReplace, uint grfOptions, int fResetStartPoint, IVsFindHelper pHelper, out int pfChanged)
		{
			IVsFindTarget findTarget = GetFindTarget();
			if (findTarget != null)
			{
				return findTarget.Replace(pszSearch, pszReplace, grfOptions, fResetStartPoint, pHelper, out pfChanged);
			}

			pfChanged = 0;
			return VSConstants.S_OK;
		}

		int IVsFindTarget.SetFindState(object pUnk)
		{
			IVsFindTarget findTarget = GetFindTarget();
			if (findTarget != null)
			{
				return findTarget.SetFindState(pUnk);
			}

			if (GetSearchable() == null)
				return VSConstants.E_NOTIMPL;
			
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Unlike the IVsFindTarget members, this goes straight to the active code window and
		/// ignores searchable views.
		/// </summary>
		int IVsFindTarget2.NavigateTo2(IVsTextSpanSet pSpan, TextSelMode tsmSelectionMode)
		{
			IVsFindTarget2 findTarget2 = CodeWindowObject as IVsFindTarget2;
			if (findTarget2 == null)
				return VSConstants.E_NOTIMPL;
			return findTarget2.NavigateTo2(pSpan, tsmSelectionMode);
		}

		#endregion Internal Methods

		#endregion IVsFindTarget

		#endregion Methods
	}
}
