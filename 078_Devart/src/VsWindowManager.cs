/*
 * Window service for the Visual Studio shell. It keeps the list of document and tool windows,
 * creates a document window for a document, and tracks which frame is active. Creating a window
 * means resolving a hierarchy item, registering the document with the document service, building a
 * VsDocumentWindow with the controller registered for the document's editor factory, and moving
 * file documents into the shell's external files. The constructor subscribes to shell selection
 * events, and Unload unsubscribes. OnElementValueChanged maps each activated frame to
 * ActiveWindow, the fallback active document window and the active document.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Devart.Shell;
using Devart.Shell.Vs;

using Microsoft.Win32;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

using VSConstants = Microsoft.VisualStudio.VSConstants;
using DocumentEditorControl = YX.DocumentWindowPane;

internal class VsWindowManager : WindowService, IVsSelectionEvents, IVsWindowService
{
	#region Private members

	/// <summary>
	/// Frame property read in OnElementValueChanged and compared with
	/// VsToolWindow.WindowState.Preview.
	/// </summary>
	private const int WindowStatePropertyId = -3008;

	private IVsServiceProvider serviceProvider;

	private IVsUIShell uiShell;
	private IVsMonitorSelection monitorSelection;
	/// <summary>
	/// Nonzero while subscribed to selection events; Unload treats zero as already unsubscribed.
	/// </summary>
	private uint selectionEventCookie;
	// Read by the shell's document dialogs; no file of the tree sets it.
	private bool creatingDocumentDialog;
	/// <summary>
	/// The document window, or hidden tool window, last matched to an activated frame. It is the
	/// fallback when the base class reports no active document window.
	/// </summary>
	private IWindow activeDocumentWindow;
	/// <summary>
	/// Multicast delegate fired from OnCmdUIContextChanged; changed only under the synchronized add
	/// and remove methods.
	/// </summary>
	private UIContextChangedHandler uiContextActivated;

	/// <summary>
	/// Controllers keyed by editor factory id; factories keyed by extension string with the default
	/// comparer, which is case-sensitive.
	/// </summary>
	private Dictionary<Guid, IEditorController> controllers = new Dictionary<Guid, IEditorController>();
	private Dictionary<string, IVsEditorFactory> factories = new Dictionary<string, IVsEditorFactory>();

	/// <summary>
	/// Gets active window.
	/// </summary>
	public override IWindow ActiveDocumentWindow
	{
		get
		{
			// The base class's answer wins; the locally tracked window is used only when that is
			// null.
			IWindow win = base.ActiveDocumentWindow;
			if (win != null)
				return win;
			else
				return activeDocumentWindow;
		}
	}
	#endregion

	#region Constructors

	/// <summary>
	/// Initializes a new instance of the <see cref="VsWindowManager"/> class.
	/// </summary>
	/// <param name="serviceProvider">The service provider.</param>
	public VsWindowManager(IVsServiceProvider serviceProvider)
	{
		if (serviceProvider == null)
			throw new ArgumentNullException("serviceProvider");

		this.serviceProvider = serviceProvider;
		this.uiShell = serviceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell;
		this.monitorSelection = serviceProvider.GetService(typeof(SVsShellMonitorSelection)) as IVsMonitorSelection;

		// Subscribes this instance to selection and command UI context events; the cookie is
		// needed to unsubscribe in Unload.
		this.monitorSelection.AdviseSelectionEvents(this, out selectionEventCookie);
	}
	#endregion

	#region Public members
	public bool CreatingDocumentDialog
	{
		get { return creatingDocumentDialog; }
	}

	public IVsWindowFrame GetWindowFrame(IDocumentWindow window)
	{
		if (window == null)
			return null;

		// The cast means any IDocumentWindow other than VsDocumentWindow throws
		// InvalidCastException.
		return ((VsDocumentWindow)window).GetWindowFrame();
	}

	/// <summary>
	/// Adds window to the service.
	/// </summary>
	/// <param name="window">Window.</param>
	public bool AddWindow(IWindow window)
	{
		// Returns false for null or for a window the list already contains, so each window is
		// listed at most once.
		if (window == null || List.Contains(window))
			return false;

		List.Add(window);
		return true;
	}

	/// <summary>
	/// Synchronized locks this instance, so concurrent add and remove calls cannot lose a handler
	/// while replacing the delegate.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void AddWindowChangedHandler(UIContextChangedHandler handler)
	{
		uiContextActivated = (UIContextChangedHandler)Delegate.Combine(uiContextActivated, handler);
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void RemoveWindowChangedHandler(UIContextChangedHandler handler)
	{
		uiContextActivated = (UIContextChangedHandler)Delegate.Remove(uiContextActivated, handler);
	}

	/// <summary>
	/// Called when a frame goes away. If it is the active document or tool window's frame, the
	/// tracked window is cleared, and ActiveWindow too when the given window is the active one.
	/// Separately, if the window's document is the active document, that is cleared.
	/// </summary>
	internal void ClearWindowFrame(IVsWindowFrame frame, IWindow window)
	{
		IVsWindowFrame activeFrame = null;
		if (activeDocumentWindow is VsToolWindow)
			activeFrame = ((VsToolWindow)activeDocumentWindow).GetWindowFrame();
		else if (activeDocumentWindow is VsDocumentWindow)
			activeFrame = ((VsDocumentWindow)activeDocumentWindow).GetWindowFrame();

		if (activeFrame == frame)
		{
			activeDocumentWindow = null;
			if (window == ActiveWindow)
				ActiveWindow = null;
		}

		IDocumentWindow documentWindow = window as IDocumentWindow;
		if (documentWindow != null && documentWindow.Document == ServiceManager.Documents.ActiveDocument)
			ServiceManager.Documents.ActiveDocument = null;
	}
	#endregion

	#region Override members

	/// <summary>
	/// Finds tool window with specified identifier.
	/// </summary>
	/// <param name="id">Window identifier.</param>
	/// <returns>Found window if it exists, or a new VsToolWindow instance with the specified ID.</returns>
	public override IToolWindow FindToolWindow(Guid id)
	{
		IToolWindow tw = base.FindToolWindow(id);
		// An unknown id gets a new VsToolWindow with an empty module id and no caption or image,
		// stored so later lookups return the same instance.
		if (tw == null)
		{
			tw = new VsToolWindow(serviceProvider, Guid.Empty, id, null, null);
			InnerList.Add(tw);
		}
		return tw;
	}

	protected override IToolWindow CreateToolWindow(Guid windowId, Guid moduleId, string caption, int icon)
	{
		// The icon index is resolved to an image through the image service before the window is
		// built.
		VsToolWindow tw = new VsToolWindow(serviceProvider, moduleId, windowId, caption, ServiceManager.Images.GetImage(icon));
		List.Add(tw);
		return tw;
	}

	public override void Unload()
	{
		// Zeroing the cookie and dropping the monitor makes a second Unload skip the unsubscribe.
		if (selectionEventCookie != 0 && monitorSelection != null)
		{
			monitorSelection.UnadviseSelectionEvents(selectionEventCookie);
			selectionEventCookie = 0;
			monitorSelection = null;
		}
		base.Unload();
	}

	public void RegisterEditorFactory(IVsEditorFactory factory)
	{
		// Each extension is added in turn. A duplicate throws, but extensions added before it stay
		// registered; with {".a", ".b"} and ".b" taken, ".a" is registered and then the exception
		// is thrown.
		string[] exts = ((VsBaseEditorFactory)factory).GetExtensions();
		foreach (string s in exts)
		{
			if (factories.ContainsKey(s))
				throw new ArgumentException(string.Format("Factory for {0} allready exists.", s));
			factories.Add(s, factory);
		}
	}

	/// <summary>
	/// Registers the edit controller.
	/// </summary>
	/// <param name="editorFactoryId">Editor factory identifier.</param>
	/// <param name="controller">The controller.</param>
	public void RegisterEditorController(Guid editorFactoryId, IEditorController controller)
	{
		if (editorFactoryId == Guid.Empty)
			throw new ArgumentException("editorFactoryId");

		if (controller == null)
			throw new ArgumentNullException("controller");

		// A second controller for the same factory id makes Dictionary.Add throw
		// ArgumentException.
		controllers.Add(editorFactoryId, controller);
	}

	/// <summary>
	/// Creates document window with the specified document.
	/// </summary>
	/// <param name="document">The document.</param>
	/// <returns>Document window.</returns>
	public override IDocumentWindow CreateDocumentWindow(IDocument document)
	{
		// A null document gives null. A document without a window gets a new one, which is
		// activated. A document that has a window gets its hierarchy item resolved again, and the
		// running document table entry is re-owned by that item.
		if (document == null)
			return null;

		IDocumentWindow win = document.Window;
		// If window is null
		if (win == null)
		{
			uint itemId;
			IVsUIHierarchy vsHier = null;

			// The project node is used only if the hierarchy is a project, the node maps to a
			// shell item, and that item belongs to the same project. Otherwise the document
			// service supplies the item. Short-circuiting means the mapping is tried only for
			// projects.
			if (!(document.Hierarchy is IProject) ||
				!VsProjUtil.Node2HierItemId(document.Item, out vsHier, out itemId, serviceProvider) ||
				VsProjUtil.Hier2Proj(vsHier) != (IProject)document.Hierarchy)
			{
				VsDocumentService ds = (VsDocumentService)ServiceManager.Documents;
				ds.GetHierarchyItem(document, out vsHier, out itemId);
			}

			win = CreateDocumentWindow(document, (IVsHierarchy)vsHier, itemId, false);
			if (win != null)
				win.Activate();
		}
		else
		{
			uint itemId;
			IVsUIHierarchy vsHier = null;

			// The window's own hierarchy and item are cleared when the document has lost the item
			// the window still holds, or when project mapping fails as above.
			if (win.Item != null && document.Item == null ||
				(!(document.Hierarchy is IProject) ||
				!VsProjUtil.Node2HierItemId(document.Item, out vsHier, out itemId, serviceProvider) ||
				VsProjUtil.Hier2Proj(vsHier) != (IProject)document.Hierarchy))
			{
				((VsDocumentWindow)win).ClearHierarchy(null);
				((VsDocumentWindow)win).SetItem(null);

				VsDocumentService ds = (VsDocumentService)ServiceManager.Documents;
				ds.GetHierarchyItem(document, out vsHier, out itemId);
			}

			// QueryInterface returns an IVsHierarchy pointer with its own reference. The IUnknown
			// is released at once, and that pointer after RenameDocument.
			IntPtr IUnknown = Marshal.GetIUnknownForObject(vsHier);
			IntPtr IVsHier;
			Guid IID_IVsHierarchy = typeof(IVsHierarchy).GUID;
			Marshal.QueryInterface(IUnknown, ref IID_IVsHierarchy, out IVsHier);
			Marshal.Release(IUnknown);

			IVsRunningDocumentTable srp = (IVsRunningDocumentTable)serviceProvider.GetService(typeof(SVsRunningDocumentTable).GUID);

			// Old and new monikers are the same, so only the owning hierarchy and item id of the
			// table entry change.
			srp.RenameDocument(document.Moniker, document.Moniker, IVsHier, itemId);
			Marshal.Release(IVsHier);
		}

		return win;
	}

	/// <summary>
	/// If the document already has a window, none is built. Otherwise an existing table entry's
	/// hierarchy, item and cookie take precedence over the arguments. With fDontCreateWindow the
	/// window gets no frame, which also skips the external files step. A null window after
	/// construction releases the document from the document service.
	/// </summary>
	public IDocumentWindow CreateDocumentWindow(IDocument document, IVsHierarchy hierarchy, uint itemId, bool fDontCreateWindow)
	{
		VsDocumentWindow window = (VsDocumentWindow)document.Window;
		if (window == null)
		{
			IVsRunningDocumentTable rdt = (IVsRunningDocumentTable)serviceProvider.GetService(typeof(SVsRunningDocumentTable));

			uint docCookie = 0;
			IntPtr docData = IntPtr.Zero;
			IVsHierarchy vsHierarchy;
			uint vsItemId;

			// The table's hierarchy and item replace the arguments only when the lookup succeeds
			// and returns a hierarchy; the cookie is kept either way.
			if (rdt.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, document.Moniker, out vsHierarchy, out vsItemId, out docData, out docCookie) == VSConstants.S_OK && vsHierarchy != null)
			{
				hierarchy = vsHierarchy;
				itemId = vsItemId;
			}

			// The doc data pointer carries a reference even with RDT_NoLock, so it is released
			// here.
			if (docData != IntPtr.Zero)
			{
				Marshal.Release(docData);
				docData = IntPtr.Zero;
			}

			VsDocumentService ds = (VsDocumentService)ServiceManager.Documents;
			// The document is registered before the window is built, so the constructor and
			// document service see the same hierarchy item.
			ds.RegisterDocument(document, hierarchy, itemId);

			try
			{
				IEditorController controller = null;
				this.controllers.TryGetValue(document.EditorFactoryId, out controller);

				// A missing controller leaves null, and the window then uses an empty command UI
				// guid.
				window = new VsDocumentWindow(this.serviceProvider, document, hierarchy as IVsUIHierarchy, itemId, fDontCreateWindow, controller);
				List.Add(window);

				// A zero cookie means the document was not in the table, so the editor's cookie is
				// left as is.
				if (docCookie != 0)
				{
					((DocumentEditorControl)window.Editor).SetDocCookie(docCookie);
				}
			}
			catch (Exception e)
			{
				// Exceptions are traced and swallowed. If the constructor threw, window stays null
				// and the document is released below.
				Devart.Shell.Utils.Tracer.WriteException(e);
			}
		}

		if (window != null)
		{
			window.Activate();

			// Only real file documents outside a project, with a frame, are moved into the shell's
			// external files handling.
			if (!document.Virtual && ServiceManager.Documents.IsFileDocument(document.Moniker) && !(document.Hierarchy is IProject) && window.GetWindowFrame() != null)
			{
				IVsServiceProvider sp = (IVsServiceProvider)ServiceManager.Globals[CommandSet.ServiceProviderKey];

				IVsExternalFilesManager externalFilesManager = sp.GetService(typeof(SVsExternalFilesManager)) as IVsExternalFilesManager;
				int res = externalFilesManager.TransferDocument(document.Moniker, document.Moniker, window.GetWindowFrame());
				if (VSConstants.S_OK == res)
				{
					IVsRunningDocumentTable _rdt = (IVsRunningDocumentTable)sp.GetService(typeof(SVsRunningDocumentTable));

					uint docCookie = 0;
					IntPtr docData = IntPtr.Zero;

					if (_rdt.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, document.Moniker, out hierarchy, out itemId, out docData, out docCookie) == VSConstants.S_OK)
					{
						hierarchy.SetProperty(itemId, (int)__VSHPROPID.VSHPROPID_IsNewUnsavedItem, document.IsNew);
						hierarchy.SetProperty(itemId, (int)__VSHPROPID.VSHPROPID_SaveName, document.Moniker);
						hierarchy.SetProperty(itemId, (int)__VSHPROPID.VSHPROPID_Name, document.Moniker);
						hierarchy.SetProperty(itemId, (int)__VSHPROPID.VSHPROPID_Caption, document.Name);

						// document.Window is the window created here, so the new frame gets the
						// full state sync, caption and dirty feedback.
						document.Window.OnDocumentStateChanged();
					}

					if (docData != IntPtr.Zero)
					{
						Marshal.Release(docData);
						docData = IntPtr.Zero;
					}
				}
			}

			// Raised for found and newly created windows alike, after activation.
			OnWindowCreated(window);
		}
		else
		{
			((VsDocumentService)ServiceManager.Documents).ReleaseDocument(document);
		}

		return window;
	}

	#region IVsSelectionEvents Members

	public int OnCmdUIContextChanged(uint dwCmdUICookie, int fActive)
	{
		// Only the first context whose cookie matches is reported, with fActive turned into a
		// bool; the return is S_OK even when nothing matches.
		if (uiContextActivated != null)
		{
			foreach (CommandUIContext c in ServiceManager.UIContexts.Contexts)
			{
				if (c.GetContextCookie() == dwCmdUICookie)
				{
					uiContextActivated(c, fActive != 0);
					break;
				}
			}
		}
		return 0;
	}

	public int OnElementValueChanged(uint elementid, object varValueOld, object varValueNew)
	{
		if (ServiceManager.Documents == null)
			return VSConstants.S_OK;

		// Only window-frame and document-frame element changes that carry an IVsWindowFrame are
		// handled; everything else returns S_OK untouched.
		if (elementid == (uint)(VSConstants.VSSELELEMID.SEID_WindowFrame) || elementid == (uint)(VSConstants.VSSELELEMID.SEID_DocumentFrame))
		{
			if (varValueNew is IVsWindowFrame)
			{
				IVsWindowFrame frame = (IVsWindowFrame)varValueNew;

				// A visible tool window no longer counts as the active document window once
				// another frame activates, and neither does a frame in the preview state.
				if (activeDocumentWindow is VsToolWindow && !((VsToolWindow)activeDocumentWindow).IsHidden())
					activeDocumentWindow = null;

				object var;

				if (frame.GetProperty(WindowStatePropertyId, out var) == VSConstants.S_OK)
				{
					if ((VsToolWindow.WindowState)var == VsToolWindow.WindowState.Preview)
						activeDocumentWindow = null;
				}

				bool isDocumentFrame = false;
				if (frame.GetProperty((int)__VSFPROPID.VSFPROPID_Type, out var) == VSConstants.S_OK)
				{
					if ((int)var == (int)__WindowFrameTypeFlags.WINDOWFRAMETYPE_Document)
						isDocumentFrame = true;
				}

				// The first window owning the frame wins and ends the call. A tool window becomes
				// ActiveWindow, and also the active document window only while hidden. A document
				// window becomes both, and its document becomes the active document.
				foreach (IWindow win in this)
				{
					VsToolWindow toolWindow = win as VsToolWindow;
					if (toolWindow != null)
					{
						if (frame != toolWindow.GetWindowFrame())
							continue;

						if (toolWindow.IsHidden())
							activeDocumentWindow = win;

						ActiveWindow = win;

						return VSConstants.S_OK;
					}
					else
					{
						VsDocumentWindow docWin = win as VsDocumentWindow;
						if (docWin != null && frame == docWin.GetWindowFrame())
						{
							activeDocumentWindow = win;
							if (string.IsNullOrEmpty(win.Caption))
								docWin.SyncCaption();
							ActiveWindow = win;

							IDocument doc = docWin.Document;

							((VsDocumentService)ServiceManager.Documents).ActiveDocument = doc;

							// The active view's control is told of activation only when it
							// implements IToolWindowControl.
							if (doc.Window.ActiveView != null)
							{
								IToolWindowControl twc = doc.Window.ActiveView.Control as IToolWindowControl;
								if (twc != null)
									twc.OnToolWindowActivated();
							}

							return VSConstants.S_OK;
						}
					}
				}

				// No window owns the frame. For a document frame, active document, document window
				// and ActiveWindow are all cleared.
				if (elementid == (uint)(VSConstants.VSSELELEMID.SEID_DocumentFrame))
				{
					activeDocumentWindow = null;

					((VsDocumentService)ServiceManager.Documents).ActiveDocument = null;

					ActiveWindow = null;
				}
				else if (elementid == (uint)(VSConstants.VSSELELEMID.SEID_WindowFrame))
				{
					// For a window frame only ActiveWindow is cleared, with suppressEvents raised
					// around the assignment when the frame is not a document frame.
					if (!isDocumentFrame)
						suppressEvents = true;
					ActiveWindow = null;
					if (!isDocumentFrame)
						suppressEvents = false;
				}
				return VSConstants.S_OK;
			}
		}

		return VSConstants.S_OK;
	}

	/// <summary>
	/// Hierarchy selection changes are ignored; this always returns S_OK.
	/// </summary>
	public int OnSelectionChanged(
		IVsHierarchy pHierOld,
		uint itemidOld,
		IVsMultiItemSelect pMISOld,
		ISelectionContainer pSCOld,
		IVsHierarchy pHierNew,
		uint itemidNew,
		IVsMultiItemSelect pMISNew,
		ISelectionContainer pSCNew)
	{
		return VSConstants.S_OK;
	}

	#endregion

	#endregion
}
