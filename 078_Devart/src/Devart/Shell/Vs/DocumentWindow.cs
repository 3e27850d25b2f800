/*
 * Wraps a Visual Studio document window frame around an Editor control that shows an IDocument.
 * The constructor links the document and this window to each other and resolves the hierarchy and
 * node for the item. Unless the window is external, it then asks the UI shell to create the frame,
 * passing the editor as both document view and document data. When external, no frame exists until
 * the WindowFrame setter supplies one, and every frame-dependent member checks for null until
 * then. Later calls keep the frame, the running document table and selection tracking in step with
 * the document's moniker, name, dirty state, selection and help context.
 */
#region References

using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Devart.Shell;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

using IVsUIShell            = Microsoft.VisualStudio.Shell.Interop.IVsUIShell;
using SVsUIShell            = Microsoft.VisualStudio.Shell.Interop.SVsUIShell;
using IVsRunningDocumentTable = Microsoft.VisualStudio.Shell.Interop.IVsRunningDocumentTable;
using SVsRunningDocumentTable = Microsoft.VisualStudio.Shell.Interop.SVsRunningDocumentTable;
using IVsExternalFilesManager = Microsoft.VisualStudio.Shell.Interop.IVsExternalFilesManager;
using SVsExternalFilesManager = Microsoft.VisualStudio.Shell.Interop.SVsExternalFilesManager;

#endregion

namespace Devart.Shell.Vs
{
    /// <summary>
    /// Implements IVsDocumentWindow interface and represents a document window.
    /// </summary>
    internal sealed class DocumentWindow :
      IDocumentWindow,
      IVsDocumentWindow
    {
        #region Fields

        // Storage.
        private IVsServiceProvider      m_serviceProvider;
        /// <summary>
        /// Null until the shell creates the frame in the constructor or the WindowFrame setter
        /// assigns one, and null again after Dispose.
        /// </summary>
        private IVsWindowFrame          m_windowFrame;
        /// <summary>
        /// Receives the help keyword when both this and the help context are set, whichever of the
        /// two setters runs second.
        /// </summary>
        private IVsTrackSelectionEx     m_trackSelection;
        /// <summary>
        /// Maintained by WindowService.UpdateSelectedObjects; SelectedObject exposes only its first
        /// element.
        /// </summary>
        private ArrayList               m_selectedObjects;
        /// <summary>
        /// The constructor sets document.Window to this window, so the document and the window
        /// point at each other.
        /// </summary>
        private IDocument               document;

        // Editing content.
        private Editor                  m_editor;

        // Connected hierarchy and node.
        private IHierarchy              m_hierarchy;
        /// <summary>
        /// Filled by SetClientHierarchy from the item's hierarchy property; stays null when that
        /// property does not hold an INode.
        /// </summary>
        private INode                   m_item;

        // When set, a moniker change does not transfer the document.
        public bool IgnoreMonikerChange;

        // Help context.
        private HelpContext             m_helpContext;

        // Command UI guid of the editor.
        private Guid                    m_cmdUIGuid;

        #endregion

        #region Constuctors

        /// <summary>
        /// The order matters: the editor must exist before the frame is requested, because its
        /// IUnknown and editor type guid are passed to CreateDocumentWindow.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DocumentWindow(IVsServiceProvider serviceProvider, IDocument document,
          IVsUIHierarchy hierarchy, uint itemId, bool external, IEditorController view)
        {
            m_serviceProvider = serviceProvider;

            this.document = document;
            // The back link is set before the frame is created and cleared again if creation
            // fails, so the document is not left pointing at a half-built window.
            document.Window = this;

            m_editor = new Editor(view, this);
            m_editor.Dock = DockStyle.Fill;
            this.SetClientHierarchy(hierarchy, itemId);

            // With no view controller the command UI guid stays Guid.Empty.
            m_cmdUIGuid = view != null? view.GetCmdUIGuid(this) : Guid.Empty;

            // External windows skip frame creation here; the frame has to be assigned later
            // through WindowFrame.
            if (!external)
            {
                uint dwCreateFlags = 0x8000u;
                // Extra creation flags are added only for items that ProjectFileHelper does not
                // report as non-member items.
                if (!ProjectFileHelper.IsNonMemberItem(document))
                    dwCreateFlags |= 0x10088u;

                string moniker = document.Moniker;
                IVsUIShell uiShell = (IVsUIShell)serviceProvider.GetService(typeof(SVsUIShell));
                // The same IUnknown pointer is passed as both document view and document data; the
                // local reference is released right after the call, whatever its result.
                IntPtr punkDocView = Marshal.GetIUnknownForObject(m_editor);
                
                Guid rclsidEditorType;
                m_editor.GetGuidEditorType(out rclsidEditorType);

                int[] defaultPosition = new int[1] { 1 };

                int result = uiShell.CreateDocumentWindow(dwCreateFlags, moniker,
                    hierarchy, itemId, punkDocView, punkDocView, ref rclsidEditorType,
                    null, ref m_cmdUIGuid, (Microsoft.VisualStudio.OLE.Interop.IServiceProvider)serviceProvider, document.Name, null,
                    defaultPosition, out m_windowFrame);

                Marshal.Release(punkDocView);

                // On any result other than S_OK, the document link and editor are dropped before
                // throwing, so the caller never receives a usable window.
                if (result != VSConstants.S_OK)
                {
                    defaultPosition = null;
                    document.Window = null;
                    m_editor = null;
                    throw new InvalidOperationException("Couldn't create window frame. The same document probably allready exists.");
                }
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Reads two custom properties: one on the root item expected to be an IHierarchy, and one
        /// on the given item expected to be an INode. If a property holds another type, the `as`
        /// cast leaves the field null. When only the node resolves, its ParentHierarchy is used as
        /// the hierarchy.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetClientHierarchy(IVsUIHierarchy hierarchy, uint itemId)
        {
            object vo;

            hierarchy.GetProperty(VSConstants.VSITEMID_ROOT, -4011, out vo);
            this.m_hierarchy = vo as IHierarchy;

            hierarchy.GetProperty(itemId, -4012, out vo);
            this.m_item = vo as INode;

            if (this.m_item != null && this.m_hierarchy == null)
                this.m_hierarchy = m_item.ParentHierarchy;
        }

        /// <summary>
        /// Does nothing until the frame, editor, document and its views all exist. After that, the
        /// editor pushes its frame properties and the current selection is parented to the frame.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateFrameProperties()
        {
            if (m_windowFrame == null || m_editor == null || document == null || document.Views == null)
                return;

            m_editor.UpdateFrameProperties(document);
            WindowService.SetParentProperty(m_windowFrame, m_selectedObjects);
        }

        /// <summary>
        /// An empty or null name is skipped, so the owner caption is never cleared from here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void UpdateCaption()
        {
            if (document != null && m_windowFrame != null)
            {
                string name = document.Name;
                if (!string.IsNullOrEmpty(name))
                    m_windowFrame.SetProperty((int)__VSFPROPID.VSFPROPID_OwnerCaption, name);
            }
        }

        #endregion

        #region Properties

        internal Guid CmdUIGuid
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_cmdUIGuid;
            }
        }

        /// <summary>
        /// Assigning a different frame immediately refreshes frame properties; assigning the same
        /// frame does nothing.
        /// </summary>
        public IVsWindowFrame WindowFrame
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_windowFrame;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (m_windowFrame != value)
                {
                    m_windowFrame = value;
                    this.UpdateFrameProperties();
                }
            }
        }

        /// <summary>
        /// A newly assigned tracker immediately receives the current help keyword as the user
        /// context.
        /// </summary>
        public IVsTrackSelectionEx TrackSelection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_trackSelection;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (m_trackSelection != value)
                {
                    m_trackSelection = value;
                    if (m_trackSelection != null && m_helpContext != null)
                        m_trackSelection.OnElementValueChange((int)VSConstants.VSSELELEMID.SEID_UserContext, 0, m_helpContext.KeywordName);
                }
            }
        }

        /// <summary>
        /// Document of the window.
        /// </summary>
        public IDocument Document
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return document;
            }
        }

        /// <summary>
        /// The getter returns null once the editor is gone. The setter first opens a hidden view,
        /// or one with no control, through the document, so the editor always receives a built
        /// view.
        /// </summary>
        public IDocumentView ActiveView
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (m_editor != null)
                    return m_editor.ActiveView;

                return null;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (m_editor.ActiveView != value)
                {
                    if (value == null)
                        throw new ArgumentException("The active document view cannot be NULL.", "value");

                    if (!value.Visible || value.Control == null)
                        document.OpenView(value);

                    m_editor.ActiveView = value;
                }
            }
        }

        /// <summary>
        /// Determines whether this window is visible.
        /// </summary>
        public bool Visible
        {
            // True only when a frame exists and IsVisible returns exactly S_OK. Showing uses
            // ShowNoActivate, so the window does not take focus.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (m_windowFrame != null && m_windowFrame.IsVisible() == VSConstants.S_OK);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (value)
                {
                    if (m_windowFrame != null)
                        m_windowFrame.ShowNoActivate();
                }
                else
                {
                    if (m_windowFrame != null)
                        m_windowFrame.Hide();
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected object.
        /// </summary>
        public object SelectedObject
        {
            // Returns null for a null or empty list; otherwise it returns only the first selected
            // object.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (m_selectedObjects != null && m_selectedObjects.Count > 0)
                    return m_selectedObjects[0];

                return null;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The false flag tells the helper that value is a single object.
                UpdateSelectedObjects(value, false);
            }
        }

        /// <summary>
        /// Gets or sets collection of selected objects.
        /// </summary>
        public ICollection SelectedObjects
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_selectedObjects;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The true flag tells the helper that value is a collection of objects.
                UpdateSelectedObjects(value, true);
            }
        }

        /// <summary>
        /// Gets or sets the caption text of the documet window.
        /// </summary>
        public string Caption
        {
            // The getter prefers the frame's caption, falls back to the document name when there
            // is no frame, and returns an empty string when neither exists. The setter writes the
            // owner caption and is ignored without a frame.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                object valStr = String.Empty;
                if (m_windowFrame != null)
                    m_windowFrame.GetProperty((int)__VSFPROPID.VSFPROPID_Caption, out valStr);
                else if (document != null)
                    valStr = document.Name;

                return (string)valStr;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (m_windowFrame != null)
                    m_windowFrame.SetProperty((int)__VSFPROPID.VSFPROPID_OwnerCaption, value);
            }
        }

        /// <summary>
        /// Gets editor.
        /// </summary>
        public IWin32Window Editor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_editor;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Unlike ShowNoActivate, Show also activates the frame.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Activate()
        {
            if (m_windowFrame != null)
                m_windowFrame.Show();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowNoActivate()
        {
            if (m_windowFrame != null)
                m_windowFrame.ShowNoActivate();
        }

        /// <summary>
        /// Closing goes through the document service. A save prompt is requested only when the
        /// document is modified. A refusal surfaces as OperationAbortedException, so the only value
        /// returned is true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Close()
        {
            if (!ServiceManager.Documents.CloseDocument(document, document.Modified ? SaveOptions.PromptToSave : SaveOptions.DoNotSave))
                throw new OperationAbortedException();

            return true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The setter casts to the concrete HelpContext, so any other IHelpContext implementation
        /// throws InvalidCastException. A changed, non-null context is pushed to the selection
        /// tracker when one is set.
        /// </summary>
        public IHelpContext HelpContext
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_helpContext;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (m_helpContext != value)
                {
                    m_helpContext = (HelpContext)value;
                    if (m_helpContext != null && m_trackSelection != null)
                        m_trackSelection.OnElementValueChange((int)VSConstants.VSSELELEMID.SEID_UserContext, 0, m_helpContext.KeywordName);
                }
            }
        }

        /// <summary>
        /// Plain settable; an assignment overrides what SetClientHierarchy resolved.
        /// </summary>
        public IHierarchy Hierarchy
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_hierarchy;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_hierarchy = value;
            }
        }

        public INode Item
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_item;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_item = value;
            }
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OpenView(IDocumentView view)
        {
            if (m_editor != null)
                m_editor.OpenView(view);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CloseView(IDocumentView view)
        {
            if (m_editor != null)
                m_editor.CloseView(view);
        }

        /// <summary>
        /// Synchronises the frame and the shell with the document in three steps: move the frame to
        /// a changed moniker, fix the caption, then report the dirty state to the running document
        /// table and the shell.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnDocumentStateChanged()
        {
            IVsUIShell vsUIShell = (IVsUIShell)m_serviceProvider.GetService(typeof(SVsUIShell));
            IVsRunningDocumentTable vsRunningDocumentTable = (IVsRunningDocumentTable)m_serviceProvider.GetService(typeof(SVsRunningDocumentTable));
            string oldMoniker = string.Empty;
            string moniker = document.Moniker;

            // Without a frame, oldMoniker stays empty, so the transfer step below is skipped.
            if (m_windowFrame != null)
            {
                object monikerValue;
                m_windowFrame.GetProperty((int)__VSFPROPID.VSFPROPID_pszMkDocument, out monikerValue);
                oldMoniker = (string)monikerValue;
            }

            // Example: the frame reports "a.sql" while the document moniker is "b.sql", so the
            // frame is transferred. Equal monikers, or IgnoreMonikerChange set, skip the whole
            // block.
            if (!IgnoreMonikerChange && oldMoniker != string.Empty && oldMoniker != moniker)
            {
                // After the external files manager moves the frame to the new moniker, a running
                // document table lookup with RDT_NoLock finds the owning hierarchy item so that
                // its name, save name and caption can be rewritten.
                IVsExternalFilesManager EFileManager = (m_serviceProvider.GetService(typeof(SVsExternalFilesManager)) as IVsExternalFilesManager);
                EFileManager.TransferDocument(oldMoniker, document.Moniker, m_windowFrame);
                uint itemID;
                uint docID = m_editor.LockDocument();
                IntPtr docData = System.IntPtr.Zero;
                IVsHierarchy pHier;

                if (vsRunningDocumentTable.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, document.Moniker, out pHier, out itemID, out docData, out docID)
                  == VSConstants.S_OK)
                {
                    pHier.SetProperty(itemID, -2057, document.IsNew);
                    pHier.SetProperty(itemID, (int)__VSHPROPID.VSHPROPID_SaveName, document.Moniker);
                    pHier.SetProperty(itemID, (int)__VSHPROPID.VSHPROPID_Name, document.Moniker);
                    pHier.SetProperty(itemID, (int)__VSHPROPID.VSHPROPID_Caption, document.Name);
                }
                // Any document data pointer returned by the lookup is released here, whether or
                // not the lookup succeeded.
                if (docData != IntPtr.Zero)
                    Marshal.Release(docData);
            }

            // Because && binds tighter than ||, the caption is reset in three cases: the previous
            // caption is empty; the document is modified and the caption is not exactly the name
            // plus '*'; or the document is unmodified and the caption differs from the name.
            // Example: with name "Query1" and the document modified, "Query1*" is kept but
            // "Query1" is reset.
            string valStr = document.Name;
            if (!string.IsNullOrEmpty(valStr))
            {
                string prevValue = Caption;
                if (string.IsNullOrEmpty(prevValue) || document.Modified &&
                  (!(prevValue.IndexOf(valStr) == 0 && prevValue.Length - valStr.Length == 1 && prevValue[valStr.Length] == '*')) ||
                  (!document.Modified && prevValue != valStr))
                {
                    // The editor caption is cleared unless the document is both modified and
                    // read-only.
                    if (m_windowFrame != null)
                        if (document.Modified == false || document.ReadOnly == false)
                            m_windowFrame.SetProperty((int)__VSFPROPID.VSFPROPID_EditorCaption, String.Empty);
                    Caption = document.Name;
                }
            }

            // The same dirty state is sent to the running document table and the shell's dirty
            // feedback. UpdateCommandUI(0) then asks the shell to refresh command state.
            uint docFlags = (uint)((document.Modified) ? __VSRDTATTRIB.RDTA_DocDataIsDirty : __VSRDTATTRIB.RDTA_DocDataIsNotDirty);

            vsRunningDocumentTable.NotifyDocumentChanged(m_editor.LockDocument(), docFlags);
            vsUIShell.UpdateDocDataIsDirtyFeedback(m_editor.LockDocument(), document.Modified ? 1 : 0);
            vsUIShell.UpdateCommandUI(0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnDocumentClosed()
        {
        }

        /// <summary>
        /// Delegates to the editor; nothing happens once the editor is gone.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SwapViews()
        {
            if (m_editor != null)
                m_editor.SwapViews();
        }

        #region IDispose

        /// <summary>
        /// After Dispose clears the frame, the frame-dependent members fall back to their
        /// null-frame paths.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            if (m_helpContext != null)
                m_helpContext.Dispose();

            if (m_windowFrame != null)
                m_windowFrame.CloseFrame(0x10200u);

            m_windowFrame = null;
            this.m_trackSelection = null;
        }

        #endregion

        /// <summary>
        /// The list is passed by ref so the helper can replace it. The result is then re-parented
        /// to the frame so both stay in step.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateSelectedObjects(object value, bool values)
        {
            Devart.Shell.WindowService.UpdateSelectedObjects(ref m_selectedObjects, value, values);
            WindowService.SetParentProperty(m_windowFrame, m_selectedObjects);
        }
    }
}
