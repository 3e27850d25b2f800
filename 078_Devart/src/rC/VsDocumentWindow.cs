/*
 * Wraps a document in an IDE document window frame and keeps the two in step. The constructor
 * links the document to this window and builds the dWM editor control. It then resolves the owning
 * hierarchy and item and, unless the document is virtual, asks the shell to create a frame around
 * that editor. Afterwards the window forwards visibility, activation, caption, view and selection
 * requests to the frame or editor. OnDocumentStateChanged pushes the document's moniker, name and
 * dirty state back into the frame, the running document table and the shell. Most members do
 * nothing while the frame or editor is missing.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Vs;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using OLE = Microsoft.VisualStudio.OLE.Interop;
using SHELL = Microsoft.VisualStudio.Shell.Interop;

namespace rC
{
    internal sealed class VsDocumentWindow : IDocumentWindow, ISelectedObjectsContainer, IVsDocumentWindow
    {
        private IVsServiceProvider serviceProvider;

        private IVsWindowFrame frame;
        private IVsTrackSelectionEx trackSelection;
        private ArrayList selectedObjects;
        private IDocument document;
        private dWM editor;
        private IHierarchy hierarchy;
        private INode item;
        /// <summary>
        /// When true, OnDocumentStateChanged does not transfer the frame to a new moniker, even if
        /// the frame's document name differs from the document's.
        /// </summary>
        public bool SkipDocumentTransfer;
        private sWO helpContext;
        /// <summary>
        /// Command UI guid taken from the editor controller at construction, or Guid.Empty without
        /// a controller; it is passed by ref to CreateDocumentWindow.
        /// </summary>
        private Guid cmdUIGuid;

        internal Guid CmdUIGuid
        {
            get { return this.cmdUIGuid; }
        }

        /// <summary>
        /// Sets the frame's owner caption to the document name; it does nothing when the frame or
        /// document is missing or the name is empty.
        /// </summary>
        internal void UpdateOwnerCaption()
        {
            if (this.document != null && this.frame != null)
			{
				string caption = this.document.Name;
				if (!string.IsNullOrEmpty(caption))
				{
					this.frame.SetProperty((int)__VSFPROPID.VSFPROPID_OwnerCaption, caption);
				}
			}
        }

        /// <summary>
        /// The document is linked to this window before the frame is created. If creation fails,
        /// that link and the editor are cleared again before throwing, so the document is not left
        /// pointing at a window without a frame.
        /// </summary>
        public VsDocumentWindow(IVsServiceProvider serviceProvider, IDocument document, IVsUIHierarchy hierarchy, uint itemId, bool virtualDocument, Devart.Shell.Vs.IEditorController controller)
        {
            this.serviceProvider = serviceProvider;
            this.document = document;
            document.Window = this;
            this.editor = new dWM(controller, this);
            ((Control)this.editor).Dock = DockStyle.Fill;
            // Hierarchy and item are resolved before any frame exists, so they are also set for
            // virtual documents, which never get a frame.
            this.InitializeHierarchy(hierarchy, itemId);
            this.cmdUIGuid = controller != null ? controller.GetCmdUIGuid(this) : Guid.Empty;
            // A virtual document gets no frame, so frame stays null and every member that checks
            // it does nothing.
            if (!virtualDocument)
            {
                uint flags = 32768u;
				// The extra flag bits are added only when kWA.gOc returns false for this document.
				if (!kWA.gOc(document))
				{
					flags |= 65672u;
				}
                string moniker = document.Moniker;
                
                IVsUIShell vsUIShell = (IVsUIShell)serviceProvider.GetService(typeof(SVsUIShell));
                // The editor is passed as both view and document data. The IUnknown pointer taken
                // here is released right after the call, whatever the call returns.
                IntPtr editorUnknown = Marshal.GetIUnknownForObject(this.editor);
                Guid pclsidEditor;
                this.editor.GetGuidEditorType(out pclsidEditor);
                var pdwCreateFlags = new[] { 1 };
                int result = vsUIShell.CreateDocumentWindow(flags, moniker, hierarchy, itemId, editorUnknown, editorUnknown, ref pclsidEditor, null, ref this.cmdUIGuid, (OLE.IServiceProvider)serviceProvider, document.Name, null, pdwCreateFlags, out this.frame);
                Marshal.Release(editorUnknown);

                // Any nonzero HRESULT is treated as failure, and the constructor throws instead of
                // leaving a half-built window.
                if (result != 0)
                {
                    pdwCreateFlags = null;
					document.Window = null;
                    this.editor = null;
                    throw new InvalidOperationException("Couldn't create window frame. The same document probably allready exists.");
                }
            }
        }

        /// <summary>
        /// Reads two hierarchy properties: the root's value is kept if it is an IHierarchy, and the
        /// item's value is kept if it is an INode. When only the item is found, its ParentHierarchy
        /// stands in for the hierarchy. Either field can still end up null.
        /// </summary>
        internal void InitializeHierarchy(IVsUIHierarchy hierarchy, uint itemId)
        {
            object obj3;
            hierarchy.GetProperty(VSConstants.VSITEMID_ROOT, -4011, out obj3);
            this.hierarchy = obj3 as IHierarchy;
            hierarchy.GetProperty(itemId, -4012, out obj3);
            this.item = obj3 as INode;
            if (this.item != null && this.hierarchy == null)
            {
                this.hierarchy = this.item.ParentHierarchy;
            }
        }

        public void UpdateViews()
        {
			// Returns quietly until frame, editor, document and its view list all exist, so
			// callers such as the Frame setter may call it at any time.
			if (frame == null || editor == null || document == null || document.Views == null)
			{
				return;
			}
			editor.je7(document);
            tW4.PkF(frame, selectedObjects);
        }

        public IVsWindowFrame Frame
        {
            get { return this.frame; }
            set
            {
                // Assigning the same frame again does nothing; only a different frame triggers
                // UpdateViews.
                if (this.frame != value)
                {
                    this.frame = value;
                    this.UpdateViews();
                }
            }
        }

        public IVsTrackSelectionEx TrackSelection
        {
            get { return this.trackSelection; }
            set
            {
                // When a new tracker arrives and a help context already exists, the help context's
                // value is published as the user context at once. HelpContext does the same the
                // other way round, so whichever of the two is set second publishes it.
                if (this.trackSelection != value)
                {
                    this.trackSelection = value;
                    if (trackSelection != null && helpContext != null)
                        trackSelection.OnElementValueChange((uint)VSConstants.VSSELELEMID.SEID_UserContext, 0, helpContext.jV5());
                }
            }
        }

        #region IDocumentWindow Members

        public IDocument Document
        {
            get { return this.document; }
        }

        public IDocumentView ActiveView
        {
            get
            {
				if (editor != null)
				{
					return editor.ActiveView;
				}
				return null;
            }
            set
            {
                // The comparison comes before the null check, so assigning null while no view is
                // active passes without error. Precondition: editor must not be null here.
                if (editor.ActiveView != value)
                {
                    if (value == null)
                    {
						throw new ArgumentException("The active document view cannot be NULL.", "value");
                    }
					// A view that is hidden or has no control yet is opened through the document
					// first, so it has a control before it becomes active.
					if (!value.Visible || value.Control == null)
					{
						document.OpenView(value);
					}
					editor.ActiveView = value;
                }
            }
        }

        #endregion

        #region IWindow Members

        public bool Visible
        {
            get
            {
				// IsVisible returns 0 (S_OK) when the frame is visible; without a frame the window
				// counts as hidden.
				return frame != null && frame.IsVisible() == 0;
			}
            set
            {
                if (value)
                {
                    if (frame != null)
						frame.ShowNoActivate();
                }
                else
                {
                    if (frame != null)
						frame.Hide();
                }
            }
        }

        public object SelectedObject
        {
            get
            {
                // Returns the first selected object, or null when nothing is selected.
                if (selectedObjects != null && selectedObjects.Count > 0)
                    return selectedObjects[0];
                return null;
            }
            set
            {
                // The single and multiple setters share SelectObject; the flag tells
                // WindowService.qph which form the value has.
                SelectObject(value, false);
            }
        }

        public ICollection SelectedObjects
        {
            get
            {
                return selectedObjects;
            }
            set
            {
                SelectObject(value, true);
            }
        }

        public string Caption
        {
            get
            {
                // Starts as an empty string, so the cast yields "" when there is neither frame nor
                // document. With a frame, the frame's caption is read and the document name is not
                // consulted.
                object ptr = string.Empty;
                if (frame != null)
                    frame.GetProperty((int)__VSFPROPID.VSFPROPID_Caption, out ptr);
                else if (this.document != null)
                    ptr = this.document.Name;
                return (string)ptr;
            }
            set
            {
                // Writes the owner caption rather than the caption the getter reads, and is
                // ignored without a frame.
                if (this.frame != null)
					this.frame.SetProperty((int)__VSFPROPID.VSFPROPID_OwnerCaption, value);
            }
        }

        public IWin32Window Editor
        {
            get { return this.editor; }
        }

        public void Activate()
        {
			if (this.frame != null)
			{
				this.frame.Show();
			}
        }

        public void ShowNoActivate()
        {
			if (this.frame != null)
			{
				this.frame.ShowNoActivate();
			}
        }

        public bool Close()
        {
			// An unmodified document is closed with NoSave and a modified one with
			// SaveOptions.None. A false result from CloseDocument throws
			// OperationAbortedException, so this either returns true or throws.
			if (!Devart.Shell.ServiceManager.Documents.CloseDocument(this.document, this.document.Modified ? SaveOptions.None : SaveOptions.NoSave))
			{
				throw new OperationAbortedException();
			}
			return true;
        }

        public IHelpContext HelpContext
        {
            get { return this.helpContext; }
            set
            {
                if (this.helpContext != value)
                {
                    // The cast requires a sWO or null; any other IHelpContext throws
                    // InvalidCastException.
                    this.helpContext = (sWO)value;
                    if (helpContext != null && trackSelection != null)
                        trackSelection.OnElementValueChange((uint)VSConstants.VSSELELEMID.SEID_UserContext, 0, helpContext.jV5());
                }
            }
        }

        #endregion

        #region IVsDocumentWindow Members

        public IHierarchy Hierarchy
        {
            get
            {
                return this.hierarchy;
            }
            set
            {
                this.hierarchy = value;
            }
        }

        public INode Item
        {
            get
            {
                return this.item;
            }
            set
            {
                this.item = value;
            }
        }

        public void OpenView(IDocumentView view)
        {
			if (this.editor != null)
			{
				this.editor.se1(view);
			}
        }

        public void CloseView(IDocumentView view)
        {
			if (this.editor != null)
			{
				this.editor.beD(view);
			}
        }

        #endregion

        #region IDocumentWindow Members

        /// <summary>
        /// Runs three steps in a fixed order. First it moves the frame to a new moniker when
        /// needed, then it refreshes the caption. Last it reports the dirty state to the running
        /// document table and the shell.
        /// </summary>
        public void OnDocumentStateChanged()
        {
            IVsUIShell vsUIShell = (IVsUIShell) ((IServiceProvider) serviceProvider).GetService(typeof (SVsUIShell));
            IVsRunningDocumentTable service = (IVsRunningDocumentTable) ((IServiceProvider) serviceProvider).GetService(typeof (SVsRunningDocumentTable));

            string documentNameFrom = string.Empty;
            string moniker = document.Moniker;
            if (frame != null)
            {
                object obj;
                frame.GetProperty((int) __VSFPROPID.VSFPROPID_pszMkDocument, out obj);
                documentNameFrom = (string) obj;
            }
			// A transfer happens only when the frame reports a nonempty document name that differs
			// from the current moniker. Without a frame, documentNameFrom stays empty and the
			// transfer is skipped.
			if (!SkipDocumentTransfer && documentNameFrom != string.Empty && documentNameFrom != moniker)
			{
				IVsExternalFilesManager externalFilesManager = (IVsExternalFilesManager) (((IServiceProvider) serviceProvider).GetService(typeof (SVsExternalFilesManager)));
                externalFilesManager.TransferDocument(documentNameFrom, document.Moniker, frame);
                uint itemId;
                uint cookie = editor.UOq();
                IntPtr ppunkDocData = IntPtr.Zero;
                IVsHierarchy hier;
				// After the transfer, the hierarchy entry for the new moniker gets its new-unsaved
				// flag, save name, name and caption from the document.
				if (service.FindAndLockDocument(0, document.Moniker, out hier, out itemId, out ppunkDocData, out cookie) == VSConstants.S_OK)
				{
					hier.SetProperty(itemId, (int)__VSHPROPID.VSHPROPID_IsNewUnsavedItem, document.IsNew);
					hier.SetProperty(itemId, (int)__VSHPROPID.VSHPROPID_SaveName, document.Moniker);
					hier.SetProperty(itemId, (int)__VSHPROPID.VSHPROPID_Name, document.Moniker);
					hier.SetProperty(itemId, (int)__VSHPROPID.VSHPROPID_Caption, document.Name);
				}
				// FindAndLockDocument hands back a referenced doc data pointer, released here
				// whether or not the lookup succeeded.
				if (ppunkDocData != IntPtr.Zero)
					Marshal.Release(ppunkDocData);
			}


            string name = document.Name;
            if (!string.IsNullOrEmpty(name))
            {
                string caption = Caption;
				// The caption is rewritten when it is empty or not in the expected form: the name
				// plus exactly one trailing '*' when modified, or exactly the name when not. For
				// example, with name "a.sql" and Modified true, "a.sql*" is kept, while "a.sql" or
				// "a.sql**" is rewritten.
				if (string.IsNullOrEmpty(caption) || ((document.Modified && (!caption.StartsWith(name) || caption.Length - name.Length != 1 || caption[name.Length] != '*')) || (!document.Modified && caption != name)))
				{
					// The editor caption is cleared unless the document is both modified and
					// read-only; without a frame this step is skipped.
					if (frame != null)
						if (!document.Modified || !document.ReadOnly)
							frame.SetProperty((int)__VSFPROPID.VSFPROPID_EditorCaption, string.Empty);
					Caption = document.Name;
				}
            }

			// The running document table, the dirty indicator and the command UI are refreshed
			// every time, even when the caption was left alone. editor.UOq supplies the value
			// passed as the document cookie to both calls.
			uint dwMask = document.Modified ? (uint)__VSRDTATTRIB.RDTA_DocDataIsDirty : (uint)__VSRDTATTRIB.RDTA_DocDataIsNotDirty;
            service.NotifyDocumentChanged(editor.UOq(), dwMask);
            vsUIShell.UpdateDocDataIsDirtyFeedback(editor.UOq(), document.Modified ? 1 : 0);
            vsUIShell.UpdateCommandUI(0);
        }

        public void OnDocumentClosed()
        {
        }

        #endregion

        #region IVsDocumentWindow Members


        public void SwapViews()
        {
			if (editor != null)
			{
				editor.Red();
			}
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// The help context is disposed before the frame is closed. frame and trackSelection are
        /// cleared afterwards, so later calls on this window find no frame and do nothing.
        /// </summary>
        public void Dispose()
        {
			if (helpContext != null)
			{
				helpContext.Dispose();
			}
			if (frame != null)
			{
				frame.CloseFrame(66048u);
			}
			frame = null;
			trackSelection = null;
        }

        #endregion

		/// <summary>
		/// WindowService.qph updates selectedObjects by reference; tW4.PkF then receives the frame
		/// together with the updated list.
		/// </summary>
		private void SelectObject(object obj, bool multi)
        {
            WindowService.qph(ref selectedObjects, obj, multi);
            tW4.PkF(this.frame, selectedObjects);
        }
    }
}
