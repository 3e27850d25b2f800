/*
 * Hosts a hierarchy of VsHierarchyNode items for the Visual Studio shell, acting as the root item
 * itself and answering the COM hierarchy, persistence, delete, drag-and-drop and command
 * interfaces on behalf of its nodes. Item-id based calls resolve the id with GetItem, then go
 * through overridable hooks such as GetItemProperty or the node's own Save, Reload and RemoveItem.
 * Each result is mapped to an HRESULT. Registered IVsHierarchyEvents sinks live in a cookie map
 * that AdviseHierarchyEvents and UnadviseHierarchyEvents maintain and NotifyNativeSink reads.
 * Service lookups try the site provider first, then a system provider that also feeds selection
 * queries.
 */
namespace Devart.Shell.Vs {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;
	
	using MSXML;
	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.OLE.Interop;
	using Microsoft.VisualStudio.Shell.Interop;

	/// <summary>
	/// Class for host the hierarchy structure.
	/// </summary>
	public class VsHierarchy2 : VsHierarchyNode, IVsUIHierarchy, IVsPersistHierarchyItem2, IVsHierarchyDeleteHandler,
		IVsHierarchyDropDataTarget, IVsHierarchyDropDataSource2, IOleCommandTarget {
		#region Fields

		/// <summary>
		/// ISelectionContainer flag for the selected objects only.
		/// </summary>
		private const uint GetObjsSelected = 2;

		/// <summary>
		/// Site provider handed in by SetSite and returned by GetSite; GetService asks it before
		/// systemServiceProvider.
		/// </summary>
		protected Microsoft.VisualStudio.OLE.Interop.IServiceProvider serviceProvider;
		/// <summary>
		/// Fallback for GetService and the only route GetSelectedItems uses to reach the shell
		/// selection monitor; while it is null, GetSelectedItems returns an empty list.
		/// </summary>
		protected System.IServiceProvider systemServiceProvider;
		
		/// <summary>
		/// Events registered during IVsHierarchy.AdviseHierarchyEvents
		/// </summary>
		private Hashtable cookieToEventsMap;
		
		/// <summary>
		/// Hierarchy this one is nested in, stored through SetProperty; while it is null, both
		/// parent properties are reported as unsupported.
		/// </summary>
		protected IVsHierarchy parentHierarchy;
		
		/// <summary>
		/// Next cookie to hand out; it starts at 1 and advances only after a sink is stored, so
		/// cookie 0 is never issued.
		/// </summary>
		private uint eventCookie = 1;
		/// <summary>
		/// Item id of this hierarchy inside parentHierarchy; it stays VSITEMID_NIL until
		/// SetProperty assigns it.
		/// </summary>
		protected uint itemIdInParent = VSConstants.VSITEMID_NIL;

		#endregion

		/// <summary>
		/// Constructor of the Node.
		/// </summary>
		public VsHierarchy2() {
			// The hosting hierarchy is itself the root item, so its own id is the fixed root id.
			this.itemId = VSConstants.VSITEMID_ROOT;
		}

		/// <summary>
		/// Returns service of the project.<br/>
		/// The site service provider is asked first, then the system service provider.
		/// </summary>
		/// <param name="serviceType">Type of requested service.</param>
		/// <returns>The service provider.</returns>
		public object GetService(Type serviceType) {
			// The result stays null when neither provider exists or neither supplies the service.
			object service = null;
			
			if (this.serviceProvider != null)
				service = VsServiceProvider.GetService(this.serviceProvider, serviceType);

			if (service == null && this.systemServiceProvider != null)
				service = this.systemServiceProvider.GetService(serviceType);

			return service;
		}

		/// <summary>
		/// Delegates get property requests for project.
		/// </summary>
		/// <param name="propId">The property id</param>
		/// <param name="pvar">variant which represents requested property. 
		/// Callee should allocate the memory for this parameter.
		/// </param>
		/// <returns></returns>
		public override bool GetProperty(VsHIProperty propId, out object pvar) {
			pvar = null;
			switch (propId) {
			case VsHIProperty.ParentHierarchyItemid:
				if (this.parentHierarchy == null)
					return false;
				
				// In the default unchecked context the uint id is reinterpreted as int before it
				// is wrapped, so VSITEMID_NIL (0xFFFFFFFF) becomes IntPtr(-1).
				pvar = new IntPtr((int)this.itemIdInParent);
				return true;
			case VsHIProperty.ParentHierarchy:
				
				if (this.parentHierarchy == null)
					return false;
				
				pvar = this.parentHierarchy;
				return true;
			case VsHIProperty.IconImgList:
				// The image list's handle is passed as an int, and 0 means no list, which is what
				// the default ImageList property gives.
				int pvar1 = this.ImageList != null ? (int)this.ImageList.Handle : 0;
				pvar = pvar1;
				return true;
			default:
				return base.GetProperty(propId, out pvar);
			}
		}
		/// <summary>
		/// Delegates set property requests for project.
		/// </summary>
		/// <param name="propId">id of property to set</param>
		/// <param name="var">new value</param>
		/// <returns></returns>
		public override bool SetProperty(VsHIProperty propId, object var) {
			switch (propId) {
			case VsHIProperty.ParentHierarchyItemid:
				// Expects a boxed int, and the double cast maps -1 back to 0xFFFFFFFF. Any other
				// boxed type throws InvalidCastException; when this is reached through the
				// item-based SetProperty, that call catches it and returns E_FAIL.
				this.itemIdInParent = (uint)(int)var;
				return true;
			case VsHIProperty.ParentHierarchy:
				// A value that does not implement IVsHierarchy clears the parent to null instead
				// of failing.
				this.parentHierarchy = var as IVsHierarchy;
				return true;
			default:
				return base.SetProperty(propId, var);
			}
		}
		/// <summary>
		/// Subclasses override this to supply icons; the null default makes IconImgList report 0.
		/// </summary>
		public virtual ImageList ImageList {
			get { return null; }
		}

		/// <summary>
		/// Collects the nodes the shell reports as selected, trying three sources in order, each
		/// only while nothing has been found yet: the multi-item selection, then the selection
		/// container's selected objects, then the single hierarchy and item pair. Entries whose
		/// hierarchy is not a VsHierarchyNode, or whose id GetItem cannot resolve, are skipped. The
		/// result is an empty list, never null, when a service or the selection is unavailable.
		/// </summary>
		public virtual ArrayList GetSelectedItems() {
			ArrayList nodes = new ArrayList();
			if (this.systemServiceProvider == null)
				return nodes;

			IVsMonitorSelection monitorSelection =
				this.systemServiceProvider.GetService(typeof(SVsShellMonitorSelection)) as IVsMonitorSelection;
			
			if (monitorSelection == null)
				return nodes;

			IntPtr hierarchyPtr = IntPtr.Zero;
			IntPtr selectionContainerPtr = IntPtr.Zero;
			uint itemId;
			IVsMultiItemSelect multiItemSelect = null;
			VsHierarchyNode outerNode = null;
			VsHierarchyNode innerNode = null;
			uint itemsNum;
			int i;
			
			// The hierarchy and container come back as raw COM pointers that each hold a
			// reference; both are released at the end of the method.
			if (monitorSelection.GetCurrentSelection(out hierarchyPtr, out itemId, out multiItemSelect, out selectionContainerPtr) != VSConstants.S_OK)
				return nodes;

			if (multiItemSelect != null) {
				int doneNum;
				multiItemSelect.GetSelectionInfo(out itemsNum, out doneNum);
				// A zero count skips the array fetch entirely.
				if (itemsNum != 0) {
					VSITEMSELECTION[] vsItems = new VSITEMSELECTION[itemsNum];
					multiItemSelect.GetSelectedItems(0, itemsNum, vsItems);
					for (i = 0; i < itemsNum; i++) {
						// User multiplie selection
						innerNode = null;
						// Each selection entry carries its own hierarchy, so items from several
						// hierarchies can be mixed; only those hosted by a VsHierarchyNode are
						// resolved.
						outerNode = vsItems[i].pHier as VsHierarchyNode;
						if (outerNode != null)
							innerNode = outerNode.GetItem(vsItems[i].itemid);
						if (innerNode != null)
							nodes.Add(innerNode);
					}
				}
			}

			if (nodes.Count == 0 && selectionContainerPtr != IntPtr.Zero) {
				// Selection container
				ISelectionContainer selectionContainer =
					Marshal.GetObjectForIUnknown(selectionContainerPtr) as ISelectionContainer;
				if (selectionContainer != null) {
					// GetObjsSelected limits both the count and the fetch to selected objects, and
					// only objects that are themselves VsHierarchyNode instances are kept.
					selectionContainer.CountObjects(GetObjsSelected, out itemsNum);
					if (itemsNum != 0) {
						object[] objs = new object[itemsNum];
						selectionContainer.GetObjects(GetObjsSelected, itemsNum, objs);
						for (i = 0; i < itemsNum; i++) {
							innerNode = objs[i] as VsHierarchyNode;
							if (innerNode != null)
								nodes.Add(innerNode);
						}
					}
				}
			}

			// A NIL item id names no item, so nothing is added for it.
			if (nodes.Count == 0 && hierarchyPtr != IntPtr.Zero && itemId != VSConstants.VSITEMID_NIL) {
				// Single seelction
				outerNode = Marshal.GetObjectForIUnknown(hierarchyPtr) as VsHierarchyNode;
				if (outerNode != null) {
					innerNode = outerNode.GetItem(itemId);
					if (innerNode != null)
						nodes.Add(innerNode);
				}
			}

			// Balances the references handed out by GetCurrentSelection; without these releases
			// the COM objects would stay alive.
			if (hierarchyPtr != IntPtr.Zero)
				Marshal.Release(hierarchyPtr);

			if (selectionContainerPtr != IntPtr.Zero)
				Marshal.Release(selectionContainerPtr);

			return nodes;
		}

		/// <summary>
		/// Handle custom operations notifications from items.
		/// </summary>
		/// <param name="notify"></param>
		/// <param name="item"></param>
		/// <param name="args"></param>
		public virtual void OnNotify(VsHierNotify notify, VsHierarchyNode item, params object[] args) {
			// The default only forwards to the registered sinks; an override that still wants
			// sinks notified must call the base method or NotifyNativeSink.
			this.NotifyNativeSink(notify, item, args);
		}

		/// <summary>
		/// Notify of events from IVsHierarchyEvents.
		/// </summary>
		/// <param name="notify">Type of the notification.</param>
		/// <param name="item">The item.</param>
		/// <param name="args">Parameters for the notification.</param>
		public void NotifyNativeSink(VsHierNotify notify, VsHierarchyNode item, params object[] args) {
			// Nothing happens when no sink is registered or item is null.
			if (this.cookieToEventsMap != null && item != null) {
				// copy the events in case an event handler modifies the collection
				ArrayList copy = new ArrayList();
				foreach (DictionaryEntry entry in this.cookieToEventsMap) {
					copy.Add(entry.Value);
				}
				for (int i = 0; i < copy.Count; ++i) {
					// Check if the current event is still registered.
					if (this.cookieToEventsMap == null) {
						// UnadviseHierarchyEvents drops the map when its last sink leaves, so a
						// null map means every sink left in the copy is gone.
						break;
					}
					
					// Sinks removed by an earlier callback in this loop are skipped, and sinks
					// added meanwhile are not called for this notification.
					if (this.cookieToEventsMap.ContainsValue(copy[i])) {
						IVsHierarchyEvents sink = (IVsHierarchyEvents)copy[i];
						switch (notify) {
						case VsHierNotify.ItemAdded:
							// ItemAdded reports the ids of the new item's parent and previous
							// sibling so the sink can place it.
							sink.OnItemAdded(this.GetItemId(item.Parent), this.GetItemId(item.PrevSibling), this.GetItemId(item));
							break;
						case VsHierNotify.ItemRemoved:
							sink.OnItemDeleted(this.GetItemId(item));
							break;
						case VsHierNotify.ItemsAppended:
							sink.OnItemsAppended(this.GetItemId(item));
							break;
						case VsHierNotify.InvalidateItems:
							sink.OnInvalidateItems(this.GetItemId(item));
							break;
						case VsHierNotify.PropertyChanged:
							// args[0] must hold the property id as a boxed int, and the flags
							// argument passed here is 0.
							sink.OnPropertyChanged(GetItemId(item), (int)args[0], 0);
							break;
						default:
							//Otherwise it"s not our resposibility
							break;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// These are the hooks through which the itemid-based GetProperty and SetProperty reach a
		/// node; subclasses can override them to intercept properties of any item.
		/// </summary>
		public virtual bool GetItemProperty(VsHierarchyNode item, VsHIProperty propId, out object pvar) {
			return item.GetProperty(propId, out pvar);
		}

		public virtual bool SetItemProperty(VsHierarchyNode item, VsHIProperty propId, object var) {
			return item.SetProperty(propId, var);
		}

		#region IVsHierarchy2 Members
		/// <summary>
		/// Gets the site for the project. Used when calling services.
		/// </summary>
		/// <param name="ppSP">IServiceProvider that will be filled out.</param>
		/// <returns></returns>
		public int GetSite(out Microsoft.VisualStudio.OLE.Interop.IServiceProvider ppSP) {
			ppSP = this.serviceProvider;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Sets the site for this project.
		/// </summary>
		/// <param name="psp">The service provider used for querying for services. Note that this
		/// cannot be null.</param>
		/// <returns></returns>
		public int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp) {
			// A null site is refused, so an existing site is never cleared through this call.
			if ((psp == null)) {
				return VSConstants.E_INVALIDARG;
			}
			this.serviceProvider = psp;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// By default the hierarchy agrees to close unconditionally.
		/// </summary>
		public virtual int QueryClose(out int pfCanClose) {
			pfCanClose = 1;
			return VSConstants.S_OK;
		}

		public virtual int Close() {
			return VSConstants.S_OK;
		}

		/// <summary>
		/// The canonical name is just the decimal item id: item 42 gives "42", which
		/// ParseCanonicalName turns back into 42. An id that fails ValidateItem yields an empty
		/// name and E_INVALIDARG.
		/// </summary>
		public int GetCanonicalName(uint itemid, out string pbstrName) {
			pbstrName = "";
			if (!ValidateItem(itemid, null))
				return VSConstants.E_INVALIDARG;
			
			pbstrName = itemid.ToString();
			return VSConstants.S_OK;
		}

		public int ParseCanonicalName(string pszName, out uint pitemid) {
			pitemid = 0;

			// Text that is not a number, or that exceeds the uint range, makes Convert throw, and
			// that is reported as E_INVALIDARG just like an unknown item.
			try {
				pitemid = Convert.ToUInt32(pszName);

				if (!ValidateItem(pitemid, null))
					return VSConstants.E_INVALIDARG;
			}
			catch {
				return VSConstants.E_INVALIDARG;
			}

			return VSConstants.S_OK;
		}

		public int GetGuidProperty(uint itemid, int propid, out Guid pguid) {
			pguid = Guid.Empty;

			object var;
			int result = this.GetProperty(itemid, propid, out var);
			// On success the value is unboxed as a Guid, so the property must have been stored as
			// one; failure codes pass through unchanged.
			if (result == VSConstants.S_OK)
				pguid = (Guid)var;

			return result;
		}

		public int SetGuidProperty(uint itemid, int propid, ref Guid rguid) {
			// The ref Guid is copied and boxed so that the general SetProperty path can carry it.
			Guid rguidProp = rguid;
			return SetProperty(itemid, propid, rguidProp);
		}

		/// <summary>
		/// Resolves the item, then asks GetItemProperty. It returns E_INVALIDARG for an unknown
		/// item, S_OK when the node handled the property, and E_UNEXPECTED when the node declined.
		/// After an exception it returns E_FAIL, and the exception is also traced and shown to the
		/// user.
		/// </summary>
		public int GetProperty(uint itemid, int propid, out object pvar) {
			pvar = null;
			VsHierarchyNode node = GetItem(itemid);

			if (node == null)
				return VSConstants.E_INVALIDARG;

			try {
				if (GetItemProperty(node, (VsHIProperty)propid, out pvar))
					return VSConstants.S_OK;
			}
			catch (Exception ex) {
				ServiceManager.TraceException(this, ex);
				ServiceManager.Messages.ShowError(null, ex);
				return VSConstants.E_FAIL;
			}

			return VSConstants.E_UNEXPECTED;
		}

		public int SetProperty(uint itemid, int propid, object var) {
			VsHierarchyNode node = GetItem(itemid);

			if (node == null)
				return VSConstants.E_INVALIDARG;

			try {
				if (SetItemProperty(node, (VsHIProperty)propid, var))
					return VSConstants.S_OK;
			}
			catch (Exception ex) {
				ServiceManager.TraceException(this, ex);
				ServiceManager.Messages.ShowError(null, ex);
				return VSConstants.E_FAIL;
			}

			// A declined edit-label property is answered with S_FALSE; any other declined property
			// gets E_NOTIMPL.
			if (propid == (int)__VSHPROPID.VSHPROPID_EditLabel)
				return VSConstants.S_FALSE;

			return VSConstants.E_NOTIMPL;
		}

		public int GetNestedHierarchy(uint itemid, ref Guid iidHierarchyNested, out IntPtr ppHierarchyNested, out uint pitemidNested) {
			ppHierarchyNested = IntPtr.Zero;
			pitemidNested = VSConstants.VSITEMID_NIL;

			// NIL, root and the reserved id -3 name no concrete item, so none of them can be a
			// nested hierarchy.
			if ((itemid == VSConstants.VSITEMID_NIL) || (itemid == unchecked((uint)-3)) || (itemid == VSConstants.VSITEMID_ROOT))
				return VSConstants.E_INVALIDARG;

			VsHierarchyNode node = GetItem(itemid);
			// Only nodes that implement IVsHierarchy themselves count as nested; an unknown id
			// also fails here, because null is not IVsHierarchy.
			if (!(node is IVsHierarchy))
				return VSConstants.E_FAIL;

			// GetIUnknownForObject adds a reference that is released right after the query, so the
			// caller receives only the reference held by the queried pointer.
			ppHierarchyNested = Marshal.GetIUnknownForObject(node);
			IntPtr ppHierarchyNestedWithProperIID;
			Marshal.QueryInterface(ppHierarchyNested, ref iidHierarchyNested, out ppHierarchyNestedWithProperIID);
			Marshal.Release(ppHierarchyNested);
			ppHierarchyNested = ppHierarchyNestedWithProperIID;

			// QueryInterface leaves a zero pointer when the node lacks the requested interface.
			if (ppHierarchyNested == IntPtr.Zero)
				return VSConstants.E_NOINTERFACE;

			pitemidNested = node.ItemId;
			return VSConstants.S_OK;
		}

		public int AdviseHierarchyEvents(IVsHierarchyEvents pEventSink, out uint pdwCookie) {
			pdwCookie = 0;
			if ((pEventSink == null)) {
				return VSConstants.E_INVALIDARG;
			}
			// The sink map is created lazily and is dropped again when the last sink unadvises.
			if ((this.cookieToEventsMap == null)) {
				this.cookieToEventsMap = new Hashtable();
			}

			pdwCookie = this.eventCookie;
			try {
				// Hashtable.Add throws on a duplicate key; because the cookie advances only after
				// a successful add, the next call reuses the same value.
				this.cookieToEventsMap.Add(pdwCookie, pEventSink);
			}
			catch (Exception ex) {
				ServiceManager.TraceException(this, ex);
				return VSConstants.E_FAIL;
			}

			++this.eventCookie;

			return VSConstants.S_OK;
		}

		public int UnadviseHierarchyEvents(uint dwCookie) {
			// A call before any advise, or after the last unadvise, is reported as E_UNEXPECTED.
			if ((this.cookieToEventsMap == null)) {
				return VSConstants.E_UNEXPECTED;
			}

			try {
				// Hashtable.Remove ignores an absent key, so an unknown cookie still returns S_OK.
				this.cookieToEventsMap.Remove(dwCookie);
			}
			catch (Exception ex) {
				ServiceManager.TraceException(this, ex);
				return VSConstants.E_INVALIDARG;
			}

			if ((this.cookieToEventsMap.Count == 0)) {
				this.cookieToEventsMap = null;
			}

			return VSConstants.S_OK;
		}

		/// <summary>
		/// itemid is ignored: command handling for every item goes through Exec and QueryStatus, so
		/// subclasses override those two.
		/// </summary>
		public virtual int ExecCommand(uint itemid, ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut) {
			return Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
		}

		public virtual int QueryStatusCommand(uint itemid, ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText) {
			return QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText);
		}

		public int Unused0() {
			return VSConstants.E_NOTIMPL;
		}

		public int Unused1() {
			return VSConstants.E_NOTIMPL;
		}

		public int Unused2() {
			return VSConstants.E_NOTIMPL;
		}

		public int Unused3() {
			return VSConstants.E_NOTIMPL;
		}

		public int Unused4() {
			return VSConstants.E_NOTIMPL;
		}

		#endregion

		#region IVsPersistHierarchyItem2 Members

		/// <summary>
		/// Live document data takes precedence. When the caller passes an object implementing
		/// IVsPersistDocData, its own dirty state is returned; otherwise the node's Dirty flag is
		/// used.
		/// </summary>
		public int IsItemDirty(uint itemid, IntPtr punkDocData, out int pfDirty) {
			VsHierarchyNode node;
			if (punkDocData != IntPtr.Zero) {
				object docData = Marshal.GetObjectForIUnknown(punkDocData);
				if (docData is IVsPersistDocData)
					return (docData as IVsPersistDocData).IsDocDataDirty(out pfDirty);
			}

			node = GetItem(itemid);
			if (node != null) {
				pfDirty = node.Dirty ? 1 : 0;
				return VSConstants.S_OK;
			}

			pfDirty = 0;
			return VSConstants.E_INVALIDARG;
		}

		public int SaveItem(VSSAVEFLAGS dwSave, string pszSilentSaveAsName, uint itemid, IntPtr punkDocData, out int pfCanceled) {
			pfCanceled = 0;

			VsHierarchyNode node = GetItem(itemid);

			if ((node == null)) {
				return VSConstants.E_INVALIDARG;
			}

			// Nodes flagged NewUnsaved get Save As even when a plain save was requested.
			if (node.NewUnsaved && dwSave == VSSAVEFLAGS.VSSAVE_Save)
				dwSave = VSSAVEFLAGS.VSSAVE_SaveAs;

			// A false result from Save is reported as a cancellation, while the call itself still
			// returns S_OK.
			if (!node.Save(dwSave))
				pfCanceled = 1;

			return VSConstants.S_OK;
		}

		public int IgnoreItemFileChanges(uint itemid, int fIgnore) {
			return VSConstants.E_NOTIMPL;
		}

		public int IsItemReloadable(uint itemid, out int pfReloadable) {
			pfReloadable = 0;

			VsHierarchyNode node = GetItem(itemid);
			if ((node == null)) {
				return VSConstants.E_INVALIDARG;
			}
			pfReloadable = node.Reloadble ? 1 : 0;
			return VSConstants.S_OK;
		}

		public int ReloadItem(uint itemid, uint dwReserved) {
			VsHierarchyNode node = GetItem(itemid);
			if ((node == null)) {
				return VSConstants.E_INVALIDARG;
			}
			// A non-reloadable item gives E_NOTIMPL, and a failed Reload gives E_FAIL.
			if (!node.Reloadble)
				return VSConstants.E_NOTIMPL;

			if (!node.Reload())
				return VSConstants.E_FAIL;

			return VSConstants.S_OK;
		}

		#endregion

		#region IVsHierarchyDeleteHandler Members

		/// <summary>
		/// Only DELITEMOP_DeleteFromStorage requests deletion from storage; any other operation
		/// value means removal only. A node without a parent removes itself, and its bool result
		/// maps to S_OK or E_FAIL. Otherwise the parent's RemoveItem code is returned as is. An
		/// unknown item yields E_FAIL.
		/// </summary>
		public int DeleteItem(uint dwDelItemOp, uint itemid) {
			int hr = VSConstants.E_FAIL;

			try {
				VsHierarchyNode node = GetItem(itemid);
				if (node == null)
					hr = VSConstants.E_FAIL;
				else if (node.Parent == null)
					hr = node.RemoveFromParent(dwDelItemOp == (uint)__VSDELETEITEMOPERATION.DELITEMOP_DeleteFromStorage) ? VSConstants.S_OK : VSConstants.E_FAIL;
				else
					hr = node.Parent.RemoveItem(node, dwDelItemOp == (uint)__VSDELETEITEMOPERATION.DELITEMOP_DeleteFromStorage);
			}
			catch (OperationAbortedException) {
				// An OperationAbortedException thrown during removal is reported as a cancelled
				// save prompt; other exceptions propagate to the caller.
				hr = VSConstants.OLE_E_PROMPTSAVECANCELLED;
			}

			return hr;
		}

		public int QueryDeleteItem(uint dwDelItemOp, uint itemid, out int pfCanDelete) {
			pfCanDelete = 0;

			VsHierarchyNode node = GetItem(itemid);
			if ((node == null)) {
				return VSConstants.E_INVALIDARG;
			}

			// Removal is gated by Removable and deletion from storage by Deletable; any other
			// operation is rejected with E_INVALIDARG.
			if (dwDelItemOp == (uint)__VSDELETEITEMOPERATION.DELITEMOP_RemoveFromProject)
				pfCanDelete = node.Removable ? 1 : 0;
			else if (dwDelItemOp == (uint)__VSDELETEITEMOPERATION.DELITEMOP_DeleteFromStorage)
				pfCanDelete = node.Deletable ? 1 : 0;
			else
				return VSConstants.E_INVALIDARG;

			return VSConstants.S_OK;
		}

		#endregion

		#region IVsHierarchyDropDataTarget Members
		/// <summary>
		/// The values match the OLE DROPEFFECT bit flags, so they can be combined with bitwise OR.
		/// </summary>
		protected internal enum DropEffect {
			None = 0,
			Copy = 1,
			Move = 2,
			Link = 4
		}

		/// <summary>
		/// All drag-and-drop members refuse by default: the effect is set to none and E_NOTIMPL is
		/// returned until a subclass overrides them.
		/// </summary>
		public virtual int DragEnter(Microsoft.VisualStudio.OLE.Interop.IDataObject pDataObject, uint grfKeyState, uint itemid, ref uint pdwEffect) {
			pdwEffect = (uint)DropEffect.None;
			return VSConstants.E_NOTIMPL;
		}

		public virtual int DragLeave() {
			return VSConstants.E_NOTIMPL;
		}

		public virtual int DragOver(uint grfKeyState, uint itemid, ref uint pdwEffect) {
			pdwEffect = (uint)DropEffect.None;
			return VSConstants.E_NOTIMPL;
		}

		public virtual int Drop(Microsoft.VisualStudio.OLE.Interop.IDataObject pDataObject, uint grfKeyState, uint itemid, ref uint pdwEffect) {
			pdwEffect = (uint)DropEffect.None;
			return VSConstants.E_NOTIMPL;
		}

		#endregion

		#region IVsHierarchyDropDataSource2 Members

		/// <summary>
		/// As a drag source, the default offers no effects, no data object and no drop source.
		/// </summary>
		public virtual int GetDropInfo(out uint pdwOKEffects, out Microsoft.VisualStudio.OLE.Interop.IDataObject ppDataObject, out Microsoft.VisualStudio.Shell.Interop.IDropSource ppDropSource) {
			pdwOKEffects = (uint)DropEffect.None;
			ppDataObject = null;
			ppDropSource = null;
			return VSConstants.E_NOTIMPL;
		}

		public virtual int OnBeforeDropNotify(Microsoft.VisualStudio.OLE.Interop.IDataObject pDataObject, uint dwEffect, out int pfCancelDrop) {
			pfCancelDrop = 0;
			return VSConstants.E_NOTIMPL;
		}

		public virtual int OnDropNotify(int fDropped, uint dwEffects) {
			return VSConstants.E_NOTIMPL;
		}

		#endregion

		#region IOleCommandTarget Members
		/// <summary>
		/// The default rejects every command group, and ExecCommand and QueryStatusCommand land
		/// here as well.
		/// </summary>
		public virtual int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut) {
			return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;
		}
		public virtual int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText) {
			return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;
		}
		#endregion
	}
}
