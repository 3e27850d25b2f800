/*
 * Hosts a multi-view document in a Visual Studio window frame and answers, as one object, the
 * IDE's pane, doc-data, persistence, command, find, code-window and text-buffer interfaces. Most
 * of those members forward to the textLines or codeWindow objects that AttachTextEditor pulls out
 * of the core editor found in the active view, and they return E_NOTIMPL when that editor is
 * missing or hidden. The IDE drives the pane in order: SetSite stores the services and frame,
 * CreatePaneWindow reparents it, OnRegisterDocData records cookie, hierarchy and item, and each
 * view change re-attaches the editor. Close suspends UI-context changes and records activations,
 * which ClosePane later replays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Devart.Common;
using Devart.Ole.UndoManager;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.Vs;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using IOleCommandTarget = Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget;
using IPersistFileFormat = Microsoft.VisualStudio.Shell.Interop.IPersistFileFormat;
using IServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
using OLECMDF = Microsoft.VisualStudio.OLE.Interop.OLECMDF;
using OleConstants = Microsoft.VisualStudio.OLE.Interop.Constants;
using TextSpan = Microsoft.VisualStudio.TextManager.Interop.TextSpan;
using VsHelper = Devart.SytaTor.Vs.VsHelper;
using System.OLE.Automation;

namespace YX
{
	/// <summary>
	/// One object stands for every interface, so the IDE can query any of them from whatever pane
	/// or doc data it was given. The forwarding members call GetTextLines or GetCodeWindow on every
	/// call rather than caching a target, so which inner object answers depends on the view that is
	/// active and visible at that moment.
	/// </summary>
	[System.Runtime.InteropServices.Guid("C528272C-A6FE-46f2-87A9-276B3F642C09")]
	internal sealed class DocumentWindowPane : DocumentHostControl, IVsWindowPane, IOleCommandTarget,
	                            IVsStatusbarUser, IVsMultiViewDocumentView, IVsDocOutlineProvider, IVsSupportCodeDefView,
	                            IVsCommitGestureSink, IVsDocDataFileChangeControl, IVsPersistDocData, IVsPersistDocData2,
	                            IVsTextReplaceEvents, IVsUserData, IPersistFileFormat, Microsoft.VisualStudio.OLE.Interop.IPersist, IVsFileBackup,
	                            IVsDropdownBarManager, IVsToolboxUser, IVsLastChangeTimeProvider, IVsSplitRoot,
	                            IVsWindowFrameNotify, IVsWindowFrameNotify2, IVsUndoRedoClusterWithCommitEvents,
	                            IVsBackForwardNavigation,	IVsCodeWindow, IVsCodeWindowEx, IVsFindTarget, IVsFindTarget2, IVsTextFind,
	                            IVsTextImage, IVsTextImage2, IVsExpansion, IVsTextEditorPropertyContainer,
	                            IVsTextLines, IVsTextBuffer, IVsTextLines2, IVsTextBufferEx,
	                            IVsTextLayer, IVsTextLayer2, IVsTextStream, IVsTextScanner, IVsFullTextScanner,
	                            IVsTextBufferTempInit, IVsBatchUpdate,	IVsHighlight, IVsTextColorState, IVsCompoundAction,
	                            IVsCompoundViewChange, IVsLinkedUndoClient
	{
		/// <summary>
		/// Set only by IVsWindowPane.SetSite. AttachTextEditor reads it to fetch the frame and also
		/// stores it in the editor's user data, so an editor attached before SetSite runs receives
		/// a null provider.
		/// </summary>
		private IServiceProvider serviceProvider;
		#region Fields

		/// <summary>
		/// Hierarchy property ids for this item. OnRegisterDocData and RenameDocData store the
		/// document object under the first id and the cookie under the second; ClosePane writes
		/// null and 0 under them.
		/// </summary>
		private const int DocumentPropertyId = -4015;
		private const int DocCookiePropertyId = -2034;

		/// <summary>
		/// Used only by TranslateAccelerator, which treats F6 specially by comparing each message's
		/// id with these values and its wParam with Keys.F6.
		/// </summary>
		private const uint WM_KEYDOWN = 0x0100;
		private const uint WM_KEYUP = 0x0101;

		/// <summary>
		/// Frame close flags. IVsWindowFrameNotify2.OnClose compares pgrfSaveOptions with these
		/// values to build SaveOptions, then writes one of them back after the document has
		/// adjusted the options.
		/// </summary>
		private const uint FrameCloseSaveIfDirty = 0x10100;
		private const uint FrameClosePromptSave = 0x10200;
		private const uint FrameCloseNoSave = 0x10400;

		/// <summary>
		/// Bits of grfOptions tested by IVsFindTarget.Find when it falls back to an ISearchable;
		/// each set bit adds one FindReplaceOptions flag to the first search of a sequence.
		/// </summary>
		private const uint FindOptionMatchCase = 0x1;
		private const uint FindOptionWholeWord = 0x2;
		private const uint FindOptionHidden = 0x4;
		private const uint FindOptionBackwards = 0x8;
		private const uint FindOptionSelection = 0x10;
		private const uint FindOptionCurrentDocument = 0x100;
		private const uint FindOptionOpenDocuments = 0x200;
		private const uint FindOptionProject = 0x400;
		private const uint FindOptionRegularExpression = 0x2000;

		/// <summary>
		/// Capability masks that the fallback GetCapabilities ORs together. The first three are
		/// always reported; each of the last four is added only when the searchable's
		/// SupportedOperations contains the matching flag.
		/// </summary>
		private const uint FindCapabilitiesBasic = 0x7F;
		private const uint FindCapabilitiesTargets = 0x30500;
		private const uint FindCapabilitiesSyntax = 0x3000;
		private const uint FindCapabilityReplace = 0x100000;
		private const uint FindCapabilityReplaceAll = 0x200000;
		private const uint FindCapabilityNavigate = 0xC00000;
		private const uint FindCapabilityFindText = 0x80000;

		/// <summary>
		/// Written to mrResult when the fallback Find reports a hit; on a miss mrResult stays 0.
		/// </summary>
		private const uint FindResultFound = 1;

		/// <summary>
		/// Property ids answered by IVsFindTarget.GetProperty. File name, window frame and
		/// disk-file status are answered locally before any inner find target is asked; prompt,
		/// replace-with, find-what and change-to-edit come from the ISearchable fallback.
		/// </summary>
		private const uint FindPropertyFileName = 0;
		private const uint FindPropertyIsDiskFile = 1;
		private const uint FindPropertyPrompt = 2;
		private const uint FindPropertyReplaceWith = 3;
		private const uint FindPropertyFindWhat = 4;
		private const uint FindPropertyWindowFrame = 5;
		private const uint FindPropertyChangeToEdit = 6;

		/// <summary>
		/// Parent window handle passed to CreatePaneWindow. UpdateSize does nothing while it is
		/// still zero.
		/// </summary>
		private IntPtr parentHandle;
		/// <summary>
		/// outlinePanel exists only between GetOutline and ReleaseOutline; outlineControl is the
		/// document's outline control while it is parented into that panel. AttachOutlineControl
		/// does nothing while the panel is null.
		/// </summary>
		private Control outlineControl;
		private Label outlinePanel;

		/// <summary>
		/// textLines, codeWindow and editorUserData are cleared together and refilled together by
		/// AttachTextEditor; the first two are read from editorUserData by interface GUID. Callers
		/// go through GetTextLines and GetCodeWindow, which return null while the core editor is
		/// inactive or hidden.
		/// </summary>
		private object textLines;
		private object codeWindow;
		private IVsUserData editorUserData;

		/// <summary>
		/// docCookie, hierarchy and itemId are first set by OnRegisterDocData; RenameDocData may
		/// replace hierarchy and itemId, and ClosePane drops hierarchy.
		/// </summary>
		private uint docCookie;
		private IVsHierarchy hierarchy;
		/// <summary>
		/// Cached on the first lookup that finds the "Code" view's control; it is never reset here,
		/// so later calls keep returning the same control.
		/// </summary>
		private ITextEditor codeEditor;
		/// <summary>
		/// Frame fetched in SetSite. GetProperty returns it for the window-frame id, and ClosePane
		/// hands it to ClearWindowFrame.
		/// </summary>
		private IVsWindowFrame windowFrame;

		private VsDocumentWindow window;
		/// <summary>
		/// UI contexts reported as activated while Close has its handlers registered. ClosePane
		/// reactivates them by name once the handlers are removed.
		/// </summary>
		private ArrayList suspendedContexts;
		private IEditorController editorController;
		/// <summary>
		/// Starts as the primary view. ActivateLogicalView stores the requested GUID, and
		/// OnActiveViewChanged maps the new view's name onto it.
		/// </summary>
		private Guid logicalView = VSConstants.LOGVIEWID_Primary;
		private uint itemId = VSConstants.VSITEMID_NIL;
		/// <summary>
		/// Moniker cached by UpdateDocumentMoniker; SaveCompleted reads it before refreshing it.
		/// </summary>
		private string documentMoniker = string.Empty;
		/// <summary>
		/// True only while the active view's control is a VsCoreEditorPane; GetTextLines,
		/// GetCodeWindow and GetLineText check it.
		/// </summary>
		private bool isCoreEditorActive;
		/// <summary>
		/// Polls every 300 ms until the pane has a nonzero size, then hands focus to the main
		/// window once and stops; Dispose releases it.
		/// </summary>
		private Timer focusTimer;
		/// <summary>
		/// lastSearch holds the text and raw options of the previous fallback Find. firstSearch
		/// decides between Find and FindNext, and searchOptions keeps the mapped options for
		/// GetFindState.
		/// </summary>
		private LastSearch lastSearch = new LastSearch();
		private bool firstSearch = true;
		private FindReplaceOptions searchOptions;

		#endregion Fields


		#region Constructors

		/// <summary>
		/// controller may be null, because TryTranslateAccelerator and GetGuidEditorType check it,
		/// but window may not. The focus timer starts at once, before any handle or size exists, so
		/// its first ticks usually find a zero size and keep polling.
		/// </summary>
		public DocumentWindowPane(IEditorController controller, VsDocumentWindow window)
		{
			if (window == null)
				throw new ArgumentNullException("window");

			editorController = controller;
			this.window = window;
			
			// The activation handler is added only when GallerySettings.ShouldShowGalleryLink() holds. It is removed either in
			// Dispose or when the gallery link bar hides itself.
			if (GallerySettings.ShouldShowGalleryLink())
				ServiceManager.Windows.WindowActivated += OnWindowActivated;

			// With a 300 ms interval, a pane that first gets a size 1 s after construction has
			// focus moved on roughly the fourth tick.
			focusTimer = new Timer();
			focusTimer.Interval = 300;
			focusTimer.Tick += OnFocusTimerTick;
			focusTimer.Start();
		}

		#endregion Constructors

		#region Properties


		internal IServiceProvider ServiceProvider
		{
			get { return serviceProvider;}
		}

		/// <summary>
		/// Returns null when the core editor is inactive or when the editor object is a Control
		/// that is currently hidden. Nearly every buffer-interface member below tests the result
		/// and returns E_NOTIMPL on null, so a hidden editor makes the buffer look absent to the
		/// IDE.
		/// </summary>
		public object GetTextLines()
		{
			if (!isCoreEditorActive || (editorUserData is Control && !((Control)editorUserData).Visible))
				return null;

			return textLines;
		}
        
		/// <summary>
		/// Applies the same visibility rule as GetTextLines, but to the code window. Code-window,
		/// split, dropdown, toolbox and navigation members forward to its result.
		/// </summary>
		public object GetCodeWindow()
		{
			var control = editorUserData as Control;
			if (!isCoreEditorActive || (control != null && !control.Visible))
				return null;

			return codeWindow;
		}

		public IVsHierarchy GetHierarchy()
		{
			return hierarchy;
		}

		public uint GetItemId()
		{
			return itemId;
		}

		public uint GetDocCookie()
		{
			return docCookie;
		}

		/// <summary>
		/// Overwrites the cookie only; unlike OnRegisterDocData it does not rewrite the hierarchy's
		/// cookie property.
		/// </summary>
		public void SetDocCookie(uint cookie)
		{
			docCookie = cookie;
		}

		#endregion Properties


		#region Methods

		/// <summary>
		/// The activation handler is removed whether or not the constructor added it. The service
		/// is looked up with TryGetService, so the removal is skipped when the window service can
		/// no longer be found.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// A null service means there is nothing to unsubscribe from, and teardown goes on
				// to dispose the timer.
				var windowService = ServiceManager.TryGetService<IWindowService>();
				if (windowService != null)
					windowService.WindowActivated -= OnWindowActivated;
				
				focusTimer?.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Both CreateHandle and EndInitialize try ActivateInitialView, because it needs a created
		/// handle and a finished load; whichever of the two happens last is the call that actually
		/// acts.
		/// </summary>
		protected override void CreateHandle()
		{
			base.CreateHandle();
			ActivateInitialView();
		}

		protected override void EndInitialize()
		{
			base.EndInitialize();
			ActivateInitialView();
		}

		/// <summary>
		/// Switching to a different view detaches the current editor first. Until
		/// OnActiveViewChanged attaches the new one, buffer calls see no editor and the
		/// VsCoreEditor context is inactive.
		/// </summary>
		protected override void OnActiveViewChanging(IDocumentView view)
		{
			base.OnActiveViewChanging(view);
			if (view != null && view != ActiveView)
				AttachTextEditor(null);
		}

		/// <summary>
		/// Runs after a view switch. It attaches the new editor, maps the view name to a logical
		/// view, moves UI contexts from the old view to the new one, re-parents the outline control
		/// and resizes an enclosing native pane before calling the base.
		/// </summary>
		protected override void OnActiveViewChanged(IList<IDocumentView> views, IDocumentView oldView, IDocumentView newView)
		{
			// With no active view there is no control to inspect, so only the base handler runs.
			if (ActiveView == null)
			{
				base.OnActiveViewChanged(views, oldView, newView);
				return;
			}

			// isCoreEditorActive needs the view's control itself to be a VsCoreEditorPane.
			// FindTextEditor still searches nested controls, so an editor nested inside another
			// control is attached while GetTextLines keeps hiding it.
			isCoreEditorActive = (ActiveView.Control is VsCoreEditorPane);
			AttachTextEditor(FindTextEditor(ActiveView.Control as Control));

			// Logical view and UI contexts change only when the active view is the newView
			// argument; otherwise the editor and outline are refreshed without them.
			if (ActiveView == newView)
			{
				// Example: a view named "Text" maps to LOGVIEWID_TextView, "Code" to
				// LOGVIEWID_Code, and any other name, such as "Design", to LOGVIEWID_Primary.
				if (newView.Name == "Text")
					logicalView = VSConstants.LOGVIEWID_TextView;
				else if (newView.Name == "Code")
					logicalView = VSConstants.LOGVIEWID_Code;
				else
					logicalView = VSConstants.LOGVIEWID_Primary;

				// The old context is turned off only when it differs from the new one, so a
				// context shared by both views stays active instead of flickering off and on.
				if (oldView != null && oldView.UIContext != null && oldView.UIContext != newView.UIContext)
					ServiceManager.UIContexts.SetUIContextActive(oldView.UIContext, false);

				if (newView.UIContext != null)
					ServiceManager.UIContexts.SetUIContextActive(newView.UIContext, true);
			}
			
			// Re-parents the document's current outline control into the outline panel, if
			// GetOutline has created one.
			AttachOutlineControl();


			// Walks up from the view control's window through at most four ancestors; level 0, the
			// control itself, is skipped. Example: with ancestors H1..H4, if H2's class is
			// GenericPane, H2 is sized to H3's client area and the walk stops.
			var handle = (ActiveView.Control as Control).Handle;
			
			// The buffer holds 32 characters and GetClassName is told size - 1 = 31, so class
			// names longer than that are cut short and will not match.
			const int size = 32;
			var className = new System.Text.StringBuilder(size);
			
			for (var level = 0; level < 5 && handle != IntPtr.Zero; handle = UnsafeNativeMethods.GetParent(handle), level++)
			{
				if (level > 0)
				{
					// The class name is compared without regard to case.
					UnsafeNativeMethods.GetClassName(handle.ToInt32(), className, size - 1);
					if (String.Compare(className.ToString(), "GenericPane",	StringComparison.OrdinalIgnoreCase) == 0)
					{
						// The target size is the client area of the GenericPane's own parent, so
						// that pane fills its container.
						var paneParent = UnsafeNativeMethods.GetParent(handle);
						
						Rectangle clientRect = Rectangle.Empty;
						UnsafeNativeMethods.GetClientRect(paneParent, ref clientRect);

						const uint SWP_NOMOVE = 0x00000002;
						const uint SWP_NOACTIVATE = 0x00000010;
						const uint SWP_NOZORDER = 0x00000004;
						
						// Position is kept by SWP_NOMOVE and z-order by SWP_NOZORDER, so the
						// insert-after handle is ignored and only the width and height change;
						// SWP_NOACTIVATE keeps activation where it is.
						UnsafeNativeMethods.SetWindowPos(handle, new IntPtr(-1), 0, 0, clientRect.Width, clientRect.Height, SWP_NOACTIVATE | SWP_NOZORDER | SWP_NOMOVE);
						break;
					}
				}
			}

			base.OnActiveViewChanged(views, oldView, newView);
		}

		/// <summary>
		/// Decides whether the gallery link bar should be shown for this pane. It exits early when
		/// the settings disallow it or when the command status is not Supported; otherwise the
		/// command's Visible flag adds or removes the bar.
		/// </summary>
		private void UpdateGalleryLinkBar()
		{
			if(!GallerySettings.ShouldShowGalleryLink())
				return;

			var info = GallerySettings.GetInstance();
			// The command and category names are looked up exactly as spelled here; a changed
			// spelling would make the lookup miss.
			var command = ServiceManager.Commands.FindCommand("OpenVisualStudioGalleyLink", "Standard");
			if (((ICommandTarget)ServiceManager.Commands).UpdateCommand(command, info) != CommandStatus.Supported)
				return;

			// The bar is keyed by its type name, so the ContainsKey checks allow at most one bar
			// per pane and remove it by the same key.
			if (command.Visible)
			{
				// Docked to the bottom, the bar takes a strip below the document views.
				if (!Controls.ContainsKey(typeof(VsGalleryPanel).Name))
				{
					var galleryLinkBar =  new VsGalleryPanel(info); 
					
					galleryLinkBar.VisibleChanged += OnGalleryLinkBarVisibleChanged;
					galleryLinkBar.Dock = DockStyle.Bottom;
					galleryLinkBar.Name = typeof(VsGalleryPanel).Name;
					
					Controls.Add(galleryLinkBar);
				}
			}
			else
			{
				if (Controls.ContainsKey(typeof(VsGalleryPanel).Name))
					Controls.RemoveByKey(typeof(VsGalleryPanel).Name);
			}
		}

		/// <summary>
		/// Raised for every window activation; only activation of this pane's own window refreshes
		/// the bar.
		/// </summary>
		private void OnWindowActivated(IWindow activatedWindow)
		{
			if (window == activatedWindow)
				UpdateGalleryLinkBar();
		}

		/// <summary>
		/// When the bar hides itself it is removed, disposed and unsubscribed, and the activation
		/// handler is dropped, so later activations of this pane do not bring it back.
		/// </summary>
		private void OnGalleryLinkBarVisibleChanged(object sender, EventArgs e)
		{
			var galleryLinkBar = (VsGalleryPanel)sender;
			galleryLinkBar.VisibleChanged -= OnGalleryLinkBarVisibleChanged;
			Controls.Remove(galleryLinkBar);
			galleryLinkBar.Dispose();

			// While the service manager is unloading, the window service is not touched.
			if (!ServiceManager.IsUnloading)
				ServiceManager.Windows.WindowActivated -= OnWindowActivated;
		}

		/// <summary>
		/// Re-activates the initial view only for documents with more than one view, and only while
		/// the handle exists and IsLoading is false.
		/// </summary>
		private void ActivateInitialView()
		{
			if (!IsHandleCreated || IsLoading)
				return;

			// SetNewActiveView(null, ActiveView) replays the activation as if it came from no
			// view, so the view-change logic runs again for the initial view before OpenView shows
			// it. Single-view documents skip this.
			if (Document.Views.Count > 1 && ActiveView.Name == Document.InitialView)
			{
				SetNewActiveView(null, ActiveView);
				OpenView(ActiveView);
			}

		}

		/// <summary>
		/// Detaching first keeps the same control from being parented twice. Example: a 100x100
		/// panel gets a 98x98 outline at (1,1), so the dark panel color shows as a one-pixel
		/// border, and the anchors keep that inset on resize.
		/// </summary>
		private void AttachOutlineControl()
		{
			DetachOutlineControl();

			if (outlinePanel != null)
			{
				outlineControl = Document.OutlineControl;
				if (outlineControl != null)
				{
					outlineControl.Location = new Point(1, 1);
					outlineControl.Size = new Size(outlinePanel.Width - 2, outlinePanel.Height - 2);
					outlineControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					outlineControl.Parent = outlinePanel;
					outlineControl.BringToFront();
					outlinePanel.BackColor = SystemColors.ControlDark;
				}
			}
		}

		/// <summary>
		/// Only runs while an outline control is attached, and an outline control is attached only
		/// inside a non-null panel, so outlinePanel is set when its color is reset.
		/// </summary>
		private void DetachOutlineControl()
		{
			if (outlineControl != null)
			{
				outlineControl.Parent = null;
				outlineControl = null;
				outlinePanel.BackColor = SystemColors.Control;
			}
		}

		/// <summary>
		/// The client rectangle starts at (0,0), so Right and Bottom are the parent's client width
		/// and height. CreatePaneWindow and OnShow call it.
		/// </summary>
		public void UpdateSize()
		{
			if (parentHandle != IntPtr.Zero)
			{
				var clientRect = default(Rectangle);
				UnsafeNativeMethods.GetClientRect(parentHandle, ref clientRect);
				Width = clientRect.Right;
				Height = clientRect.Bottom;
			}
		}

		/// <summary>
		/// Depth-first search for the first control implementing IVsUserData. If that control is
		/// not an ITextEditor the branch yields null without looking at its children, and the
		/// search goes on with the next sibling.
		/// </summary>
		private ITextEditor FindTextEditor(Control control)
		{
			if (control == null)
				return null;

			// A match stops the descent here, so an editor nested inside another editor is never
			// returned.
			if (control is IVsUserData)
				return control as ITextEditor;

			for (var index = 0; index < control.Controls.Count; index++)
			{
					var editor = FindTextEditor(control.Controls[index]);
					if (editor != null)
						return editor;
			}

			return null;
		}

		/// <summary>
		/// Publishes the frame, this pane and the service provider into the editor's user data, so
		/// lookups made through the editor resolve to this pane. It then turns on the VsCoreEditor
		/// context and gives the editor native focus.
		/// </summary>
		private void AttachTextEditor(ITextEditor editor)
		{
			// Cleared before the null check so that detaching (a null editor) leaves no stale
			// buffer or code window behind.
			textLines = null;
			codeWindow = null;
			editorUserData = null;

			if (editor == null)
			{
				ServiceManager.UIContexts.SetUIContextActive("VsCoreEditor", false);
				return;
			}
			
			editorUserData = editor as IVsUserData;
			textLines = VsHelper.GetUserData(editorUserData, typeof(IVsTextLines).GUID);
			codeWindow = VsHelper.GetUserData(editorUserData, typeof(IVsCodeWindow).GUID);

			// The frame is fetched again from serviceProvider instead of the windowFrame field.
			var frame = VsServiceProvider.GetService(serviceProvider, typeof(SVsWindowFrame)) as IVsWindowFrame;
			VsHelper.SetUserData(editorUserData, typeof(IVsWindowFrame).GUID, frame);

			// Registering this pane as the editor's IVsUserData means lookups made through the
			// editor can reach IVsUserData.GetData below, which answers the IDocument key itself.
			VsHelper.SetUserData(editorUserData, typeof(IVsUserData).GUID, this);
			VsHelper.SetUserData(editorUserData, typeof(IServiceProvider).GUID, serviceProvider);
			
			ServiceManager.UIContexts.SetUIContextActive("VsCoreEditor", true);

			// Moving native focus here is what makes editorUserData count as Focused in Exec and
			// QueryStatus, which then route editor commands to it first.
			UnsafeNativeMethods.SetFocus(((IWin32Window)editor).Handle);
		}

		/// <summary>
		/// Looks up the "Code" view once and caches its control. Several members cast the result
		/// straight to VsCoreEditorPane and use its DocView or DocData ahead of the active view's
		/// editor.
		/// </summary>
		private ITextEditor GetCodeEditor()
		{
			if (codeEditor == null)
			{
				var view = Document.Views["Code"];
				if (view != null)
					codeEditor = view.Control as ITextEditor;
			}
			return codeEditor;
		}

		/// <summary>
		/// Either the active view's control is searchable itself, or it is a provider whose
		/// SearchTarget is searchable; otherwise the fallback find path has nothing to search.
		/// </summary>
		private ISearchable GetSearchable()
		{
			var view = ActiveView;
			if (view == null)
				return null;

			var searchable = view.Control as ISearchable;
			if (searchable == null)
			{
				var provider = view.Control as ITextSearchProvider;
				if (provider != null)
					searchable = provider.SearchTarget as ISearchable;
			}

			return searchable;
		}

		/// <summary>
		/// Records a window-level context when it becomes active; deactivations are ignored. Close
		/// registers this handler and ClosePane removes it.
		/// </summary>
		private void OnWindowsUIContextChanged(IUIContext context, bool active)
		{
			if (!active)
				return;

			if (suspendedContexts == null)
				suspendedContexts = new ArrayList();
			suspendedContexts.Add(context);
		}

		/// <summary>
		/// Same recording as OnWindowsUIContextChanged, for the UI-context service's activation
		/// events; both handlers feed the one list that ClosePane replays.
		/// </summary>
		private void OnUIContextActivated(IUIContext context, bool active)
		{
			if (!active)
				return;

			if (suspendedContexts == null)
				suspendedContexts = new ArrayList();
			suspendedContexts.Add(context);
		}

		/// <summary>
		/// Takes the frame from the site and passes it, with the selection tracker, to the document
		/// window. CreatePaneWindow and AttachTextEditor later rely on serviceProvider being set.
		/// </summary>
		int IVsWindowPane.SetSite(IServiceProvider site)
		{
			serviceProvider = site;
			windowFrame = VsServiceProvider.GetService(serviceProvider, typeof(SVsWindowFrame)) as IVsWindowFrame;
			window.SetWindowFrame(windowFrame);
			window.SetTrackSelection(VsServiceProvider.GetService(serviceProvider, typeof(SVsTrackSelectionEx)) as IVsTrackSelectionEx);
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Routing order: F6 handling, then the controller's accelerator translation, then the
		/// inner code window's pane, then WinForms pre-processing. S_FALSE is returned only when
		/// none of them claims the message.
		/// </summary>
		int IVsWindowPane.TranslateAccelerator(Microsoft.VisualStudio.OLE.Interop.MSG[] messages)
		{
			// F6 key-down is swallowed, and the matching key-up is replayed below as a key-down,
			// so F6 acts once, on release.
			if (messages[0].message == WM_KEYDOWN && (int)messages[0].wParam == (int)Keys.F6)
				return VSConstants.S_OK;

			// A synthetic WM_KEYDOWN built from the key-up's wParam and lParam goes through
			// ProcessKeyPreview.
			if (messages[0].message == WM_KEYUP && (int)messages[0].wParam == (int)Keys.F6)
			{
				Message keyDown;
				keyDown = default(Message);
				keyDown.HWnd = messages[0].hwnd;
				keyDown.Msg = (int)WM_KEYDOWN;
				keyDown.WParam = messages[0].wParam;
				keyDown.LParam = messages[0].lParam;
				base.ProcessKeyPreview( ref keyDown);
				return VSConstants.S_OK;
			}
			Guid command_group;
			uint command_id;
			// Once the controller maps the key to a command, the key is consumed even when the
			// group is empty or the command is not run.
			if (TryTranslateAccelerator(messages[0], out command_group, out command_id))
			{
				// An empty group means the key was claimed without any command to run.
				if (command_group != Guid.Empty)
				{
					var commandService = ServiceManager.Commands as IVsCommandService;
					var commands = new Microsoft.VisualStudio.OLE.Interop.OLECMD[1];
					commands[0].cmdf = 0;
					commands[0].cmdID = command_id;
					var result = commandService.QueryStatus(ref command_group, 1, commands, IntPtr.Zero, Document as ICommandTarget, window.ActiveView.Control as ICommandTarget);
					// Both SUPPORTED and ENABLED must be set; a supported but disabled command is
					// swallowed without running.
					if (result == VSConstants.S_OK &&
					    (commands[0].cmdf & (uint)(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED)) ==
					    (uint)(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED))
						commandService.Exec(ref command_group, command_id, 0, IntPtr.Zero, IntPtr.Zero, Document as ICommandTarget, window.ActiveView.Control as ICommandTarget);

				}
				return VSConstants.S_OK;
			}

			// A non-negative result (S_OK or another success code) from the code window ends
			// routing; failure codes fall through to WinForms.
			if (GetCodeWindow() is IVsWindowPane)
			{
				var paneResult = ((IVsWindowPane)GetCodeWindow()).TranslateAccelerator(messages);
				if (paneResult >= VSConstants.S_OK)
					return paneResult;
			}

			// Only messages addressed to a WinForms control get PreProcessMessage.
			var target = Control.FromHandle(messages[0].hwnd);
			if (target != null)
			{
				var message = Message.Create(messages[0].hwnd, (int)messages[0].message, messages[0].wParam, messages[0].lParam);
				var processed = target.PreProcessMessage(ref message);
				// The message fields are copied back because PreProcessMessage may change them,
				// and the caller sees the changed values.
				messages[0].message = ((uint)message.Msg);
				messages[0].wParam = (message.WParam);
				messages[0].lParam = (message.LParam);
				if (processed)
					return VSConstants.S_OK;
			}

			return VSConstants.S_FALSE;
		}

		/// <summary>
		/// The out values are set first, so when there is no controller the caller receives an
		/// empty group and command id 0 together with false.
		/// </summary>
		private bool TryTranslateAccelerator( Microsoft.VisualStudio.OLE.Interop.MSG message, out Guid pguidCmdGroup, out uint commandId)
		{
			pguidCmdGroup = Guid.Empty;
			commandId = 0;

			return editorController != null &&
			       editorController.TranslateAccelerator(Document.Window, message, out pguidCmdGroup, out commandId);
		}

		/// <summary>
		/// View state is not saved or restored; both calls report E_NOTIMPL.
		/// </summary>
		int IVsWindowPane.SaveViewState(Microsoft.VisualStudio.OLE.Interop.IStream pStream)
		{
			return VSConstants.E_NOTIMPL;
		}

		int IVsWindowPane.LoadViewState(Microsoft.VisualStudio.OLE.Interop.IStream pStream)
		{
			return VSConstants.E_NOTIMPL;
		}

		/// <summary>
		/// Rejects a null or empty array; otherwise reports 100 by 100.
		/// </summary>
		int IVsWindowPane.GetDefaultSize(Microsoft.VisualStudio.OLE.Interop.SIZE[] pSize)
		{
			if (pSize == null || pSize.Length < 1)
				return VSConstants.E_INVALIDARG;

			pSize[0].cx = pSize[0].cy = 100;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// The x, y, width and height arguments are ignored: the pane takes its size from the
		/// parent's client area.
		/// </summary>
		int IVsWindowPane.CreatePaneWindow(IntPtr hwndParent, int x, int y, int width, int height, out IntPtr hwnd)
		{
			parentHandle = hwndParent;
			// Reading Handle creates the window if needed, which runs the CreateHandle override
			// and so may activate the initial view.
			hwnd = Handle;
			UnsafeNativeMethods.SetParent(hwnd, hwndParent);
			UpdateSize();

			return VSConstants.S_OK;
		}

		/// <summary>
		/// Tears the pane down after the frame closes. If the document aborts in OnClose, E_FAIL is
		/// returned before anything else is released; otherwise hierarchy properties, handle,
		/// frame, handlers and recorded contexts are all cleaned up.
		/// </summary>
		public int ClosePane()
		{
			try
			{
				// OnClose may throw OperationAbortedException; the catch below then returns E_FAIL
				// with the document still registered.
				Document.OnClose();
				foreach (IDocumentView view in Document.Views)
				{
					if (view.UIContext != null)
						ServiceManager.UIContexts.SetUIContextActive(view.UIContext, false);
				}
				((VsDocumentService)ServiceManager.Documents).ReleaseDocument(Document);
			}
			catch (OperationAbortedException)
			{
				// Nothing after this point runs, so hierarchy properties, the window and the Close
				// handlers stay as they were.
				return VSConstants.E_FAIL;
			}

			// Writing null and 0 removes the document and cookie that OnRegisterDocData stored for
			// this item.
			if (hierarchy != null)
			{
				hierarchy.SetProperty(itemId, DocumentPropertyId, null);
				hierarchy.SetProperty(itemId, DocCookiePropertyId, 0u);
				hierarchy = null;
			}

			// Dispose(true) also unsubscribes the gallery handler and disposes the focus timer.
			Hide();
			Dispose(true);

			((VsWindowManager)ServiceManager.Windows).ClearWindowFrame(windowFrame, window);
			((VsWindowManager)ServiceManager.Windows).RemoveWindowChangedHandler(new UIContextChangedHandler(OnWindowsUIContextChanged));
			((UIContextServiceManager)ServiceManager.UIContexts).RemoveActivationHandler(new UIContextChangedHandler(OnUIContextActivated));
			// Contexts activated while Close had its handlers registered are reactivated by name,
			// now that those handlers are gone.
			if (suspendedContexts != null)
			{
				foreach (IUIContext context in suspendedContexts)
					ServiceManager.UIContexts.SetUIContextActive(context.Name, true);
				suspendedContexts.Clear();
				suspendedContexts = null;
			}
			// Lifts the suspension even though Close already did, so the UI-context service ends
			// up unsuspended.
			ServiceManager.UIContexts.SetUIContextChangesSuspense(false);
			return VSConstants.S_OK;
		}

		/// <summary>
		/// The requested GUID is stored even when no view switch follows. Exceptions from switching
		/// are traced and S_OK is still returned.
		/// </summary>
		public int ActivateLogicalView(ref Guid rguidLogicalView)
		{
			logicalView = rguidLogicalView;
			try
			{
				// Code, Debugging and TextView all switch to the "Code" view; any other GUID only
				// updates the stored value.
				if (rguidLogicalView == VSConstants.LOGVIEWID_Code || rguidLogicalView == VSConstants.LOGVIEWID_Debugging ||
				    rguidLogicalView == VSConstants.LOGVIEWID_TextView)
					window.ActiveView = Document.Views["Code"];
			}
			catch (Exception e)
			{
				Tracer.WriteException(e);
			}

			return VSConstants.S_OK;
		}

		/// <summary>
		/// Reports the stored GUID, which may be one ActivateLogicalView recorded without
		/// switching.
		/// </summary>
		public int GetActiveLogicalView(out Guid pguidLogicalView)
		{
			pguidLogicalView = logicalView;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Exact GUID comparison with the stored view; pfActive is 1 or 0.
		/// </summary>
		public int IsLogicalViewActive(ref Guid rguidLogicalView, out int pfActive)
		{
			pfActive = logicalView == rguidLogicalView ? 1 : 0;
			return VSConstants.S_OK;
		}

		int IVsStatusbarUser.SetInfo()
		{
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Answers an undo or redo list request by writing a SAFEARRAY of descriptions into the
		/// output VARIANT. It does nothing unless the output pointer, the units and the expected
		/// type tag are all present.
		/// </summary>
		private void FillUndoDescriptions(IEnumOleUndoUnits units, IntPtr output)
		{
			// A zero output pointer or a null enumerator leaves the output untouched.
			if (output == IntPtr.Zero || units == null)
				return;
			var variant = (VARIANT) Marshal.PtrToStructure(output, typeof(VARIANT));
			// Only a VARIANT whose vt equals 8192 is filled; any other tag returns without
			// writing.
			if (variant.vt != 8192)
				return;

			var descriptions = new List<string>();
			int fetched;
			var unit = new IOleUndoUnit[1];
			units.Reset();
			// Units are read one at a time from the start, so descriptions appear in enumeration
			// order.
			while (units.Next(1, unit, out fetched) == 0 && fetched == 1)
			{
				string description;
				unit[0].GetDescription(out description);
				descriptions.Add(description);
			}

			// data receives the array's element base from SafeArrayAccessData.
			var data = new IntPtr[1];
			var count  = descriptions.Count;
			var bounds = new SAFEARRAYBOUND {
				lLbound = 0,
				cElements = count
			};

			// The bounds structure is copied to unmanaged memory because SafeArrayCreate takes a
			// pointer to it; the memory is freed right after the array exists. Example: three
			// descriptions give lower bound 0 and 3 elements.
			var boundsPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SAFEARRAYBOUND)));
			Marshal.StructureToPtr(bounds, boundsPtr, true);

			// A one-dimensional array is created with the element type 8 passed in.
			var array = SAFEARRAY.SafeArrayCreate(8, 1, boundsPtr);
			Marshal.FreeHGlobal(boundsPtr);

			// Each element is written at base + index * elementSize; with three descriptions the
			// offsets are 0, s and 2s for element size s.
			var elementSize = SAFEARRAY.SafeArrayGetElemsize(array);
			SAFEARRAY.SafeArrayAccessData(array, data);

			// Each slot receives a new BSTR pointer made from the description.
			for (var index = 0; index < count; ++index)
				Marshal.WriteIntPtr((IntPtr)((int)data[0] + (index * elementSize)), Marshal.StringToBSTR(descriptions[index]));

			SAFEARRAY.SafeArrayUnaccessData(array);

			// The type tag is rewritten to 8200 and the array pointer stored before the VARIANT is
			// copied back to the caller's memory.
			variant.vt = 8200;
			variant.variant = (int)array;

			Marshal.StructureToPtr(variant, output, true);
		}

		/// <summary>
		/// Finds the unit that undo or redo should stop at. The position is 1-based and defaults to
		/// 1, the first unit; a VARIANT with vt 3 or 19 supplies another position.
		/// </summary>
		private IOleUndoUnit GetUndoUnitAt(IEnumOleUndoUnits units, IntPtr input)
		{
			if (units == null)
				return null;

			// Example: position 3 decrements 3 to 2 to 1 to 0 and returns the third unit. Position
			// 0, or one beyond the count, never reaches zero and yields null.
			var position  = 1;
			int fetched;
			IOleUndoUnit[] unit;
			

			// A zero input pointer keeps the default position 1.
			if (input != IntPtr.Zero)
			{
				var variant = (VARIANT) Marshal.PtrToStructure(input, typeof(VARIANT));
				if (variant.vt == 3 || variant.vt == 19)
					position = variant.variant;
			}

			unit = new IOleUndoUnit[1];

			units.Reset();
			// The enumerator is reset first, so counting always starts from the first unit.
			while (units.Next(1, unit, out fetched) == 0 && fetched == 1)
			{
				if ((--position) == 0)
					return unit[0];
			}

			return null;
		}

		/// <summary>
		/// Routing order: the focused editor for editor commands, then the local standard-set
		/// cases, then the shell command service with the document and active view as targets, then
		/// the focused editor for anything still unhandled. UNKNOWNGROUP is returned last.
		/// </summary>
		public int Exec(ref Guid commandGroup, uint commandId, uint options, IntPtr input, IntPtr output)
		{
			IOleCommandTarget editorTarget = null;

			// An editor target exists only while the editor control has focus; otherwise the
			// editor is never asked.
			if (editorUserData is Control && ((Control)editorUserData).Focused)
				editorTarget = GetCodeWindow() as IOleCommandTarget;

			// Editor commands go to the editor first; its UNKNOWNGROUP or NOTSUPPORTED lets the
			// command continue down the chain.
			if (editorTarget != null && IsEditorCommand(ref commandGroup, commandId))
			{
				var editorResult = editorTarget.Exec(ref commandGroup, commandId, options, input, output);
				if (editorResult != (int)OleConstants.OLECMDERR_E_UNKNOWNGROUP && editorResult != (int)OleConstants.OLECMDERR_E_NOTSUPPORTED)
					return editorResult;
			}

			// The standard-set cases below return S_OK themselves, except 331 when its condition
			// fails, which falls through to the command service.
			if (commandGroup == VsMenus.guidStandardCommandSet97)
			{
				switch ( (int) commandId )
				{
					// Undo. Without an IOleUndoManager the document undoes on its own; with one,
					// UndoTo receives the unit at the input's position, the first undoable unit by
					// default.
					case 43:
					case 44:
						var undoManager = Document.UndoManager as IOleUndoManager;
						if (undoManager == null)
							Document.Undo();
						else
						{
							IEnumOleUndoUnits undoUnits;
							
							undoManager.EnumUndoable(out undoUnits);
							undoManager.UndoTo(GetUndoUnitAt(undoUnits, input));
						}

						return VSConstants.S_OK;
					
					// Redo, mirroring the undo case with the redoable units.
					case 29:
					case 30:
						var redoManager = Document.UndoManager as IOleUndoManager;
						if (redoManager == null)
							Document.Redo();
						else
						{
							IEnumOleUndoUnits redoUnits;
							redoManager.EnumRedoable(out redoUnits);
							redoManager.RedoTo(GetUndoUnitAt(redoUnits, input));
						}
						return VSConstants.S_OK;
					
					// 298 and 299 fill the output VARIANT with the undo and redo descriptions;
					// without an undo manager nothing is written and S_OK is still returned.
					case 298:
						var undoListManager = Document.UndoManager as IOleUndoManager;
						if (undoListManager != null)
						{
							IEnumOleUndoUnits undoableUnits;
							undoListManager.EnumUndoable(out undoableUnits);
							FillUndoDescriptions(undoableUnits, output);
						}
						return VSConstants.S_OK;
					case 299:
						var redoListManager = Document.UndoManager as IOleUndoManager;
						if (redoListManager != null)
						{
							IEnumOleUndoUnits redoableUnits;
							redoListManager.EnumRedoable(out redoableUnits);
							FillUndoDescriptions(redoableUnits, output);
						}
						return VSConstants.S_OK;
					
					// Saves directly only when the document's item is the first child
					// (GetChild(null, 0)) of an IProject hierarchy; otherwise the command service
					// handles it.
					case 331:
						if (Document.Hierarchy is IProject && Document.Item == Document.Hierarchy.GetChild(null, 0))
						{
							Document.Save();
							return VSConstants.S_OK;
						}
						break;
					// Shows the encoding dialog and applies the chosen encoding on OK. Cancel
					// changes nothing, and any other result throws. Documents without
					// ISupportEncoding get S_OK without a dialog.
					case 959:
						var supportEncoding = Document as ISupportEncoding;
						if (supportEncoding != null)
						{
							using (var encodingDialog = new Devart.Shell.Forms.ChooseFileEncodingDialog())
							{
								encodingDialog.Encoding = supportEncoding.Encoding;
								// New documents show their Name because they have no file yet;
								// saved documents show their moniker.
								encodingDialog.Path = Document.IsNew ? Document.Name : Document.Moniker;

								// The dialog is modal and owned by the shell's dialog owner.
								var dialogResult = encodingDialog.ShowDialog(ServiceManager.Windows.DialogOwner);
								if (dialogResult == DialogResult.OK)
									supportEncoding.Encoding = encodingDialog.Encoding;
								else if (dialogResult != DialogResult.Cancel)
									throw new InvalidOperationException(string.Format("Unexprected dialog result '{0}'", dialogResult));
							}
						}
						return VSConstants.S_OK;
				}
			}

			// Both the document and the active view's control are offered to the command service
			// as targets.
			var ctr1 = Document as ICommandTarget;
			var ctr2 = window.ActiveView.Control as ICommandTarget;
			var result = ((IVsCommandService) ServiceManager.Commands).Exec(ref commandGroup, commandId, options, input, output, ctr1, ctr2);

			// Only UNKNOWNGROUP and NOTSUPPORTED count as unhandled; any other code, including
			// failures, is returned as is.
			if (result != (int)OleConstants.OLECMDERR_E_UNKNOWNGROUP && result != (int)OleConstants.OLECMDERR_E_NOTSUPPORTED)
				return result;

			// The focused editor gets a last chance at commands that are not in the editor-first
			// list.
			if (editorTarget != null)
			{
				result = editorTarget.Exec(ref commandGroup, commandId, options, input, output);
				if (result != (int)OleConstants.OLECMDERR_E_UNKNOWNGROUP && result != (int)OleConstants.OLECMDERR_E_NOTSUPPORTED)
					return result;
			}

			return (int)OleConstants.OLECMDERR_E_UNKNOWNGROUP;
		}

		/// <summary>
		/// Uses the same routing as Exec. Queries for more than one command at once are refused
		/// with E_FAIL.
		/// </summary>
		public int QueryStatus(ref Guid commandGroup, uint commandCount, Microsoft.VisualStudio.OLE.Interop.OLECMD[] commands, IntPtr text)
		{
			// Only single-command queries are answered, so commands[0] is the only entry read or
			// written.
			if (commandCount != 1)
				return VSConstants.E_FAIL;

			var commandId = commands[0].cmdID;

			// Focus decides the editor target exactly as in Exec, so status and execution follow
			// the same route.
			IOleCommandTarget editorTarget = null;
			if (editorUserData is Control && ((Control) editorUserData).Focused)
				editorTarget = GetCodeWindow() as IOleCommandTarget;

			if (editorTarget != null && IsEditorCommand(ref commandGroup, commands[0].cmdID))
			{
				int editorResult = editorTarget.QueryStatus(ref commandGroup, commandCount, commands, text);
				if (editorResult != (int)OleConstants.OLECMDERR_E_UNKNOWNGROUP &&
				    editorResult != (int)OleConstants.OLECMDERR_E_NOTSUPPORTED)
					return editorResult;
			}

			if (commandGroup == Microsoft.VisualStudio.Shell.VsMenus.guidStandardCommandSet97)
			{
				switch ((int) commandId)
				{
					// Redo is always supported; it is enabled when the document can redo without a
					// manager, or when the manager has a last redo description. Undo below follows
					// the same rule.
					case 29:
					case 30:
						commands[0].cmdf = (uint) OLECMDF.OLECMDF_SUPPORTED;
						var redoManager  = Document.UndoManager as IOleUndoManager;
						string redoDescription;
						if ((redoManager == null && Document.CanRedo) ||
						    (redoManager != null && redoManager.GetLastRedoDescription(out redoDescription) == VSConstants.S_OK))
							commands[0].cmdf |= (uint) OLECMDF.OLECMDF_ENABLED;
						return VSConstants.S_OK;
					case 43:
					case 44:
						commands[0].cmdf = (uint) OLECMDF.OLECMDF_SUPPORTED;
						var undoManager = Document.UndoManager as IOleUndoManager;
						string undoDescription;
						if ((undoManager == null && Document.CanUndo) ||
						    (undoManager != null && undoManager.GetLastUndoDescription(out undoDescription) == VSConstants.S_OK))
							commands[0].cmdf |= (uint) OLECMDF.OLECMDF_ENABLED;
						return VSConstants.S_OK;
					// Documents without the persistence interface get 226 reported as supported
					// but not enabled; otherwise the query falls through.
					case 226:
						if (!(Document is Devart.Shell.IPersistFileFormat))
						{
							commands[0].cmdf = (uint) OLECMDF.OLECMDF_SUPPORTED;
							return VSConstants.S_OK;
						}
						break;
				}
			}

			// The command service is asked with the same two targets that Exec passes.
			var ctr1 = Document as ICommandTarget;
			var ctr2 = window.ActiveView.Control as ICommandTarget;
			var result = ((IVsCommandService) ServiceManager.Commands).QueryStatus(ref commandGroup, commandCount, commands, text, ctr1, ctr2);

			if (result != (int)OleConstants.OLECMDERR_E_UNKNOWNGROUP &&
			    result != (int)OleConstants.OLECMDERR_E_NOTSUPPORTED)
				return result;

			// Reached only when the service did not handle the query and an editor has focus.
			if (editorTarget != null)
			{
				// For 959 the flags are replaced rather than ORed: enabled and supported when the
				// document supports encoding, otherwise only invisible.
				if (commandGroup == Microsoft.VisualStudio.Shell.VsMenus.guidStandardCommandSet97 && commands[0].cmdID == 959)
				{
					commands[0].cmdf = (uint) (OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED);
					if (!(Document is ISupportEncoding))
						commands[0].cmdf = (uint) OLECMDF.OLECMDF_INVISIBLE;
					return VSConstants.S_OK;
				}

				result = editorTarget.QueryStatus(ref commandGroup, commandCount, commands, text);
				if (result != (int)OleConstants.OLECMDERR_E_UNKNOWNGROUP &&
				    result != (int)OleConstants.OLECMDERR_E_NOTSUPPORTED)
					return result;
			}

			return (int)OleConstants.OLECMDERR_E_UNKNOWNGROUP;
		}

		/// <summary>
		/// Fixed id lists for two standard command groups; these commands go to a focused core
		/// editor before anything else. The list includes the undo and redo ids, so a focused
		/// editor's own undo stack answers first.
		/// </summary>
		private bool IsEditorCommand(ref Guid e, uint i)
		{
			
			if (e == VsMenus.guidStandardCommandSet97)
			{
				if (i == 16 || i == 15 || i == 26 || i == 43 || i == 44 || i == 298 || i == 29 || i == 30 || i == 299)
					return true;
			}
			
			if (e == VsMenus.guidStandardCommandSet2K)
			{
				if (i == 58 || i == 59 || i == 60)
					return true;
			}
			
			return false;
		}

		/// <summary>
		/// Reports clean until the handle exists and IsLoading is false, so the IDE cannot prompt to
		/// save a document that is not set up.
		/// </summary>
		public int IsDocDataDirty(out int pfDirty)
		{
			// The Modified flag of the document decides the answer once the pane is ready.
			if (!IsHandleCreated || IsLoading)
				pfDirty = 0;
			else
				pfDirty = Document.Modified ? 1 : 0;

			return VSConstants.S_OK;
		}

		/// <summary>
		/// Silent saves are not supported. Save As maps to Save plus Prompt and every other mode to
		/// no options; a false result from the document service is reported as a cancelled save.
		/// </summary>
		public int SaveDocData(VSSAVEFLAGS grfSave, out string pbstrMkDocumentNew, out int pfSaveCanceled)
		{
			pbstrMkDocumentNew = null;
			pfSaveCanceled = 0;

			// Returning E_NOTIMPL here leaves pfSaveCanceled at 0 and the moniker null.
			if (grfSave == VSSAVEFLAGS.VSSAVE_SilentSave)
				return VSConstants.E_NOTIMPL;

			// The document service performs the save and any prompt; the pane only maps the flags.
			var saved = ((VsDocumentService)ServiceManager.Documents).SaveDocumentData(Document,
			                                     grfSave == VSSAVEFLAGS.VSSAVE_SaveAs ? SaveOptions.Save | SaveOptions.Prompt : SaveOptions.None,
			                                     null, false);
			pfSaveCanceled = saved ? 0 : 1;
			// The moniker is read after saving, so a Save As reports the new name.
			pbstrMkDocumentNew = Document.Moniker;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Loading needs no work here and always succeeds; IPersistFileFormat.Load below relies on
		/// this.
		/// </summary>
		public int LoadDocData(string pszMkDocument)
		{
			return VSConstants.S_OK;
		}

		public int SetUntitledDocPath(string pszDocDataPath)
		{
			Document.Name = pszDocDataPath;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Without a controller the editor type is reported as Guid.Empty with S_OK.
		/// </summary>
		public int GetGuidEditorType(out Guid pClassID)
		{
			pClassID = editorController == null ? Guid.Empty : editorController.GetEditorTypeGuid(window);
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Suspends UI-context changes while registering the two recording handlers, schedules
		/// base.Dispose through SyncInvoke so disposal runs after this call returns, then lifts the
		/// suspension. ClosePane removes the handlers and replays what they recorded.
		/// </summary>
		public int Close()
		{
			ServiceManager.UIContexts.SetUIContextChangesSuspense(true);
			((VsWindowManager)ServiceManager.Windows).AddWindowChangedHandler(new UIContextChangedHandler(OnWindowsUIContextChanged));
			((UIContextServiceManager)ServiceManager.UIContexts).AddActivationHandler(new UIContextChangedHandler(OnUIContextActivated));
			// base.Dispose is queued rather than called, so the pane is still usable while the
			// rest of the close sequence runs.
			ServiceManager.SyncInvoke.BeginInvoke(new MethodInvoker(base.Dispose), null);
			ServiceManager.UIContexts.SetUIContextChangesSuspense(false);
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Reports the data as not reloadable; ReloadDocData below accepts any request without
		/// acting.
		/// </summary>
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
		/// Moves the document to a new hierarchy, item or save name. When the hierarchy or item
		/// changes, the old item's document property is cleared first and both properties are
		/// rewritten on the new item.
		/// </summary>
		public int RenameDocData(uint grfAttribs, IVsHierarchy pHierNew, uint itemidNew, string pszMkDocumentNew)
		{
			// flag is true when bit 1 (new hierarchy) or bit 2 (new item id) is set. Example:
			// grfAttribs = 2 clears the document on the old item, takes the new item id and writes
			// the document and cookie there.
			var flag = (grfAttribs & 3) != 0;

			if (flag && hierarchy != null)
				hierarchy.SetProperty(itemId, DocumentPropertyId, null);

			// The hierarchy is replaced before any property is written, so the properties land on
			// the new hierarchy.
			if ((grfAttribs & 1) != 0)
				hierarchy = pHierNew;

			if ((grfAttribs & 2) != 0)
				itemId = itemidNew;

			// The window is re-initialised with the new hierarchy and item so that it matches the
			// moved document.
			if (flag && hierarchy != null)
			{
				hierarchy.SetProperty(itemId, DocumentPropertyId, Document);
				hierarchy.SetProperty(itemId, DocCookiePropertyId, docCookie);
				window.InitHierarchy( hierarchy as IVsUIHierarchy, itemId);
			}
			// Bit 4 writes the new moniker as the save name and clears the window's transferring
			// flag.
			if ((grfAttribs & 4) != 0)
			{
				hierarchy.SetProperty(itemId, (int) __VSHPROPID.VSHPROPID_SaveName, pszMkDocumentNew);
				window.isTransferring = false;
			}

			return VSConstants.S_OK;
		}

		/// <summary>
		/// Stores the cookie, hierarchy and item, then publishes the document and cookie as
		/// properties on that item. The moniker cache is refreshed only when the pane is already
		/// ready.
		/// </summary>
		public int OnRegisterDocData(uint docCookie, IVsHierarchy pHierNew, uint itemidNew)
		{
			this.docCookie = docCookie;
			hierarchy = pHierNew;
			itemId = itemidNew;
			// window.Document is written here, while RenameDocData writes Document.
			hierarchy.SetProperty(itemId, DocumentPropertyId, window.Document);
			hierarchy.SetProperty(itemId, DocCookiePropertyId, this.docCookie);
			// The return value is ignored; only the cached field matters.
			UpdateDocumentMoniker();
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
		/// The moniker is cached so that SaveCompleted can report the old name after a rename. It
		/// is left unchanged until the handle exists and IsLoading is false.
		/// </summary>
		private string UpdateDocumentMoniker()
		{
			if (!IsHandleCreated || IsLoading)
				return string.Empty;

			documentMoniker = Document.Moniker;
			return documentMoniker;
		}

		/// <summary>
		/// Only documents implementing Devart.Shell.IPersistFileFormat report a class id, which is
		/// the editor type GUID; others get an empty GUID and E_NOTIMPL.
		/// </summary>
		public int GetClassID(out Guid pClassID)
		{
			if (Document is Devart.Shell.IPersistFileFormat)
			{
				GetGuidEditorType(out pClassID);
				return VSConstants.S_OK;
			}

			pClassID = Guid.Empty;
			return VSConstants.E_NOTIMPL;
		}

		/// <summary>
		/// Like GetClassID, IsDirty and InitNew answer only for documents that implement the
		/// persistence interface; others get E_NOTIMPL.
		/// </summary>
		int IPersistFileFormat.IsDirty(out int pfDirty)
		{
			if (Document is Devart.Shell.IPersistFileFormat)
			{
				pfDirty = Document.Modified ? 1 : 0;
				return VSConstants.S_OK;
			}

			pfDirty = 0;
			return VSConstants.E_NOTIMPL;
		}

		int IPersistFileFormat.InitNew(uint nFormatIndex)
		{
			if (Document is Devart.Shell.IPersistFileFormat)
				return VSConstants.S_OK;

			return VSConstants.E_NOTIMPL;
		}

		/// <summary>
		/// Loading goes through LoadDocData, which does nothing, so the file name is unused and the
		/// only effect is marking the document read-only when fReadOnly is nonzero.
		/// </summary>
		int IPersistFileFormat.Load(string pszFilename, uint grfMode, int fReadOnly)
		{
			if (Document is Devart.Shell.IPersistFileFormat)
			{
				((IVsPersistDocData) this).LoadDocData(pszFilename);
				if (fReadOnly != 0)
					Document.ReadOnly = true;
				return VSConstants.S_OK;
			}
			return VSConstants.E_NOTIMPL;
		}

		/// <summary>
		/// Saves to a chosen format and path through the document service. The format list must be
		/// non-empty and nFormatIndex inside it, fReadOnly must be nonzero, and the file name must
		/// not be empty.
		/// </summary>
		int IPersistFileFormat.Save(string pszFilename, int fReadOnly, uint nFormatIndex)
		{
			var persistFile = Document as Devart.Shell.IPersistFileFormat;
			if (persistFile == null)
				return VSConstants.E_NOTIMPL;

			// Failures while listing formats are traced and leave the list empty, which becomes
			// E_NOTIMPL below.
			var arrayList = new ArrayList();
			var formatIndex = 0;

			try
			{
				persistFile.GetFormatList(arrayList, ref formatIndex);
			}
			catch (Exception e)
			{
				Tracer.WriteException(e);
			}

			// An empty list means the document offers no formats to save in.
			if (arrayList.Count == 0)
				return VSConstants.E_NOTIMPL;

			// Example: with two formats, index 0 or 1 proceeds and index 2 is rejected.
			if (nFormatIndex >= arrayList.Count)
				return VSConstants.E_INVALIDARG;

			// A call with fReadOnly equal to 0 is rejected before any path work.
			if (fReadOnly == 0)
				return VSConstants.E_INVALIDARG;

			// A null name falls back to the document's current file; an empty name is rejected.
			if (pszFilename == null)
				pszFilename = persistFile.FileName;
			if (pszFilename == string.Empty)
				return VSConstants.E_INVALIDARG;

			// A bare file name takes its directory from the current file. Example: "b.sql" with
			// current file "C:\w\a.sql" becomes "C:\w\b.sql"; "D:\x\b.sql" is kept as given.
			var str1 = Path.GetFileName(pszFilename);
			var str2 = Path.GetDirectoryName(pszFilename);
			var str3 = string.Empty;

			// GetDirectoryName gives "" for a name without a directory, which triggers the
			// fallback to the current file's directory.
			if (str2 == string.Empty)
				str2 = Path.GetDirectoryName(persistFile.FileName);
			if (str2 != string.Empty)
				str3 = str2;

			str3 = Path.Combine(str3, str1);

			return !((VsDocumentService)ServiceManager.Documents).SaveDocumentWithFormat(Document, persistFile, str3, (int) nFormatIndex) ? VSConstants.E_FAIL : VSConstants.S_OK;
		}

		/// <summary>
		/// Marks the document clean, then has every open text editor refresh its save status.
		/// Afterwards it reports the save with the moniker from before the save and notifies the
		/// window.
		/// </summary>
		int IPersistFileFormat.SaveCompleted(string pszFilename)
		{
			((Devart.Shell.Common.Document.Document) Document).SetModified(false);

			// A unique temporary path is built in the temp folder from a new GUID.
			var tempFileName = Path.Combine(FileUtils.GetTempFolderPath(true), Guid.NewGuid().ToString());

			try
			{
				// The empty file exists during each UpdateSaveStatus call that is given its path,
				// and is deleted in the finally block; failures anywhere in the loop are
				// swallowed.
				File.Create(tempFileName).Close();
				foreach (IDocumentView view in OpenedViews.Keys)
				{
					var editor = FindTextEditor(view.Control as Control);

					if (editor != null)
					{
						var obj = VsHelper.GetUserData(editor, typeof(IVsTextLines).GUID);
						// The private _textDocument field is read by reflection from the
						// IVsTextLines object stored in the editor's user data.
						var fieldInfo = obj.GetType().GetField("_textDocument", BindingFlags.Instance | BindingFlags.NonPublic);
						// A private field declared on a base class is not found through the
						// derived type, so the base type is searched second.
						if (fieldInfo == null)
							fieldInfo = obj.GetType().BaseType.GetField("_textDocument", BindingFlags.Instance | BindingFlags.NonPublic);
						if (fieldInfo != null)
						{
							var textDocument = fieldInfo.GetValue(obj);
							if (textDocument != null)
							{

								// UpdateSaveStatus is non-public and is invoked with the temporary
								// path and false; if it cannot be found that editor is skipped.
								var methodInfo = textDocument.GetType().GetMethod("UpdateSaveStatus", BindingFlags.Instance | BindingFlags.NonPublic);
								if (methodInfo != null)
								methodInfo.Invoke(textDocument, new object[]{ tempFileName, false});
							}
						}
					}
				}
			}
			catch
			{
			}
			finally
			{
				// Deleting the temporary file is attempted even when the loop failed, and a failed
				// delete is ignored.
				try
				{
					File.Delete(tempFileName);
				}
				catch
				{
				}
			}

			// The cached moniker is read before UpdateDocumentMoniker overwrites it. If the pane
			// is still loading the cache stays unchanged, and the old and new names are the same.
			var str = documentMoniker;
			UpdateDocumentMoniker();
			((AbstractDocumentService)ServiceManager.Documents).OnDocumentSaved(Document, str);
			// The window is notified after the saved event so that it shows the clean state.
			window.OnDocumentStateChanged();
			return VSConstants.S_OK;
		}

		/// <summary>
		/// The format list is fetched only for its current index. NotImplementedException maps to
		/// E_NOTIMPL, any other exception is reported and yields E_FAIL, and new documents report
		/// their Name instead of a file.
		/// </summary>
		int IPersistFileFormat.GetCurFile(out string ppszFilename, out uint pnFormatIndex)
		{
			ppszFilename = string.Empty;
			pnFormatIndex = 0U;
			var persistFile = Document as Devart.Shell.IPersistFileFormat;
			if (persistFile == null)
				return VSConstants.E_NOTIMPL;
			var formatIndex = 0;
			var arrayList = new ArrayList();
			try
			{
				// formatIndex comes back as the document's current format and is returned as
				// pnFormatIndex.
				persistFile.GetFormatList(arrayList, ref formatIndex);
			}
			catch (NotImplementedException)
			{
				return VSConstants.E_NOTIMPL;
			}
			catch (Exception e)
			{
				ServiceManager.HandleException(persistFile, e);
				return VSConstants.E_FAIL;
			}

			// A new document has no file yet, so its display name is reported instead.
			if (Document.IsNew)
				ppszFilename = Document.Name;
			else
				ppszFilename = persistFile.FileName;

			pnFormatIndex = (uint) formatIndex;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Joins the document's formats into one newline-separated string. Exceptions from the
		/// document's GetFormatList are not caught here, unlike in Save and GetCurFile.
		/// </summary>
		int IPersistFileFormat.GetFormatList(out string ppszFormatList)
		{
			ppszFormatList = string.Empty;

			if (Document is Devart.Shell.IPersistFileFormat)
			{
				var formatIndex = 0;
				var arrayList = new ArrayList();
				((Devart.Shell.IPersistFileFormat) Document).GetFormatList(arrayList, ref formatIndex);

				foreach (object format in arrayList)
				{
					// Entries are split on '|' and kept only with an even number of parts, each
					// part followed by "\n". Example: "SQL files|*.sql" adds "SQL files\n*.sql\n",
					// while "a|b|c" is skipped.
					var parts = ((string) format).Split(new char[]{'|'});
					if ((parts.Length % 2) == 0)
					{
						foreach (var text in parts)
							ppszFormatList = ppszFormatList + text + "\n";
					}
				}

				return VSConstants.S_OK;
			}
			return VSConstants.E_NOTIMPL;
		}

		/// <summary>
		/// Builds the outline panel on first use and returns its handle with this pane as command
		/// target. The document's outline control is then attached on top of a placeholder label.
		/// </summary>
		public int GetOutline(out IntPtr phwndOutline, out IOleCommandTarget ppCmdTgt)
		{
			if (outlinePanel == null)
			{
				outlinePanel = new Label{Dock = DockStyle.Fill};
				outlinePanel.CreateControl();
				outlinePanel.Visible = true;
				outlinePanel.Size = new Size(100, 100);

				// The placeholder stays under any attached outline control, which
				// AttachOutlineControl brings to the front, so the text shows only when the
				// document has no outline.
				var emptyLabel = new Label {
					Visible = true,
					Text = VsShellSR.EmptyViewOutline,
					TextAlign = ContentAlignment.TopCenter,
					Location = new Point(28, 26),
					Size = new Size(44, 100),
					Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
					Parent = outlinePanel
				};
			}

			if (outlinePanel == null)
			{
				phwndOutline = IntPtr.Zero;
				ppCmdTgt = null;
				return VSConstants.E_NOTIMPL;
			}

			// Reading Handle creates the panel's window if needed.
			phwndOutline = outlinePanel.Handle;
			ppCmdTgt = this;

			// Attaching on each call re-parents the document's current outline control into the
			// panel.
			AttachOutlineControl();
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Fills the caption with the document name yet returns E_NOTIMPL.
		/// </summary>
		public int GetOutlineCaption(VSOUTLINECAPTION nType, out string bstrCaption)
		{
			bstrCaption = Document.Name;
			return VSConstants.E_NOTIMPL;
		}

		/// <summary>
		/// The document's outline control is detached before the panel is disposed, so it is not
		/// disposed along with the panel's children.
		/// </summary>
		public int ReleaseOutline(IntPtr phwndOutline, IOleCommandTarget pCmdTgt)
		{
			// DetachOutlineControl also resets the panel color; the panel itself is then disposed
			// and set to null.
			DetachOutlineControl();
			if (outlinePanel != null)
			{
				outlinePanel.Dispose();
				outlinePanel = null;
			}
			return VSConstants.S_OK;
		}

		public int OnOutlineStateChange(uint dwNewState, uint dwOldState)
		{
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Both commit-gesture calls forward to the text buffer and do nothing when no editor is
		/// attached or visible.
		/// </summary>
		void IVsCommitGestureSink.FlushCommitEventIfCurrentClusterIsOutermost()
		{
			if (!(GetTextLines() is IVsCommitGestureSink))
				return;
			((IVsCommitGestureSink)GetTextLines()).FlushCommitEventIfCurrentClusterIsOutermost();
		}

		void IVsCommitGestureSink.OnCommitGesture(uint dwGestureType)
		{
			if (!(GetTextLines() is IVsCommitGestureSink))
				return;
			((IVsCommitGestureSink)GetTextLines()).OnCommitGesture(dwGestureType);
		}

		/// <summary>
		/// File-change control is forwarded to the text buffer; without one E_NOTIMPL is returned.
		/// </summary>
		int IVsDocDataFileChangeControl.IgnoreFileChanges(int fIgnore)
		{
			if (!(GetTextLines() is IVsDocDataFileChangeControl))
				return VSConstants.E_NOTIMPL;
			return ((IVsDocDataFileChangeControl) GetTextLines()).IgnoreFileChanges(fIgnore);
		}

		int IVsTextReplaceEvents.OnReplace(ChangeInput[] pcInput)
		{
			if (!(GetTextLines() is IVsTextReplaceEvents))
				return VSConstants.E_NOTIMPL;
			return ((IVsTextReplaceEvents) GetTextLines()).OnReplace(pcInput);
		}

		/// <summary>
		/// Answers the IDocument key with the document itself. Other keys go first to the attached
		/// editor's user data, then to the text buffer; only an S_OK from the editor ends the
		/// search early.
		/// </summary>
		int IVsUserData.GetData(ref Guid riKey, out object pvData)
		{
			if (riKey ==  typeof(Devart.Shell.IDocument).GUID)
			{
				pvData = Document;
				return VSConstants.S_OK;
			}

			// Any result other than S_OK from the editor falls through to the buffer.
			if (editorUserData != null)
			{
				int num2 = editorUserData.GetData(ref riKey, out pvData);
				if (num2 == VSConstants.S_OK)
					return VSConstants.S_OK;
			}

			// With no visible buffer, pvData is null and E_NOTIMPL is returned.
			if (!(GetTextLines() is IVsUserData))
			{
				pvData = null;
				return VSConstants.E_NOTIMPL;
			}
			return ((IVsUserData) GetTextLines()).GetData(ref riKey, out pvData);
		}

		/// <summary>
		/// Writes go only to the text buffer, never to the editor's user data.
		/// </summary>
		int IVsUserData.SetData(ref Guid riKey, object vtData)
		{
			if (!(GetTextLines() is IVsUserData))
				return VSConstants.E_NOTIMPL;
			return ((IVsUserData) GetTextLines()).SetData(ref riKey, vtData);
		}

		/// <summary>
		/// Fires every 300 ms until the pane has both a width and a height, then stops itself and
		/// moves native focus to the shell's main window.
		/// </summary>
		private void OnFocusTimerTick(object sender, EventArgs e)
		{
			if (Width != 0 && Height != 0)
			{
				focusTimer.Enabled = false;
				UnsafeNativeMethods.SetFocus(ServiceManager.MainWindow.Handle);
			}
		}

		/// <summary>
		/// Backup calls forward to the text buffer; without one, BackupFile returns E_NOTIMPL and
		/// IsBackupFileObsolete also reports not obsolete.
		/// </summary>
		int IVsFileBackup.BackupFile(string pszFile)
		{
			var IVsFileBackup = GetTextLines() as IVsFileBackup;
			if (IVsFileBackup == null)
				return VSConstants.E_NOTIMPL;

			return IVsFileBackup.BackupFile(pszFile);
		}

		int IVsFileBackup.IsBackupFileObsolete(out int pfObsolete)
		{
			var fileBackup = GetTextLines() as IVsFileBackup;
			if (fileBackup == null)
			{
				pfObsolete = 0;
				return VSConstants.E_NOTIMPL;
			}

			return fileBackup.IsBackupFileObsolete(out pfObsolete);
		}

		/// <summary>
		/// The three split-root members forward to the code window and null or zero their out
		/// values when it is missing.
		/// </summary>
		int IVsSplitRoot.GetPane(PANETYPE nType, out IVsSplitPane ppRetPane)
		{
			var splitRoot = GetCodeWindow() as IVsSplitRoot;
			if (splitRoot == null)
			{
				ppRetPane = null;
				return VSConstants.E_NOTIMPL;
			}

			return splitRoot.GetPane(nType, out ppRetPane);
		}

		int IVsSplitRoot.GetRootSplitter(out IVsSplitter ppRetPane)
		{
			var splitRoot = GetCodeWindow() as IVsSplitRoot;
			if (splitRoot == null)
			{
				ppRetPane = null;
				return VSConstants.E_NOTIMPL;
			}

			return splitRoot.GetRootSplitter(out ppRetPane);
		}

		int IVsSplitRoot.GetWindowHandle(out IntPtr phwnd)
		{
			var splitRoot = GetCodeWindow() as IVsSplitRoot;
			if (splitRoot == null)
			{
				phwnd = IntPtr.Zero;
				return VSConstants.E_NOTIMPL;
			}

			return splitRoot.GetWindowHandle(out phwnd);
		}

		/// <summary>
		/// The last-change time comes from the text buffer; without one E_NOTIMPL is returned and
		/// pft is left untouched.
		/// </summary>
		int IVsLastChangeTimeProvider.GetLastChangeTime(Microsoft.VisualStudio.OLE.Interop.FILETIME[] pft)
		{
			var changeTimeProvider = GetTextLines() as IVsLastChangeTimeProvider;
			if (changeTimeProvider == null)
				return VSConstants.E_NOTIMPL;

			return changeTimeProvider.GetLastChangeTime(pft);
		}

		/// <summary>
		/// Dropdown bar management forwards to the code window, so a bar can only be added, read or
		/// removed while the core editor is active and visible.
		/// </summary>
		int IVsDropdownBarManager.AddDropdownBar(int wGroupCount, IVsDropdownBarClient pDropdownBarClient)
		{
			var dropdownBarManager = GetCodeWindow() as IVsDropdownBarManager;
			if (dropdownBarManager == null)
				return VSConstants.E_NOTIMPL;

			return dropdownBarManager.AddDropdownBar(wGroupCount, pDropdownBarClient);
		}

		int IVsDropdownBarManager.GetDropdownBar(out IVsDropdownBar ppDropdownBar)
		{
			var dropdownBarManager = GetCodeWindow() as IVsDropdownBarManager;
			if (dropdownBarManager == null)
			{
				ppDropdownBar = null;
				return VSConstants.E_NOTIMPL;
			}

			return dropdownBarManager.GetDropdownBar(out ppDropdownBar);
		}

		int IVsDropdownBarManager.RemoveDropdownBar()
		{
			var dropdownBarManager = GetCodeWindow() as IVsDropdownBarManager;
			if (dropdownBarManager == null)
				return VSConstants.E_NOTIMPL;

			return dropdownBarManager.RemoveDropdownBar();
		}

		/// <summary>
		/// Toolbox queries and drops forward to the code window; without one both return E_NOTIMPL.
		/// </summary>
		int IVsToolboxUser.IsSupported(Microsoft.VisualStudio.OLE.Interop.IDataObject pDO)
		{
			var toolboxUser = GetCodeWindow() as IVsToolboxUser;
			if (toolboxUser == null)
				return VSConstants.E_NOTIMPL;

			return toolboxUser.IsSupported(pDO);
		}

		int IVsToolboxUser.ItemPicked(Microsoft.VisualStudio.OLE.Interop.IDataObject pDO)
		{
			var toolboxUser = GetCodeWindow() as IVsToolboxUser;
			if (toolboxUser == null)
				return VSConstants.E_NOTIMPL;

			return toolboxUser.ItemPicked(pDO);
		}

		/// <summary>
		/// Dock, move and size notifications need no work and return S_OK.
		/// </summary>
		int IVsWindowFrameNotify.OnDockableChange(int fDockable)
		{
			return VSConstants.S_OK;
		}

		int IVsWindowFrameNotify.OnMove()
		{
			return VSConstants.S_OK;
		}

		/// <summary>
		/// The four hidden, tab-deactivated and closed states deactivate the pane's UI contexts;
		/// any other show state activates them. The pane is resized to its parent in both cases.
		/// </summary>
		int IVsWindowFrameNotify.OnShow(int fShow)
		{
			// Example: FRAMESHOW_TabDeactivated turns VsDocument off, while any other value
			// outside these four turns it on.
			if (fShow != ((int)__FRAMESHOW.FRAMESHOW_Hidden) && fShow != ((int)__FRAMESHOW.FRAMESHOW_WinHidden) &&
                fShow != ((int)__FRAMESHOW.FRAMESHOW_TabDeactivated) && fShow != ((int)__FRAMESHOW.FRAMESHOW_WinClosed))
			{
				// VsCoreEditor changes only when a visible code window exists; VsDocument changes
				// always, and the active view's own context changes when it has one.
				if (GetCodeWindow() != null)
					ServiceManager.UIContexts.SetUIContextActive("VsCoreEditor", true);
				ServiceManager.UIContexts.SetUIContextActive("VsDocument", true);
				if ((ActiveView != null) && (ActiveView.UIContext != null))
					ServiceManager.UIContexts.SetUIContextActive(ActiveView.UIContext, true);
			}
			else
			{
				if (GetCodeWindow() != null)
					ServiceManager.UIContexts.SetUIContextActive("VsCoreEditor", false);
				ServiceManager.UIContexts.SetUIContextActive("VsDocument", false);
				if ((ActiveView != null) && (ActiveView.UIContext != null))
					ServiceManager.UIContexts.SetUIContextActive(ActiveView.UIContext, false);
			}
			
			// Resizing on every show keeps the pane matched to its parent's client area.
			UpdateSize();
			return VSConstants.S_OK;
		}

		int IVsWindowFrameNotify.OnSize()
		{
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Decides whether the frame may close and how unsaved changes are handled. The inner code
		/// window is told first, then the document service may veto, and otherwise the document
		/// adjusts the save options, which are mapped back onto the frame flag.
		/// </summary>
		int IVsWindowFrameNotify2.OnClose(ref uint pgrfSaveOptions)
		{
			// The code window's OnClose may change pgrfSaveOptions before the flag is read below.
			var IVsWindowFrameNotify2 = GetCodeWindow() as IVsWindowFrameNotify2;
			if (IVsWindowFrameNotify2 != null)
				IVsWindowFrameNotify2.OnClose(ref pgrfSaveOptions);

			var flag = false;
			try
			{
				// A true result from OnDocumentClosing cancels the close and skips the save
				// mapping.
				flag = ((VsDocumentService)ServiceManager.Documents).OnDocumentClosing(Document);
				if (!flag && Document != null)
				{
					// Example: FrameCloseSaveIfDirty becomes SaveOptions.Save; any flag not listed
					// leaves SaveOptions.None.
					var options = SaveOptions.None;
					var frameClose = pgrfSaveOptions;
					if (frameClose == FrameCloseSaveIfDirty)
						options = SaveOptions.Save;
					else if (frameClose == FrameClosePromptSave)
						options = SaveOptions.Prompt;
					else if (frameClose == FrameCloseNoSave)
						options = SaveOptions.None;

					// The document may change options here.
					Document.OnClosing(ref options);
					// Example: if the document returns Save, the frame receives
					// FrameCloseSaveIfDirty; with neither save bit set it receives
					// FrameCloseNoSave.
					options &= SaveOptions.Save | SaveOptions.Prompt; // the save-mode bits

					if (options == SaveOptions.Prompt)
						pgrfSaveOptions = FrameClosePromptSave;
					else if (options == SaveOptions.Save)
						pgrfSaveOptions = FrameCloseSaveIfDirty;
					else
						pgrfSaveOptions = FrameCloseNoSave;
				}
			}
			catch (OperationAbortedException)
			{
				// An abort from the document is treated like a veto, so the frame stays open.
				flag = true;
			}
			catch (Exception e)
			{
				// Any other exception is reported and the close continues with S_OK.
				ServiceManager.HandleException(Document, e);
			}

			// OLE_E_PROMPTSAVECANCELLED keeps the frame open; S_OK lets it close with the flags
			// written above.
			return flag ? VSConstants.OLE_E_PROMPTSAVECANCELLED : VSConstants.S_OK;
		}

		/// <summary>
		/// Forwards the cluster-closing notice to the text buffer, and does nothing without one.
		/// </summary>
		void IVsUndoRedoClusterWithCommitEvents.OnUndoRedoClusterClosingWithCommitGesture(uint dwGestureType, TextSpan[] prgChange)
		{
			var IVsUndoRedoClusterWithCommitEvents = GetTextLines() as IVsUndoRedoClusterWithCommitEvents;
			if (IVsUndoRedoClusterWithCommitEvents == null)
				return;

			IVsUndoRedoClusterWithCommitEvents.OnUndoRedoClusterClosingWithCommitGesture(dwGestureType, prgChange);
		}

		/// <summary>
		/// Back and forward navigation forwards to the code window; without one, IsEqual reports
		/// not equal and both members return E_NOTIMPL.
		/// </summary>
		int IVsBackForwardNavigation.IsEqual(IVsWindowFrame pFrame, string pszMoniker, object pItem, out int pfEqual)
		{
			var navigation = GetCodeWindow() as IVsBackForwardNavigation;
			if (navigation == null)
			{
				pfEqual = 0;
				return VSConstants.E_NOTIMPL;
			}

			return navigation.IsEqual(pFrame, pszMoniker, pItem, out pfEqual);
		}

		int IVsBackForwardNavigation.NavigateTo(IVsWindowFrame pFrame, string pszMoniker, object pItem)
		{
			var navigation = GetCodeWindow() as IVsBackForwardNavigation;
			if (navigation == null)
				return VSConstants.E_NOTIMPL;

			return navigation.NavigateTo(pFrame, pszMoniker, pItem);
		}

		/// <summary>
		/// Returns S_OK when there is no inner code window, so a close never fails just because the
		/// editor is hidden.
		/// </summary>
		int IVsCodeWindow.Close()
		{
			var innerCodeWindow = GetCodeWindow() as IVsCodeWindow;
			if (innerCodeWindow == null)
				return VSConstants.S_OK;

			return innerCodeWindow.Close();
		}

		/// <summary>
		/// Prefers the "Code" view's buffer whatever view is active, and casts that view's control
		/// to VsCoreEditorPane; the active code window answers only when there is no "Code" view.
		/// </summary>
		int IVsCodeWindow.GetBuffer(out IVsTextLines ppBuffer)
		{
			var editor = GetCodeEditor();
			if (editor != null)
				return ((VsCoreEditorPane)editor).DocView.GetBuffer(out ppBuffer);

			var innerCodeWindow = GetCodeWindow() as IVsCodeWindow;
			if (innerCodeWindow == null)
			{
				ppBuffer = null;
				return VSConstants.E_NOTIMPL;
			}

			return innerCodeWindow.GetBuffer(out ppBuffer);
		}

		/// <summary>
		/// The "Code" view answers the caption only while it is visible and has a control;
		/// GetLastActiveView and GetSecondaryView below use the same rule.
		/// </summary>
		int IVsCodeWindow.GetEditorCaption(READONLYSTATUS dwReadOnly, out string pbstrEditorCaption)
		{
			var IDocumentView = Document.Views["Code"];

			if (IDocumentView != null && IDocumentView.Visible && IDocumentView.Control != null)
			{
				var editor = GetCodeEditor();
				if (editor != null)
					return ((VsCoreEditorPane)editor).DocView.GetEditorCaption(dwReadOnly, out pbstrEditorCaption);
			}

			var innerCodeWindow = GetCodeWindow() as IVsCodeWindow;
			if (innerCodeWindow == null)
			{
				pbstrEditorCaption = string.Empty;
				return VSConstants.E_NOTIMPL;
			}
			return innerCodeWindow.GetEditorCaption(dwReadOnly, out pbstrEditorCaption);
		}

		int IVsCodeWindow.GetLastActiveView(out IVsTextView ppView)
		{
			var IDocumentView = Document.Views["Code"];
			if (IDocumentView != null && IDocumentView.Visible && IDocumentView.Control != null)
			{
				var editor = GetCodeEditor();
				if (editor != null)
					return ((VsCoreEditorPane)editor).DocView.GetLastActiveView(out ppView);
			}

			var innerCodeWindow = GetCodeWindow() as IVsCodeWindow;
			if (innerCodeWindow == null)
			{
				ppView = null;
				return VSConstants.E_NOTIMPL;
			}
			return innerCodeWindow.GetLastActiveView(out ppView);
		}

		/// <summary>
		/// The primary view comes from the "Code" view only when it is the document's initial view;
		/// otherwise the active code window answers.
		/// </summary>
		int IVsCodeWindow.GetPrimaryView(out IVsTextView ppView)
		{
			if (Document.InitialView == "Code")
			{
				var editor = GetCodeEditor();
				if (editor != null)
					return ((VsCoreEditorPane)editor).DocView.GetPrimaryView(out ppView);
			}

			var innerCodeWindow = GetCodeWindow() as IVsCodeWindow;
			if (innerCodeWindow == null)
			{
				ppView = null;
				return VSConstants.E_NOTIMPL;
			}
			return innerCodeWindow.GetPrimaryView(out ppView);
		}

		int IVsCodeWindow.GetSecondaryView(out IVsTextView ppView)
		{
			var IDocumentView = Document.Views["Code"];
			if (IDocumentView != null && IDocumentView.Visible && IDocumentView.Control != null)
			{
				var editor = GetCodeEditor();
				if (editor != null)
					return ((VsCoreEditorPane)editor).DocView.GetSecondaryView(out ppView);
			}

			var innerCodeWindow = GetCodeWindow() as IVsCodeWindow;
			if (innerCodeWindow == null)
			{
				ppView = null;
				return VSConstants.E_NOTIMPL;
			}
			return innerCodeWindow.GetSecondaryView(out ppView);
		}

		/// <summary>
		/// Like GetBuffer, the view class id comes from the "Code" view's editor whenever one
		/// exists.
		/// </summary>
		int IVsCodeWindow.GetViewClassID(out Guid pclsidView)
		{
			var editor = GetCodeEditor();
			if (editor != null)
				return ((VsCoreEditorPane)editor).DocView.GetViewClassID(out pclsidView);

			var innerCodeWindow = GetCodeWindow() as IVsCodeWindow;
			if (innerCodeWindow == null)
			{
				pclsidView = Guid.Empty;
				return VSConstants.E_NOTIMPL;
			}

			return innerCodeWindow.GetViewClassID(out pclsidView);
		}

		/// <summary>
		/// SetBaseEditorCaption, SetBuffer and SetViewClassID go only to the active code window,
		/// never to the "Code" view.
		/// </summary>
		int IVsCodeWindow.SetBaseEditorCaption(string[] CaptionParts)
		{
			var innerCodeWindow = GetCodeWindow() as IVsCodeWindow;
			if (innerCodeWindow == null)
				return VSConstants.E_NOTIMPL;

			return innerCodeWindow.SetBaseEditorCaption(CaptionParts);
		}

		int IVsCodeWindow.SetBuffer(IVsTextLines pBuffer)
		{
			var innerCodeWindow = GetCodeWindow() as IVsCodeWindow;
			if (innerCodeWindow == null)
				return VSConstants.E_NOTIMPL;

			return innerCodeWindow.SetBuffer(pBuffer);
		}

		int IVsCodeWindow.SetViewClassID(ref Guid clsidView)
		{
			var innerCodeWindow = GetCodeWindow() as IVsCodeWindow;
			if (innerCodeWindow == null)
				return VSConstants.E_NOTIMPL;

			return innerCodeWindow.SetViewClassID(ref clsidView);
		}

		/// <summary>
		/// Initialisation goes only to the active code window; without one E_NOTIMPL is returned.
		/// </summary>
		int IVsCodeWindowEx.Initialize(uint grfEditorFlags, VSUSERCONTEXTATTRIBUTEUSAGE grfUsage, string pszViewClassID, string pszMkDocument, uint grfInitViewFlags, INITVIEW[] pInitView)
		{
			var codeWindowEx = GetCodeWindow() as IVsCodeWindowEx;
			if (codeWindowEx == null)
				return VSConstants.E_NOTIMPL;

			return codeWindowEx.Initialize(grfEditorFlags, grfUsage, pszViewClassID, pszMkDocument, grfInitViewFlags, pInitView);
		}

		/// <summary>
		/// Read-only status comes from the "Code" view's DocView when a "Code" view exists,
		/// otherwise from the active code window.
		/// </summary>
		int IVsCodeWindowEx.IsReadOnly()
		{
			var editor = GetCodeEditor();
			if (editor != null)
				return (((VsCoreEditorPane)editor).DocView as IVsCodeWindowEx).IsReadOnly();

			var codeWindowEx = GetCodeWindow() as IVsCodeWindowEx;
			if (codeWindowEx == null)
				return VSConstants.E_NOTIMPL;

			return codeWindowEx.IsReadOnly();
		}

		/// <summary>
		/// Picks the inner find target. An active core editor uses the code window; a search
		/// provider whose target is a core editor uses that editor's DocView; anything else returns
		/// null, and the find members then fall back to an ISearchable.
		/// </summary>
		private IVsFindTarget GetFindTarget()
		{
			var editorPane = ActiveView.Control as VsCoreEditorPane;
			
			// An active core editor whose code window is hidden yields null from GetCodeWindow, so
			// the ISearchable fallback runs.
			if (editorPane == null)
			{
				var ITextSearchProvider = ActiveView.Control as ITextSearchProvider;
				if (ITextSearchProvider != null)
				{
					editorPane = ITextSearchProvider.SearchTarget as VsCoreEditorPane;
					if (editorPane != null)
						return editorPane.DocView as IVsFindTarget;
				}
				return null;
			}
			// The code window is returned only if it implements IVsFindTarget.
			return GetCodeWindow() as IVsFindTarget;
		}

		/// <summary>
		/// Uses an inner find target when there is one. Otherwise the first call with a given text
		/// and option set runs Find with mapped options, and repeats run FindNext. With no
		/// searchable it returns S_OK and no match.
		/// </summary>
		int IVsFindTarget.Find(string pszSearch, uint grfOptions, int fResetStartPoint, IVsFindHelper pHelper, out uint mrResult)
		{
			var IVsFindTarget = GetFindTarget();
			if (IVsFindTarget != null)
				return IVsFindTarget.Find(pszSearch, grfOptions, fResetStartPoint, pHelper, out mrResult);

			mrResult = 0;
			// mrResult is set to 0 before this point, so every early return reports no match.
			var ISearchable = GetSearchable();
			if (ISearchable == null)
				return VSConstants.S_OK;
            
			// Example: "abc" then "abc" runs Find then FindNext; changing to "abd", or changing
			// any option bit, starts a new Find.
			if (lastSearch.Text != pszSearch || lastSearch.Options != grfOptions)
			{
				lastSearch.Text = pszSearch;
				lastSearch.Options = grfOptions;
				firstSearch = true;
			}

			var found = false;
			// FindNext relies on the searchable remembering the parameters of the previous Find.
			if (!firstSearch)
				found = ISearchable.FindNext();
			else
			{
				// Mapped to the studio's FindReplaceOptions; wrap and the project/current document scopes have no flag.
				var options = FindReplaceOptions.None;

				if ((grfOptions & FindOptionBackwards) != 0)
					options |= FindReplaceOptions.Backward;

				if ((grfOptions & FindOptionMatchCase) != 0)
					options |= FindReplaceOptions.MatchCase;

				if ((grfOptions & FindOptionOpenDocuments) != 0)
					options |= FindReplaceOptions.FindInOpenDocuments;

				if ((grfOptions & FindOptionRegularExpression) != 0)
					options |= FindReplaceOptions.Regular;

				if ((grfOptions & FindOptionHidden) != 0)
					options |= FindReplaceOptions.HiddenText;

				if ((grfOptions & FindOptionSelection) != 0)
					options |= FindReplaceOptions.SelectedText;

				if ((grfOptions & FindOptionWholeWord) != 0)
					options |= FindReplaceOptions.WholeWord;

				// Regex only validates the pattern and selects the pattern type; an invalid
				// regular expression throws here before any search.
				Regex regex = null;
				if ((options & FindReplaceOptions.Regular) != 0)
					regex = new Regex(pszSearch);

				// The mapped options are kept in searchOptions so GetFindState can report them.
				var parameters = new FindReplaceParameters { Pattern = pszSearch, Options = searchOptions = options, PatternType = regex != null ? FindReplacePattern.RegExp : FindReplacePattern.Text };
				found = ISearchable.Find(parameters);
				firstSearch = false;
			}
			if (found)
				mrResult = FindResultFound;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Snapshot of the fallback search, returned by GetFindState as an opaque object; the
		/// fallback SetFindState only checks that a searchable exists and does not read it.
		/// </summary>
		internal class FindState
		{
			#region Fields

			public ISearchable Searchable;
			public FindReplaceOptions Options;
			public bool FirstSearch;
			public Rectangle SelectionRectangle;
			public string DocumentMoniker;
			public string DocumentView;
			public string CurrentText;

			#endregion Fields
		}

		/// <summary>
		/// Text and raw grfOptions of the previous fallback Find, compared on each call to decide
		/// whether the next search starts over.
		/// </summary>
		internal class LastSearch
		{
			#region Fields

			public string Text;
			public uint Options;

			#endregion Fields
		}

		/// <summary>
		/// Builds the capability mask for the fallback searchable. Example: a searchable supporting
		/// Replace and GoTo gets the three base masks plus FindCapabilityReplace and
		/// FindCapabilityNavigate.
		/// </summary>
		int IVsFindTarget.GetCapabilities(bool[] pfImage, uint[] pgrfOptions)
		{
			var IVsFindTarget = GetFindTarget();
			if (IVsFindTarget != null)
				return IVsFindTarget.GetCapabilities(pfImage, pgrfOptions);

			var ISearchable = GetSearchable();
			if (ISearchable == null)
				return VSConstants.E_NOTIMPL;

			var FindReplaceOperations = ISearchable.SupportedOperations;
			// The three base masks are reported whatever SupportedOperations contains.
			var capabilities = FindCapabilitiesBasic;
			capabilities |= FindCapabilitiesTargets;
			capabilities |= FindCapabilitiesSyntax;
			
			if ((FindReplaceOperations & FindReplaceOperations.Replace) != 0)
				capabilities |= FindCapabilityReplace;
			if ((FindReplaceOperations & FindReplaceOperations.ReplaceAll) != 0)
				capabilities |= FindCapabilityReplaceAll;
			if ((FindReplaceOperations & FindReplaceOperations.GoTo) != 0)
				capabilities |= FindCapabilityNavigate;
			if ((FindReplaceOperations & FindReplaceOperations.FindText) != 0)
				capabilities |= FindCapabilityFindText;

			// pfImage is false because the fallback offers no text image; null arrays are skipped.
			if (pfImage != null)
				pfImage[0] = false;
			if (pgrfOptions != null)
				pgrfOptions[0] = capabilities;

			return VSConstants.S_OK;
		}

		int IVsFindTarget.GetCurrentSpan(TextSpan[] pSpan)
		{
			var findTarget = GetFindTarget();
			if (findTarget != null)
				return findTarget.GetCurrentSpan(pSpan);

			var searchable = GetSearchable();
			if (searchable == null)
				return VSConstants.E_NOTIMPL;

			var span = new TextSpan();
			// A null TargetSelection leaves all four fields at 0.
			if (searchable.TargetSelection != null)
			{
				span.iStartLine = searchable.TargetSelection.ScreenRect.Top;
				span.iStartIndex = searchable.TargetSelection.ScreenRect.Left;
				span.iEndLine = searchable.TargetSelection.ScreenRect.Bottom;
				span.iEndIndex = searchable.TargetSelection.ScreenRect.Right;
			}
			pSpan[0] = span;

			return VSConstants.S_OK;
		}

		/// <summary>
		/// Returns a FindState built from the searchable and this pane's search fields; the
		/// selection rectangle is filled only when a selection exists.
		/// </summary>
		int IVsFindTarget.GetFindState(out object ppunk)
		{
			var IVsFindTarget = GetFindTarget();
			if (IVsFindTarget != null)
				return IVsFindTarget.GetFindState(out ppunk);

			ppunk = null;
			var ISearchable = GetSearchable();
			if (ISearchable == null)
				return VSConstants.E_NOTIMPL;

			var state = new FindState();
			state.Searchable = ISearchable;
			state.Options = searchOptions;
			state.FirstSearch = firstSearch;
			state.CurrentText = ISearchable.CurrentText;
			state.DocumentMoniker = ISearchable.Moniker;
			state.DocumentView = ISearchable.DocumentView;
			if (ISearchable.TargetSelection != null)
				state.SelectionRectangle = ISearchable.TargetSelection.ScreenRect;
			ppunk = state;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Reports the same ScreenRect as GetCurrentSpan, as a RECT; without a selection the
		/// rectangle stays zero.
		/// </summary>
		int IVsFindTarget.GetMatchRect(Microsoft.VisualStudio.OLE.Interop.RECT[] prc)
		{
			var IVsFindTarget = GetFindTarget();
			if (IVsFindTarget != null)
				return IVsFindTarget.GetMatchRect(prc);

			var ISearchable = GetSearchable();
			if (ISearchable == null)
				return VSConstants.E_NOTIMPL;

			var matchRect = new Microsoft.VisualStudio.OLE.Interop.RECT();
			if (ISearchable.TargetSelection != null)
			{
				matchRect.top = ISearchable.TargetSelection.ScreenRect.Top;
				matchRect.left = ISearchable.TargetSelection.ScreenRect.Left;
				matchRect.bottom = ISearchable.TargetSelection.ScreenRect.Bottom;
				matchRect.right = ISearchable.TargetSelection.ScreenRect.Right;
			}
			prc[0] = matchRect;

			return VSConstants.S_OK;
		}

		/// <summary>
		/// File name, window frame and disk-file status are answered first and are never asked of
		/// an inner target. Other ids go to the inner target, then to the searchable; unknown ids
		/// get a null value with S_OK.
		/// </summary>
		int IVsFindTarget.GetProperty(uint propid, out object pvar)
		{
			if (propid == FindPropertyFileName)
			{
				pvar = Document.Moniker;
				return VSConstants.S_OK;
			}
			else if (propid == FindPropertyWindowFrame)
			{
				pvar = windowFrame;
				return VSConstants.S_OK;
			}
			else if (propid == FindPropertyIsDiskFile)
			{
				pvar = ServiceManager.Documents.IsFileDocument(Document.Moniker);
				return VSConstants.S_OK;
			}

			// Every property id not handled above reaches the inner target when one exists.
			var IVsFindTarget = GetFindTarget();
			if (IVsFindTarget != null)
				return IVsFindTarget.GetProperty(propid, out pvar);

			pvar = null;
			var ISearchable = GetSearchable();
			if (ISearchable == null)
				return VSConstants.E_NOTIMPL;

			// Replace-with and find-what both report the searchable's current text; the prompt is
			// empty and change-to-edit is true.
			if (propid == FindPropertyPrompt)
				pvar = string.Empty;
			else if (propid == FindPropertyReplaceWith)
				pvar = ISearchable.CurrentText;
			else if (propid == FindPropertyFindWhat)
				pvar = ISearchable.CurrentText;
			else if (propid == FindPropertyChangeToEdit)
				pvar = true;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// A search image is only available from an inner find target.
		/// </summary>
		int IVsFindTarget.GetSearchImage(uint grfOptions, IVsTextSpanSet[] pSpans, out IVsTextImage ppTextImage)
		{
			var findTarget = GetFindTarget();
			if (findTarget != null)
				return findTarget.GetSearchImage(grfOptions, pSpans, out ppTextImage);

			ppTextImage = null;
			return VSConstants.E_NOTIMPL;
		}

		/// <summary>
		/// In the fallback, MarkSpan, NavigateTo and SetFindState only check that a searchable
		/// exists and return S_OK without acting on the span.
		/// </summary>
		int IVsFindTarget.MarkSpan(TextSpan[] pSpan)
		{
			var findTarget = GetFindTarget();
			if (findTarget != null)
				return findTarget.MarkSpan(pSpan);

			if (GetSearchable() == null)
				return VSConstants.E_NOTIMPL;

			return VSConstants.S_OK;
		}

		int IVsFindTarget.NavigateTo(TextSpan[] pSpan)
		{
			var findTarget = GetFindTarget();

			if (findTarget != null)
				return findTarget.NavigateTo(pSpan);

			if (GetSearchable() == null)
				return VSConstants.E_NOTIMPL;

			return VSConstants.S_OK;
		}

		int IVsFindTarget.NotifyFindTarget(uint notification)
		{
			var findTarget = GetFindTarget();
			if (findTarget != null)
				return findTarget.NotifyFindTarget(notification);
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Without an inner target the fallback reports no replacement and S_OK.
		/// </summary>
		int IVsFindTarget.Replace(string pszSearch, string pszReplace, uint grfOptions, int fResetStartPoint, IVsFindHelper pHelper, out int mrResult)
		{
			var findTarget = GetFindTarget();
			if (findTarget != null)
				return findTarget.Replace(pszSearch, pszReplace, grfOptions, fResetStartPoint, pHelper, out mrResult);

			mrResult = 0;
			return VSConstants.S_OK;
		}

		int IVsFindTarget.SetFindState(object punk)
		{
			var findTarget = GetFindTarget();
			if (findTarget != null)
				return findTarget.SetFindState(punk);

			if (GetSearchable() == null)
				return VSConstants.E_NOTIMPL;

			return VSConstants.S_OK;
		}

		/// <summary>
		/// Uses the code window directly instead of GetFindTarget, so a search-provider view does
		/// not get here.
		/// </summary>
		int IVsFindTarget2.NavigateTo2(IVsTextSpanSet pSpan, TextSelMode iMode)
		{
			var IVsFindTarget2 = GetCodeWindow() as IVsFindTarget2;
			if (IVsFindTarget2 == null)
				return VSConstants.E_NOTIMPL;

			return IVsFindTarget2.NavigateTo2(pSpan, iMode);
		}

		/// <summary>
		/// Text find forwards to the text buffer; without one the match length and match flag are
		/// zeroed and E_NOTIMPL is returned.
		/// </summary>
		int IVsTextFind.Find(string pszPattern, int cchPattern, int grfOptions, int fResetSearchPos, int iMaxMatchLen, int fSetSelection, out int piMatchLen, out int pfMatch)
		{
			var textFind = GetTextLines() as IVsTextFind;
			if (textFind == null)
			{
				piMatchLen = pfMatch = 0;
				return VSConstants.E_NOTIMPL;
			}

			return textFind.Find(pszPattern, cchPattern, grfOptions, fResetSearchPos, iMaxMatchLen, fSetSelection, out piMatchLen, out pfMatch);
		}

		/// <summary>
		/// Every IVsTextImage member forwards to the text buffer and returns E_NOTIMPL with zeroed
		/// or empty out values when no visible buffer exists.
		/// </summary>
		int IVsTextImage.AdviseTextImageEvents(IVsTextImageEvents pTextClient, out uint pdwCookie)
		{
			var IVsTextImage = GetTextLines() as IVsTextImage;
			if (IVsTextImage == null)
			{
				pdwCookie = 0;
				return VSConstants.E_NOTIMPL;
			}

			return IVsTextImage.AdviseTextImageEvents(pTextClient, out pdwCookie);
		}

		int IVsTextImage.GetCharSize(out int piCharSize)
		{
			var TextImage = GetTextLines() as IVsTextImage;
			if (TextImage == null)
			{
				piCharSize = 0;
				return VSConstants.E_NOTIMPL;
			}

			return TextImage.GetCharSize(out piCharSize);
		}

		int IVsTextImage.GetLine(uint dwFlags, int iLine, int iStartIndex, int iLen, LINEDATAEX[] pLineDataEx)
		{
			var TextImage = GetTextLines() as IVsTextImage;
			if (TextImage == null)
				return VSConstants.E_NOTIMPL;
			return TextImage.GetLine(dwFlags, iLine, iStartIndex, iLen, pLineDataEx);
		}

		int IVsTextImage.GetLineLength(int iLine, out int piLen)
		{
			var TextImage = GetTextLines() as IVsTextImage;
			if (TextImage == null)
			{
				piLen = 0;
				return VSConstants.E_NOTIMPL;
			}

			return TextImage.GetLineLength(iLine, out piLen);
		}

		int IVsTextImage.GetLineSize(out int piLineSize)
		{
			var TextImage = GetTextLines() as IVsTextImage;
			if (TextImage == null)
			{
				piLineSize = 0;
				return VSConstants.E_NOTIMPL;
			}

			return TextImage.GetLineSize(out piLineSize);
		}

		int IVsTextImage.GetOffsetOfTextAddress(TextAddress addrLine, out int piOffset)
		{
			var TextImage = GetTextLines() as IVsTextImage;
			if (TextImage == null)
			{
				piOffset = 0;
				return VSConstants.E_NOTIMPL;
			}

			return TextImage.GetOffsetOfTextAddress(addrLine, out piOffset);
		}

		int IVsTextImage.GetSpanLength(TextSpan[] pSpan, out int piLen)
		{
			var TextImage = GetTextLines() as IVsTextImage;
			if (TextImage == null)
			{
				piLen = 0;
				return VSConstants.E_NOTIMPL;
			}

			return TextImage.GetSpanLength(pSpan, out piLen);
		}

		int IVsTextImage.GetText(TextSpan[] pSpan, int cchChars, ushort[] awchChar)
		{
			var TextImage = GetTextLines() as IVsTextImage;
			if (TextImage == null)
				return VSConstants.E_NOTIMPL;
			return TextImage.GetText(pSpan, cchChars, awchChar);
		}

		int IVsTextImage.GetTextAddressOfOffset(int iOffset, TextAddress[] paddrLine)
		{
			var TextImage = GetTextLines() as IVsTextImage;
			if (TextImage == null)
				return VSConstants.E_NOTIMPL;
			return TextImage.GetTextAddressOfOffset(iOffset, paddrLine);
		}

		int IVsTextImage.GetTextBSTR(TextSpan[] pSpan, out string pbstrText)
		{
			var TextImage = GetTextLines() as IVsTextImage;
			if (TextImage == null)
			{
				pbstrText = string.Empty;
				return VSConstants.E_NOTIMPL;
			}

			return TextImage.GetTextBSTR(pSpan, out pbstrText);
		}

		int IVsTextImage.LockImage(uint dwFlags)
		{
			var TextImage = GetTextLines() as IVsTextImage;
			if (TextImage == null)
				return VSConstants.E_NOTIMPL;
			return TextImage.LockImage(dwFlags);
		}

		int IVsTextImage.ReleaseLine(LINEDATAEX[] pLineDataEx)
		{
			var TextImage = GetTextLines() as IVsTextImage;
			if (TextImage == null)
				return VSConstants.E_NOTIMPL;
			return TextImage.ReleaseLine(pLineDataEx);
		}

		int IVsTextImage.Replace(uint dwFlags, TextSpan[] pSpanReplace, int cchText, string pszText, TextSpan[] pSpanReplaced)
		{
			var TextImage = GetTextLines() as IVsTextImage;
			if (TextImage == null)
				return VSConstants.E_NOTIMPL;
			return TextImage.Replace(dwFlags, pSpanReplace, cchText, pszText, pSpanReplaced);
		}

		int IVsTextImage.UnadviseTextImageEvents(uint dwCookie)
		{
			var TextImage = GetTextLines() as IVsTextImage;
			if (TextImage == null)
				return VSConstants.E_NOTIMPL;

			return TextImage.UnadviseTextImageEvents(dwCookie);
		}

		int IVsTextImage.UnlockImage(uint dwFlags)
		{
			var TextImage = GetTextLines() as IVsTextImage;
			if (TextImage == null)
				return VSConstants.E_NOTIMPL;
			return TextImage.UnlockImage(dwFlags);
		}

		/// <summary>
		/// IVsTextImage2 end-of-line queries follow the same forwarding rule as IVsTextImage.
		/// </summary>
		int IVsTextImage2.GetEolLengthEx(LINEDATAEX[] pLineDataEx, out uint pcchEol)
		{
			var TextImage2 = GetTextLines() as IVsTextImage2;
			if (TextImage2 == null)
			{
				pcchEol = 0;
				return VSConstants.E_NOTIMPL;
			}

			return TextImage2.GetEolLengthEx(pLineDataEx, out pcchEol);
		}

		int IVsTextImage2.GetEolTextEx(LINEDATAEX[] pLineDataEx, out string pbstrEol)
		{
			var TextImage2 = GetTextLines() as IVsTextImage2;
			if (TextImage2 == null)
			{
				pbstrEol = string.Empty;
				return VSConstants.E_NOTIMPL;
			}

			return TextImage2.GetEolTextEx(pLineDataEx, out pbstrEol);
		}

		int IVsTextImage2.GetEolTypeEx(LINEDATAEX[] pLineDataEx, out uint piEolType)
		{
			var TextImage2 = GetTextLines() as IVsTextImage2;
			if (TextImage2 == null)
			{
				piEolType = 0;
				return VSConstants.E_NOTIMPL;
			}

			return TextImage2.GetEolTypeEx(pLineDataEx, out piEolType);
		}

		/// <summary>
		/// Snippet insertion forwards to the text buffer; without one the session is null and
		/// E_NOTIMPL is returned.
		/// </summary>
		int IVsExpansion.InsertExpansion(TextSpan span, TextSpan tsInsertPos, IVsExpansionClient pExpansionClient, Guid lang, out IVsExpansionSession pSession)
		{
			var Expansion = GetTextLines() as IVsExpansion;
			if (Expansion == null)
			{
				pSession = null;
				return VSConstants.E_NOTIMPL;
			}

			return Expansion.InsertExpansion(span, tsInsertPos, pExpansionClient, lang, out pSession);
		}

		int IVsExpansion.InsertNamedExpansion(string bstrTitle, string bstrPath, TextSpan tsInsertPos, IVsExpansionClient pExpansionClient, System.Guid langGUID, int fShowDisambiguationUI, out IVsExpansionSession pSession)
		{
			var IVsExpansion = GetTextLines() as IVsExpansion;
			if (IVsExpansion == null)
			{
				pSession = null;
				return VSConstants.E_NOTIMPL;
			}

			return IVsExpansion.InsertNamedExpansion(bstrTitle, bstrPath, tsInsertPos, pExpansionClient, langGUID, fShowDisambiguationUI, out pSession);
		}

		int IVsExpansion.InsertSpecificExpansion(MSXML.IXMLDOMNode pSnippetNode, TextSpan tsInsertPos, IVsExpansionClient pExpansionClient, System.Guid langGUID, string pszRelativePath, out IVsExpansionSession pSession)
		{
			var expansion = GetTextLines() as IVsExpansion;
			if (expansion == null)
			{
				pSession = null;
				return VSConstants.E_NOTIMPL;
			}

			return expansion.InsertSpecificExpansion(pSnippetNode, tsInsertPos, pExpansionClient, langGUID, pszRelativePath,out pSession);
		}

		/// <summary>
		/// Editor properties are read and written through the code window, not the text buffer.
		/// </summary>
		int IVsTextEditorPropertyContainer.GetProperty(VSEDITPROPID VIEWPROPID, out object pvar)
		{
			var IVsTextEditorPropertyContainer = GetCodeWindow() as IVsTextEditorPropertyContainer;
			if (IVsTextEditorPropertyContainer == null)
			{
				pvar = null;
				return VSConstants.E_NOTIMPL;
			}

			return IVsTextEditorPropertyContainer.GetProperty(VIEWPROPID, out pvar);
		}

		int IVsTextEditorPropertyContainer.RemoveProperty(VSEDITPROPID VIEWPROPID)
		{
			var IVsTextEditorPropertyContainer = GetCodeWindow() as IVsTextEditorPropertyContainer;
			if (IVsTextEditorPropertyContainer == null)
				return VSConstants.E_NOTIMPL;

			return IVsTextEditorPropertyContainer.RemoveProperty(VIEWPROPID);
		}

		int IVsTextEditorPropertyContainer.SetProperty(VSEDITPROPID VIEWPROPID, object var)
		{
			var IVsTextEditorPropertyContainer = GetCodeWindow() as IVsTextEditorPropertyContainer;
			if (IVsTextEditorPropertyContainer == null)
				return VSConstants.E_NOTIMPL;

			return IVsTextEditorPropertyContainer.SetProperty(VIEWPROPID, var);
		}

		/// <summary>
		/// The IVsTextLines members below forward to the text buffer and return E_NOTIMPL when none
		/// is visible; CreateLineMarker and GetLineText differ.
		/// </summary>
		public int AdviseTextLinesEvents(IVsTextLinesEvents pSink, out uint pdwCookie)
		{
			var IVsTextLines = GetTextLines() as IVsTextLines;
			if (IVsTextLines == null)
			{
				pdwCookie = 0;
				return VSConstants.E_NOTIMPL;
			}

			return IVsTextLines.AdviseTextLinesEvents(pSink, out pdwCookie);
		}

		public int CanReplaceLines(int iStartLine, int iStartCol, int iEndLine, int iEndCol, int iNewLength)
		{
			var IVsTextLines = GetTextLines() as IVsTextLines;
			if (IVsTextLines == null)
				return VSConstants.E_NOTIMPL;

			return IVsTextLines.CanReplaceLines(iStartLine, iStartCol, iEndLine, iEndCol, iNewLength);
		}

		public int CopyLineText(int iStartLine, int iStartCol, int iEndLine, int iEndCol, IntPtr pszBuf, ref int pcchBuf)
		{
			var IVsTextLines = GetTextLines() as IVsTextLines;
			if (IVsTextLines == null)
				return VSConstants.E_NOTIMPL;

			return IVsTextLines.CopyLineText(iStartLine, iStartCol, iEndLine, iEndCol, pszBuf, ref pcchBuf);
		}

		public int CreateEditPoint(int iLine, int iCol, out object ppEditPoint)
		{
			var IVsTextLines = GetTextLines() as IVsTextLines;
			if (IVsTextLines == null)
			{
				ppEditPoint = null;
				return VSConstants.E_NOTIMPL;
			}

			return IVsTextLines.CreateEditPoint(iLine, iCol, out ppEditPoint);
		}

		/// <summary>
		/// Markers go to the "Code" view's DocData whenever a "Code" view exists, so they land in
		/// that buffer even while another view is active.
		/// </summary>
		public int CreateLineMarker(int iMarkerType, int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, IVsTextMarkerClient pClient, IVsTextLineMarker[] ppMarker)
		{
			var editor = GetCodeEditor();

			if (editor != null)
				return (((VsCoreEditorPane)editor).DocData as IVsTextLines).CreateLineMarker(iMarkerType, iStartLine, iStartIndex, iEndLine, iEndIndex, pClient, ppMarker);

			var IVsTextLines = GetTextLines() as IVsTextLines;
			if (IVsTextLines == null)
				return VSConstants.E_NOTIMPL;

			return IVsTextLines.CreateLineMarker(iMarkerType, iStartLine, iStartIndex, iEndLine, iEndIndex, pClient, ppMarker);
		}

		public int CreateTextPoint(int iLine, int iCol, out object ppTextPoint)
		{
			var IVsTextLines = GetTextLines() as IVsTextLines;
			if (IVsTextLines == null)
			{
				ppTextPoint = null; 
				return VSConstants.E_NOTIMPL;
			}
			return IVsTextLines.CreateTextPoint(iLine, iCol, out ppTextPoint);
		}

		public int EnumMarkers(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, int iMarkerType, uint iFlags, out IVsEnumLineMarkers ppEnum)
		{
			var IVsTextLines = GetTextLines() as IVsTextLines;
			if (IVsTextLines == null)
			{
				ppEnum = null;
				return VSConstants.E_NOTIMPL;
			}

			return IVsTextLines.EnumMarkers(iStartLine, iStartIndex, iEndLine, iEndIndex, iMarkerType, iFlags, out ppEnum);
		}

		public int FindMarkerByLineIndex(int iLine, int iStartCol, int iMarkerType, uint iFlags, out IVsTextLineMarker ppMarker)
		{
			var IVsTextLines = GetTextLines() as IVsTextLines;
			if (IVsTextLines == null)
			{
				ppMarker = null;
				return VSConstants.E_NOTIMPL;
			}

			return IVsTextLines.FindMarkerByLineIndex(iLine, iStartCol, iMarkerType, iFlags, out ppMarker);
		}

		public int GetLineData(int iLine, LINEDATA[] pLineData, MARKERDATA[] pMarkerData)
		{
			var IVsTextLines = GetTextLines() as IVsTextLines;
			if (IVsTextLines == null)
				return VSConstants.E_NOTIMPL;

			return IVsTextLines.GetLineData(iLine, pLineData, pMarkerData);
		}

		public int GetLineDataEx(uint grfFlags, int iLine, int iStartIndex, int iLen, LINEDATAEX[] pLineData, MARKERDATA[] pMarkerData)
		{
			var IVsTextLines = GetTextLines() as IVsTextLines;
			if (IVsTextLines == null)
				return VSConstants.E_NOTIMPL;

			return IVsTextLines.GetLineDataEx(grfFlags, iLine, iStartIndex, iLen, pLineData, pMarkerData);
		}

		/// <summary>
		/// With no buffer, returns 1, a non-negative success code, while the core editor is
		/// inactive, and E_NOTIMPL only when the editor is active but hidden.
		/// </summary>
		public int GetLineText(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, out string pbstrBuf)
		{
			var IVsTextLines = GetTextLines() as IVsTextLines;
			if (IVsTextLines == null)
			{
				pbstrBuf = string.Empty;
				// Example: with a designer view active, a caller gets 1 and an empty string rather
				// than E_NOTIMPL.
				if (!isCoreEditorActive)
					return 1;
				return VSConstants.E_NOTIMPL;
			}

			return IVsTextLines.GetLineText(iStartLine, iStartIndex, iEndLine, iEndIndex, out pbstrBuf);
		}

		public int GetMarkerData(int iMarkerType, int iMarkerData, MARKERDATA[] pMarkerData)
		{
			var IVsTextLines = GetTextLines() as IVsTextLines;
			if (IVsTextLines == null)
				return VSConstants.E_NOTIMPL;

			return IVsTextLines.GetMarkerData(iMarkerType, iMarkerData, pMarkerData);
		}

		public int GetPairExtents(TextSpan[] pspanTextToSearch, TextSpan[] pspanExtents)
		{
			var IVsTextLines = GetTextLines() as IVsTextLines;
			if (IVsTextLines == null)
				return VSConstants.E_NOTIMPL;

			return IVsTextLines.GetPairExtents(pspanTextToSearch, pspanExtents);
		}

		public int IVsTextLinesReserved1(int iLineNumberFirst, LINEDATA[] pLineData, int iLineDataCount)
		{
			var lines = GetTextLines() as IVsTextLines;
			if (lines == null)
				return VSConstants.E_NOTIMPL;

			return lines.IVsTextLinesReserved1(iLineNumberFirst, pLineData, iLineDataCount);
		}

		public int ReleaseLineData(LINEDATA[] pLineData)
		{
			var IVsTextLines = GetTextLines() as IVsTextLines;
			if (IVsTextLines == null)
				return VSConstants.E_NOTIMPL;

			return IVsTextLines.ReleaseLineData(pLineData);
		}

		public int ReleaseLineDataEx(LINEDATAEX[] pLineData)
		{
			var IVsTextLines = GetTextLines() as IVsTextLines;
			if (IVsTextLines == null)
				return VSConstants.E_NOTIMPL;

			return IVsTextLines.ReleaseLineDataEx(pLineData);
		}

		public int ReleaseMarkerData(MARKERDATA[] pMarkerData)
		{
			var IVsTextLines = GetTextLines() as IVsTextLines;
			if (IVsTextLines == null)
				return VSConstants.E_NOTIMPL;

			return IVsTextLines.ReleaseMarkerData(pMarkerData);
		}

		public int ReloadLines(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, IntPtr pszText, int iNewLength, TextSpan[] pChangedSpan)
		{
			var IVsTextLines = GetTextLines() as IVsTextLines;
			if (IVsTextLines == null)
				return VSConstants.E_NOTIMPL;

			return IVsTextLines.ReloadLines(iStartLine, iStartIndex, iEndLine, iEndIndex, pszText, iNewLength, pChangedSpan);
		}

		public int ReplaceLines(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, IntPtr pszText, int iNewLength, TextSpan[] pChangedSpan)
		{
			var IVsTextLines = GetTextLines() as IVsTextLines;
			if (IVsTextLines == null)
				return VSConstants.E_NOTIMPL;

			return IVsTextLines.ReplaceLines(iStartLine, iStartIndex, iEndLine, iEndIndex, pszText, iNewLength, pChangedSpan);
		}

		public int ReplaceLinesEx(uint grfOptions, int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, IntPtr pszText, int iNewLength, TextSpan[] pChangedSpan)
		{
			var IVsTextLines = GetTextLines() as IVsTextLines;
			if (IVsTextLines == null)
				return VSConstants.E_NOTIMPL;

			return IVsTextLines.ReplaceLinesEx(grfOptions, iStartLine, iStartIndex, iEndLine, iEndIndex, pszText, iNewLength,
				pChangedSpan);
		}

		public int UnadviseTextLinesEvents(uint dwCookie)
		{
			var IVsTextLines = GetTextLines() as IVsTextLines;
			if (IVsTextLines == null)
				return VSConstants.E_NOTIMPL;

			return IVsTextLines.UnadviseTextLinesEvents(dwCookie);
		}

		int IVsTextLines2.GetEolLengthEx(LINEDATAEX[] pLineDataEx, out uint pcchEol)
		{
			var IVsTextLines2 = GetTextLines() as IVsTextLines2;
			if (IVsTextLines2 == null)
			{
				pcchEol = 0;
				return VSConstants.E_NOTIMPL;
			}

			return IVsTextLines2.GetEolLengthEx(pLineDataEx, out pcchEol);
		}

		int IVsTextLines2.GetEolTextEx(LINEDATAEX[] pLineDataEx, out string pbstrEol)
		{
			var IVsTextLines2 = GetTextLines() as IVsTextLines2;
			if (IVsTextLines2 == null)
			{
				pbstrEol = string.Empty;
				return VSConstants.E_NOTIMPL;
			}

			return IVsTextLines2.GetEolTextEx(pLineDataEx, out pbstrEol);
		}

		int IVsTextLines2.GetEolTypeEx(LINEDATAEX[] pLineDataEx, out uint piEolType)
		{
			var IVsTextLines2 = GetTextLines() as IVsTextLines2;
			if (IVsTextLines2 == null)
			{
				piEolType = 0;
				return VSConstants.E_NOTIMPL;
			}

			return IVsTextLines2.GetEolTypeEx(pLineDataEx, out piEolType);
		}

		/// <summary>
		/// The language service comes from the "Code" view's DocData when one exists;
		/// GetLastLineIndex and GetLengthOfLine below use the same preference.
		/// </summary>
		public int GetLanguageServiceID(out Guid langSID)
		{
			var editor = GetCodeEditor();
			if (editor != null)
				return ((VsCoreEditorPane)editor).DocData.GetLanguageServiceID(out langSID);

			var IVsTextBuffer = GetTextLines() as IVsTextBuffer;
			if (IVsTextBuffer == null)
			{
				langSID = Guid.Empty;
				return VSConstants.E_NOTIMPL;
			}

			return IVsTextBuffer.GetLanguageServiceID(out langSID);
		}

		public int GetLastLineIndex(out int piLine, out int piIndex)
		{
			var editor = GetCodeEditor();
			if (editor != null)
				return ((VsCoreEditorPane) editor).DocData.GetLastLineIndex(out piLine, out piIndex);

			var IVsTextBuffer = GetTextLines() as IVsTextBuffer;
			if (IVsTextBuffer == null)
			{
				piLine = piIndex = 0;
				return VSConstants.E_NOTIMPL;
			}

			return IVsTextBuffer.GetLastLineIndex(out piLine, out piIndex);
		}

		public int GetLengthOfLine(int iLine, out int piLength)
		{
			var editor = GetCodeEditor();
			if (editor != null)
				return ((VsCoreEditorPane)editor).DocData.GetLengthOfLine(iLine, out piLength);

			var IVsTextBuffer = GetTextLines() as IVsTextBuffer;
			if (IVsTextBuffer == null)
			{
				piLength = 0;
				return VSConstants.E_NOTIMPL;
			}

			return IVsTextBuffer.GetLengthOfLine(iLine, out piLength);
		}

		/// <summary>
		/// Unlike its siblings, returns S_OK with zero lines when no buffer exists.
		/// </summary>
		public int GetLineCount(out int piLines)
		{
			var IVsTextBuffer = GetTextLines() as IVsTextBuffer;
			if (IVsTextBuffer == null)
			{
				piLines = 0;
				return VSConstants.S_OK;
			}

			return IVsTextBuffer.GetLineCount(out piLines);
		}

		public int GetLineIndexOfPosition(int iPosition, out int piLine, out int piColumn)
		{
			var IVsTextBuffer = GetTextLines() as IVsTextBuffer;
			if (IVsTextBuffer == null)
			{
				piLine = piColumn = 0;
				return VSConstants.E_NOTIMPL;
			}

			return IVsTextBuffer.GetLineIndexOfPosition(iPosition, out piLine, out piColumn);
		}

		public int GetPositionOfLine(int iLine, out int piPosition)
		{
			var IVsTextBuffer = GetTextLines() as IVsTextBuffer;
			if (IVsTextBuffer == null)
			{
				piPosition = 0;
				return VSConstants.E_NOTIMPL;
			}

			return IVsTextBuffer.GetPositionOfLine(iLine, out piPosition);
		}

		public int GetPositionOfLineIndex(int iLine, int iIndex, out int piPosition)
		{
			var IVsTextBuffer = GetTextLines() as IVsTextBuffer;
			if (IVsTextBuffer == null)
			{
				piPosition = 0;
				return VSConstants.E_NOTIMPL;
			}

			return IVsTextBuffer.GetPositionOfLineIndex(iLine, iIndex, out piPosition);
		}

		public int GetSize(out int piSize)
		{
			var IVsTextBuffer = GetTextLines() as IVsTextBuffer;
			if (IVsTextBuffer == null)
			{
				piSize = 0;
				return VSConstants.E_NOTIMPL;
			}

			return IVsTextBuffer.GetSize(out piSize);
		}

		public int GetStateFlags(out uint pdwReadOnlyFlags)
		{
			var IVsTextBuffer = GetTextLines() as IVsTextBuffer;
			if (IVsTextBuffer == null)
			{
				pdwReadOnlyFlags = 0;
				return VSConstants.E_NOTIMPL;
			}

			return IVsTextBuffer.GetStateFlags(out pdwReadOnlyFlags);
		}

		public int GetUndoManager(out Microsoft.VisualStudio.OLE.Interop.IOleUndoManager ppUndoManager)
		{
			var IVsTextBuffer = GetTextLines() as IVsTextBuffer;
			if (IVsTextBuffer == null)
			{
				ppUndoManager = null;
				return VSConstants.E_NOTIMPL;
			}

			return IVsTextBuffer.GetUndoManager(out ppUndoManager);
		}

		/// <summary>
		/// The IVsTextBuffer members from here on call GetTextLines twice, once for the cast and
		/// once for the type check; both see the same state unless the view changes between them.
		/// </summary>
		public int InitializeContent(string pszText, int iLength)
		{
			var IVsTextBuffer = GetTextLines() as IVsTextBuffer;
			if (!(GetTextLines() is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;

			return IVsTextBuffer.InitializeContent(pszText, iLength);
		}

		public int LockBuffer()
		{
			var IVsTextBuffer = GetTextLines() as IVsTextBuffer;
			if (!(GetTextLines() is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;

			return IVsTextBuffer.LockBuffer();
		}

		public int LockBufferEx(uint dwFlags)
		{
			var IVsTextBuffer = GetTextLines() as IVsTextBuffer;
			if (!(GetTextLines() is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;

			return IVsTextBuffer.LockBufferEx(dwFlags);
		}

		public int Reload(int fUndoable)
		{
			var IVsTextBuffer = GetTextLines() as IVsTextBuffer;
			if (!(GetTextLines() is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;

			return IVsTextBuffer.Reload(fUndoable);
		}

		/// <summary>
		/// The reserved IVsTextBuffer slots are forwarded unchanged to the buffer.
		/// </summary>
		public int Reserved1()
		{
			var IVsTextBuffer = GetTextLines() as IVsTextBuffer;
			if (!(GetTextLines() is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;

			return IVsTextBuffer.Reserved1();
		}

		public int Reserved10()
		{
			var IVsTextBuffer = GetTextLines() as IVsTextBuffer;
			if (!(GetTextLines() is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;

			return IVsTextBuffer.Reserved10();
		}

		public int Reserved2()
		{
			var IVsTextBuffer = GetTextLines() as IVsTextBuffer;
			if (!(GetTextLines() is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;

			return IVsTextBuffer.Reserved2();
		}

		public int Reserved3()
		{
			var IVsTextBuffer = GetTextLines() as IVsTextBuffer;
			if (!(GetTextLines() is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;

			return IVsTextBuffer.Reserved3();
		}

		public int Reserved4()
		{
			var IVsTextBuffer = GetTextLines() as IVsTextBuffer;
			if (!(GetTextLines() is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;

			return IVsTextBuffer.Reserved4();
		}

		public int Reserved5()
		{
			var IVsTextBuffer = GetTextLines() as IVsTextBuffer;
			if (!(GetTextLines() is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;

			return IVsTextBuffer.Reserved5();
		}

		public int Reserved6()
		{
			var IVsTextBuffer = GetTextLines() as IVsTextBuffer;
			if (!(GetTextLines() is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;

			return IVsTextBuffer.Reserved6();
		}

		public int Reserved7()
		{
			var IVsTextBuffer = GetTextLines() as IVsTextBuffer;
			if (!(GetTextLines() is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;

			return IVsTextBuffer.Reserved7();
		}

		public int Reserved8()
		{
			var IVsTextBuffer = GetTextLines() as IVsTextBuffer;
			if (!(GetTextLines() is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;

			return IVsTextBuffer.Reserved8();
		}

		public int Reserved9()
		{
			var IVsTextBuffer = GetTextLines() as IVsTextBuffer;
			if (!(GetTextLines() is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;

			return IVsTextBuffer.Reserved9();
		}

		public int SetLanguageServiceID(ref Guid langSID)
		{
			var IVsTextBuffer = GetTextLines() as IVsTextBuffer;
			if (!(GetTextLines() is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;

			return IVsTextBuffer.SetLanguageServiceID(ref langSID);
		}

		public int SetStateFlags(uint dwReadOnlyFlags)
		{
			var IVsTextBuffer = GetTextLines() as IVsTextBuffer;
			if (!(GetTextLines() is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;

			return IVsTextBuffer.SetStateFlags(dwReadOnlyFlags);
		}

		public int UnlockBuffer()
		{
			var IVsTextBuffer = GetTextLines() as IVsTextBuffer;
			if (!(GetTextLines() is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;

			return IVsTextBuffer.UnlockBuffer();
		}

		public int UnlockBufferEx(uint dwFlags)
		{
			var IVsTextBuffer = GetTextLines() as IVsTextBuffer;
			if (!(GetTextLines() is IVsTextBuffer))
				return VSConstants.E_NOTIMPL;

			return IVsTextBuffer.UnlockBufferEx(dwFlags);
		}

		/// <summary>
		/// Change-tracking calls forward to the buffer; GetTrackChanges reports 0 when there is
		/// none.
		/// </summary>
		int IVsTextBufferEx.GetTrackChanges(out int fTrack)
		{
			if (!(GetTextLines() is IVsTextBufferEx))
			{
				fTrack = 0;
				return VSConstants.E_NOTIMPL;
			}
			return ((IVsTextBufferEx)GetTextLines()).GetTrackChanges(out fTrack);
		}

		int IVsTextBufferEx.SetTrackChangesSuppression(int fSuppress)
		{
			if (!(GetTextLines() is IVsTextBufferEx))
				return VSConstants.E_NOTIMPL;
			return ((IVsTextBufferEx) GetTextLines()).SetTrackChangesSuppression(fSuppress);
		}

		/// <summary>
		/// Every IVsTextLayer member forwards to the text buffer and zeroes or nulls its out values
		/// with E_NOTIMPL when none exists.
		/// </summary>
		int IVsTextLayer.BaseLineIndexToLocal(int iBaseLine, int iBaseCol, out int piLocalLine, out int piLocalCol)
		{
			var IVsTextLayer = GetTextLines() as IVsTextLayer;
			if (IVsTextLayer == null)
			{
				piLocalLine = piLocalCol = 0;
				return VSConstants.E_NOTIMPL;
			}
			return IVsTextLayer.BaseLineIndexToLocal(iBaseLine, iBaseCol, out piLocalLine, out piLocalCol);
		}

		int IVsTextLayer.CanReplaceLines(int iStartLine, int iStartCol, int iEndLine, int iEndCol, int iNewLength)
		{
			var IVsTextLayer = GetTextLines() as IVsTextLayer;
			if (IVsTextLayer == null)
				return VSConstants.E_NOTIMPL;

			return IVsTextLayer.CanReplaceLines(iStartLine, iStartCol, iEndLine, iEndCol, iNewLength);
		}

		int IVsTextLayer.CopyLineText(int iStartLine, int iStartCol, int iEndLine, int iEndCol, IntPtr pszBuf, ref int pcchBuf)
		{
			var IVsTextLayer = GetTextLines() as IVsTextLayer;
			if (IVsTextLayer == null)
				return VSConstants.E_NOTIMPL;

			return IVsTextLayer.CopyLineText(iStartLine, iStartCol, iEndLine, iEndCol, pszBuf, ref pcchBuf);
		}

		int IVsTextLayer.CreateTrackingPoint(int iLine, int iCol, out IVsTextTrackingPoint ppPoint)
		{
			var IVsTextLayer = GetTextLines() as IVsTextLayer;
			if (IVsTextLayer == null)
			{
				ppPoint = null;
				return VSConstants.E_NOTIMPL;
			}

			return IVsTextLayer.CreateTrackingPoint(iLine, iCol, out ppPoint);
		}

		int IVsTextLayer.DeeperLayerLineIndexToLocal(uint grfFlags, IVsTextLayer pDeeperLayer, int iDeeperLayerLine, int iDeeperLayerCol, out int piLocalLine, out int piLocalCol)
		{
			var IVsTextLayer = GetTextLines() as IVsTextLayer;
			if (IVsTextLayer == null)
			{
				piLocalLine = piLocalCol = 0;
				return VSConstants.E_NOTIMPL;
			}

			return IVsTextLayer.DeeperLayerLineIndexToLocal(grfFlags, pDeeperLayer, iDeeperLayerLine, iDeeperLayerCol, out piLocalLine, out piLocalCol);
		}

		int IVsTextLayer.EnumLayerMarkers(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, int iMarkerType, uint iFlags, out IVsEnumLayerMarkers ppEnum)
		{
			var IVsTextLayer = GetTextLines() as IVsTextLayer;
			if (IVsTextLayer == null)
			{
				ppEnum = null;
				return VSConstants.E_NOTIMPL;
			}

			return IVsTextLayer.EnumLayerMarkers(iStartLine, iStartIndex, iEndLine, iEndIndex, iMarkerType, iFlags, out ppEnum);
		}

		int IVsTextLayer.GetBaseBuffer(out IVsTextLines ppBaseBuffer)
		{
			var textLayer = GetTextLines() as IVsTextLayer;
			if (textLayer == null)
			{
				ppBaseBuffer = null;
				return VSConstants.E_NOTIMPL;
			}

			return textLayer.GetBaseBuffer(out ppBaseBuffer);
		}

		int IVsTextLayer.GetLastLineIndex(out int piLine, out int piIndex)
		{
			var IVsTextLayer = GetTextLines() as IVsTextLayer;
			if (IVsTextLayer == null)
			{
				piLine = piIndex = 0;
				return VSConstants.E_NOTIMPL;
			}

			return IVsTextLayer.GetLastLineIndex(out piLine, out piIndex);
		}

		int IVsTextLayer.GetLengthOfLine(int iLine, out int piLength)
		{
			var IVsTextLayer = GetTextLines() as IVsTextLayer;
			if (IVsTextLayer == null)
			{
				piLength = 0;
				return VSConstants.E_NOTIMPL;
			}

			return IVsTextLayer.GetLengthOfLine(iLine, out piLength);
		}

		int IVsTextLayer.GetLineCount(out int piLines)
		{
			var IVsTextLayer = GetTextLines() as IVsTextLayer;
			if (IVsTextLayer == null)
			{
				piLines = 0;
				return VSConstants.E_NOTIMPL;
			}

			return IVsTextLayer.GetLineCount(out piLines);
		}

		int IVsTextLayer.GetLineDataEx(uint grfFlags, int iLine, int iStartIndex, int iLen, LINEDATAEX[] pLineDataEx, MARKERDATA[] pMarkerData)
		{
			var IVsTextLayer = GetTextLines() as IVsTextLayer;
			if (IVsTextLayer == null)
				return VSConstants.E_NOTIMPL;

			return IVsTextLayer.GetLineDataEx(grfFlags, iLine, iStartIndex, iLen, pLineDataEx, pMarkerData);
		}

		int IVsTextLayer.GetLineText(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, out string pbstrBuf)
		{
			var IVsTextLayer = GetTextLines() as IVsTextLayer;
			if (IVsTextLayer == null)
			{
				pbstrBuf = string.Empty;
				return VSConstants.E_NOTIMPL;
			}

			return IVsTextLayer.GetLineText(iStartLine, iStartIndex, iEndLine, iEndIndex, out pbstrBuf);
		}

		int IVsTextLayer.GetMarkerData(int iMarkerType, int iMarkerData, MARKERDATA[] pMarkerData)
		{
			var IVsTextLayer = GetTextLines() as IVsTextLayer;
			if (IVsTextLayer == null)
				return VSConstants.E_NOTIMPL;

			return IVsTextLayer.GetMarkerData(iMarkerType, iMarkerData, pMarkerData);
		}

		int IVsTextLayer.LocalLineIndexToBase(int iLocalLine, int iLocalCol, out int piBaseLine, out int piBaseCol)
		{
			var IVsTextLayer = GetTextLines() as IVsTextLayer;
			if (IVsTextLayer == null)
			{
				piBaseLine = piBaseCol = 0;
				return VSConstants.E_NOTIMPL;
			}
			return IVsTextLayer.LocalLineIndexToBase(iLocalLine, iLocalCol, out piBaseLine, out piBaseCol);
		}

		int IVsTextLayer.LocalLineIndexToDeeperLayer(IVsTextLayer pDeeperLayer, int iLocalLine, int iLocalCol, out int piDeeperLayerLine, out int piDeeperLayerCol)
		{
			var IVsTextLayer = GetTextLines() as IVsTextLayer;
			if (IVsTextLayer == null)
			{
				piDeeperLayerLine = piDeeperLayerCol = 0;
				return VSConstants.E_NOTIMPL;
			}

			return IVsTextLayer.LocalLineIndexToDeeperLayer(pDeeperLayer, iLocalLine, iLocalCol, out piDeeperLayerLine, out piDeeperLayerCol);
		}

		int IVsTextLayer.LockBufferEx(uint dwFlags)
		{
			var IVsTextLayer = GetTextLines() as IVsTextLayer;
			if (IVsTextLayer == null)
				return VSConstants.E_NOTIMPL;

			return IVsTextLayer.LockBufferEx(dwFlags);
		}

		int IVsTextLayer.MapLocalSpansToTextOriginatingLayer(uint grfFlags, IVsEnumTextSpans pSpansIn, out IVsTextLayer ppOriginatingLayer, out IVsEnumTextSpans ppSpansOut)
		{
			var IVsTextLayer = GetTextLines() as IVsTextLayer;
			if (IVsTextLayer == null)
			{
				ppOriginatingLayer = null; ppSpansOut = null;
				return VSConstants.E_NOTIMPL;
			}

			return IVsTextLayer.MapLocalSpansToTextOriginatingLayer(grfFlags, pSpansIn, out ppOriginatingLayer, out ppSpansOut);
		}

		int IVsTextLayer.ReleaseLineDataEx(LINEDATAEX[] pLineDataEx)
		{
			var IVsTextLayer = GetTextLines() as IVsTextLayer;
			if (IVsTextLayer == null)
				return VSConstants.E_NOTIMPL;
			return IVsTextLayer.ReleaseLineDataEx(pLineDataEx);
		}

		int IVsTextLayer.ReleaseMarkerData(MARKERDATA[] pMarkerData)
		{
			var IVsTextLayer = GetTextLines() as IVsTextLayer;
			if (IVsTextLayer == null)
				return VSConstants.E_NOTIMPL;

			return IVsTextLayer.ReleaseMarkerData(pMarkerData);
		}

		int IVsTextLayer.ReplaceLines(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, IntPtr pszText, int iNewLength, TextSpan[] pChangedSpan)
		{
			var IVsTextLayer = GetTextLines() as IVsTextLayer;
			if (IVsTextLayer == null)
				return VSConstants.E_NOTIMPL;

			return IVsTextLayer.ReplaceLines(iStartLine, iStartIndex, iEndLine, iEndIndex, pszText, iNewLength, pChangedSpan);

		}

		int IVsTextLayer.ReplaceLinesEx(uint grfOptions, int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, IntPtr pszText, int iNewLength, TextSpan[] pChangedSpan)
		{
			var IVsTextLayer = GetTextLines() as IVsTextLayer;
			if (IVsTextLayer == null)
				return VSConstants.E_NOTIMPL;

			return IVsTextLayer.ReplaceLinesEx(grfOptions, iStartLine, iStartIndex, iEndLine, iEndIndex, pszText, iNewLength,
				pChangedSpan);
		}

		int IVsTextLayer.UnlockBufferEx(uint dwFlags)
		{
			var TextLayer = GetTextLines() as IVsTextLayer;
			if (TextLayer == null)
				return VSConstants.E_NOTIMPL;

			return TextLayer.UnlockBufferEx(dwFlags);
		}

		/// <summary>
		/// IVsTextLayer2 end-of-line queries follow the same forwarding rule.
		/// </summary>
		int IVsTextLayer2.GetEolLengthEx(LINEDATAEX[] pLineDataEx, out uint pcchEol)
		{
			var textLayer = GetTextLines() as IVsTextLayer2;
			if (textLayer == null)
			{
				pcchEol = 0;
				return VSConstants.E_NOTIMPL;
			}

			return textLayer.GetEolLengthEx(pLineDataEx, out pcchEol);
		}

		int IVsTextLayer2.GetEolTextEx(LINEDATAEX[] pLineDataEx, out string pbstrEol)
		{
			var textLayer = GetTextLines() as IVsTextLayer2;
			if (textLayer == null)
			{
				pbstrEol = string.Empty;
				return VSConstants.E_NOTIMPL;
			}

			return textLayer.GetEolTextEx(pLineDataEx, out pbstrEol);
		}

		int IVsTextLayer2.GetEolTypeEx(LINEDATAEX[] pLineDataEx, out uint piEolType)
		{
			var textLayer = GetTextLines() as IVsTextLayer2;
			if (textLayer == null)
			{
				piEolType = 0;
				return VSConstants.E_NOTIMPL;
			}

			return textLayer.GetEolTypeEx(pLineDataEx, out piEolType);
		}

		/// <summary>
		/// Every IVsTextStream member forwards to the text buffer; without one, cookies, points and
		/// markers come back zero or null with E_NOTIMPL.
		/// </summary>
		int IVsTextStream.AdviseTextStreamEvents(IVsTextStreamEvents pTextStreamEvents, out uint pdwCookie)
		{
			var TextStream = GetTextLines() as IVsTextStream;
			if (TextStream == null)
			{
				pdwCookie = 0;
				return VSConstants.E_NOTIMPL;
			}

			return TextStream.AdviseTextStreamEvents(pTextStreamEvents, out pdwCookie);
		}

		int IVsTextStream.CanReplaceStream(int iStartPos, int iEndPos, int iNewLength)
		{
			var TextStream = GetTextLines() as IVsTextStream;
			if (TextStream == null)
				return VSConstants.E_NOTIMPL;

			return TextStream.CanReplaceStream(iStartPos, iEndPos, iNewLength);
		}

		int IVsTextStream.CreateEditPoint(int iPos, out object ppEditPoint)
		{
			var TextStream = GetTextLines() as IVsTextStream;
			if (TextStream == null)
			{
				ppEditPoint = null;
				return VSConstants.E_NOTIMPL;
			}

			return TextStream.CreateEditPoint(iPos, out ppEditPoint);
		}

		int IVsTextStream.CreateStreamMarker(int iPos, int iLength, int iMarkerType, IVsTextMarkerClient pClient, IVsTextStreamMarker[] ppMarker)
		{
			var TextStream = GetTextLines() as IVsTextStream;
			if (TextStream == null)
				return VSConstants.E_NOTIMPL;

			return TextStream.CreateStreamMarker(iPos, iLength, iMarkerType, pClient, ppMarker);
		}

		int IVsTextStream.CreateTextPoint(int iPos, out object ppTextPoint)
		{
			var TextStream = GetTextLines() as IVsTextStream;
			if (TextStream == null)
			{
				ppTextPoint = null;
				return VSConstants.E_NOTIMPL;
			}

			return TextStream.CreateTextPoint(iPos, out ppTextPoint);
		}

		int IVsTextStream.EnumMarkers(int iPos, int iLength, int iMarkerType, uint dwFlags, out IVsEnumStreamMarkers ppEnum)
		{
			var TextStream = GetTextLines() as IVsTextStream;
			if (TextStream == null)
			{
				ppEnum = null;
				return VSConstants.E_NOTIMPL;
			}

			return TextStream.EnumMarkers(iPos, iLength, iMarkerType, dwFlags, out ppEnum);
		}

		int IVsTextStream.FindMarkerByPosition(int iPos, int iMarkerType, uint dwFlags, out IVsTextStreamMarker ppMarker)
		{
			var TextStream = GetTextLines() as IVsTextStream;
			if (TextStream == null)
			{
				ppMarker = null;
				return VSConstants.E_NOTIMPL;
			}

			return TextStream.FindMarkerByPosition(iPos, iMarkerType, dwFlags, out ppMarker);
		}

		int IVsTextStream.GetStream(int iPos, int iLength, IntPtr pszText)
		{
			var IVsTextStream = GetTextLines() as IVsTextStream;
			if (IVsTextStream == null)
				return VSConstants.E_NOTIMPL;
			return IVsTextStream.GetStream(iPos, iLength, pszText);
		}

		int IVsTextStream.ReloadStream(int iPos, int iOldLen, IntPtr pszText, int iNewLen)
		{
			var IVsTextStream = GetTextLines() as IVsTextStream;
			if (IVsTextStream == null)
				return VSConstants.E_NOTIMPL;

			return IVsTextStream.ReloadStream(iPos, iOldLen, pszText, iNewLen);
		}

		int IVsTextStream.ReplaceStream(int iPos, int iOldLen, IntPtr pszText, int iNewLen)
		{
			var IVsTextStream = GetTextLines() as IVsTextStream;
			if (IVsTextStream == null)
				return VSConstants.E_NOTIMPL;

			return IVsTextStream.ReplaceStream(iPos, iOldLen, pszText, iNewLen);
		}

		int IVsTextStream.ReplaceStreamEx(uint dwFlags, int iPos, int iOldLen, IntPtr pszText, int iNewLen, out int piNewEndPos)
		{
			var IVsTextStream = GetTextLines() as IVsTextStream;
			if (IVsTextStream == null)
			{
				piNewEndPos = 0;
				return VSConstants.E_NOTIMPL;
			}

			return IVsTextStream.ReplaceStreamEx(dwFlags, iPos, iOldLen, pszText, iNewLen, out piNewEndPos);
		}

		int IVsTextStream.UnadviseTextStreamEvents(uint dwCookie)
		{
			var IVsTextStream = GetTextLines() as IVsTextStream;
			if (IVsTextStream == null)
				return VSConstants.E_NOTIMPL;

			return IVsTextStream.UnadviseTextStreamEvents(dwCookie);
		}

		/// <summary>
		/// Line scanning forwards to the buffer; Read returns an empty string and no end-of-line
		/// without one.
		/// </summary>
		int IVsTextScanner.CloseScan()
		{
			var IVsTextScanner = GetTextLines() as IVsTextScanner;
			if (IVsTextScanner == null)
				return VSConstants.E_NOTIMPL;

			return IVsTextScanner.CloseScan();
		}

		int IVsTextScanner.OpenScan()
		{
			var IVsTextScanner = GetTextLines() as IVsTextScanner;
			if (IVsTextScanner == null)
				return VSConstants.E_NOTIMPL;

			return IVsTextScanner.OpenScan();
		}

		int IVsTextScanner.Read(out string pbstrBuf, out int pfEol)
		{
			var IVsTextScanner = GetTextLines() as IVsTextScanner;
			if (IVsTextScanner == null)
			{
				pbstrBuf = string.Empty; pfEol = 0;
				return VSConstants.E_NOTIMPL;
			}

			return IVsTextScanner.Read(out pbstrBuf, out pfEol);
		}

		/// <summary>
		/// Full-text scanning follows the same forwarding rule as the line scanner.
		/// </summary>
		int IVsFullTextScanner.CloseFullTextScan()
		{
			var IVsFullTextScanner = GetTextLines() as IVsFullTextScanner;
			if (IVsFullTextScanner == null)
				return VSConstants.E_NOTIMPL;

			return IVsFullTextScanner.CloseFullTextScan();
		}

		int IVsFullTextScanner.FullTextRead(out string pbstrBuf, out int pfEol)
		{
			var IVsFullTextScanner = GetTextLines() as IVsFullTextScanner;
			if (IVsFullTextScanner == null)
			{
				pbstrBuf = string.Empty; pfEol = 0;
				return VSConstants.E_NOTIMPL;
			}
			return IVsFullTextScanner.FullTextRead(out pbstrBuf, out pfEol);
		}

		int IVsFullTextScanner.OpenFullTextScan()
		{
			var IVsFullTextScanner = GetTextLines() as IVsFullTextScanner;
			if (IVsFullTextScanner == null)
				return VSConstants.E_NOTIMPL;

			return IVsFullTextScanner.OpenFullTextScan();
		}

		/// <summary>
		/// Extended content initialisation forwards to the buffer only.
		/// </summary>
		int IVsTextBufferTempInit.InitializeContentEx(BUFFERINITEX[] pBuffInit)
		{
			var IVsTextBufferTempInit = GetTextLines() as IVsTextBufferTempInit;
			if (IVsTextBufferTempInit == null)
				return VSConstants.E_NOTIMPL;

			return IVsTextBufferTempInit.InitializeContentEx(pBuffInit);
		}

		/// <summary>
		/// Pending batch updates are flushed by the buffer, if one is visible.
		/// </summary>
		int IVsBatchUpdate.FlushPendingUpdates(uint dwDontBeginNewUpdates)
		{
			var batchUpdate = GetTextLines() as IVsBatchUpdate;
			if (batchUpdate == null)
				return VSConstants.E_NOTIMPL;

			return batchUpdate.FlushPendingUpdates(dwDontBeginNewUpdates);
		}

		/// <summary>
		/// The highlight rectangle comes from the code window; without one pRect is left untouched.
		/// </summary>
		int IVsHighlight.GetHighlightRect(Microsoft.VisualStudio.OLE.Interop.RECT[] pRect)
		{
			var highlight = GetCodeWindow() as IVsHighlight;
			if (highlight == null)
				return VSConstants.E_NOTIMPL;

			return highlight.GetHighlightRect(pRect);
		}

		/// <summary>
		/// Colour state queries and recolouring forward to the buffer; GetColorStateAtStartOfLine
		/// reports 0 without one.
		/// </summary>
		int IVsTextColorState.GetColorStateAtStartOfLine(int iLine, out int piColorState)
		{
			var IVsTextColorState = GetTextLines() as IVsTextColorState;
			if (IVsTextColorState == null)
			{
				piColorState = 0;
				return VSConstants.E_NOTIMPL;
			}

			return IVsTextColorState.GetColorStateAtStartOfLine(iLine, out piColorState);
		}

		int IVsTextColorState.ReColorizeLines(int iLine, int iLastLineExcl)
		{
			var IVsTextColorState = GetTextLines() as IVsTextColorState;
			if (IVsTextColorState == null)
				return VSConstants.E_NOTIMPL;

			return IVsTextColorState.ReColorizeLines(iLine, iLastLineExcl);
		}

		/// <summary>
		/// Compound actions open, close, flush and abort on the buffer; with no buffer each returns
		/// E_NOTIMPL and nothing is grouped.
		/// </summary>
		int IVsCompoundAction.AbortCompoundAction()
		{
			var IVsCompoundAction = GetTextLines() as IVsCompoundAction;
			if (IVsCompoundAction == null)
				return VSConstants.E_NOTIMPL;
			return IVsCompoundAction.AbortCompoundAction();
		}

		int IVsCompoundAction.CloseCompoundAction()
		{
			var IVsCompoundAction = GetTextLines() as IVsCompoundAction;
			if (IVsCompoundAction == null)
				return VSConstants.E_NOTIMPL;
			return IVsCompoundAction.CloseCompoundAction();
		}

		int IVsCompoundAction.FlushEditActions()
		{
			var IVsCompoundAction = GetTextLines() as IVsCompoundAction;
			if (IVsCompoundAction == null)
				return VSConstants.E_NOTIMPL;
			return IVsCompoundAction.FlushEditActions();
		}

		int IVsCompoundAction.OpenCompoundAction(string bstrDescription)
		{
			var IVsCompoundAction = GetTextLines() as IVsCompoundAction;
			if (IVsCompoundAction == null)
				return VSConstants.E_NOTIMPL;
			return IVsCompoundAction.OpenCompoundAction(bstrDescription);
		}

		/// <summary>
		/// Compound view changes forward to the buffer in the same way.
		/// </summary>
		int IVsCompoundViewChange.CloseCompoundViewChange()
		{
			var compoundViewChange = GetTextLines() as IVsCompoundViewChange;
			if (compoundViewChange == null)
				return VSConstants.E_NOTIMPL;

			return compoundViewChange.CloseCompoundViewChange();
		}

		int IVsCompoundViewChange.OpenCompoundViewChange()
		{
			var IVsCompoundViewChange = GetTextLines() as IVsCompoundViewChange;
			if (IVsCompoundViewChange == null)
				return VSConstants.E_NOTIMPL;
			return IVsCompoundViewChange.OpenCompoundViewChange();
		}

		/// <summary>
		/// The linked-undo notice forwards to the buffer; without one E_NOTIMPL is returned.
		/// </summary>
		int IVsLinkedUndoClient.OnInterveningUnitBlockingLinkedUndo()
		{
			var linkedUndoClient = GetTextLines() as IVsLinkedUndoClient;
			if (linkedUndoClient == null)
				return VSConstants.E_NOTIMPL;

			return linkedUndoClient.OnInterveningUnitBlockingLinkedUndo();
		}

		#endregion Methods
	}
}
