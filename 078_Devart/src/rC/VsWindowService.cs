/*
 * Manages the IDE's windows for the shell: document windows built on VsDocumentWindow and tool
 * windows built on HWE, all held in the base WindowService list. The constructor subscribes to IDE
 * selection events. OnElementValueChanged maps a newly active frame back to one of these windows
 * and updates the active window, the last active window and the active document.
 * OnCmdUIContextChanged raises CmdUIContextChanged for the matching UI context. Editor controllers
 * registered by factory id are handed to new document windows, and document window creation also
 * ties the document to a hierarchy item and the running document table. Unload removes the
 * selection subscription.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.Vs;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using OLE = Microsoft.VisualStudio.OLE.Interop;
using SHELL = Microsoft.VisualStudio.Shell.Interop;

namespace rC
{
    internal class VsWindowService : WindowService, IVsSelectionEvents, IVsWindowService
    {
		private IVsServiceProvider serviceProvider;
		private IVsUIShell uiShell;
		private IVsMonitorSelection monitorSelection;
		/// <summary>
		/// Controllers keyed by editor factory id; CreateDocumentWindow looks them up with the
		/// document's EditorFactoryId and passes null when none is registered.
		/// </summary>
		private Dictionary<Guid, Devart.Shell.Vs.IEditorController> editorControllers = new Dictionary<Guid, Devart.Shell.Vs.IEditorController>();
        /// <summary>
        /// Editor factories keyed by file extension, filled by RegisterEditorFactory; a duplicate
        /// extension throws.
        /// </summary>
        private Dictionary<string, IVsEditorFactory> editorFactories = new Dictionary<string, IVsEditorFactory>();
        /// <summary>
        /// Cookie from AdviseSelectionEvents; Unload checks it against zero and resets it, so
        /// unsubscribing runs once.
        /// </summary>
        private uint selectionEventsCookie;
		/// <summary>
		/// Last window known to be active. ActiveDocumentWindow falls back to it when the base has
		/// no active document window, and frame-close and selection events clear it.
		/// </summary>
		private IWindow lastActiveWindow;
        internal event SWZ CmdUIContextChanged;

		public VsWindowService(IVsServiceProvider serviceProvider)
		{
			if (serviceProvider == null)
				throw new ArgumentNullException("serviceProvider");
			this.serviceProvider = serviceProvider;
			uiShell = serviceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell;
			monitorSelection = serviceProvider.GetService(typeof(SVsShellMonitorSelection)) as IVsMonitorSelection;
			// Subscribing here means OnElementValueChanged and OnCmdUIContextChanged can be called
			// as soon as the object exists.
			monitorSelection.AdviseSelectionEvents(this, out selectionEventsCookie);
		}

		public bool AddWindow(IWindow window)
		{
			// Returns false for null or for a window already listed, so this method never adds a
			// duplicate.
			if (window == null || base.List.Contains(window))
				return false;
			this.List.Add(window);
			return true;
		}

		public override IWindow ActiveDocumentWindow
		{
			get
			{
				IWindow window = base.ActiveDocumentWindow;
				if (window != null)
					return window;
				return lastActiveWindow;
			}
		}

        public void RegisterEditorFactory(IVsEditorFactory factory)
        {
			// factory must be a VsBaseEditorFactory or the cast throws. Extensions are added one
			// at a time, so when a later extension is a duplicate, the earlier ones are already
			// registered when the exception is thrown.
			foreach (string extension in ((VsBaseEditorFactory)factory).GetExtensions())
			{
				if (editorFactories.ContainsKey(extension))
				{
					throw new ArgumentException(string.Format("Factory for {0} allready exists.", extension));
				}
				editorFactories.Add(extension, factory);
			}
        }

        public override IToolWindow CreateToolWindow(Guid factoryId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// When the base finds no tool window for the slot, a new HWE for that slot is created with
        /// an empty factory id and no caption or icon, and added to InnerList.
        /// </summary>
        public override IToolWindow FindToolWindow(Guid persistenceSlot)
        {
            IToolWindow toolWindow = base.FindToolWindow(persistenceSlot);
            if (toolWindow == null)
            {
                toolWindow = new HWE(this.serviceProvider, persistenceSlot, Guid.Empty, null, null);
                InnerList.Add(toolWindow);
            }
            return toolWindow;
        }

        /// <summary>
        /// For a document without a window, a hierarchy item is resolved and a window is created
        /// and activated. For a document that has one, its hierarchy link is refreshed and
        /// re-registered in the running document table under the same moniker. Returns null for a
        /// null document or when window creation fails.
        /// </summary>
        public override IDocumentWindow CreateDocumentWindow(IDocument document)
        {
            if (document == null)
                return null;
            IDocumentWindow window = document.Window;
			if (window == null)
			{
				uint itemId;
				IVsUIHierarchy pHier = null;
				// The project's own item id is used only when the document belongs to an IProject,
				// its item maps to a hierarchy item, and that hierarchy maps back to the same
				// project. Otherwise kWA.AOL supplies the hierarchy and item id.
				if (!(document.Hierarchy is IProject) || !VsProjUtil.Node2HierItemId(document.Item, out pHier, out itemId, this.serviceProvider) || (VsProjUtil.Hier2Proj(pHier) != (IProject)document.Hierarchy))
				{
					((kWA) ServiceManager.Documents).AOL(document, out pHier, out itemId);
				}
				window = this.CreateDocumentWindow(document, pHier, itemId, false);
				if (window != null)
				{
					window.Activate();
				}
			}
			else
			{
				IVsUIHierarchy pHier = null;
				uint itemId;
				// Same check as above, plus the case of a window tied to an item whose document no
				// longer has one. In those cases the window's hierarchy and item are cleared
				// before kWA.AOL supplies new ones.
				if (((window.Item != null) && (document.Item == null)) || !(document.Hierarchy is IProject) || !VsProjUtil.Node2HierItemId(document.Item, out pHier, out itemId, this.serviceProvider) || (VsProjUtil.Hier2Proj(pHier) != (IProject)document.Hierarchy))
				{
					((VsDocumentWindow)window).Hierarchy = null;
					((VsDocumentWindow)window).Item = null;
					((kWA) ServiceManager.Documents).AOL(document, out pHier, out itemId);
				}
				// RenameDocument needs a raw IVsHierarchy pointer, so the hierarchy is queried for
				// that interface. The IUnknown is released right after the query and the interface
				// pointer after the call.
				IntPtr ppUnkInner = Marshal.GetIUnknownForObject(pHier);
				IntPtr ppvObject;
				Guid riid = typeof(IVsHierarchy).GUID;
				Marshal.QueryInterface(ppUnkInner, ref riid, out ppvObject);
				Marshal.Release(ppUnkInner);
				((IVsRunningDocumentTable) this.serviceProvider.GetService(typeof(SVsRunningDocumentTable).GUID)).RenameDocument(document.Moniker, document.Moniker, ppvObject, itemId);
				Marshal.Release(ppvObject);
			}
			return window;
        }

        /// <summary>
        /// Creates the VsDocumentWindow if the document has none, then activates it. It hands plain
        /// file documents outside any project to the external files manager and raises
        /// OnWindowCreated. If no window results, kWA.SOT is called with the document and null is
        /// returned.
        /// </summary>
        public IDocumentWindow CreateDocumentWindow(IDocument document, IVsHierarchy hierarchy, uint itemId, bool newFile)
        {
            VsDocumentWindow wt = (VsDocumentWindow)document.Window;
            if (wt == null)
            {
                uint cookie = 0;
                IntPtr ppunkDocData = IntPtr.Zero;
                IVsHierarchy hier;
                uint hierItemId;
				IVsRunningDocumentTable runningDocumentTable = (IVsRunningDocumentTable) ((IServiceProvider) serviceProvider).GetService(typeof (SVsRunningDocumentTable));
				// An existing running document table entry for the moniker overrides the hierarchy
				// and item id passed in, and its cookie is kept for the editor.
				if ((runningDocumentTable.FindAndLockDocument(0, document.Moniker, out hier, out hierItemId, out ppunkDocData, out cookie) == 0) && (hier != null))
				{
					hierarchy = hier;
					itemId = hierItemId;
				}
				// Only the hierarchy, item id and cookie are needed, so the doc data pointer is
				// released right away.
				if (ppunkDocData != IntPtr.Zero)
				{
					Marshal.Release(ppunkDocData);
					ppunkDocData = IntPtr.Zero;
				}
				((kWA) ServiceManager.Documents).qOZ(document, hierarchy, itemId);
				try
				{
					Devart.Shell.Vs.IEditorController controller = null;
					this.editorControllers.TryGetValue(document.EditorFactoryId, out controller);
					wt = new VsDocumentWindow(serviceProvider, document, hierarchy as IVsUIHierarchy, itemId, newFile, controller);
					this.List.Add(wt);
					// A cookie of 0 means no running document table entry was found, so uOp is not
					// called.
					if (cookie != 0)
					{
						((dWM)wt.Editor).uOp(cookie);
					}
				}
				catch (Exception exception)
				{
					// If the VsDocumentWindow constructor throws, wt stays null and the else
					// branch below runs; a failure after construction leaves wt set.
					Tracer.WriteException(exception);
				}
            }
            if (wt != null)
            {
				wt.Activate();
				// Only non-virtual file documents that are not part of an IProject and have a
				// frame go to the external files manager, which transfers the moniker onto itself.
				if (!document.Virtual && ServiceManager.Documents.IsFileDocument(document.Moniker) && !(document.Hierarchy is IProject)
                   && wt.Frame != null)
				{
					// This step uses the service provider stored in ServiceManager.Globals, not
					// the one given to this service.
					IVsServiceProvider vsServiceProvider = (IVsServiceProvider)ServiceManager.Globals[fK.foH];
					IVsExternalFilesManager vsExternalFilesManager = (IVsExternalFilesManager)vsServiceProvider.GetService(typeof(SVsExternalFilesManager));
					if (vsExternalFilesManager.TransferDocument(document.Moniker, document.Moniker, wt.Frame) == VSConstants.S_OK)
					{
						IVsRunningDocumentTable service = (IVsRunningDocumentTable) ((IServiceProvider) vsServiceProvider).GetService(typeof (SVsRunningDocumentTable));
						uint cookie = 0;
						IntPtr ppunkDocData = IntPtr.Zero;
						if (service.FindAndLockDocument(0, document.Moniker, out hierarchy, out itemId, out ppunkDocData, out cookie) == VSConstants.S_OK)
						{
							hierarchy.SetProperty(itemId, (int)__VSHPROPID.VSHPROPID_IsNewUnsavedItem, document.IsNew);
							hierarchy.SetProperty(itemId, (int)__VSHPROPID.VSHPROPID_SaveName, document.Moniker);
							hierarchy.SetProperty(itemId, (int)__VSHPROPID.VSHPROPID_Name, document.Moniker);
							hierarchy.SetProperty(itemId, (int)__VSHPROPID.VSHPROPID_Caption, document.Name);
							// With the hierarchy entry updated, the window's
							// OnDocumentStateChanged refreshes its caption and dirty state.
							document.Window.OnDocumentStateChanged();
						}
						if (ppunkDocData != IntPtr.Zero)
						{
							Marshal.Release(ppunkDocData);
							ppunkDocData = IntPtr.Zero;
						}
					}
				}
				this.OnWindowCreated(wt);
			}
			else
			{
				((kWA) ServiceManager.Documents).SOT(document);
			}
            return wt;
        }


        public override void Unload()
        {
            // Unsubscribes only once: cookie and monitor are cleared, so a repeated Unload skips
            // this block.
            if ((this.selectionEventsCookie != 0) && (this.monitorSelection != null))
            {
                this.monitorSelection.UnadviseSelectionEvents(this.selectionEventsCookie);
                this.selectionEventsCookie = 0;
                this.monitorSelection = null;
            }
            base.Unload();
        }

        #region Window Events

        /// <summary>
        /// lastActiveWindow and the active window are cleared only when the closing frame belongs
        /// to lastActiveWindow. The active document is cleared separately whenever the closing
        /// window shows it.
        /// </summary>
        internal void OnWindowFrameClosed(IVsWindowFrame frame, IWindow window)
        {
            IVsWindowFrame windowFrame = null;
            if (lastActiveWindow is HWE)
            {
                windowFrame = ((HWE)lastActiveWindow).kuT();
            }
            else if (lastActiveWindow is VsDocumentWindow)
            {
                windowFrame = ((VsDocumentWindow)lastActiveWindow).Frame;
            }
            // If lastActiveWindow is null or of neither type, windowFrame stays null and matches
            // only a null frame.
            if (windowFrame == frame)
            {
                this.lastActiveWindow = null;
                if (window == this.ActiveWindow)
                {
                    this.ActiveWindow = null;
                }
            }
            if ((window is IDocumentWindow) && (((IDocumentWindow)window).Document == ServiceManager.Documents.ActiveDocument))
            {
                ServiceManager.Documents.ActiveDocument = null;
            }
        }

        protected override IToolWindow CreateToolWindow(Guid factoryId, Guid persistenceSlot, string caption, Image icon)
        {
            HWE hwe = new HWE(serviceProvider, persistenceSlot, factoryId, caption, icon);
            List.Add(hwe);
            return hwe;
        }

        /// <summary>
        /// Raises the event only for the first UI context whose vu8 value equals the cookie; with
        /// no subscribers or no match nothing happens. Returns 0 in every case.
        /// </summary>
        public int OnCmdUIContextChanged(uint dwCmdUICookie, int fActive)
        {
            if (CmdUIContextChanged != null)
            {
                foreach (nW2 uiContext in ServiceManager.UIContexts.Contexts)
                {
                    if (uiContext.vu8() == dwCmdUICookie)
                    {
                        CmdUIContextChanged(uiContext, fActive != 0);
                        break;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Only window-frame and document-frame changes whose new value is null or a frame are
        /// handled, and every path returns 0.
        /// </summary>
        public int OnElementValueChanged(uint elementid, object value, object newValue)
        {
            if (ServiceManager.Documents == null)
                return 0;
			if (elementid == (uint)VSConstants.VSSELELEMID.SEID_WindowFrame || elementid == (uint)VSConstants.VSSELELEMID.SEID_DocumentFrame)
			{
				if (newValue == null || newValue is IVsWindowFrame)
				{
					IVsWindowFrame frame = (IVsWindowFrame)newValue;
					// An HWE for which BuL is false is dropped as the last active window before
					// the new frame is examined.
					if ((lastActiveWindow is HWE) && !((HWE)lastActiveWindow).BuL())
					{
						lastActiveWindow = null;
					}
					// A null frame means nothing is active, so the active document and window are
					// cleared, with suppressContextChange set around the ActiveWindow change.
					if (frame == null)
					{
						((kWA) ServiceManager.Documents).ActiveDocument = null;
						suppressContextChange = true;
						ActiveWindow = null;
						suppressContextChange = false;
						return 0;
					}
					object pvar;
					// Frame properties -3008 and -3000 are read by numeric id. A failed
					// GetProperty keeps the defaults: lastActiveWindow unchanged and flag false.
					if (frame.GetProperty(-3008, out pvar) == 0 && (HWE.Ioe)pvar == HWE.Ioe.eIfz)
					{
						lastActiveWindow = null;
					}
					bool flag = false;
					if (frame.GetProperty(-3000, out pvar) == 0 && (int)pvar == 1)
					{
						flag = true;
					}
					// The first window whose frame equals the new frame wins. A matching HWE
					// becomes active and, if BuL is true, also last active. A matching document
					// window becomes last active and active, gets an owner caption when its
					// caption is empty, and sets the active document. If its active view's control
					// is an IToolWindowControl, that control is notified.
					foreach (IWindow window in this)
					{
						HWE hwe = window as HWE;
						if (hwe != null)
						{
							if (frame != hwe.kuT())
								continue;
							if (hwe.BuL())
								lastActiveWindow = window;
							ActiveWindow = window;
							return 0;
						}
						else
						{
							VsDocumentWindow wt = window as VsDocumentWindow;
							if ((wt != null) && (frame == wt.Frame))
							{
								lastActiveWindow = window;
								if (string.IsNullOrEmpty(window.Caption))
								{
									wt.UpdateOwnerCaption();
								}
								ActiveWindow = window;
								IDocument document = wt.Document;
                                ((kWA) ServiceManager.Documents).ActiveDocument = document;
                                // document is the one wt holds, so document.Window reaches the
                                // same window's active view.
                                if (document.Window.ActiveView != null)
								{
									IToolWindowControl toolWindowControl = document.Window.ActiveView.Control as IToolWindowControl;
									if (toolWindowControl != null)
									{
										toolWindowControl.OnToolWindowActivated();
									}
								}
								return 0;
							}
						}
					}
					// No window matched. A document-frame change clears the last active window,
					// the active document and the active window. A window-frame change only clears
					// the active window, suppressing context change unless flag was set from
					// property -3000.
					if (elementid == (uint)VSConstants.VSSELELEMID.SEID_DocumentFrame)
					{
						lastActiveWindow = null;
						((kWA) ServiceManager.Documents).ActiveDocument = null;
						base.ActiveWindow = null;
					}
					else if (elementid == (uint)VSConstants.VSSELELEMID.SEID_WindowFrame)
					{
						if (!flag)
						{
							suppressContextChange = true;
						}
						base.ActiveWindow = null;
						if (!flag)
						{
							suppressContextChange = false;
						}
					}
					return 0;
				}
			}
            return 0;
        }

        /// <summary>
        /// Selection changes are acknowledged with 0 and otherwise ignored.
        /// </summary>
        public int OnSelectionChanged(IVsHierarchy pHierOld, uint itemidOld, IVsMultiItemSelect pMISOld, ISelectionContainer pSCOld, IVsHierarchy pHierNew, uint itemidNew, IVsMultiItemSelect pMISNew, ISelectionContainer pSCNew)
        {
            return 0;
        }

        #endregion

        #region IVsWindowService Members

        public bool CreatingDocumentDialog
        {
            get
            {
                return this.creatingDocumentDialog;
            }
        }

        /// <summary>
        /// window must be a VsDocumentWindow or the cast throws; null gives null.
        /// </summary>
        public IVsWindowFrame GetWindowFrame(IDocumentWindow window)
        {
			if (window == null)
			{
				return null;
			}
            return ((VsDocumentWindow)window).Frame;
        }
        #endregion

        #region IVsWindowService Members

        /// <summary>
        /// Empty ids and null controllers are refused, and Dictionary.Add throws ArgumentException
        /// for an id that is already registered.
        /// </summary>
        public void RegisterEditorController(Guid factoryId, Devart.Shell.Vs.IEditorController controller)
        {
            if (factoryId == Guid.Empty)
                throw new ArgumentException("editorFactoryId");
            if (controller == null)
                throw new ArgumentNullException("controller");

            this.editorControllers.Add(factoryId, controller);
        }

        #endregion
    }
}
