/*
 * Hosts the application's shell inside Visual Studio. VsShell connects its services, command
 * groups, text editor and UI cache to the IDE's own services, which it reaches through a wrapped
 * OLE service provider. It also implements document, project and file-dialog operations using the
 * IDE's solution, running-document-table and open-document interfaces. The constructor locates the
 * IDE main window and aborts when started with the setup switch; Initialize then loads the UI
 * cache, settings, services and modules and registers command handlers. Service objects are built
 * on first request from factory delegates registered by GUID. VsTextMarkerCollection keeps one
 * editor pane's text markers, creating native line markers clipped to the buffer and raising
 * events as markers are added, changed or removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Devart.SytaTor;
using Devart.SytaTor.Debugging;
using Devart.SytaTor.TextEditor;
using Devart.SytaTor.Utils;
using JallaRel.Common;

using EnvDTE;
using VSLangProj;
using VsWebSite;

namespace Devart.SytaTor.Vs
{
	public sealed partial class VsShell : Devart.SytaTor.Shell, Devart.SytaTor.IUIShell
	{
		/// <summary>
		/// Wrapper around the IDE's OLE service provider; every IDE interface below is fetched
		/// through it, and most service factories receive it.
		/// </summary>
		VsServiceProvider serviceProvider;

		/// <summary>
		/// Initializes a new instance of the <see cref="VsShell"/> class.
		/// </summary>
		public VsShell(IProductInfo info, Microsoft.VisualStudio.OLE.Interop.IServiceProvider serviceProvider) : base(info)
		{
			// Wrapped before anything else because the command-line check further down already
			// needs it.
			this.serviceProvider = new VsServiceProvider(serviceProvider);

			// Registry root made from a fixed prefix plus the product brand name, ending in a
			// backslash so subkeys can be appended; it is passed to InitializeCore together with
			// the application name.
			string shellRegRoot = String.Concat(@"Software\Devart\sytaTor Fusion\", ((UGAssemblyItem)info).ProductBrandName, @"\");
			// Initialize environment version from the shell
			InitializeCore(productInfo.ApplicationName, "VS", shellRegRoot);
			// Top-level window captions are formatted with the full product name.
			Application.SafeTopLevelCaptionFormat = productInfo.ProductFullName;

			int fSetup;
			string strArg;
			// The command-line service may be absent, so cmdLine is null-checked before GetOption
			// is called.
			IVsAppCommandLine cmdLine = (IVsAppCommandLine)this.serviceProvider.GetService(typeof(SVsAppCommandLine));
			// GetOption succeeds with a non-negative HRESULT and sets fSetup to nonzero when the
			// setup switch is present.
			if (cmdLine != null && cmdLine.GetOption("setup", out fSetup, out strArg) >= 0 && fSetup != 0)
			{
				// In a setup run the UI cache is built (the false argument is passed as given),
				// and construction is then aborted with OperationAbortedException, so no usable
				// shell instance results.
				CreateUICache(false);
				throw new OperationAbortedException();
			}
			// Default VS window
			object vsMainWindow = null;
			// Walks the top-level windows of the current thread; EnumWindows2 stores the first
			// window with the matching class name into vsMainWindow and stops. If none matches,
			// MainWindow ends up null.
			UnsafeNativeMethods.EnumThreadWindows(UnsafeNativeMethods.GetCurrentThreadId(), EnumWindows2, ref vsMainWindow);
			ServiceManager.MainWindow = (IWin32Window)vsMainWindow;
		}

		/// <summary>
		/// Startup sequence after construction: the UI cache, then core settings, then eager
		/// creation of the command and command-bar services, then module initialization, and
		/// finally command handler registration.
		/// </summary>
		public void Initialize()
		{
			LoadUICache();
			InitializeCoreSettings();

			// Create service instances
			ServiceManager.GetService(typeof(ICommandService));
			// Requesting these services creates them through the factories registered in
			// RegisterObjectsWithGuid; the returned objects are not kept here.
			ServiceManager.GetService(typeof(ICommandBarService));
			((ModuleManager)ServiceManager.Modules).Initialize();

			RegisterCommandHandlers();
		}

		/// <summary>
		/// Adds a DevExpress BarManager on top of the base settings and publishes it, with the
		/// service provider, in ServiceManager.Globals for other components.
		/// </summary>
		public override void InitializeCoreSettings()
		{
			base.InitializeCoreSettings();

			// The bar manager is hosted on marshalControl and shares the global image list, so bar
			// items can use the same image indexes.
			BarManager barManager = new BarManager();
			barManager.Form = this.marshalControl;
			barManager.Images = ServiceManager.Images.ImageList;
			ServiceManager.Globals["BarManager"] = barManager;
			ServiceManager.Globals[VsConfigRes.ServiceProvider] = this.serviceProvider;
		}

		protected override void RegisterCoreServices()
		{
			base.RegisterCoreServices();

			ServiceManager.GetService(typeof(IOptionService));
		}

		/// <summary>
		/// Opens the file through OpenEditor with default view and owner, then reports whether the
		/// running document table now knows the path.
		/// </summary>
		public bool OpenFile(string filePath)
		{
			OpenEditor(filePath, null, Guid.Empty, null, null);

			IVsRunningDocumentTable rdt = (IVsRunningDocumentTable)serviceProvider.GetService(typeof(SVsRunningDocumentTable));
			uint itemId = 0;
			IVsHierarchy hierarchy;
			uint itemsCount;
			IntPtr data = IntPtr.Zero;
			// Lock flags are 0; only the lookup result is used, and itemId and hierarchy are
			// discarded.
			int result = rdt.FindAndLockDocument(0, filePath, out hierarchy, out itemsCount, out data, out itemId);
			if (data != IntPtr.Zero)
			{
				// The document-data pointer comes back as an owned COM reference, so it is
				// released here to keep its reference count balanced.
				Marshal.Release(data);
			}
			return (result == VSConstants.S_OK);
		}

		/// <summary>
		/// Closes the open solution, if any, and then opens the project file as a new solution
		/// element.
		/// </summary>
		public bool OpenProject(string projectFilePath)
		{
			int hr;
			IVsSolution vsSolution = serviceProvider.GetService(typeof(SVsSolution)) as IVsSolution;
			object solutionIsOpen = null;
			hr = vsSolution.GetProperty((int)__VSPROPID.VSPROPID_IsSolutionOpen, out solutionIsOpen);
			// If the current solution fails to close, the method returns false without opening the
			// project.
			if ((bool)solutionIsOpen)
			{
				hr = vsSolution.CloseSolutionElement(1, null, 0);
				if (hr != VSConstants.S_OK)
				{
					return false;
				}
			}
			IVsExternalFilesManager filesMgr = serviceProvider.GetService(typeof(SVsExternalFilesManager).GUID) as IVsExternalFilesManager;
			IVsProject projExternal;
			hr = filesMgr.GetExternalFilesProject(out projExternal);
			Guid defaultClsid = Guid.Empty;
			IntPtr solIntPtr = IntPtr.Zero;
			// CPF_OPENFILE opens the existing project file rather than creating a new one; an
			// empty project-type GUID is passed for both GUID arguments.
			hr = vsSolution.CreateProject(ref defaultClsid, projectFilePath, null, null, (uint)__VSCREATEPROJFLAGS.CPF_OPENFILE, ref defaultClsid, out solIntPtr);
			return hr == VSConstants.S_OK;
		}

		public bool OpenProject(IProject project)
		{
			throw new NotImplementedException("This method should not be called under VS.");
		}

		/// <summary>
		/// Opens, or reuses, an IDE window for the moniker and returns the matching document
		/// window, or null. A view of "Text" or "Design" picks that logical view and anything else
		/// picks the primary view. factoryId forces an editor factory, and node sets the owning
		/// hierarchy shown in the solution explorer.
		/// </summary>
		public IDocumentWindow OpenEditor(string moniker, string view, Guid factoryId, IHierarchy hierarchy, INode node)
		{
			if (string.IsNullOrEmpty(moniker))
			{
				throw new ArgumentException("Document moniker must be specified.", "moniker");
			}

			IVsUIShellOpenDocument openDocument = serviceProvider.GetService(typeof(SVsUIShellOpenDocument)) as IVsUIShellOpenDocument;

			Guid logicalView = VSConstants.LOGVIEWID_Primary;
			switch (view)
			{
				case "Text":
					logicalView = VSConstants.LOGVIEWID_TextView;
					break;
				case "Design":
					logicalView = VSConstants.LOGVIEWID_Designer;
					break;
			}

			uint[] indexes = new uint[1] { VSConstants.VSITEMID_NIL };
			IVsUIHierarchy rootHier;
			int isOpen;
			IVsWindowFrame windowFrame;

			// IDO_IgnoreLogicalView makes any open view of the moniker count. isOpen stays zero
			// (equal to S_OK) when the document is not open, and windowFrame holds the existing
			// frame when it is.
			int hr = openDocument.IsDocumentOpen(null, VSConstants.VSITEMID_NIL, moniker, ref logicalView,
				(uint)__VSIDOFLAGS.IDO_IgnoreLogicalView, out rootHier, indexes, out windowFrame, out isOpen);

			// The code module service is activated before any opening, because it serves as a
			// stand-by hierarchy for documents with no project owner.
			ICodeModuleService codeModuleService = ((DocumentService)ServiceManager.Documents).GetCodeModuleService();
			codeModuleService.SetActive(true);

			// Get ownership information
			IVsUIHierarchy projOwner;
			uint owningItemId;
			Microsoft.VisualStudio.OLE.Interop.IServiceProvider docServiceProvider;
			int editable;
			// Reports which project, if any, already contains the moniker; projOwner and
			// owningItemId act as a fallback owner when no node is given.
			hr = openDocument.IsDocumentInAProject(moniker, out projOwner, out owningItemId, out docServiceProvider, out editable);

			// Find document Owner to add to solution explorer
			IVsUIHierarchy ownerHierarchy = null;
			uint ownerItemId = VSConstants.VSITEMID_NIL;
			// A supplied node overrides the project owner found above.
			if (node != null)
				HierarchyToUI.GetUIObjectOf(node, out ownerHierarchy, out ownerItemId, serviceProvider);

			IVsWindowFrame openFrame = null;
			// Open the document if it is not open yet
			if (isOpen == VSConstants.S_OK)
			{
				// Only file-based monikers query the standard editor factory. For other monikers
				// guidEditorType stays empty, so a non-empty factoryId selects the specific-editor
				// path and an empty one selects the standard path.
				bool isFileBased = DocumentUtils.IsDocumentFileBased(moniker);
				Guid guidEditorType = Guid.Empty;
				string editorCaption = string.Empty;
				IVsEditorFactory editorFactory;
				if (isFileBased)
					hr = openDocument.GetStandardEditorFactory(0, ref guidEditorType, moniker, ref logicalView, out editorCaption, out editorFactory);

				Guid specificFactory = factoryId;
				string physicalView = string.Empty;
				if (isFileBased)
				{
					// With no factory requested, the standard factory is used and the later
					// comparison picks the standard-editor calls.
					if (specificFactory == Guid.Empty)
						specificFactory = guidEditorType;
					hr = openDocument.MapLogicalView(ref specificFactory, ref logicalView, out physicalView);
					// If the requested factory cannot map the logical view, the standard factory
					// is tried instead. Example: a designer factory that lacks a text view falls
					// back to the default editor for that file.
					if (hr < 0 && specificFactory != guidEditorType)
					{
						specificFactory = guidEditorType;
						hr = openDocument.MapLogicalView(ref specificFactory, ref logicalView, out physicalView);
					}
					// With neither factory able to supply the view, nothing is opened and null is
					// returned.
					if (hr < 0)
						return null;
				}

				if (ownerHierarchy == null)
				{
					ownerHierarchy = projOwner;
					ownerItemId = owningItemId;
				}
				if (ownerHierarchy != null)
				{
					// Can open within specific project
					if (specificFactory != guidEditorType)
						hr = openDocument.OpenDocumentViaProjectWithSpecific(moniker, 0, ref specificFactory, physicalView, ref logicalView,
							out docServiceProvider, out projOwner, out owningItemId, out openFrame);
					else
						hr = openDocument.OpenDocumentViaProject(moniker, ref logicalView, out docServiceProvider, out projOwner, out owningItemId, out openFrame);
				}
				else
				{
					// With no owner, the document is opened under the code module service using a
					// temporary module id that is freed after the open attempt.
					ownerHierarchy = codeModuleService;
					ownerItemId = codeModuleService.FindModuleId(moniker);
					// No UI-hierarchy or Node given
					if (specificFactory != guidEditorType)
					{
						hr = openDocument.OpenSpecificEditor(0,
							moniker,
							ref specificFactory,
							physicalView,
							ref logicalView,
							"%3",
							codeModuleService as IVsUIHierarchy,
							ownerItemId,
							IntPtr.Zero,
							serviceProvider,
							out openFrame);
					}
					else
						hr = openDocument.OpenStandardEditor((uint)__VSOSEFLAGS.OSE_ChooseDefaultEditor,
							moniker,
							ref logicalView,
							"%3",
							ownerHierarchy,
							ownerItemId,
							IntPtr.Zero,
							this.serviceProvider,
							out openFrame);

					// A frame opened outside any project is handed to the external-files manager
					// with the same old and new moniker.
					if (openFrame != null)
					{
						IVsExternalFilesManager filesMgr = serviceProvider.GetService(typeof(SVsExternalFilesManager).GUID) as IVsExternalFilesManager;
						hr = filesMgr.TransferDocument(moniker, moniker, openFrame);
					}
					codeModuleService.FreeModuleId(ownerItemId);
				}
			}
			else
			{
				// The document is already open; a warning is shown when the caller's node belongs
				// to a different hierarchy than the project that owns the open document.
				if (ownerHierarchy != null && !ReferenceEquals(projOwner, ownerHierarchy))
				{
					ServiceManager.Messages.ShowWarning(null, SR.DocumentOpenedByAnotherProject);
				}
				openFrame = windowFrame;
			}

			// Show the document
			if (openFrame != null)
			{
				openFrame.Show();
			}

			// The result comes from the document service, not the frame; if the service does not
			// track the moniker, null is returned even when a frame was shown.
			IDocument document = ServiceManager.Documents.FindDocument(moniker);
			if (document != null)
			{
				IDocumentWindow window = document.Window;
				// A named view switches the active view only when both the window and a view with
				// that name exist; otherwise the window keeps its current view.
				if (!string.IsNullOrEmpty(view))
				{
					IDocumentView docView = document.Views[view];
					if (window != null && docView != null)
					{
						window.ActiveView = docView;
					}
				}
				return window;
			}

			return null;
		}

		public bool SaveProject(IProject project, SaveOptions saveOptions)
		{
			return ((ProjectService)ServiceManager.Projects).SaveProject(project, saveOptions);
		}

		/// <summary>
		/// Closes one project, or passes a null hierarchy when project is null. It returns false
		/// when the project has no UI hierarchy or when the close HRESULT is not S_OK.
		/// </summary>
		public bool CloseProject(IProject project, SaveOptions saveOptions)
		{
			IVsHierarchy hierarchy = null;
			if (project != null)
			{
				hierarchy = HierarchyToUI.FindUIHierarchy(project, serviceProvider);
				if (hierarchy == null)
				{
					return false;
				}
			}

			IVsSolution vsSolution = serviceProvider.GetService(typeof(SVsSolution)) as IVsSolution;
			uint saveType;
			// Only the bits under SaveOptions.Mask choose the close mode; each of the three
			// accepted values maps to a fixed flag value, and any other value throws
			// ArgumentException.
			switch (saveOptions & SaveOptions.Mask)
			{
				case SaveOptions.SaveChanges:
					saveType = 30;
					break;
				case SaveOptions.NoChanges:
					saveType = 1;
					break;
				case SaveOptions.DiscardChanges:
					saveType = 32;
					break;
				default:
					throw new ArgumentException("Invalid save option.", "saveOptions");
			}

			int hr = vsSolution.CloseSolutionElement(saveType, hierarchy, 0);
			return hr == VSConstants.S_OK;
		}

		/// <summary>
		/// Sends the standard AddNewItem command to the hierarchy of the project's root node, which
		/// lets the IDE show its own dialog; nothing happens when the project is null or has no
		/// hierarchy.
		/// </summary>
		public bool ShowNewItemDialog(string[] groups, IProject project, INode folder)
		{
			if (project != null)
			{
				Guid vsStandardCommandSet97 = typeof(VSConstants.VSStd97CmdID).GUID;
				IVsUIHierarchy hierarchy;
				uint projectItemID;
				HierarchyToUI.GetUIObjectOf(project.GetChild(null, 0), out hierarchy, out projectItemID, serviceProvider);
				if (hierarchy != null)
				{
					((IOleCommandTarget)hierarchy).Exec(
						ref vsStandardCommandSet97,
						(uint)VSConstants.VSStd97CmdID.AddNewItem,
						0,
						IntPtr.Zero,
						IntPtr.Zero
						);
				}
			}
			return false;
		}

		/// <summary>
		/// Shows the IDE's multi-select open dialog and returns the chosen files as full paths, or
		/// an empty array if the dialog fails or is cancelled.
		/// </summary>
		public string[] SelectDocumentFilesViaOpenDialog(string initialDirectory)
		{
			IVsUIShell dialog = serviceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell;

			// A 4096-character buffer is allocated at two bytes per UTF-16 character, so 8192
			// bytes.
			int fileLen = 4096;
			IntPtr titleName = Marshal.AllocCoTaskMem(fileLen * 2);
			// A leading zero makes the buffer start as an empty string, so the dialog opens with
			// no preset file name.
			Marshal.WriteInt32(titleName, 0);

			VSOPENFILENAMEW openFileName = new VSOPENFILENAMEW();
			openFileName.lStructSize = (uint)Marshal.SizeOf(openFileName);
			openFileName.hwndOwner = ServiceManager.Windows.DialogOwner.Handle;
			openFileName.dwFlags = (uint)__VSOFNFLAGS.OFN_AllowMultiSelect;
			openFileName.pwzDlgTitle = SR.OpenFileDialogCaption;
			openFileName.nMaxFileName = (uint)fileLen; //At least 4096
			openFileName.pwzFileName = titleName;
			// The filter string's '|' separators become nulls, and the extra trailing null ends
			// the list in the native filter format. Example: "SQL|*.sql" becomes "SQL\0*.sql\0".
			openFileName.pwzFilter = (((DocumentServiceBase)ServiceManager.Documents).GetFilters(FilterUsage.AddNewDocument)).Replace('|', '\0') + "\0";
			openFileName.pwzInitialDir = initialDirectory;
			openFileName.nFileExtension = 0;
			openFileName.nFileOffset = 0;
			openFileName.nFilterIndex = 0;
			openFileName.dwHelpTopic = 0;

			int hr = dialog.GetOpenFileNameViaDlg(new VSOPENFILENAMEW[] { openFileName });
			List<string> fileNames = new List<string>();
			if (hr >= 0)
			{
				long currentIndex = 0;
				string currentPath = string.Empty;
				while (true)
				{
					// Reads the null-separated strings in turn until an empty one marks the
					// double-null end of the buffer.
					string temp = Marshal.PtrToStringUni(new IntPtr(titleName.ToInt64() + currentIndex));
					if (string.IsNullOrEmpty(temp))
					{
						break;
					}
					// A multi-select result begins with the directory and then lists bare file
					// names. An entry that is an existing directory and not a file becomes the
					// base path, and every other entry is combined with it. Example:
					// "dir\0a.sql\0b.sql\0\0" yields dir\a.sql and dir\b.sql. A single selection
					// arrives as one full path and is combined with an empty base, leaving it
					// unchanged.
					if (!File.Exists(temp) && Directory.Exists(temp))
					{
						currentPath = temp;
					}
					else
					{
						fileNames.Add(Path.Combine(currentPath, temp));
					}
					// Move offset...
					currentIndex += ((temp.Length + 1) * 2);
				}
			}
			// Free memory
			Marshal.FreeCoTaskMem(titleName);

			string[] result = new string[fileNames.Count];
			fileNames.CopyTo(result);
			return result;
		}

		/// <summary>
		/// Creates the project service, registers three command groups under the Shell type GUID
		/// and lets the base add its UI. It then adds the project commands, registers two UI
		/// contexts and initializes the text-editor pieces in order.
		/// </summary>
		public override void SetupUI()
		{
			// Create service instances
			ServiceManager.GetService(typeof(IProjectService));
			ICommandService commands = ServiceManager.Commands;
			ICommandBarService commandBars = ServiceManager.CommandBars;

			// These groups are registered before base.SetupUI runs and before the project commands
			// below are added to the "Project" group.
			commands.RegisterCommandGroup("TextEditor", typeof(Shell).GUID);
			commands.RegisterCommandGroup("Project", typeof(Shell).GUID);
			commands.RegisterCommandGroup("Debugger", typeof(Shell).GUID);

			base.SetupUI();

			commands.AddCommand("ProjectUnload", "Project", null, SR.CmdProjectUnloadText, SR.CmdProjectUnloadToolTip, -1, 0);
			commands.AddCommand("ProjectReload", "Project", null, SR.CmdProjectReloadText, SR.CmdProjectReloadToolTip, -1, 0);
			commands.AddCommand("ProjectSetAsStartup", "Project", null, SR.CmdProjectSetAsStartupText, SR.CmdProjectSetAsStartupToolTip, -1, 0);
			// Ties the "VsCoreEditor" context to the IDE's text editor factory GUID.
			commandBars.RegisterUIContext("VsCoreEditor", VSConstants.GUID_TextEditorFactory);
			// Document
			commandBars.RegisterUIContext("VsDocument", new Guid("44CCAC47-4BB9-4cac-9C0F-4AE71348EE8E"));

			// Text editor
			TextEditorManager.CreateInstance();
			TextEditorExtensions.Initialize();
			DataProviderTextContent.CreateInstances();
			DefaultTextContent.Initialize();
		}

		/// <summary>
		/// The tool window handler is registered before the base handlers; the text editor and
		/// data-provider content then add this shell as a command target.
		/// </summary>
		protected override void RegisterCommandHandlers()
		{
			ToolWindowDispostion.Register();
			base.RegisterCommandHandlers();

			TextEditorManager.RegisterCommandTarget(this);
			DataProviderTextContent.RegisterCommandTargetes(this);
		}

		/// <summary>
		/// Callback for EnumThreadWindows. Returning false stops the enumeration at the first
		/// window whose class name matches, and returning true moves on. The class name is read
		/// into a 128-character buffer with at most 127 characters.
		/// </summary>
		static bool EnumWindows2(IntPtr hWnd, ref object vsMainWindow)
		{
			StringBuilder name = new StringBuilder(128);
			UnsafeNativeMethods.GetClassName((int)hWnd, name, 127);
			if (name.ToString() == "wndclass_desked_gsk")
			{
				vsMainWindow = new Win32Window(hWnd);
				return false;
			}
			return true;
		}

		/// <summary>
		/// The "Debugger" and "Text" option groups get shell-specific implementations; every other
		/// id goes to the base class.
		/// </summary>
		public override IOptionGroup CreateOptionGroup(string id)
		{
			switch (id)
			{
				case "Debugger":
					return new DebuggerOptionGroup();
				case "Text":
					return new TextOptionGroup();
			}
			return base.CreateOptionGroup(id);
		}

		protected override object CreateModuleManager()
		{
			return new VsModuleManager(serviceProvider);
		}

		/// <summary>
		/// Each registration stores a factory delegate, so a service object is built only when
		/// first requested; most factories pass the wrapped service provider.
		/// </summary>
		protected override void RegisterObjectsWithGuid()
		{
			base.RegisterObjectsWithGuid();
			RegisterObjectWithGuid(typeof(ICommandService).GUID, delegate { return new CommandService(); });
			RegisterObjectWithGuid(typeof(ICommandBarService).GUID, delegate { return new VsCommandBarService(serviceProvider); });
			RegisterObjectWithGuid(typeof(IWindowService).GUID, delegate { return new VsWindowService(serviceProvider); });
			RegisterObjectWithGuid(typeof(IPropertyBrowserService).GUID, delegate { return new VsPropertyBrowserService(serviceProvider); });
			RegisterObjectWithGuid(typeof(IStatusBarService).GUID, delegate { return new VsStatusBarService(serviceProvider); });
			RegisterObjectWithGuid(typeof(ITextEditorService).GUID, delegate { return new VsTextEditorService(); });
			RegisterObjectWithGuid(typeof(IDocumentService).GUID, delegate { return new DocumentService(serviceProvider); });
			RegisterObjectWithGuid(typeof(IOutputService).GUID, delegate { return new VsOutputService(serviceProvider); });
			RegisterObjectWithGuid(typeof(IErrorListService).GUID, delegate { return new VsErrListService(serviceProvider); });
			RegisterObjectWithGuid(typeof(IFileChangeService).GUID, delegate { return new VsFileChangeService(serviceProvider); });
			RegisterObjectWithGuid(typeof(IDatabaseProviderService).GUID, delegate { return new DatabaseProviderManager(serviceProvider); });
			RegisterObjectWithGuid(typeof(IDebuggerService).GUID, delegate { return new DebuggerService(serviceProvider); });
			RegisterObjectWithGuid(typeof(IProjectService).GUID, delegate { return new ProjectService(); });
			// The project update manager resolves to the same object as ServiceManager.Projects,
			// so project updates reach the project service.
			RegisterObjectWithGuid(typeof(IProjectUpdateManager).GUID, delegate { return ServiceManager.Projects; });
			RegisterObjectWithGuid(typeof(IHelpService).GUID, delegate { return new VsHelpService(serviceProvider); });
			RegisterObjectWithGuid(typeof(IFormDesignerService).GUID, CreateFormDesignerService);
			RegisterObjectWithGuid(typeof(IOptionService).GUID, delegate
			{
				return new VsOptionService(null);
			});
			RegisterObjectWithGuid(typeof(IExplorerService).GUID, delegate { return new VsExplorerService(); });
			RegisterObjectWithGuid(typeof(IDataViewService).GUID, delegate { return new VsDataViewService(); });
			RegisterObjectWithGuid(typeof(ITextCompareService).GUID, delegate { return new VsTextCompareService(); });
			RegisterObjectWithGuid(ConfigRes.ObjectViewWindowId, delegate { return new ObjectViewControl(); });
		}
	}

	/// <summary>
	/// An ArrayList of VsTextMarker objects for one editor pane. Add creates native line markers in
	/// the pane's text buffer, and the add and remove overrides raise the matching marker events.
	/// </summary>
	public class VsTextMarkerCollection : ArrayList, ITextMarkerCollection, IDisposable
	{
		VsCoreEditorPane editor = null;

		public VsTextMarkerCollection(VsCoreEditorPane editor)
		{
			this.editor = editor;
		}

		public VsCoreEditorPane Editor
		{
			get { return editor; }
		}

		public new ITextMarker this[int index]
		{
			get { return base[index] as ITextMarker; }
		}

		/// <summary>
		/// Creates a marker over a span whose Y and Bottom are the start and end lines and whose X
		/// and Right are the start and end columns. The span is clipped to the buffer first; null
		/// is returned only when the start line lies past the end of the buffer.
		/// </summary>
		public ITextMarker Add(TextMarkerType markerType, Rectangle textSpan)
		{
			VsTextMarker marker = new VsTextMarker(this);

			IVsTextLineMarker[] markers = new IVsTextLineMarker[1];
			IVsTextLines DocData = editor.DocData as IVsTextLines;
			int count = 0;
			DocData.GetLineCount(out count);
			// Clamps the end line to the last line. Example: with 10 lines, Y=8 and Height=5 give
			// Bottom=13, so Height becomes 10-1-8=1 and Bottom=9. With Y=12, Height becomes -3 and
			// null is returned.
			if (textSpan.Bottom >= count)
			{
				textSpan.Height = count - 1 - textSpan.Top;
				if (textSpan.Height < 0)
				{
					return null;
				}
			}
			int lineLength = 0;
			// Clamps the end column to the length of the end line. Example: with a line length of
			// 20, X=5 and Width=30, Width becomes 15 and Right becomes 20.
			DocData.GetLengthOfLine(textSpan.Bottom, out lineLength);
			if (textSpan.Right > lineLength)
			{
				textSpan.Width = lineLength - textSpan.Left;
			}
			// The marker is passed as the client object so the buffer can call back into it; the
			// created native marker is returned in markers[0].
			int rtn = DocData.CreateLineMarker(VsTextMarker.ConvertMarkerType(markerType), textSpan.Y, textSpan.X,
				textSpan.Bottom, textSpan.Right, marker, markers);
			if (rtn == VSConstants.S_OK && markers[0] != null)
			{
				marker.Marker = markers[0];
				marker.MarkerType = markerType;
				this.Add(marker);
			}
			// When native creation fails, the marker is still returned, but it has no native
			// marker and is not in the collection.
			return marker;
		}

		#region ArrayList Members

		/// <summary>
		/// TextMarkerAdding is raised before insertion and TextMarkerAdded after it; both receive
		/// value cast to VsTextMarker, which is null for any other type.
		/// </summary>
		public override int Add(object value)
		{
			OnTextMarkerAdding(value as VsTextMarker);
			int i = base.Add(value);
			OnTextMarkerAdded(value as VsTextMarker);
			return i;
		}

		/// <summary>
		/// TextMarkerDeleted is raised after the base removal has run.
		/// </summary>
		public override void Remove(object obj)
		{
			base.Remove(obj);
			OnTextMarkerDeleted(obj as VsTextMarker);
		}

		public override void RemoveAt(int index)
		{
			// The marker is read before removal because the index no longer refers to it
			// afterwards.
			VsTextMarker marker = this[index] as VsTextMarker;
			base.RemoveAt(index);
			OnTextMarkerDeleted(marker);
		}

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Only releases the editor reference; the markers stay in the list.
		/// </summary>
		public void Dispose()
		{
			this.editor = null;
		}

		#endregion

		private TextMarkerEventHandler textMarkerAdding;

		public event TextMarkerEventHandler TextMarkerAdding
		{
			// Synchronized accessors lock on the collection instance, so concurrent subscribe and
			// unsubscribe calls do not lose handlers.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { textMarkerAdding += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { textMarkerAdding -= value; }
		}

		private void OnTextMarkerAdding(VsTextMarker marker)
		{
			if (textMarkerAdding != null)
				textMarkerAdding(this, new TextMarkerEventArgs(marker));
		}

		private TextMarkerEventHandler textMarkerAdded;

		public event TextMarkerEventHandler TextMarkerAdded
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { textMarkerAdded += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { textMarkerAdded -= value; }
		}

		private void OnTextMarkerAdded(VsTextMarker marker)
		{
			if (textMarkerAdded != null)
				textMarkerAdded(this, new TextMarkerEventArgs(marker));
		}

		private TextMarkerEventHandler textMarkerChanged;

		public event TextMarkerEventHandler TextMarkerChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { textMarkerChanged += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { textMarkerChanged -= value; }
		}

		/// <summary>
		/// Internal so that markers in this assembly can report their own changes through the
		/// collection's event.
		/// </summary>
		internal void OnTextMarkerChanged(VsTextMarker marker)
		{
			if (textMarkerChanged != null)
				textMarkerChanged(this, new TextMarkerEventArgs(marker));
		}

		private TextMarkerEventHandler textMarkerDeleted;

		public event TextMarkerEventHandler TextMarkerDeleted
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { textMarkerDeleted += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { textMarkerDeleted -= value; }
		}

		private void OnTextMarkerDeleted(VsTextMarker marker)
		{
			if (textMarkerDeleted != null)
				textMarkerDeleted(this, new TextMarkerEventArgs(marker));
		}
	}
}
