/*
 * Tracks Visual Studio tool and document windows on top of a base WindowService. The constructor
 * subscribes to shell selection events and Unload unsubscribes. OnElementValueChanged maps each
 * newly active frame to its wrapper window and sets the active window, the active document, and
 * the last active MDI window that ActiveDocumentWindow falls back to. CreateDocumentWindow binds a
 * document to a hierarchy item and the running document table, then reuses or builds a
 * VsDocumentWindow with any editor controller registered for the document's editor factory.
 * OnCmdUIContextChanged passes UI context changes on to UIContextChanged subscribers.
 */
using System;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio;
using System.Windows.Forms;
using Devart.Shell.Controls;
using Devart.Shell.Utils;
using Devart.XBars.Docking;
using Microsoft.VisualStudio.OLE.Interop;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Devart.Shell.Vs
{
	internal class VsWindowService : WindowService, IVsSelectionEvents, IVsWindowService
	{
		/// <summary>
		/// Frame property ids read in OnElementValueChanged: the first gives the frame mode
		/// compared with MdiChild, the second whether the frame reports itself active (value 1).
		/// </summary>
		private const int FrameModePropertyId = -3008;
		private const int WindowActivePropertyId = -3000;

		private IVsServiceProvider serviceProvider;
		private IVsUIShell uishell;
		private IVsMonitorSelection monitorSelectionService;
		private uint selSinkCookie;
		/// <summary>
		/// Last document window or MDI-child tool window activated; cleared when its frame closes
		/// or when a tool window that is not an MDI child is activated.
		/// </summary>
		private IWindow lastActiveMDIWindow;

		/// <summary>
		/// Editor controllers keyed by editor factory GUID, looked up when a document window is
		/// built.
		/// </summary>
		private Dictionary<Guid, IEditorController> editorControllers = new Dictionary<Guid, IEditorController>();
		
		public VsWindowService(IVsServiceProvider serviceProvider)
		{
			if (serviceProvider == null)
				throw new ArgumentNullException("serviceProvider");
			this.serviceProvider = serviceProvider;
			uishell = serviceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell;
			monitorSelectionService = serviceProvider.GetService(typeof(SVsShellMonitorSelection)) as IVsMonitorSelection;
			// The cookie is kept so Unload can unsubscribe.
			monitorSelectionService.AdviseSelectionEvents(this, out selSinkCookie);
		}

		#region IWindowService Members

		/// <summary>
		/// Returns false, adding nothing, for null or an already listed window.
		/// </summary>
		public bool AddWindow(IWindow window)
		{
			if (window == null || this.List.Contains(window))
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
				return lastActiveMDIWindow;
			}
		}

		/// <summary>
		/// An unknown tool window id gets a wrapper with an empty module id and no caption or icon,
		/// added to InnerList so later lookups find it.
		/// </summary>
		public override IToolWindow FindToolWindow(Guid id)
		{
			IToolWindow window = base.FindToolWindow(id);
			if (window == null)
			{
				window = new VsToolWindow(serviceProvider, Guid.Empty, id, null, null);
				this.InnerList.Add(window);				
			}
			return window;
		}

		public override IDocumentWindow CreateDocumentWindow(IDocument document)
		{
			if (document == null)
				return null;
			IDocumentWindow window = document.Window;
			if (window == null)
			{
				uint itemId;
				IVsUIHierarchy ivsHierarchy = null;
				// If the document is not in a project, or its item cannot be resolved to a
				// hierarchy that maps back to that same project, the document service supplies the
				// hierarchy and item id instead.
				if (!(document.Hierarchy is IProject) || !VsProjUtil.Node2HierItemId(document.Item, out ivsHierarchy, out itemId, this.serviceProvider) || VsProjUtil.Hier2Proj(ivsHierarchy) != document.Hierarchy as IProject)
					(ServiceManager.Documents as VsDocumentService).AddDocument(document, out ivsHierarchy, out itemId);
				window = CreateDocumentWindow(document, ivsHierarchy, itemId, false);
			}
			else
			{
				uint itemId;
				IVsUIHierarchy hierarchy = null;
				// An existing window is re-bound the same way, and also when the window has an
				// item but the document no longer does; the window's old hierarchy and item are
				// cleared first.
				if (window.Item != null && document.Item == null || (!(document.Hierarchy is IProject) || !VsProjUtil.Node2HierItemId(document.Item, out hierarchy, out itemId, this.serviceProvider) || VsProjUtil.Hier2Proj(hierarchy) != document.Hierarchy as IProject))
				{
					(window as VsDocumentWindow).Hierarchy = null;
					(window as VsDocumentWindow).Item = null;
					(ServiceManager.Documents as VsDocumentService).AddDocument(document, out hierarchy, out itemId);
				}
				// RenameDocument needs a raw IVsHierarchy pointer, obtained by querying the
				// hierarchy's IUnknown; each pointer obtained is released once.
				IntPtr punk = Marshal.GetIUnknownForObject(hierarchy);
				IntPtr pHier;
				Guid riid1 = typeof(IVsHierarchy).GUID;
				Marshal.QueryInterface(punk, ref riid1, out pHier);
				Marshal.Release(punk);
				IVsRunningDocumentTable table = (IVsRunningDocumentTable)this.serviceProvider.GetService(typeof(SVsRunningDocumentTable).GUID);
				// Old and new monikers are the same, so only the hierarchy and item id change in
				// the running document table.
				table.RenameDocument(document.Moniker, document.Moniker, pHier, itemId);
				Marshal.Release(pHier);
			}
			return window;
		}

		public IDocumentWindow CreateDocumentWindow(IDocument document, IVsHierarchy hierarchy, uint itemId, bool fDontCreateWindow)
		{
			VsDocumentWindow window = (VsDocumentWindow)document.Window;
			if (window == null)
			{
				IVsRunningDocumentTable table = (IVsRunningDocumentTable)this.serviceProvider.GetService(typeof(SVsRunningDocumentTable));
				uint docCookie = 0;
				IntPtr docData = IntPtr.Zero;
				IVsHierarchy foundHierarchy;
				uint foundItemId;
				// RDT_NoLock finds the document without locking it; when found, its hierarchy and
				// item id replace the ones passed in, and the returned document data reference is
				// released.
				int hr = table.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, document.Moniker, out foundHierarchy, out foundItemId, out docData, out docCookie);
				if (hr == VSConstants.S_OK)
				{
					hierarchy = foundHierarchy;
					itemId = foundItemId;
				}
				if (docData != IntPtr.Zero)
				{
					Marshal.Release(docData);
					docData = IntPtr.Zero;
				}
				(ServiceManager.Documents as VsDocumentService).AddDocument(document, hierarchy, itemId);
				// If building the window throws, the error is traced, the window stays null and
				// the document is removed below.
				try
				{
					IEditorController controller = null;
					editorControllers.TryGetValue(document.EditorFactoryId, out controller);
					window = new VsDocumentWindow(this.serviceProvider, document, hierarchy as IVsUIHierarchy, itemId, fDontCreateWindow, controller);
					this.List.Add(window);
					// A nonzero cookie means the document was already in the running document
					// table, so the editor is given it.
					if (docCookie != 0)
						(window.Editor as VsDocumentEditor).DocumentCookie = docCookie;
				}
				catch (Exception ex)
				{
					Tracer.WriteException(ex);
				}
			}
			if (window != null)
			{
				window.Activate();
				uint itemid;
				// For a real file outside any project whose frame exists but which the hierarchy
				// cannot parse as one of its items, the external files manager takes the document
				// over in this frame; on success the item it now lives under gets the document's
				// new-state, save name, name and caption.
				if (!document.Virtual)
					if (ServiceManager.Documents.IsFileDocument(document.Moniker) && !(document.Hierarchy is IProject))
						if (window.Frame != null)
							if (hierarchy.ParseCanonicalName(document.Moniker, out itemid) != VSConstants.S_OK)
								{
									IVsServiceProvider serviceProvider = (IVsServiceProvider)ServiceManager.Globals[Constants.ServiceProvider];
									IVsExternalFilesManager efMgr = serviceProvider.GetService( typeof(SVsExternalFilesManager)) as IVsExternalFilesManager;
									int hr = efMgr.TransferDocument(document.Moniker, document.Moniker, window.Frame);
									if (hr == VSConstants.S_OK)
									{
										IVsRunningDocumentTable table = (IVsRunningDocumentTable)serviceProvider.GetService(typeof(SVsRunningDocumentTable));
										uint docCookie = 0;
										IntPtr docData = IntPtr.Zero;
										hr = table.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, document.Moniker, out hierarchy, out itemId, out docData, out docCookie);
										if (hr == VSConstants.S_OK)
										{
											hr = hierarchy.SetProperty(itemId, (int)__VSHPROPID.VSHPROPID_IsNewUnsavedItem, document.IsNew); 
											hr = hierarchy.SetProperty(itemId, (int)__VSHPROPID.VSHPROPID_SaveName, document.Moniker); 
											hr = hierarchy.SetProperty(itemId, (int)__VSHPROPID.VSHPROPID_Name, document.Moniker);
											hr = hierarchy.SetProperty(itemId, (int)__VSHPROPID.VSHPROPID_Caption, document.Name);
											document.Window.OnDocumentStateChanged();
										}
										if (docData != IntPtr.Zero)
										{
											Marshal.Release(docData);
											docData = IntPtr.Zero;
										}
									}
								}
				// Reached for an existing or newly built window, never when construction failed.
				OnWindowCreated(window);
			}
			else
				(ServiceManager.Documents as VsDocumentService).RemoveDocument(document);
			return window;
		}

		public override void Unload()
		{
			if (selSinkCookie != 0 && monitorSelectionService != null)
			{
				monitorSelectionService.UnadviseSelectionEvents(selSinkCookie);
				selSinkCookie = 0;
				monitorSelectionService = null;
			}
			base.Unload ();
		}
		#endregion

		/// <summary>
		/// Forgets the last MDI window and the active window only when the closed frame belongs to
		/// that last MDI window, and clears the active document if the closed window showed it.
		/// </summary>
		internal void OnWindowFrameClosed(IVsWindowFrame frame, IWindow window)
		{
			IVsWindowFrame lastFrame = null;
			if (lastActiveMDIWindow is VsToolWindow)
				lastFrame = (lastActiveMDIWindow as VsToolWindow).Frame;
			else if (lastActiveMDIWindow is VsDocumentWindow)
				lastFrame = (lastActiveMDIWindow as VsDocumentWindow).Frame;
			if (lastFrame == frame)
			{
				lastActiveMDIWindow = null;
				if (window == this.ActiveWindow)
					this.ActiveWindow = null;
			}
			if (window is IDocumentWindow && (window as IDocumentWindow).Document == ServiceManager.Documents.ActiveDocument)
				ServiceManager.Documents.ActiveDocument = null;
			OnTabbedWindowClosed(window);
		}

		protected override IToolWindow CreateToolWindow(Guid windowId, Guid moduleId, String caption, Image icon)
		{
			VsToolWindow toolWindow = new VsToolWindow(this.serviceProvider, moduleId, windowId, caption, icon);
			this.List.Add(toolWindow);
			return toolWindow;
		}

		#region VS interface implementations

		/// <summary>
		/// Only the first registered context whose cookie matches is reported; returns 0 in every
		/// case.
		/// </summary>
		public int OnCmdUIContextChanged(uint dwCmdUICookie, int fActive)
		{
			if (uiContextChanged != null)
			{
				foreach (VsUIContext context in ServiceManager.UIContexts.Contexts)
				{
					if (context.Cookie == dwCmdUICookie)
					{
						uiContextChanged(context, fActive != 0);
						break;
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Only window-frame and document-frame changes whose new value is null or a frame are
		/// handled; all other changes return S_OK untouched.
		/// </summary>
		public int OnElementValueChanged(uint elementid, object varValueOld, object varValueNew)
		{
			if (ServiceManager.Documents == null) 
				return VSConstants.S_OK;
			if (elementid == (uint)VSConstants.SEID.SEID_WindowFrame || elementid == (uint)VSConstants.SEID.SEID_DocumentFrame)
				if (varValueNew == null || varValueNew is IVsWindowFrame)
				{
					IVsWindowFrame frame = (IVsWindowFrame)varValueNew;
					if (lastActiveMDIWindow is VsToolWindow && !(lastActiveMDIWindow as VsToolWindow).IsMDIChild)
						lastActiveMDIWindow = null;
					// A null frame means nothing is active; the base class's suppressContextChange
					// flag is held true only while the active window is cleared.
					if (frame == null)
					{
						(ServiceManager.Documents as VsDocumentService).ActiveDocument = null;
						suppressContextChange = true;
						this.ActiveWindow = null;
						suppressContextChange = false;
						return VSConstants.S_OK;
					}
					object close;
					// An MDI-child frame resets the last MDI window here; the loop below sets it
					// again if a wrapper owns the frame.
					if (frame.GetProperty(FrameModePropertyId, out close) == VSConstants.S_OK && ((int)close == (int)VsToolWindow.FRAMEMODE.MdiChild))
						lastActiveMDIWindow = null;
					bool bActualActivationMessage = false; 
					if (frame.GetProperty(WindowActivePropertyId, out close) == VSConstants.S_OK && (int)close == 1)
						bActualActivationMessage = true;
					// The first wrapper whose frame matches wins: tool windows become the last MDI
					// window only when they are MDI children, document windows always do and also
					// become the active document, activated only when a view exists.
					foreach (IWindow window in this)
					{
						VsToolWindow toolWindow = window as VsToolWindow;
						if (toolWindow != null)
						{
							if (frame != toolWindow.Frame)
                                continue;
							if (toolWindow.IsMDIChild)
								lastActiveMDIWindow = window;
							this.ActiveWindow = window;
							return VSConstants.S_OK;
						}
						else 
						{
							VsDocumentWindow doc = window as VsDocumentWindow;
							if (doc != null)
							{
								if (frame == doc.Frame)
								{
									lastActiveMDIWindow = window;
									this.ActiveWindow = window;
									IDocument document = doc.Document;
									(ServiceManager.Documents as VsDocumentService).ActiveDocument = document;
									if (document.Window.ActiveView != null)
										document.OnActivate();
									return VSConstants.S_OK;
								}
							} 
						}
					}
					// No wrapper owns the frame: a document-frame change clears everything, and a
					// window-frame change clears the active window, suppressing the context change
					// unless the frame reported itself active.
					if (elementid == (uint)VSConstants.SEID.SEID_DocumentFrame)
					{
						lastActiveMDIWindow = null;
						(ServiceManager.Documents as VsDocumentService).ActiveDocument = null;
						this.ActiveWindow = null;
					}
					else if (elementid == (uint)VSConstants.SEID.SEID_WindowFrame)
					{
						if (!bActualActivationMessage)
							suppressContextChange = true;
						this.ActiveWindow = null;
						if (!bActualActivationMessage)
							suppressContextChange = false;

					}
					return VSConstants.S_OK;
				}
			return VSConstants.S_OK;
		}

		public int OnSelectionChanged(IVsHierarchy pHierOld, uint itemidOld, Microsoft.VisualStudio.Shell.Interop.IVsMultiItemSelect pMISOld, ISelectionContainer pSCOld, IVsHierarchy pHierNew, uint itemidNew, Microsoft.VisualStudio.Shell.Interop.IVsMultiItemSelect pMISNew, ISelectionContainer pSCNew)
		{
			return 0;
		}


		/// <summary>
		/// Handlers are added and removed under a synchronized lock on this instance.
		/// </summary>
		internal event UIContextChangedHandler UIContextChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { uiContextChanged += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { uiContextChanged -= value; }
		}
		private UIContextChangedHandler uiContextChanged;

		#endregion

		#region IVsWindowService Members

		public bool CreatingDocumentDialog
		{
			get
			{
				return this.creatingDocumentDialog;
			}
		}

		public IVsWindowFrame GetWindowFrame(IDocumentWindow window)
		{
			if (window == null)
				return null;
			return (window as VsDocumentWindow).Frame;
		}

		public void RegisterEditorController(Guid editorFactoryId, IEditorController controller)
		{
			// An empty GUID is rejected, and Dictionary.Add throws if the same factory id is
			// registered twice.
			if (editorFactoryId == Guid.Empty)
				throw new ArgumentException("editorFactoryId");
			if (controller == null)
				throw new ArgumentNullException("controller");
			this.editorControllers.Add(editorFactoryId, controller);
		}

		#endregion
	}
}
