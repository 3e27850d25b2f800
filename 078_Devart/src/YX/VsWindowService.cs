/*
 * Tracks the IDE's tool and document windows and keeps the active window, the last active window
 * and the active document in step with frame changes reported by the shell. The constructor
 * subscribes to selection events and Unload ends that subscription. In between,
 * OnElementValueChanged matches each newly active frame to a wrapped window, nLa for tools and bL6
 * for documents. It also updates the shared lastActiveWindow, which ActiveDocumentWindow and
 * OnFrameClosed read as well. Document windows are created through the running document table: the
 * public CreateDocumentWindow resolves the document's hierarchy and item, then the overload builds
 * the bL6 window with any editor controller registered for the document's editor factory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.Shell.Vs;
using Devart.Shell;
using Devart.Shell.Utils;

namespace YX
{
	internal class VsWindowService : WindowService, IVsSelectionEvents, IVsWindowService
	{
        /// <summary>
        /// Frame property read in OnElementValueChanged. When it reports nLa.yjA.DockeMiniumize,
        /// lastActiveWindow is cleared for that frame.
        /// </summary>
        private const int WindowStatePropertyId = -3008;
        /// <summary>
        /// Value of VSFPROPID_Type that marks a frame as a document frame.
        /// </summary>
        private const int DocumentFrameType = 1;

		public VsWindowService (IVsServiceProvider serviceProvider)
		{
			if (serviceProvider == null)
			{
				throw new ArgumentNullException("serviceProvider");
			}

			this.vsServiceProvider = serviceProvider;
			this.uiShell = serviceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell;

            this.monitorSelection = serviceProvider.GetService(typeof(SVsShellMonitorSelection)) as IVsMonitorSelection;
            // The cookie is kept so that Unload can unsubscribe exactly once.
            this.monitorSelection.AdviseSelectionEvents(this, out this.selectionEventsCookie);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddWindow(IWindow window)
        {
            // Rejects null and any window already in List, returning false instead of adding a
            // duplicate.
            if (window == null)
                return false;
            if (this.List.Contains(window))
                return false;
            this.List.Add(window);
            return true;
        }

        public override IWindow ActiveDocumentWindow
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // When the base has no active document window, falls back to the last active
                // window. OnElementValueChanged may also have set that to an nLa tool window.
                IWindow tw = base.ActiveDocumentWindow;
                if (tw != null)
                    return tw;
                return this.lastActiveWindow;
            }
        }

        public void RegisterEditorFactory(IVsEditorFactory factory)
        {
            // The factory must be a VsBaseEditorFactory. A duplicate extension throws, but
            // extensions added earlier in the same call stay registered. Keys are compared
            // ordinally and case-sensitively.
            foreach (string s in
                ((VsBaseEditorFactory) factory).GetExtensions())
            {
                if (this.editorFactories.ContainsKey(s))
                {
                    throw new ArgumentException(string.Format("Factory for {0} allready exists.", s));
                }

                this.editorFactories.Add(s, factory);
            }
        }

        public override IToolWindow FindToolWindow(Guid windowType)
        {
            IToolWindow tw = base.FindToolWindow(windowType);

            // An unknown type gets an nLa with an empty factory GUID and no caption or glyph. It
            // is added to InnerList, while CreateToolWindow adds to List.
            if (tw == null)
            {
                tw = new nLa(this.vsServiceProvider, Guid.Empty, windowType, null, null);
                this.InnerList.Add(tw);
            }

            return tw;
        }

        public override IDocumentWindow CreateDocumentWindow(IDocument document)
        {
            if (document == null)
                return null;

            IDocumentWindow window = document.Window;

            if (window == null)
            {
                uint itemID;
                IVsUIHierarchy vsHierarchy = null;

                // The project's own hierarchy and item ID are used only when three things hold:
                // the document belongs to an IProject, Node2HierItemId resolves its item, and that
                // hierarchy maps back to the same project. Otherwise ULh.TtV supplies both.
                if (!(document.Hierarchy is IProject && VsProjUtil.Node2HierItemId(document.Item, out vsHierarchy, out itemID, this.vsServiceProvider) && VsProjUtil.Hier2Proj(vsHierarchy) == (IProject)document.Hierarchy))
                {
                    ULh impl = (ULh)Devart.Shell.ServiceManager.Documents;
                    impl.TtV(document, out vsHierarchy, out itemID);
                }

                // createdByExtenstion is false for windows opened through this path.
                window = this.CreateDocumentWindow(document, vsHierarchy, itemID, false);

                if (window != null)
                {
                    window.Activate();
                }
            }
            else
            {
                bL6 dw = (bL6)window;
                uint itemID;
                IVsUIHierarchy vsHierarchy = null;

                // Besides the project check above, the window's stored hierarchy and item are also
                // dropped when the window has an item but the document no longer does.
                if ((dw.Item != null && document.Item == null) || (!(document.Hierarchy is IProject && VsProjUtil.Node2HierItemId(document.Item, out vsHierarchy, out itemID, this.vsServiceProvider) && VsProjUtil.Hier2Proj(vsHierarchy) == (IProject)document.Hierarchy)))
                {
                    dw.Hierarchy = null;
                    dw.Item = null;

                    ULh impl = (ULh)Devart.Shell.ServiceManager.Documents;
                    impl.TtV(document, out vsHierarchy, out itemID);
                }

                // RenameDocument needs an IVsHierarchy pointer. The IUnknown is queried for it and
                // released, and the queried pointer is released after the call, which balances
                // both reference counts.
                IntPtr punkHierarchy = System.Runtime.InteropServices.Marshal.GetIUnknownForObject(vsHierarchy);
                IntPtr hierarchyPtr;
                Guid IID_IVsHierarchy = typeof(IVsHierarchy).GUID;
                System.Runtime.InteropServices.Marshal.QueryInterface(punkHierarchy, ref IID_IVsHierarchy, out hierarchyPtr);
                System.Runtime.InteropServices.Marshal.Release(punkHierarchy);

                IVsRunningDocumentTable tbl = (IVsRunningDocumentTable)this.vsServiceProvider.GetService(typeof(SVsRunningDocumentTable).GUID);
                // Passes the same moniker as old and new name, so only the hierarchy and item ID
                // recorded in the table change.
                tbl.RenameDocument(document.Moniker, document.Moniker, hierarchyPtr, itemID);
                System.Runtime.InteropServices.Marshal.Release(hierarchyPtr);
            }

            return window;
        }

        public IDocumentWindow CreateDocumentWindow(IDocument document, IVsHierarchy hierarchy, uint itemID, bool createdByExtenstion)
        {
            bL6 window = (bL6)document.Window;
            if (window == null)
            {
                IVsRunningDocumentTable rdt = (IVsRunningDocumentTable)((System.IServiceProvider)this.vsServiceProvider).GetService(typeof(SVsRunningDocumentTable));
                uint docCookie = 0;
                IntPtr pUnkDocData = IntPtr.Zero;
                IVsHierarchy open_hierarchy;
                uint open_itemId;
                // NoLock lookup. If the document is already in the running document table with a
                // hierarchy, that hierarchy and item ID replace the ones passed in.
                if (rdt.FindAndLockDocument(
                    (uint)_VSRDTFLAGS.RDT_NoLock,
                    document.Moniker,
                    out open_hierarchy,
                    out open_itemId,
                    out pUnkDocData,
                    out docCookie) == VSConstants.S_OK)
                {
                    if (open_hierarchy != null)
                    {
                        hierarchy = open_hierarchy;
                        itemID = open_itemId;
                    }
                }

                // The lookup returns an AddRef'd document data pointer. It is released here
                // because only the cookie and hierarchy are used.
                if (pUnkDocData != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.Release(pUnkDocData);
                    pUnkDocData = IntPtr.Zero;
                }

                ULh impl = (ULh)Devart.Shell.ServiceManager.Documents;
                impl.ute(document, hierarchy, itemID);


                try
                {
                    IEditorController editorController = null;
                    // Leaves the controller null when none is registered for the document's editor
                    // factory.
                    this.editorControllers.TryGetValue(document.EditorFactoryId, out editorController);
                    window = new bL6(this.vsServiceProvider, document, hierarchy as IVsUIHierarchy, itemID, createdByExtenstion,
                        editorController);
                    this.List.Add(window);

                    // A nonzero cookie means the document was already in the table, and the new
                    // editor receives it through PtU.
                    if (docCookie != 0)
                    {
                        ((aLR)(window.Editor)).PtU(docCookie);

                    }
                }
                catch (Exception ex)
                {
                    // The failure is traced. If it happened before window was assigned, window
                    // stays null and ULh.Ttd is called below.
                    Devart.Shell.Utils.Tracer.WriteException(ex);
                }
            }

            if (window != null)
            {
                window.Activate();

                if (!document.Virtual && Devart.Shell.ServiceManager.Documents.IsFileDocument(document.Moniker))
                {
                    // Only a non-virtual file document outside an IProject hierarchy, whose window
                    // has a frame, is handed to the external files manager taken from
                    // Globals[sT.Hml].
                    if (!(document.Hierarchy is IProject) && window.PhD() != null)
                    {
                        IVsServiceProvider shell = (IVsServiceProvider)Devart.Shell.ServiceManager.Globals[sT.Hml];

                        IVsExternalFilesManager eManager = ((System.IServiceProvider)shell).
                            GetService(typeof(SVsExternalFilesManager)) as IVsExternalFilesManager;

                        int hr = eManager.TransferDocument(document.Moniker, document.Moniker, window.PhD());

                        if (hr == (int)VSConstants.S_OK)
                        {
                            IVsRunningDocumentTable tbl = (IVsRunningDocumentTable)((System.IServiceProvider)shell).
                                GetService(typeof(SVsRunningDocumentTable));

                            uint docCookie = 0;
                            IntPtr pUnkDocData = IntPtr.Zero;
                            // On success, this lookup overwrites hierarchy and itemID with the
                            // transferred entry. The entry then takes the document's new-item
                            // state, moniker and name.
                            if (tbl.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock,
                                document.Moniker, out hierarchy, out itemID, out pUnkDocData, out docCookie) == (int)VSConstants.S_OK)
                            {
                                hierarchy.SetProperty(itemID, (int)__VSHPROPID.VSHPROPID_IsNewUnsavedItem, document.IsNew);
                                hierarchy.SetProperty(itemID, (int)__VSHPROPID.VSHPROPID_SaveName, document.Moniker);
                                hierarchy.SetProperty(itemID, (int)__VSHPROPID.VSHPROPID_Name, document.Moniker);
                                hierarchy.SetProperty(itemID, (int)__VSHPROPID.VSHPROPID_Caption, document.Name);
                                document.Window.OnDocumentStateChanged();
                            }

                            if (pUnkDocData != IntPtr.Zero)
                            {
                                System.Runtime.InteropServices.Marshal.Release(pUnkDocData);
                                pUnkDocData = IntPtr.Zero;
                            }
                        }
                    }
                }

                this.OnWindowCreated(window);
            }
            else
            {
                // Reached when no window could be created.
                ULh impl = (ULh)Devart.Shell.ServiceManager.Documents;
                impl.Ttd(document);
            }


            return window;
        }

        public override void Unload()
        {
            // Unsubscribes at most once: the cookie is reset and the monitor dropped, so a second
            // Unload skips this block.
            if (this.selectionEventsCookie != VSConstants.VSCOOKIE_NIL && this.monitorSelection != null)
            {
                this.monitorSelection.UnadviseSelectionEvents(this.selectionEventsCookie);
                this.selectionEventsCookie = VSConstants.VSCOOKIE_NIL;
                this.monitorSelection = null;
            }
            base.Unload();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void OnFrameClosed(IVsWindowFrame frame, IWindow window)
        {
            IVsWindowFrame activeFrame = null;
            // The frame of the last active window comes from Uug for nLa and from PhD for bL6. Any
            // other window type leaves it null.
            if (this.lastActiveWindow is nLa)
                activeFrame = ((nLa)this.lastActiveWindow).Uug();
            else if (this.lastActiveWindow is bL6)
                activeFrame = ((bL6)this.lastActiveWindow).PhD();
            // The last active and active windows are cleared only when the closing frame belongs
            // to the last active window. The active document check below does not depend on this.
            if (activeFrame == frame)
            {
                this.lastActiveWindow = null;
                if (window == this.ActiveWindow)
                    this.ActiveWindow = null;
            }

            if (window is IDocumentWindow && ((IDocumentWindow)window).Document == ServiceManager.Documents.ActiveDocument)
                ServiceManager.Documents.ActiveDocument = null;
        }

        protected override IToolWindow CreateToolWindow(Guid key, Guid factory, string caption, Image glyph)
        {
            // Unlike FindToolWindow, this adds the new window to List.
            nLa result = new nLa(this.vsServiceProvider, factory, key, caption, glyph);
            this.List.Add(result);
            return result;
        }

        public int OnCmdUIContextChanged(uint dwCmdUICookie, int fActive)
        {
            // Without subscribers nothing is scanned. Otherwise the first context whose cuC()
            // equals the cookie is reported, with fActive turned into a bool, and the scan stops
            // there.
            if (this.uiContextChangedHandler != null)
            {
                foreach (OLd uctx in (IEnumerable)ServiceManager.UIContexts.Contexts)
                {
                    if (uctx.cuC() == dwCmdUICookie)
                    {
                        this.uiContextChangedHandler(uctx, fActive != 0);
                        break;
                    }
                }
            }
            return VSConstants.S_OK;
        }

        public int OnElementValueChanged(uint elementid, object oldValue, object newValue)
        {
            // Frame events that arrive while Documents is null are ignored.
            if (ServiceManager.Documents == null)
                return VSConstants.S_OK;

            if (elementid == (uint)VSConstants.VSSELELEMID.SEID_WindowFrame || elementid == (uint)VSConstants.VSSELELEMID.SEID_DocumentFrame)
            {
                // A new value that is neither null nor a frame falls through to S_OK without any
                // change.
                if (newValue == null || newValue is IVsWindowFrame)
                {
                    IVsWindowFrame frame = (IVsWindowFrame)newValue;

                    // An nLa whose xuv() is false is not kept as the last active window.
                    if (this.lastActiveWindow is nLa && !((nLa)this.lastActiveWindow).xuv())
                        this.lastActiveWindow = null;

                    // A null frame means no window is active. The active document and active
                    // window are cleared, with suppressContextChange set only during the
                    // assignment.
                    if (frame == null)
                    {
                        ((ULh)ServiceManager.Documents).ActiveDocument = null;
                        suppressContextChange = true;
                        ActiveWindow = null;
                        suppressContextChange = false;
                        return VSConstants.S_OK;
                    }

                    object flags;


                    // A docked-minimized frame clears lastActiveWindow, but the matching loop
                    // below can set it again.
                    if (frame.GetProperty(WindowStatePropertyId, out flags) == VSConstants.S_OK && (nLa.yjA)flags == nLa.yjA.DockeMiniumize)
                    {
                        this.lastActiveWindow = null; 
                    }


                    bool isDocumentFrame = false;

                    if (frame.GetProperty((int)__VSFPROPID.VSFPROPID_Type, out flags) == VSConstants.S_OK && (int)flags == DocumentFrameType)
                        isDocumentFrame = true;

                    // The first window whose frame matches wins. An nLa becomes active, and
                    // becomes last active only if xuv() is true. A bL6 always becomes both and
                    // also sets the active document.
                    foreach (IWindow w in this)
                    {
                        nLa tw = w as nLa;
                        if (tw != null)
                        {
                            if (frame != tw.Uug())
                            {
                                continue;
                            }

                            if (tw.xuv())
                                this.lastActiveWindow = w;
                            this.ActiveWindow = w;
                            return VSConstants.S_OK;
                        }

                        bL6 dw = w as bL6;
                        if (dw != null && frame == dw.PhD())
                        {
                            this.lastActiveWindow = w;

                            if (string.IsNullOrEmpty(w.Caption))
                            {
                                // Called only when the window has no caption yet, before it
                                // becomes active.
                                dw.vh9();
                            }
                            this.ActiveWindow = w;

                            IDocument doc = dw.Document;
                            ULh impl = (ULh)Devart.Shell.ServiceManager.Documents;
                            impl.ActiveDocument = doc;

                            // If the active view's control implements IToolWindowControl, it is
                            // told it was activated.
                            if (doc.Window.ActiveView != null)
                            {
                                IToolWindowControl tool = doc.Window.ActiveView.Control as IToolWindowControl;
                                if (tool != null)
                                    tool.OnToolWindowActivated();
                            }

                            return VSConstants.S_OK;
                        }
                    }

                    // No wrapped window owns the frame. For a document frame event, the last
                    // active window, active document and active window are all cleared.
                    if (elementid == (uint)VSConstants.VSSELELEMID.SEID_DocumentFrame)
                    {
                        this.lastActiveWindow = null;
                        ((ULh)ServiceManager.Documents).ActiveDocument = null;
                        this.ActiveWindow = null;
                    }
                    else if (elementid == (uint)VSConstants.VSSELELEMID.SEID_WindowFrame)
                    {
                        // For a window frame event only ActiveWindow is cleared, and
                        // lastActiveWindow keeps its value. suppressContextChange is raised around
                        // the assignment only when the frame is not a document frame.
                        if (!isDocumentFrame)
                            suppressContextChange = true;

                        this.ActiveWindow = null;

                        if (!isDocumentFrame)
                            suppressContextChange = false;
                    }

                    return VSConstants.S_OK;
                }
            }

            return VSConstants.S_OK;
        }

        public int OnSelectionChanged(IVsHierarchy pHierOld, uint itemidOld, IVsMultiItemSelect pMISOld, ISelectionContainer pSCOld, IVsHierarchy pHierNew, uint itemidNew, IVsMultiItemSelect pMISNew, ISelectionContainer pSCNew)
        {
            // Selection changes are not used; the method only satisfies IVsSelectionEvents.
            return VSConstants.S_OK;
        }

        internal event hLH UIContextChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                // Lock-free add: combines the handler with the value read, then swaps only if the
                // field still holds that value. If another thread changed it, CompareExchange
                // returns the new value and the loop retries with it. For example, if h1 is read
                // but h2 is added meanwhile, the first swap fails and the retry combines with
                // h1+h2.
                hLH current = this.uiContextChangedHandler;
                hLH previous;
                do
                {
                    previous = current;
                    hLH combined = (hLH)Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.uiContextChangedHandler, combined, previous);
                } while ((object)current != (object)previous);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                // Uses the same retry loop as add, with Delegate.Remove instead. Removing a
                // handler that was never added leaves the list unchanged.
                hLH current = this.uiContextChangedHandler;
                hLH previous;
                do
                {
                    previous = current;
                    hLH reduced = (hLH)Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.uiContextChangedHandler, reduced, previous);
                } while ((object)current != (object)previous);
            }
        }

        public bool CreatingDocumentDialog
        {
            get
            {
                return this.creatingDocumentDialog;
            }
        }

        public IVsWindowFrame GetWindowFrame(IDocumentWindow window)
        {
            // A null window gives null. Any other window must be a bL6, or the cast throws
            // InvalidCastException.
            if (window == null)
                return null;

            return ((bL6)window).PhD();
        }

        public void RegisterEditorController(Guid editorFactoryId, IEditorController controller)
        {
            // Each factory ID takes one controller. Empty IDs and null controllers are rejected,
            // and a second registration for the same ID makes Dictionary.Add throw
            // ArgumentException.
            if (editorFactoryId == Guid.Empty)
            {
                throw new ArgumentException("editorFactoryId");
            }

            if (controller == null)
            {
                throw new ArgumentNullException("controller");
            }

            this.editorControllers.Add(editorFactoryId, controller);
        }

        private IVsServiceProvider vsServiceProvider;
        /// <summary>
        /// Looked up by a document's EditorFactoryId when its window is created.
        /// </summary>
        private Dictionary<Guid, IEditorController> editorControllers = new Dictionary<Guid, IEditorController>();
        private IVsUIShell uiShell;
        /// <summary>
        /// Keyed by file extension, filled by RegisterEditorFactory.
        /// </summary>
        private Dictionary<string, IVsEditorFactory> editorFactories = new Dictionary<string, IVsEditorFactory>();
        private IVsMonitorSelection monitorSelection;
        /// <summary>
        /// Holds a live subscription from the constructor until Unload resets it to VSCOOKIE_NIL.
        /// </summary>
        private uint selectionEventsCookie;
        /// <summary>
        /// The last tool or document window matched to an active frame. ActiveDocumentWindow reads
        /// it, and OnFrameClosed and OnElementValueChanged clear it.
        /// </summary>
        private IWindow lastActiveWindow;
        /// <summary>
        /// Backing field for UIContextChanged, changed only through the compare-and-swap loops.
        /// </summary>
        private hLH uiContextChangedHandler;
    }
}
