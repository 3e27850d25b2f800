/*
 * Hosts a document in a Visual Studio document frame. The constructor builds the editor pane and
 * resolves the project hierarchy and node from the shell hierarchy. Unless told not to, it also
 * asks the UI shell to create a frame that uses the pane as both view and document data. After
 * that the window passes show, hide and caption calls to the frame and publishes its selection to
 * the property browser. On document state changes it updates the running document table, hierarchy
 * properties, caption and dirty marker. A frame or selection tracker can be attached later through
 * the setters, and most members do nothing while the frame or editor is null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Devart.Shell;
using Devart.Shell.Vs;

using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Shell.Interop;

using VSConstants = Microsoft.VisualStudio.VSConstants;
using DocumentEditorControl = YX.DocumentWindowPane;

internal sealed class VsDocumentWindow : IDocumentWindow, IVsDocumentWindow
{
	#region Private members

	/// <summary>
	/// CreateDocumentWindow gets FrameCreateFlags, with UntrackedDocumentFlags ORed in only for
	/// documents the document service does not report as persistable. FrameCloseFlags is passed to
	/// CloseFrame in Dispose.
	/// </summary>
	private const uint FrameCreateFlags = 0x8000;
	private const uint UntrackedDocumentFlags = 0x10088;
	private const uint FrameCloseFlags = 0x10200;
	/// <summary>
	/// Property ids read from the shell hierarchy in InitHierarchy: the first from the root item,
	/// the second from the document's item.
	/// </summary>
	private const int ParentHierarchyPropertyId = -4011;
	private const int NodePropertyId = -4012;

	IVsServiceProvider serviceProvider;
	IVsWindowFrame frame;
	IDocument document;
	IVsTrackSelectionEx selectionManager;
	/// <summary>
	/// Current selection, as rebuilt by UpdatePropertyGrid; its first element is SelectedObject,
	/// and the whole list is pushed to the property browser together with the frame.
	/// </summary>
	ArrayList selObjects;

	DocumentEditorControl editor;
	IHierarchy hier;
	INode node;

	/// <summary>
	/// While true, OnDocumentStateChanged skips moving the frame's document to a changed moniker.
	/// </summary>
	public bool isTransferring = false;
	/// <summary>
	/// Pushed to the selection tracker as the user context whenever both are set, in whichever
	/// order they arrive.
	/// </summary>
	UserContextHelpContext helpContext;
	/// <summary>
	/// Comes from the controller, or is empty without one; CreateDocumentWindow receives it by ref
	/// as the command UI guid.
	/// </summary>
	Guid cmdUIGuid;
	#endregion

	#region Constructors

	/// <summary>
	/// The document's back-link to this window is set before any frame exists. With windowNotNeeded
	/// the frame stays null until SetWindowFrame supplies one, so frame-dependent members are
	/// no-ops until then.
	/// </summary>
	public VsDocumentWindow(IVsServiceProvider server, IDocument document, IVsUIHierarchy uiHierarchy, uint itemId,
		bool windowNotNeeded, IEditorController controller)
	{
		serviceProvider = server;
		this.document = document;
		document.Window = this;

		editor = new DocumentEditorControl(controller, this);
		editor.Dock = DockStyle.Fill;

		// Resolved before the frame is created, so Hierarchy and Item are available even when no
		// frame is made.
		InitHierarchy(uiHierarchy, itemId);

		cmdUIGuid = controller != null ? controller.GetCmdUIGuid(this) : Guid.Empty;

		if (!windowNotNeeded)
		{
			uint flags = FrameCreateFlags;

			if (!VsDocumentService.IsPersistableDocument(document))
			{
				flags |= UntrackedDocumentFlags;
			}

			string moniker = document.Moniker;

			IVsUIShell shell = (IVsUIShell)serviceProvider.GetService(typeof(SVsUIShell));
			// GetIUnknownForObject adds a reference to the pane; the Release after
			// CreateDocumentWindow balances it. The same pointer is passed as both doc view and
			// doc data.
			IntPtr unkDocView = Marshal.GetIUnknownForObject(editor);
			Guid editorTypeGuid;
			editor.GetGuidEditorType(out editorTypeGuid);
			int[] pGroup = { 1 };
			// create the window.
			int hr = shell.CreateDocumentWindow(
				flags,					// Create flags
				moniker,				// Moniker to the document
				uiHierarchy,			// Hierarchy
				itemId,					// Item id
				unkDocView,				// Doc View
				unkDocView,				// Doc Data
				ref editorTypeGuid,		// Editor Type ID
				null,					// Physical view, not used for doc views
				ref cmdUIGuid,
				(Microsoft.VisualStudio.OLE.Interop.IServiceProvider)serviceProvider,		// service provider
				document.Name,			// wb caption
				null,					// window title
				pGroup,					// Tab group/position
				out frame);				// The resulted frame

			Marshal.Release(unkDocView);
			// On failure the document's back-link is undone and the editor dropped before
			// throwing, so the document does not keep pointing at a window without a frame.
			if (hr != VSConstants.S_OK)
			{
				pGroup = null;
				this.document.Window = null;
				editor = null;
				throw new InvalidOperationException("Couldn't create window frame. The same document probably allready exists.");
			}
		}
	}

	/// <summary>
	/// Both casts use 'as', so a property of another type leaves the field null. If only the node
	/// resolves, the hierarchy falls back to the node's parent hierarchy.
	/// </summary>
	internal void InitHierarchy(IVsUIHierarchy uiHierarchy, uint itemId)
	{
		object var;
		uiHierarchy.GetProperty((uint)VSConstants.VSITEMID.Root, ParentHierarchyPropertyId, out var);
		this.hier = var as IHierarchy;

		uiHierarchy.GetProperty(itemId, NodePropertyId, out var);
		this.node = var as INode;
		if (this.node != null && this.hier == null)
			this.hier = node.ParentHierarchy;
	}

	#endregion

	#region Internal members

	public void SwapViews()
	{
		if (editor != null)
			editor.SwapMainAndSubView();
	}

	/// <summary>
	/// Returns early unless the frame, editor, document and its views all exist. Otherwise it
	/// re-initializes the editor from the document and republishes the current selection for this
	/// frame.
	/// </summary>
	public void RefreshFrame()
	{
		if (frame == null || editor == null || document == null || document.Views == null)
			return;

		editor.Initialize(document);
		PropertyBrowserService.OnSelectChange(frame, selObjects);
	}

	internal Guid GetCmdUiGuid()
	{
		return this.cmdUIGuid;
	}

	/// <summary>
	/// Writes the owner caption only for a non-empty document name; the window manager calls it
	/// when an activated document window reports an empty caption.
	/// </summary>
	internal void SyncCaption()
	{
		if (document != null && frame != null)
		{
			string name = document.Name;
			if (!string.IsNullOrEmpty(name))
				frame.SetProperty((int)__VSFPROPID.VSFPROPID_OwnerCaption, name);
		}
	}

	#endregion

	#region IDocumentWindow Members

	public IDocument Document
	{
		get
		{
			return this.document;
		}
	}

	public IDocumentView ActiveView
	{
		get
		{
			if (this.editor != null)
				return this.editor.ActiveView;
			else
				return null;
		}
		// A null value throws only when it differs from the current view. A view that is hidden or
		// has no control is first opened through the document before the editor makes it active.
		set
		{
			if (this.editor.ActiveView != value)
			{
				if (value == null)
					throw new ArgumentException("The active document view cannot be NULL.", "value");

				if (!value.Visible || value.Control == null)
					document.OpenView(value);

				editor.ActiveView = value;
			}
		}
	}

	public bool Visible
	{
		get
		{
			// True only when a frame exists and IsVisible returns S_OK.
			return this.frame != null && this.frame.IsVisible() == VSConstants.S_OK;
		}
		set { SetShown(value); }
	}

	public void SetShown(bool value)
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

	public object SelectedObject
	{
		get
		{
			// Returns the first selected object, or null when nothing is selected.
			if (selObjects != null && selObjects.Count > 0)
				return selObjects[0];
			else
				return null;
		}

		set
		{
			// Single selection: the value becomes the whole selection.
			UpdatePropertyGrid(value, false);
		}
	}

	public ICollection SelectedObjects
	{
		get
		{
			return selObjects;
		}
		set
		{
			// Multi-selection: the collection's members become the selection.
			UpdatePropertyGrid(value, true);
		}
	}

	public string Caption
	{
		get
		{
			// Order of sources: the frame's caption property, then the document name, then the
			// empty string.
			object var = string.Empty;
			if (frame != null)
				frame.GetProperty((int)__VSFPROPID.VSFPROPID_Caption, out var);
			else if (document != null)
				var = document.Name;
			return (string)var;
		}
		set { SetCaption(value); }
	}

	/// <summary>
	/// Writes the owner caption, which is not the property the Caption getter reads; without a
	/// frame the value is dropped.
	/// </summary>
	public void SetCaption(string value)
	{
		if (frame != null)
			frame.SetProperty((int)__VSFPROPID.VSFPROPID_OwnerCaption, value);
	}

	public System.Windows.Forms.IWin32Window Editor
	{
		get { return this.editor; }
	}

	public void Activate()
	{
		if (frame != null)
			frame.Show();
	}

	public void Show()
	{
		Activate();
	}

	public void ShowNoActivate()
	{
		if (frame != null)
			frame.ShowNoActivate();
	}

	/// <summary>
	/// Modified documents are closed with PromptSave and others with SaveIfDirty. A false result
	/// from the document service throws OperationAbortedException, so this returns true or throws.
	/// </summary>
	public bool Close()
	{
		if (!ServiceManager.Documents.CloseDocument(document, document.Modified ? SaveOptions.PromptSave : SaveOptions.SaveIfDirty))
			throw new OperationAbortedException();
		return true;
	}

	public IHelpContext HelpContext
	{
		get
		{
			return this.helpContext;
		}
		set
		{
			if (this.helpContext != value)
			{
				// The cast means any IHelpContext other than UserContextHelpContext throws
				// InvalidCastException.
				helpContext = (UserContextHelpContext)value;
				if (this.helpContext != null && this.selectionManager != null)
				{
					this.selectionManager.OnElementValueChange((uint)VSConstants.VSSELELEMID.SEID_UserContext, 0, helpContext.GetUserContext());
				}
			}
		}
	}

	public IHierarchy Hierarchy
	{
		get { return this.hier; }
	}

	/// <summary>
	/// Clears the hierarchy; CreateDocumentWindow calls it together with SetItem(null) before
	/// resolving the hierarchy item again.
	/// </summary>
	public void ClearHierarchy(IHierarchy value)
	{
		this.hier = null;
	}

	public INode Item
	{
		get { return this.node; }
	}

	public void SetItem(INode value)
	{
		this.node = value;
	}

	public void OpenView(IDocumentView view)
	{
		if (editor != null)
			editor.OpenView(view);
	}

	public void CloseView(IDocumentView view)
	{
		if (editor != null)
			editor.CloseView(view);
	}

	/// <summary>
	/// Keeps the shell in step with the document. A changed moniker moves the frame's document and
	/// updates the running document table entry. The caption is reset when it no longer matches the
	/// name and modified state. Finally the dirty state is reported to the table and the UI shell,
	/// and command UI is refreshed.
	/// </summary>
	public void OnDocumentStateChanged()
	{
		IVsUIShell uiShell = (IVsUIShell)serviceProvider.GetService(typeof(SVsUIShell));
		IVsRunningDocumentTable rdt = (IVsRunningDocumentTable)serviceProvider.GetService(typeof(SVsRunningDocumentTable));

		// Without a frame the old moniker stays empty, which skips the transfer branch.
		string oldMoniker = string.Empty;
		string moniker = document.Moniker;
		object o;
		if (this.frame != null)
		{
			frame.GetProperty((int)__VSFPROPID.VSFPROPID_pszMkDocument, out o);
			oldMoniker = (string)o;
		}

		if (!isTransferring && oldMoniker != string.Empty && oldMoniker != moniker)
		{
			IVsExternalFilesManager externalFilesManager =
				serviceProvider.GetService(typeof(SVsExternalFilesManager)) as IVsExternalFilesManager;
			externalFilesManager.TransferDocument(oldMoniker, document.Moniker, this.frame);

			uint itemId;
			uint dwCookie = editor.GetDocCookie();
			IntPtr hier = System.IntPtr.Zero;
			IVsHierarchy vsHier;

			// RDT_NoLock looks the entry up without locking it, but the returned doc data pointer
			// still carries a reference, released below.
			if (rdt.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, document.Moniker, out vsHier, out itemId, out hier, out dwCookie) == VSConstants.S_OK)
			{
				vsHier.SetProperty(itemId, (int)__VSHPROPID.VSHPROPID_IsNewUnsavedItem, document.IsNew);
				vsHier.SetProperty(itemId, (int)__VSHPROPID.VSHPROPID_SaveName, document.Moniker);
				vsHier.SetProperty(itemId, (int)__VSHPROPID.VSHPROPID_Name, document.Moniker);
				vsHier.SetProperty(itemId, (int)__VSHPROPID.VSHPROPID_Caption, document.Name);
			}
			if (hier != IntPtr.Zero)
				Marshal.Release(hier);
		}

		string docName = document.Name;
		if (!string.IsNullOrEmpty(docName))
		{
			string caption = this.Caption;

			// Example with name "a.sql": when modified, only "a.sql*" passes (starts with the
			// name, one char longer, '*' at index 5); "a.sql" has length difference 0 and is
			// reset. When unmodified, the caption must equal the name exactly. An empty caption is
			// always reset.
			if (string.IsNullOrEmpty(caption) ||
				(document.Modified &&
				(caption.IndexOf(docName) != 0 ||
				caption.Length - docName.Length != 1 ||
				caption[docName.Length] != '*')) ||
				(!document.Modified &&
				caption != docName))
			{
				if (frame != null)
				{
					// The editor caption is cleared unless the document is both modified and
					// read-only.
					if (!document.Modified || !document.ReadOnly)
						frame.SetProperty((int)__VSFPROPID.VSFPROPID_EditorCaption, string.Empty);
				}
				SetCaption(document.Name);
			}
		}

		// The same document cookie from the editor is used for the table notification and the UI
		// shell's dirty feedback.
		__VSRDTATTRIB flags = document.Modified ? __VSRDTATTRIB.RDTA_DocDataIsDirty : __VSRDTATTRIB.RDTA_DocDataIsNotDirty;
		rdt.NotifyDocumentChanged(editor.GetDocCookie(), (uint)flags);

		uiShell.UpdateDocDataIsDirtyFeedback(editor.GetDocCookie(), document.Modified ? 1 : 0);
		uiShell.UpdateCommandUI(0);
	}

	public void OnDocumentClosed()
	{
	}

	/// <summary>
	/// Disposes the help context and closes the frame, then drops the frame and selection tracker
	/// references. The editor and document stay referenced.
	/// </summary>
	public void Dispose()
	{
		if (helpContext != null)
			helpContext.Dispose();

		if (frame != null)
			frame.CloseFrame(FrameCloseFlags);

		this.frame = null;
		this.selectionManager = null;
	}
	#endregion

	#region IVsDocumentWindow members

	public IVsWindowFrame GetWindowFrame()
	{
		return this.frame;
	}

	public void SetWindowFrame(IVsWindowFrame value)
	{
		// Only a different frame triggers RefreshFrame, which rebinds the editor and selection to
		// it.
		if (this.frame != value)
		{
			this.frame = value;
			RefreshFrame();
		}
	}

	public IVsTrackSelectionEx GetTrackSelection()
	{
		return this.selectionManager;
	}

	public void SetTrackSelection(IVsTrackSelectionEx value)
	{
		// Only a change matters; a new tracker gets the current help context's user context right
		// away, matching the HelpContext setter.
		if (this.selectionManager != value)
		{
			this.selectionManager = value;
			if (this.selectionManager != null && this.helpContext != null)
			{
				this.selectionManager.OnElementValueChange((uint)VSConstants.VSSELELEMID.SEID_UserContext, 0, helpContext.GetUserContext());
			}
		}
	}
	#endregion

	#region Private members

	/// <summary>
	/// Updates selectable objects collection.
	/// </summary>
	/// <param name="value">New selected objects.</param>
	/// <param name="multiSelection">Whether or not to use multiple selection.</param>
	private void UpdatePropertyGrid(object value, bool multiSelection)
	{
		// selObjects is passed by ref, so the helper can replace the list. The result is then
		// published for the current frame, which may be null.
		Devart.Shell.Utils.MiscUtils.SetSelectedObjects(ref selObjects, value, multiSelection);
		PropertyBrowserService.OnSelectChange(this.frame, selObjects);
	}
	#endregion
}
