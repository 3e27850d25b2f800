/*
 * Acts as the application shell behind the IUIShell service. It opens a file as a project or as an
 * editor document, saves and closes projects together with their documents, and shows the new-item
 * and open-file dialogs. During startup it creates the per-company configuration folder, hooks
 * service creation and registers the message, popup and visual-style factories, the Standard
 * command group, its commands and their static handlers. A binary UI cache file in the config
 * folder carries each cacheable service's state between runs: SaveUICache writes it, LoadUICache
 * reads it into productCache, and each entry is handed once to its service, either when the
 * service is already loaded or when OnServiceCreated sees it created. The static command handlers
 * reach the shell and other services only through ServiceManager, and the feature flags of
 * ShellInitParameters decide which optional commands and handlers exist.
 */
using System;
using System.IO;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.Xsl;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using System.Runtime.InteropServices;
using Devart.Common;
using Devart.Shell;
using Devart.Ole.UndoManager;


/// <summary>
/// IUIShell service.
/// </summary>
[System.Runtime.InteropServices.GuidAttribute("DC9AE732-CD96-46B6-A75E-3FCB47A3122E")]
public abstract class ShellHost : ApplicationBase, IUIShell
{
	/// <summary>
	/// COM success HRESULT. The OLE undo calls and the undo-unit enumeration below count a call as
	/// successful only when it returns exactly this value; any other code, including other
	/// non-error codes, is treated as failure.
	/// </summary>
	private const int S_OK = 0;
	/// <summary>
	/// Win32 redraw message. Sent with wParam 0 it stops the target control from repainting, and
	/// with 1 it turns repainting back on; ShowExpandedUndoListHandler brackets a multi-unit undo
	/// or redo with the pair.
	/// </summary>
	private const int WM_SETREDRAW = 0x000B;
	/// <summary>
	/// Written as the first field of the cache header by SaveUICache and compared by
	/// RestoreCacheFromStream; a file whose header carries any other value is rejected, and
	/// LoadUICache rebuilds it.
	/// </summary>
	private const int RecreateSignature = 1178814805;
	/// <summary>
	/// Cache format version stored beside the signature. Changing it makes every existing cache
	/// file fail the header check on the next start, which forces LoadUICache to rebuild the cache.
	/// </summary>
	private const int RecreateFileVersion = 261;
	/// <summary>
	/// Marker written after the last cache entry. RestoreCacheFromStream requires it to be read
	/// back intact, so a file that was cut short while being written is treated as invalid rather
	/// than partly applied.
	/// </summary>
	private const int RecreateEndData = 639968291;

	/// <summary>
	/// Maps a service Guid to the MemoryStream holding that service's cached bytes.
	/// RestoreCacheFromStream fills it, RestoreValueFromCache disposes and removes each entry once
	/// it has been loaded into its service, and ClearCache disposes whatever is left.
	/// </summary>
	private Hashtable productCache;
	/// <summary>
	/// Set by OnInitialize and returned by GetConfigFolder; it stays null until OnInitialize has
	/// run.
	/// </summary>
	private string configFolder;

	#region Properties

	/// <summary>
	/// The shell reports only the default mode, and SetGuiMode refuses every change, so subclasses
	/// that support other modes must override both.
	/// </summary>
	GUIMode IUIShell.GUIMode 
	{ 
		get { return GUIMode.Default; }
	}

	///<summary>
	/// Sets the GUI mode of IDE.
	///</summary>
	public virtual void SetGuiMode(GUIMode value) 
	{ 
		// Throws for every value. An override that allows mode changes must not call this base
		// version.
		throw new InvalidOperationException("The GUI mode changing is not allowed."); 
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Opens the file.
	/// </summary>
	/// <param name="fileName">Name of the file.</param>
	/// <returns></returns>
	public bool OpenFile(string fileName, Encoding encoding) 
	{
		// With project support on, the name is first offered to the project workspace. The file
		// opens as a plain editor document only when there is no workspace or the workspace does
		// not open it as a project.
		if (((ShellInitParameters)ProductSpecifics).Features.ProjectSupport)
		{
			IProjectWorkspace workspace = (IProjectWorkspace)ServiceManager.Projects;
			if ((workspace != null) && workspace.OpenProject(fileName))
				return true;
		}

		// Success means a document window came back. OpenEditor returns null when the document
		// service is missing, the file is already open as a project, or no document could be
		// created.
		return (OpenEditor(fileName, null, Guid.Empty, encoding, null, null) != null);
	}

	/// <summary>
	/// Opens the project.
	/// </summary>
	/// <param name="fileName">Name of the file.</param>
	/// <returns>true if the project was opened; otherwise false.</returns>
	public bool OpenProject(string fileName) 
	{
		// Every failure path returns false; only the CreateProject failure below also shows an
		// error message to the user.
		if (!((ShellInitParameters)ProductSpecifics).Features.ProjectSupport)
			return false;

		if (String.IsNullOrEmpty(fileName))
			return false;

		IProjectService projects = ServiceManager.Projects;
		if (projects == null)
			return false;

		// A project already registered under this file name and not new counts as open, so nothing
		// is closed or re-created. A registered but new project falls through and is created again
		// below.
		IProject project = projects.Projects[fileName];
		if ((project != null) && !project.IsNew)
			return true;

		// The shell keeps a single project: every open project and document is saved or closed
		// first, and if that reports failure nothing is opened.
		if (!CloseProject(null, SaveOptions.None))
			return false;
	
		// An empty Guid is passed as the project type, and the file name is passed as the project
		// location.
		project = projects.CreateProject(System.Guid.Empty, fileName, false);
		if (project == null)
		{
			ServiceManager.Messages.ShowError(null, string.Format(
				CultureInfo.CurrentCulture, ShellSR.FileCouldNotBeOpenedAsProject, fileName));

			return false;
		}

		// The new project goes through OpenProjectItem, which repeats the feature and workspace
		// checks and adds the project to the workspace.
		return OpenProjectItem(project);
	}

	/// <summary>
	/// Opens the project.
	/// </summary>
	/// <param name="project">The project.</param>
	/// <returns>true if the project was opened; otherwise false.</returns>
	public bool OpenProjectItem(IProject project)
	{
		if (!((ShellInitParameters)ProductSpecifics).Features.ProjectSupport)
			return false;
	
		if (project == null)
			return false;
	
		IProjectWorkspace workspace = (IProjectWorkspace)ServiceManager.Projects;
		if (workspace == null)
			return false;
	
		// A project that is already in the workspace is reported as opened without closing
		// anything.
		if (workspace.IsProjectOpened(project))
			return true;

		// As in OpenProject, the current projects and documents are closed first, and a failed
		// close leaves the workspace unchanged.
		if (!CloseProject(null, SaveOptions.None))
			return false;
	
		// The result is whatever the workspace reports for adding the project.
		return workspace.AddProject(project);
	}

	bool IUIShell.OpenProject(IProject project)
	{
		// The interface member forwards to OpenProjectItem, so both entry points share the same
		// checks.
		return OpenProjectItem(project);
	}

	/// <summary>
	/// Opens the editor.
	/// </summary>
	/// <param name="fileName">Name of the file.</param>
	/// <param name="viewName">Name of the view.</param>
	/// <param name="editorId">The editor id.</param>
	/// <param name="hierarchy">The hierarchy.</param>
	/// <param name="item">The item.</param>
	/// <returns>An <see cref="IDocumentWindow"/> that represents the window of the document.</returns>
	public IDocumentWindow OpenEditor(string fileName, string viewName, Guid editorId,
		Encoding encoding, IHierarchy hierarchy, INode item)
	{
		// Without a DocumentCollectionBase-based document service no document can be created, and
		// the caller gets null.
		DocumentCollectionBase svc = ServiceManager.Documents as DocumentCollectionBase;
		if (svc == null)
			return null;

		IProjectService projects = ServiceManager.Projects;
		// A file that is open as a project must not also open as a document. The user sees an
		// information box with a single OK button, and the method returns null.
		if ((projects != null) && (projects.Projects[fileName] != null))
		{
			ServiceManager.Messages.ShowCustomMessage(null, 
				string.Format(CultureInfo.CurrentCulture, 
					ShellSR.FileOpenedAsProject, fileName),
				null, new string[] {GlossaryRes.OkButton}, 
				0, 0, 
				MessageBoxIcon.Information);
			return null;
		}

		// viewName is passed by ref, so CreateDocument may replace it. The value it holds after
		// this call is the one the existing-window branch uses to pick a view.
		IDocument doc = svc.CreateDocument(fileName, ref viewName, 
			editorId, false, encoding, hierarchy, item, false);

		if (doc == null)
			return null;
		
		IDocumentWindow wnd = doc.Window;
		// A document without a window gets a new one from the window service. On this path the
		// requested viewName is not applied here.
		if (wnd == null)
		{
			wnd = ServiceManager.Windows.CreateDocumentWindow(doc);
		}
		else
		{
			if (!String.IsNullOrEmpty(viewName))
			{
				// MapLogicalView turns the view name into the key for the document's Views
				// collection. A name with no matching view makes the lookup yield null, and the
				// branch below throws.
				IDocumentView view = doc.Views[doc.MapLogicalView(viewName)];
				if (view == null)
				{
					throw new ArgumentException(string.Format(CultureInfo.CurrentCulture,
						"Invalid argument \"{0}\" in method \"{1}\".", "viewName", "OpenEditor"));
				}
				// Switching the active view happens before activation, so the window comes forward
				// already showing the requested view.
				wnd.ActiveView = view;
			}
		}
		// Both the new-window and the existing-window paths end by activating the window before it
		// is returned.
		wnd.Activate();

		return wnd;
	}

	/// <summary>
	/// Saves the project.
	/// </summary>
	/// <param name="project">The project (null for all open projects).</param>
	/// <param name="options">The save command options.</param>
	/// <returns>true if saved; otherwise false.</returns>
	public bool SaveProject(IProject project, SaveOptions options)
	{
		DocumentManager svc = (DocumentManager)ServiceManager.Documents;
		ArrayList docs = new ArrayList();
		// The project service is used only when the product has project support. Without it, a
		// null project argument saves open documents alone.
		IProjectService projects = ((ShellInitParameters)ProductSpecifics).Features.ProjectSupport ? ServiceManager.Projects : null;

		// A specific project is saved alone; a null project expands to every project the service
		// lists. Projects are queued before documents.
		if (project != null)
			docs.Add(new SaveItem(project, options, null));
		else if (projects != null)
		{
			foreach (IProject p in projects.Projects)
				docs.Add(new SaveItem(p, options, null));
		}

		// With a null project every open document is queued. With a specific project, only
		// documents that have an item and whose hierarchy is that project are queued.
		foreach (IDocument doc in svc)
		{
			if (project == null || doc.Item != null && doc.Hierarchy == project)
				docs.Add(new SaveItem(doc, options, null));
		}

		// All queued items are handed over in one call. SaveProject passes false for both trailing
		// flags, where CloseProject passes true for both.
		if (!svc.SaveOrCloseItems(docs, options, false, false))
			return false;
	
		return true;
	}

	/// <summary>
	/// Closes the project.
	/// </summary>
	/// <param name="options">The save command options.</param>
	/// <returns>true if closed; otherwise false.</returns>
	public bool CloseProject(IProject project, SaveOptions options)
	{
		project = null;
		// TryGetService is used so that a missing document service is detected here instead of
		// failing later in the lookup.
		DocumentManager svc = (DocumentManager)ServiceManager.TryGetService<IDocumentService>();
		ArrayList docs = new ArrayList();

		if (svc == null)
		{
			if (project == null)
				return true;
			else
				throw new InvalidOperationException("Document service is not initialized.");
		}

		IProjectWorkspace workspace = null;
		// The project service is consulted only when project support is on and the service is
		// already loaded, so closing does not go through ServiceManager.Projects when that service
		// has not been loaded.
		if (((ShellInitParameters)ProductSpecifics).Features.ProjectSupport && ServiceManager.IsServiceLoaded(typeof(IProjectService)))
		{
			workspace = (IProjectWorkspace)ServiceManager.Projects;
		}

		if (workspace != null)
		{
			// The workspace must first agree to remove its projects; if it refuses, nothing is
			// saved or closed and the method reports failure.
			if (!workspace.RemoveProject(null))
				return false;

			if (project != null)
				docs.Add(new SaveItem(project, options, null));
			else
			{
				// Each project the service still lists gets a save item, so the save or close pass
				// covers project files as well as documents.
				foreach (IProject p in ((IProjectService)workspace).Projects)
					docs.Add(new SaveItem(p, options, null));
			}
		}

		// The same document selection rule as in SaveProject is applied here.
		foreach (IDocument doc in svc)
		{
			if (project == null || doc.Item != null && doc.Hierarchy == project)
				docs.Add(new SaveItem(doc, options, null));
		}

		// The true flags make this the closing variant of the shared save-or-close pass. A false
		// result, for example when saving an item fails, is passed on, and OpenProject and
		// OpenProjectItem abort on it.
		if (!svc.SaveOrCloseItems(docs, options, true, true))
			return false;

		return true;
	}

	/// <summary>
	/// Adds the item to the project.
	/// </summary>
	/// <param name="itemTemplates">An array of item template names. Can be null.</param>
	/// <param name="project">The project. If null, current project is used.</param>
	/// <param name="mailSlot">The target mail slot. Can be null.</param>
	public bool ShowNewItemDialog(string[] itemTemplates, IProject project, INode mailSlot)
	{
		// The dialog data is filled from the arguments and then handed to PrepareNewItemDialog, so
		// an override can change titles, captions or templates before the dialog is shown.
		NewItemDialogData helper = new NewItemDialogData();
		helper.ItemTemplates = itemTemplates;
		helper.Project = project;
		helper.MailSlot = mailSlot;
		// The data is passed by ref, so whatever the override sets or replaces is exactly what
		// NewItemDialog receives.
		PrepareNewItemDialog(ref helper);
		return NewItemDialog.ShowDialog(ref helper);
	}

	/// <summary>
	/// Setups the helper prior to the form is shown in ShowNewItemDialog.
	/// </summary>
	protected virtual void PrepareNewItemDialog(ref NewItemDialogData helper)
	{
		// A target project turns the dialog into add-to-project mode: the title names the project,
		// the OK button reads Add and the file name field is locked. Without a project it becomes
		// a stand-alone New File dialog with a Create button.
		if (helper.Project != null)
		{
			helper.DialogTitle = string.Format(CultureInfo.CurrentCulture,
				ShellSR.NewItemForm_TextProject, helper.Project.Name);
			helper.OkButtonCaption = GlossaryRes.AddButton;
			helper.FileNameEnabled = false;
			helper.DialogImage = MessageStrings.ProjectItems;
		}
		else
		{
			helper.DialogTitle = ShellSR.NewFileForm_Text;
			helper.OkButtonCaption = GlossaryRes.CreateButton;
			helper.FileNameEnabled = true;
			helper.DialogImage = MessageStrings.Files;
		}
	}

	/// <summary>
	/// Selects document files for opening in Open file dialog.
	/// </summary>
	/// <param name="dirName">Directory name.</param>
	/// <param name="encoding">Encoding.</param>
	/// <param name="filter">Filter.</param>
	/// <returns>Paths to selected files</returns>
	public string[] SelectDocumentFilesViaOpenDialog(string dirName, out Encoding encoding, string filter)
	{
		// The result stays null when there is no DocumentManager or when the user cancels, and
		// callers test for null before opening anything.
		string[] result = null;
		encoding = null;
		DocumentManager docSvc = ServiceManager.Documents as DocumentManager;
		if (docSvc != null)
		{
			FileOpenDialog dlg = new FileOpenDialog();
			dlg.Mode = FileDialogMode.Open;
			// The dialog offers only the file types that the document service reports as loadable.
			dlg.FileTypes = docSvc.GetSupportedFileTypes(FilterUsages.DocumentLoad);
			// FilterIndex is 1-based, so 1 selects the first file type whenever the filter
			// argument does not match anything.
			int defaultFilterIndex = 1;
			if (!String.IsNullOrEmpty(filter))
			{
				// Only the second '|' segment of the caller's filter (its pattern) is used. A
				// filter with no '|' keeps the default index.
				string[] fileExts = filter.Split(new char[] { '|' });
				if (fileExts.Length > 1)
				{
					string[] filterParts = dlg.Filter.Split(new char[] { '|' });
					// Odd positions of the dialog's own filter string hold the patterns. For a
					// dialog filter "All|*.*|Text|*.txt" and the argument "Text|*.TXT", the
					// comparison ignores case and matches at i = 3, giving index 3 / 2 + 1 = 2,
					// the second file type.
					for (int i = 1; i < filterParts.Length; i += 2)
					{
						if (String.Compare(filterParts[i], fileExts[1], true, CultureInfo.InvariantCulture) == 0)
						{
							defaultFilterIndex = i / 2 + 1;
							break;
						}
					}
				}
			}
			dlg.FilterIndex = defaultFilterIndex;
			dlg.Multiselect = true;
			dlg.CheckFileExists = true;
			// Without a directory argument, the dialog opens in the folder remembered from the
			// last successful open.
			dlg.InitialDirectory = dirName ?? docSvc.GetDocumentsFolder();
			string WindowCaption = GetOpenDialogCaption();
			// Subclasses can supply their own caption through GetOpenDialogCaption; a null or
			// empty caption falls back to the standard one.
			if (String.IsNullOrEmpty(WindowCaption))
				WindowCaption = ShellSR.OpenFileDialogCaption;
			dlg.Title = WindowCaption;
			IWindowService winSvc = ServiceManager.TryGetService<IWindowService>();
			// The window service is put into modal mode while the dialog runs, and the finally
			// block always leaves modal mode, even if showing the dialog throws.
			if (winSvc != null)
				winSvc.EnterModalMode(IntPtr.Zero);
			DialogResult dialogResult;
			try
			{
				// The dialog is owned by the window service's dialog owner when that service
				// exists, and by the main window otherwise.
				dialogResult = dlg.ShowDialog((winSvc != null) ? winSvc.DialogOwner : ServiceManager.MainWindow);
			}
			finally
			{
				if (winSvc != null)
					winSvc.LeaveModalMode();
			}
			if (dialogResult == DialogResult.OK)
			{
				// The encoding the user picked in the dialog is returned for all selected files.
				encoding = dlg.FilenameEncoding;
				int count = dlg.FileNames.Length;
				result = new string[count];
				for (int n = 0; n < count; n++)
					result[n] = dlg.FileNames[n].Trim();
				// The folder of the first selected file becomes the documents folder, which the
				// next dialog opens in when no directory is given.
				docSvc.SetDocumentsFolder(Path.GetDirectoryName(result[0]));
			}
		}
		return result;
	}

	/// <summary>
	/// Opens document files which are the result of running Open file dialog.
	/// </summary>
	/// <param name="encoding">Encoding</param>
	/// <param name="filter">Filter</param>
	public void OpenFilesViaOpenDialog(string dirName, out Encoding encoding, string filter)
	{
		// Selection and opening are kept apart: SelectDocumentFilesViaOpenDialog only returns
		// paths, and this method opens them one by one.
		string[] fileNames = SelectDocumentFilesViaOpenDialog(null, out encoding, filter);
		if (fileNames != null)
		{
			// UI context changes are suspended while several files open and are resumed in the
			// finally block, so an exception during opening cannot leave them suspended.
			ServiceManager.UIContexts.SetUIContextChangesSuspense(true);
			try
			{
				// Opening stops at the first file that OpenFile reports as not opened, and later
				// selections are skipped.
				foreach (string fileName in fileNames)
					if (!OpenFile(fileName, encoding))
						break;
			}
			finally
			{
				ServiceManager.UIContexts.SetUIContextChangesSuspense(false);
			}
		}
	}

	#endregion

	#region Construction/Destruction

	/// <summary>
	/// Initializes a new instance of the <see cref="ShellHost"/> class.
	/// </summary>
	/// <param name="productInfo">The product info.</param>
	public ShellHost(ShellInitParameters productInfo) : base(productInfo)
	{
		// The cache map is created here, before OnInitialize or LoadUICache can read or fill it.
		productCache = new Hashtable();
	}

	/// <summary>
	/// Gets the open dialog caption.
	/// </summary>
	/// <returns>Open dialog caption.</returns>
	protected virtual string GetOpenDialogCaption()
	{
		// Returning null makes SelectDocumentFilesViaOpenDialog use the standard open-file
		// caption.
		return null;
	}

	/// <summary>
	/// Setups this instance.
	/// </summary>
	public override void OnInitialize()
	{
		// make sure we have a folder to store an
		// application's cache files in
		configFolder = Path.Combine(Environment.GetFolderPath(
			Environment.SpecialFolder.ApplicationData),
			((ShellInitParameters)ProductSpecifics).COMCompanyName);
		// The folder under the user's application data path is created on first run, so that the
		// UI cache file can be written there.
		if (!Directory.Exists(configFolder))
			Directory.CreateDirectory(configFolder);

		// The error logger is initialized before anything else that may log, including the cache
		// loading and saving paths.
		ErrorLogger.Initialize();
		// The handler is hooked before base.OnInitialize, so every service created from here on,
		// including those created during base initialization, gets its cached state restored
		// through OnServiceCreated.
		ServiceManager.ServiceCreated += new ServiceCreatedEventHandler(OnServiceCreated);

		base.OnInitialize();
		// The startup-complete hook runs only after the base initialization has finished.
		OnStartupComplete();
	}

	// service registration
	/// <summary>
	/// Registers the shell services.
	/// </summary>
	protected override void RegisterUIService()
	{
		// The shell registers itself as the IUIShell service after the base registration.
		// ResetServices repeats this after all services have been removed.
		base.RegisterUIService();
		ServiceManager.AddService(typeof(IUIShell).GUID, this);		
	}

	/// <summary>
	/// Empty hook that OnInitialize calls last; subclasses override it to run code once startup is
	/// done.
	/// </summary>
	protected virtual void OnStartupComplete()
	{
	}


	/// <summary>
	/// Resets the services.
	/// </summary>
	protected virtual void ResetServices()
	{
		// The module manager is fetched before all services are removed, so the same instance is
		// reset afterwards.
		ModuleManager moduleManager = (ModuleManager)ServiceManager.Modules;
		ServiceManager.RemoveAllServices();
		moduleManager.Reset();
		// After the reset the shell re-registers itself, which keeps IUIShell available to the
		// code that runs next.
		RegisterUIService();
	}

	/// <summary>
	/// Registers the services.
	/// </summary>
	protected override void RegisterServiceFactories()
	{
		base.RegisterServiceFactories();

		// Late-init factories create these services only on first request. Their creation then
		// raises ServiceCreated, and OnServiceCreated restores any cached state.
		AddLateInitService(typeof(IMessageService).GUID,
			new ServiceFactory(CreateMessageService));
		AddLateInitService(typeof(IPopupService).GUID, 
			new ServiceFactory(this.CreatePopupService));
		AddLateInitService(typeof(IVisualStyleService).GUID,
			new ServiceFactory(CreateVisualStyleService));
	}

	private object CreateMessageService()
	{
		return new MessageService();
	}

	private object CreatePopupService()
	{
		// The popup service is not a separate object: a request for it returns the command bar
		// service instance.
		return ServiceManager.GetService(typeof(ICommandBarService));
	}

	private object CreateVisualStyleService()
	{
		return new VisualStyleService();
	}


	private FileStream GetRecreateFile()
	{
		// Deleting an existing cache makes OpenWrite start on an empty file, so no bytes from an
		// older, longer cache can remain after the new end marker. When no file exists, an empty
		// one is created and closed first.
		string filename = Path.Combine(ConfigFolder, "uicache.dat");
		if (File.Exists(filename))
			File.Delete(filename);
		else
			File.Create(filename).Close();

		return File.OpenWrite(filename);
	}


	private FileStream GetAvailableRecreateFile()
	{
		// Returns null when no cache file exists, and RestoreCacheFromStream treats that as a
		// cache that cannot be restored.
		string filename = Path.Combine(ConfigFolder, "uicache.dat");
		if (File.Exists(filename))
			return File.OpenRead(filename);

		return null;
	}

	/// <summary>
	/// Restores the UI cache.
	/// </summary>
	protected void LoadUICache()
	{
		// A first restore is tried. Both a false result and an exception mark the cache for
		// rebuilding, and the finally block drops any partly read entries before the rebuild.
		bool rebuildUI = false;
		try
		{
			rebuildUI = !RestoreCacheFromStream();
		}
		catch (Exception e)
		{
			// Any exception from restoring is logged and turned into a rebuild instead of being
			// passed up.
			ErrorLogger.TraceException(e);
			// Restoring from the cache can cause other exceptions thrown
			rebuildUI = true;
		}
		finally
		{
			if (rebuildUI)
				ClearCache();
		}

		if (rebuildUI)
		{
			// Before rebuilding, every loaded cacheable service discards the data it loaded, so
			// the data that SaveUICache writes is not taken from a cache that has just been
			// rejected.
			foreach (Guid serviceId in ServiceManager.ListServices())
			{
				if (ServiceManager.IsServiceLoaded(serviceId))
				{
					ICacheable service = ServiceManager.GetService(serviceId) as ICacheable;
					if (service != null)
						service.DiscardLoadedData();
				}
			}

			// The rebuild writes a fresh cache file, and the reload flag then resets all services
			// so they are created again from scratch.
			SaveUICache(true);
			GC.Collect();

			try
			{
				// The freshly written cache is read back once. An exception here is logged and
				// thrown as a startup-failure MessageException; a plain false result only clears
				// the cache and returns.
				rebuildUI = !RestoreCacheFromStream();
			}
			catch (Exception e)
			{
				rebuildUI = true;
				ErrorLogger.TraceException(e);
				throw new MessageException(ErrorsRes.AppStartupFailed, e);
			}
			finally
			{
				if (rebuildUI)
					ClearCache();
			}
		}
	}

	/// <summary>
	/// Restores the cache from stream.
	/// </summary>
	/// <returns></returns>
	private bool RestoreCacheFromStream()
	{
		// open recreate session file
		FileStream fs = GetAvailableRecreateFile();
		// The cache file is laid out as a header, the Int32 compatibility key, a run of entries
		// (each a CacheEntry header followed by that service's bytes) and the Int32 end marker.
		if (fs == null)
			return false;

		try
		{
			CacheHeader header = (CacheHeader)CacheSerializer.Deserialize(fs,
				typeof(CacheHeader));
			// The signature, version and compatibility key are checked in that order, and any
			// mismatch makes the whole file count as stale.
			if (header.Signature != RecreateSignature)
				return false;
			if (header.Version != RecreateFileVersion)
				return false;
			// The key must equal ComputeCacheKey for the running product, so a cache written by
			// another product, version or build type is not used.
			if (CacheSerializer.ReadInt32(fs) != ComputeCacheKey())
				return false;

			// reads the UI settings
			int sectionHeaderSize = Marshal.SizeOf(typeof(CacheEntry));
			while (fs.Position + sectionHeaderSize < fs.Length)
			{
				CacheEntry sectionHeader = (CacheEntry)
					CacheSerializer.Deserialize(fs, typeof(CacheEntry));
				// A later entry with the same service Guid replaces an earlier one in the map.
				productCache[sectionHeader.ServiceGuid] = CacheSerializer.ReadStream(fs);
			}

			// checks the UI settings to be restored properly
			if (fs.Position >= fs.Length)
				return false;
			if (CacheSerializer.ReadInt32(fs) != RecreateEndData)
				return false;

			// Only services that are already loaded are restored here. The rest keep their entries
			// in productCache until OnServiceCreated sees them created.
			foreach (Guid serviceId in ServiceManager.ListLoadedServices())
			{
				object obj = ServiceManager.GetService(serviceId);
				RestoreValueFromCache(serviceId, obj);
			}
		}
		finally
		{
			// The file is closed on every path, including the early false returns inside the try
			// block.
			if (fs != null)
				fs.Close();
		}
		return true;
	}

	/// <summary>
	/// Clears the cached data.
	/// </summary>
	private void ClearCache()
	{
		// The keys are copied into an array, and each cached stream is disposed before the map is
		// emptied, so no entry is left holding its buffer.
		Guid[] localProductCachedKeys = new Guid[productCache.Keys.Count];
		productCache.Keys.CopyTo(localProductCachedKeys, 0);
		foreach (Guid key in localProductCachedKeys)
		{
			MemoryStream memoryStream = productCache[key] as MemoryStream;
			if (memoryStream != null)
			{
				memoryStream.Close();
				memoryStream.Dispose();
			}
		}
		productCache.Clear();
	}
	
	/// <summary>
	/// Saves the UI cache.
	/// </summary>
	/// <param name="reload"></param>
	protected void SaveUICache(bool reload)
	{
		// The module manager saves its own cache before the cache file is rewritten.
		ModuleManager moduleManager = (ModuleManager)ServiceManager.Modules;
		FileStream fs = null;
		try
		{
			moduleManager.SaveToCache();

			fs = GetRecreateFile();

			CacheHeader header = new CacheHeader(RecreateSignature, RecreateFileVersion);
			CacheSerializer.Serialize(fs, header);
			// The key written here is the value that RestoreCacheFromStream later compares against
			// ComputeCacheKey.
			CacheSerializer.WriteInt32(fs, ComputeCacheKey());

			foreach (Guid serviceId in ServiceManager.ListServices())
			{
				// TryGetService is used because not every listed service can be obtained. Only
				// services that implement ICacheable contribute an entry.
				ICacheable service = ServiceManager.TryGetService(serviceId) as ICacheable;
				if (service != null)
				{
					MemoryStream memoryStream = new MemoryStream();
					try
					{
						// Each service writes into its own MemoryStream first. If it throws, the
						// error is logged and the service is skipped before any entry header has
						// reached the file, so the file stays well formed.
						service.SaveToCache(memoryStream);
					}
					catch (Exception exception)
					{
						ErrorLogger.TraceException(exception);
						continue;
					}

					// The entry records the service Guid and the byte length of its data, and the
					// data follows directly after the header.
					CacheEntry sectionHeader = new CacheEntry(serviceId, (int)memoryStream.Length);
					CacheSerializer.Serialize(fs, sectionHeader);
					CacheSerializer.WriteStream(fs, memoryStream);
					memoryStream.Close();
				}
			}

			// The end marker goes last; RestoreCacheFromStream rejects files that lack it.
			CacheSerializer.WriteInt32(fs, RecreateEndData);
			fs.Close();
		}
		finally
		{
			if (fs != null)
				fs.Close();
			// With reload set, services are reset in the finally block, so the reset happens even
			// if writing the cache failed.
			if (reload)
				ResetServices();
		}
	}

	/// <summary>
	/// Loads a cached entry into a cacheable service and then consumes it. Services without an
	/// entry, or that are not ICacheable, are left untouched.
	/// </summary>
	private void RestoreValueFromCache(Guid serviceId, object service)
	{
		if (service is ICacheable)
		{
			MemoryStream memoryStream = productCache[serviceId] as MemoryStream;
			if (memoryStream != null)
			{
				// A failing LoadFromCache goes to ServiceManager.HandleException. The finally
				// block still disposes the stream and removes the entry, so a broken entry is not
				// tried again.
				try
				{
					((ICacheable)service).LoadFromCache(memoryStream);
				}
				catch (Exception exception)
				{
					ServiceManager.HandleException(this, exception);
				}
				finally
				{
					memoryStream.Close();
					memoryStream.Dispose();

					productCache.Remove(serviceId);
				}
			}
		}
	}


	/// <summary>
	/// Gets numeric code for cache compatibility identification.
	/// </summary>
	/// <returns>A 32-bit signed integer hash code.</returns>
	protected virtual int ComputeCacheKey()
	{
		// Only the major and minor version numbers enter the key, so builds that differ in other
		// version parts produce the same key.
		int versionHashCode = new Version(ProductVersionInfo.Major, ProductVersionInfo.Minor).GetHashCode();
		int companyNameHashCode = COMCompanyName.GetHashCode();
		// A missing native build type string is hashed as an empty string, so the lookup cannot
		// fail on null.
		int buildTypeHashCode = (ProductInfo.GetString(ProductInfoString.NativeBuildType) ?? String.Empty).GetHashCode();
		int buildTypeEnumHashCode = ProductInfo.BuildType.ToString().GetHashCode();
		// Multiplication binds tighter than XOR, so the key is (product type hash * version hash)
		// XOR (company hash * build type hash) XOR build-type enum hash XOR a fixed constant; a
		// change in any of these hashes changes the key.
		return ProductType.ToString().GetHashCode() * versionHashCode ^ companyNameHashCode * buildTypeHashCode ^ buildTypeEnumHashCode ^ 331865858;
	}

	/// <summary>
	/// Gets the config folder.
	/// </summary>
	/// <returns>The config folder.</returns>
	public override string GetConfigFolder()
	{
		// Returns the folder chosen in OnInitialize; before that call it is null.
		return configFolder;
	}

	/// <summary>
	/// Unloads this instance.
	/// </summary>
	public void Unload()
	{
	}

	/// <summary>
	/// Finishes initialization.
	/// </summary>
	public override void RegisterServices()
	{
		// The UI is set up first, because the services created below and the command registration
		// that follows depend on it.
		SetupUI();

		// services creation order setup
		ServiceManager.GetService(typeof(IOptionService));
		ServiceManager.GetService(typeof(IWindowService));
		ServiceManager.GetService(typeof(IOutputService));
		ServiceManager.GetService(typeof(IDocumentService));

		// commands setup
		ServiceManager.Commands.RegisterCommandGroup("Standard", typeof(ApplicationBase).GUID);
		RegisterStandardCommands();
	}

	/// <summary>
	/// Registers the command handlers.
	/// </summary>
	protected virtual void RegisterCommands()
	{
		// Subclasses can override RegisterCommands to add their own handlers, calling base to keep
		// the standard set.
		RegisterCommandHandlers2();
	}

	protected virtual void OnServiceCreated(Guid serviceID, object service)
	{
		// Every newly created service first gets its cached state, if an entry for its Guid is
		// still in productCache.
		RestoreValueFromCache(serviceID, service);
		// Bar images are set only for the image repository, and only when a bar manager has been
		// published in the globals under the name "BarManager".
		if (serviceID == typeof(IImageRepository).GUID && ServiceManager.Globals.GetVariableExists("BarManager"))
			SetBarImages(service);
	}

	private void SetBarImages(object service)
	{
		DevExpress.XtraBars.BarManager barManager = ServiceManager.Globals["BarManager"] as DevExpress.XtraBars.BarManager;
		// The bar manager takes its images from the image list of the repository that was just
		// created.
		barManager.Images = ((IImageRepository)service).ImageList;
	}

	/// <summary>
	/// Registers the commands.
	/// </summary>
	protected void RegisterStandardCommands()
	{
		ICommandService commands = ServiceManager.Commands;
		ICommandBarService bars = ServiceManager.CommandBars;
		// The feature flags read here also gate the handler registration in
		// RegisterCommandHandlers2, so an optional command must be gated the same way in both
		// methods.
		ShellInitParameters specifics = (ShellInitParameters)ProductSpecifics;

		// File
		if (specifics.MenuFeatures.MenuFileNew)
			commands.AddCommand("NewFile", "Standard", 
				"File", 
				ShellSR.NewFileCmdText, ShellSR.NewFileCmdTooltip, 43, 
				CommandBehaviour.None);
		else
			commands.AddCommand("NewFile", "Standard", 
				"File", 
				ShellSR.NewFileCmdText2, ShellSR.NewFileCmdTooltip, 43, 
				CommandBehaviour.None);

		commands.AddCommand("Open", "Standard",
			"File", 
			ShellSR.OpenFileCmdText, ShellSR.OpenFileCmdTooltip, 1, 
			CommandBehaviour.Script);

		commands.AddCommand("Close", "Standard", 
			"File", 
			ShellSR.FileCloseCmdText, ShellSR.FileCloseCmdTooltip, -1, 
			CommandBehaviour.Script | CommandBehaviour.AvailableAtDesign);

		commands.AddCommand("Save", "Standard",
			"File", 
			ShellSR.SaveFileCmdText, null, 
			2, CommandBehaviour.Script | CommandBehaviour.AvailableAtDesign);

		commands.AddCommand("SaveAs", "Standard",
			"File", 
			ShellSR.FileSaveAsCmdText, ShellSR.FileSaveAsCmdTooltip, -1, 
			CommandBehaviour.Script | CommandBehaviour.AvailableAtDesign);

		commands.AddCommand("SaveAll", "Standard",
			"File", 
			ShellSR.SaveAllCmdText, ShellSR.SaveAllCmdTooltip, 3, CommandBehaviour.AvailableAtDesign);

		commands.AddCommand("PageSetup", "Standard",
			"File", 
			ShellSR.FilePageSetupCmdText, ShellSR.FilePageSetupCmdTooltip, 4, 
			CommandBehaviour.AlwaysAvailable | CommandBehaviour.AvailableAtDesign);

		commands.AddCommand("Print", "Standard",
			"File", 
			ShellSR.FilePrintCmdText, ShellSR.FilePrintCmdTooltip, 5, 
			CommandBehaviour.AvailableAtDesign);

		commands.AddCommand("Exit", "Standard", 
			"File", 
			ShellSR.ExitCmdText, ShellSR.ExitCmdTooltip, -1, 
			CommandBehaviour.None);

		// Edit
		commands.AddCommand("Cut", "Standard",
			"Edit", 
			ShellSR.CutCmdText, ShellSR.CutCmdTooltip, 6, CommandBehaviour.AvailableAtDesign);

		commands.AddCommand("Copy", "Standard",
			"Edit", 
			ShellSR.CopyCmdText, ShellSR.CopyCmdTooltip, 7, CommandBehaviour.AvailableAtDesign);

		commands.AddCommand("Paste", "Standard",
			"Edit", 
			ShellSR.PasteCmdText, ShellSR.PasteCmdTooltip, 8, 
			CommandBehaviour.AvailableAtDesign);

		commands.AddCommand("Delete", "Standard",
			"Edit", 
			ShellSR.EditDeleteCmdText, ShellSR.EditDeleteCmdTooltip, 9, 
			CommandBehaviour.AvailableAtDesign | CommandBehaviour.Script);

		commands.AddCommand("Rename", "Standard",
			"Edit", 
			ShellSR.RenameCmdText, ShellSR.RenameCmdTooltip, -1, 
			CommandBehaviour.AvailableAtDesign | CommandBehaviour.AlwaysAvailable | CommandBehaviour.Script);

		commands.AddCommand("Undo", "Standard",
			"Edit", 
			ShellSR.UndoCmdText, ShellSR.UndoCmdTooltip, 10, CommandBehaviour.AvailableAtDesign | CommandBehaviour.Script);

		commands.AddCommand("Redo", "Standard",
			"Edit", 
			ShellSR.RedoCmdText, ShellSR.RedoCmdTooltip, 11, CommandBehaviour.AvailableAtDesign | CommandBehaviour.Script);

		commands.AddCommand("SelectAll", "Standard",
			"Edit", 
			ShellSR.SelectAllCmdText, ShellSR.SelectAllCmdTooltip, -1, 
			CommandBehaviour.AvailableAtDesign | CommandBehaviour.AlwaysAvailable);

		commands.AddCommand("ClearAll", "Standard",
			"Edit", 
			ShellSR.ClearAllCmdText, ShellSR.ClearAllCmdTooltip, -1, 
			CommandBehaviour.AvailableAtDesign | CommandBehaviour.AlwaysAvailable);

		commands.AddCommand("GoToError", "Standard",
			"Edit", 
			ShellSR.GoToErrorCmdText, ShellSR.GoToErrorCmdTooltip, -1, 
			CommandBehaviour.AvailableAtDesign | CommandBehaviour.AlwaysAvailable);

		// The find and replace commands, and ShowFindResults under View, exist only when the
		// FindReplace feature is on; RegisterCommandHandlers2 checks the same flag.
		if (specifics.Features.FindReplace)
		{
			commands.AddCommand("Find", "Standard",
				"Edit", 
				ShellSR.EditFindCmdText, ShellSR.EditFindCmdTooltip, 12, 
				CommandBehaviour.None);

			commands.AddCommand("FindNext", "Standard",
				"Edit", 
				ShellSR.EditFindNextCmdText, ShellSR.EditFindNextCmdTooltip, -1, 
				CommandBehaviour.AvailableAtDesign);

			// FindNextSelected and FindPreviousSelected are added with no text or tooltip.
			commands.AddCommand("FindNextSelected", "Standard",
				"Edit", 
				null, null, -1, 
				CommandBehaviour.AvailableAtDesign);

			commands.AddCommand("FindPrevious", "Standard",
				"Edit", 
				ShellSR.EditFindPreviousCmdText, ShellSR.EditFindPreviousCmdTooltip, -1, 
				CommandBehaviour.AvailableAtDesign);

			commands.AddCommand("FindPreviousSelected", "Standard",
				"Edit", 
				null, null, -1, 
				CommandBehaviour.AvailableAtDesign);

			commands.AddCommand("IncSearch", "Standard",
				"Edit", 
				ShellSR.EditIncSearchCmdText, ShellSR.EditIncSearchCmdTooltip, -1, 
				CommandBehaviour.AvailableAtDesign);

			commands.AddCommand("IncSearchReverse", "Standard",
				"Edit", 
				ShellSR.EditReverseIncSearchCmdText, ShellSR.EditReverseIncSearchCmdTooltip, 
				-1, CommandBehaviour.AvailableAtDesign);

			commands.AddCommand("IncSearchFromBegin", "Standard",
				"Edit", 
				ShellSR.EditIncSearchFromBeginCmdText, ShellSR.EditIncSearchFromBeginCmdTooltip, 
				-1, CommandBehaviour.AvailableAtDesign);

			commands.AddCommand("Replace", "Standard",
				"Edit", 
				ShellSR.EditFindReplaceCmdText, ShellSR.EditFindReplaceCmdTooltip, 13, 
				CommandBehaviour.None);

			commands.AddCommand("FindInFiles", "Standard",
				"Edit", 
				ShellSR.EditFindInFilesCmdText, ShellSR.EditFindInFilesCmdTooltip, 
				14, CommandBehaviour.None);

			commands.AddCommand("ReplaceInFiles", "Standard",
				"Edit", 
				ShellSR.EditReplaceInFilesCmdText, ShellSR.EditReplaceInFilesCmdTooltip, 
				15, CommandBehaviour.None);

			commands.AddCommand("ShowFindResults", "Standard",
				"View", 
				ShellSR.ViewFindTextResultsCmdText, ShellSR.ViewFindTextResultsCmdTooltip, 30, 
				CommandBehaviour.None);
		}

		commands.AddCommand("AddFolder", "Standard", "Edit",
			ShellSR.AddFolderCmdText, ShellSR.AddFolderCmdTooltip, 41, CommandBehaviour.AvailableAtDesign);

		commands.AddCommand("SyncDocOutline", "Standard", "View",
			ShellSR.SyncDocOutlineCmdText, ShellSR.SyncDocOutlineCmdTooltip, -1, CommandBehaviour.AvailableAtDesign | CommandBehaviour.AlwaysAvailable);

		commands.AddCommand("Refresh", "Standard",
			"View", 
			ShellSR.RefreshCmdText, ShellSR.RefreshCmdTooltip, 53, 
			CommandBehaviour.AvailableAtDesign);

		commands.AddCommand("StopRefresh", "Standard",
			"View", 
			ShellSR.StopRefreshCmdText, ShellSR.StopRefreshCmdTooltip, 54, 
			CommandBehaviour.AvailableAtDesign);

		commands.AddCommand("HierarchyNavigationBackward", "Standard",
			"View", 
			ShellSR.HierarchyNavigationBackwardCmdText, ShellSR.HierarchyNavigationBackwardCmdToolTip, 
			64, CommandBehaviour.AvailableAtDesign);

		commands.AddCommand("HierarchyNavigationForward", "Standard",
			"View", 
			ShellSR.HierarchyNavigationForwardCmdText, ShellSR.HierarchyNavigationForwardCmdToolTip, 
			65, CommandBehaviour.AvailableAtDesign);

		commands.AddCommand("ShowStartPage", "Standard",
			"View", 
			ShellSR.ViewStartPageCmdText, ShellSR.ViewStartPageCmdTooltip, 25, 
			CommandBehaviour.None);

		// The View commands for the document outline, output window, error list and property
		// browser each depend on their own feature flag.
		if (specifics.Features.DocumentOutline)
		{
			commands.AddCommand("ShowDocOutline", "Standard",
				"View", 
				ShellSR.ViewDocOutlineCmdText, ShellSR.ViewDocOutlineCmdTooltip, 32, 
				CommandBehaviour.None);
		}

		if (specifics.Features.OutputWindow)
		{
			commands.AddCommand("ShowOutput", "Standard",
				"View", 
				ShellSR.ViewOutputCmdText, ShellSR.ViewOutputCmdTooltip, 27, 
				CommandBehaviour.None);
		}

		if (specifics.Features.ErrorList)
		{
			commands.AddCommand("ShowErrorList", "Standard",
				"View", 
				ShellSR.ViewErrorListCmdText, ShellSR.ViewErrorListCmdTooltip, 28, 
				CommandBehaviour.None);
		}

		if (specifics.Features.PropertyBrowser)
		{
			commands.AddCommand("ShowProperties", "Standard",
				"View", 
				ShellSR.PropertiesCmdText, ShellSR.PropertiesCmdTooltip, 26, 
				CommandBehaviour.Script);
		}

		// Tools
		commands.AddCommand("CustomizeUI", "Standard",
			"Tools", 
			ShellSR.ViewCustomizeCmdText, ShellSR.ViewCustomizeCmdTooltip, -1, 
			CommandBehaviour.None);

		commands.AddCommand("ResetToolbars", "Standard",
			"Tools", 
			ShellSR.ToolsResetToolbarsCmdText, ShellSR.ToolsResetToolbarsCmdTooltip, -1, 
			CommandBehaviour.None);

		// Settings wizard and options commands are added only when the matching feature flags are
		// set.
		if (specifics.Features.SettingsManagment)
		{
			commands.AddCommand("SettingsWizard", "Standard",
				"Tools", 
				ShellSR.ManageSettingCmdText, ShellSR.ManageSettingCmdTooltip, -1, 
				CommandBehaviour.None);
		}

		if (specifics.Features.OptionsWindow)
		{
			commands.AddCommand("Options", "Standard",
				"Tools", 
				ShellSR.ViewOptionsCmdText, ShellSR.ViewOptionsCmdTooltip, 20,
				CommandBehaviour.None);
		}

		// Help
		commands.AddCommand("F1Help", "Standard",
			"Help", 
			ShellSR.HelpCmdText, ShellSR.HelpCmdTooltip, 33, 
			CommandBehaviour.None);

		commands.AddCommand("Feedback", "Standard",
			"Help", 
			ShellSR.FeedbackCmdText, ShellSR.FeedbackCmdTooltip, -1, 
			CommandBehaviour.None);

		commands.AddCommand("SuggestFeature", "Standard",
			"Help", 
			ShellSR.SuggestFeatureCmdText, ShellSR.SuggestFeatureCmdTooltip, -1, 
			CommandBehaviour.None);

		commands.AddCommand("CheckUpdates", "Standard",
			"Help",
			ShellSR.CheckUpdatesCmdText, string.Empty, -1,
			CommandBehaviour.AlwaysAvailable);

		commands.AddCommand("About", "Standard",
			"Help", 
			ShellSR.AboutCmdText, ShellSR.AboutCmdTooltip, -1, 
			CommandBehaviour.Script);

		// NoCommands is the only command registered without a category.
		commands.AddCommand("NoCommands", "Standard", null, 
			ShellSR.NoCommandsCmdText, ShellSR.NoCommandsCmdText, -1, 
			CommandBehaviour.AvailableAtDesign);

		// Window
		commands.AddCommand("NextDocView", "Standard", 
			"Window", null, null, -1, CommandBehaviour.AlwaysAvailable);
		commands.AddCommand("PrevDocView", "Standard", 
			"Window", null, null, -1, CommandBehaviour.AlwaysAvailable);

		commands.AddCommand("NextDocument", "Standard",
			"Window", null, null, -1, CommandBehaviour.AlwaysAvailable);
		commands.AddCommand("PrevDocument", "Standard",
			"Window", null, null, -1, CommandBehaviour.AlwaysAvailable);

		// Context menu commands
		commands.AddCommand("UndoListPopup", "Standard",
			null, null, null, -1, CommandBehaviour.Dynamic | CommandBehaviour.AlwaysAvailable);
		commands.AddCommand("RedoListPopup", "Standard",
			null, null, null, -1, CommandBehaviour.Dynamic | CommandBehaviour.AlwaysAvailable);

		// Windows
		commands.AddCommand("HideWindow", "Standard",
			"Window", 
			ShellSR.WindowHideCmdText, ShellSR.WindowHideCmdTooltip, -1, CommandBehaviour.AvailableAtDesign);

		commands.AddCommand("Dockable", "Standard",
			"Window", 
			ShellSR.WindowDockableCmdText, ShellSR.WindowDockableCmdTooltip, -1, CommandBehaviour.AvailableAtDesign);

		commands.AddCommand("Tabbed", "Standard",
			"Window", 
			ShellSR.WindowTabbedCmdText, ShellSR.WindowTabbedCmdTooltip, -1, CommandBehaviour.AvailableAtDesign);

		commands.AddCommand("AutoHide", "Standard",
			"Window", 
			ShellSR.WindowAutoHideCmdText, ShellSR.WindowAutoHideCmdTooltip, -1, CommandBehaviour.AvailableAtDesign);

		commands.AddCommand("AutoHideAll", "Standard",
			"Window", 
			ShellSR.WindowAutoHideAllCmdText, ShellSR.WindowAutoHideAllCmdTooltip, -1, CommandBehaviour.None);

		commands.AddCommand("NewHorizontalGroup", "Standard",
			"Window", 
			ShellSR.WindowNewHorizontalGroupCmdText, ShellSR.WindowNewHorizontalGroupCmdTooltip, 17, CommandBehaviour.AvailableAtDesign);

		commands.AddCommand("NewVerticalGroup", "Standard",
			"Window", 
			ShellSR.WindowNewVerticalGroupCmdText, ShellSR.WindowNewVerticalGroupCmdTooltip, 18, CommandBehaviour.AvailableAtDesign);

		commands.AddCommand("NextGroup", "Standard",
			"Window", 
			ShellSR.WindowNextGroupCmdText, ShellSR.WindowNextGroupCmdTooltip, -1, CommandBehaviour.AvailableAtDesign);

		commands.AddCommand("PreviousGroup", "Standard",
			"Window", 
			ShellSR.WindowPreviousGroupCmdText, ShellSR.WindowPreviousGroupCmdTooltip, -1, CommandBehaviour.AvailableAtDesign);

		commands.AddCommand("CloseAllWindows", "Standard",
			"Window", 
			ShellSR.WindowCloseAllCmdText, ShellSR.WindowCloseAllCmdTooltip, 19, 
			CommandBehaviour.AvailableAtDesign);

		commands.AddCommand("ResetWindowsLayout", "Standard",
			"Window", 
			ShellSR.WindowResetLayoutCmdText, ShellSR.WindowResetLayoutCmdTooltip, -1, CommandBehaviour.None);

		commands.AddCommand("Windows", "Standard",
			"Window", 
			ShellSR.WindowWindowsCmdText, ShellSR.WindowWindowsCmdTooltip, -1, CommandBehaviour.AvailableAtDesign);

		commands.AddCommand("Prominent", "Standard",
			"Window", 
			ShellSR.WindowProminentCmdText, ShellSR.WindowProminentCmdTooltip, -1, CommandBehaviour.AvailableAtDesign | CommandBehaviour.AlwaysAvailable);

		commands.AddCommand("Rebalance", "Standard",
			"Window", 
			ShellSR.WindowRebalanceCmdText, ShellSR.WindowRebalanceCmdTooltip, -1, CommandBehaviour.AvailableAtDesign | CommandBehaviour.AlwaysAvailable);

		// These three commands are registered without a category.
		commands.AddCommand("CloseAllButThis", "Standard",
			null, ShellSR.CloseAllButThis, ShellSR.CloseAllButThisTooltip, -1, CommandBehaviour.Script | CommandBehaviour.AvailableAtDesign);

		commands.AddCommand("CopyFullPath", "Standard",
			null, ShellSR.CopyFullPathCmdText, ShellSR.CopyFullPathCmdTooltip, -1, CommandBehaviour.AvailableAtDesign | CommandBehaviour.AlwaysAvailable); 

		commands.AddCommand("OpenContaningFolder", "Standard",
			null, ShellSR.OpenContainingFolderCmdText, ShellSR.OpenContainingFolderCmdTooltip, -1, CommandBehaviour.AvailableAtDesign | CommandBehaviour.AlwaysAvailable); 
  
		commands.AddCommand("SkinMenu", "Standard",
			"Tools",
			ShellSR.SkinMenu_DisplayName, null, -1, CommandBehaviour.AlwaysAvailable);

		commands.AddCommand("SkinSilver", "Standard",
			"Tools",
			ShellSR.SkinSilverCmdText, ShellSR.SkinSilverCmdTooltip, -1, CommandBehaviour.None);

		commands.AddCommand("SkinBlue", "Standard",
			"Tools",
			ShellSR.SkinBlueCmdText, ShellSR.SkinBlueCmdTooltip, -1, CommandBehaviour.None);

		commands.AddCommand("SkinBlack", "Standard",
			"Tools",
			ShellSR.SkinBlackCmdText, ShellSR.SkinBlackCmdTooltip, -1, CommandBehaviour.None);

		commands.AddCommand("SkinWindowsSeven", "Standard",
			"Tools",
			ShellSR.SkinWindowsSevenCmdText, ShellSR.SkinWindowsSevenCmdTooltip, -1, CommandBehaviour.None);

		commands.AddCommand("SkinOldStyle", "Standard",
			"Tools",
			ShellSR.SkinOldStyleCmdText, ShellSR.SkinOldStyleCmdTooltip, -1, CommandBehaviour.None);

		// The plain text editor's context menu is built from the commands added above, so those
		// commands must exist before their bar controls are added here.
		bars.AddCommandBar(CommandBarType.ContextMenu, "PopupPlainTextEditor", null,
			null, -1, false, null, null, Guid.Empty);

		bars.AddBarControl(CommandBarControlType.Command, "Cut", "Standard",
			"PopupPlainTextEditor", 1010, null);

		bars.AddBarControl(CommandBarControlType.Command, "Copy", "Standard",
			"PopupPlainTextEditor", 1020, null);

		bars.AddBarControl(CommandBarControlType.Command, "Paste", "Standard",
			"PopupPlainTextEditor", 1030, null);

		bars.AddBarControl(CommandBarControlType.Command, "SelectAll", "Standard",
			"PopupPlainTextEditor", 1510, null);

		bars.AddBarControl(CommandBarControlType.Command, "ClearAll", "Standard",
			"PopupPlainTextEditor", 1520, null);

		bars.AddBarControl(CommandBarControlType.Command, "GoToError", "Standard",
			"PopupPlainTextEditor", 2010, null);
	}

	/// <summary>
	/// Registers the command handlers.
	/// </summary>
	protected void RegisterCommandHandlers2()
	{
		// The handlers are registered through the ICommandTarget interface of this shell.
		ICommandTarget commandTarget = this;
		ShellInitParameters specifics = (ShellInitParameters)ProductSpecifics;

		// File
		commandTarget.RegisterCommandHandlers("Open", "Standard",
			CmdHandlerOpen, null);

		commandTarget.RegisterCommandHandlers("NewFile", "Standard",
			CmdHandlerNewFileSlot, null);

		// SaveAs and SaveAll get status handlers as well as execute handlers, so their enabled
		// state and text follow the active document and project.
		commandTarget.RegisterCommandHandlers("SaveAs", "Standard",
			CmdHandlerFileSaveAsFileSlot, CmdHandlerFileSaveAsFileStatus);

		commandTarget.RegisterCommandHandlers("SaveAll", "Standard",
			CmdHandlerFileSaveAllSlot, CmdHandlerFileSaveAllStatus);

		// Edit
		if (specifics.Features.FindReplace)
		{
			commandTarget.RegisterCommandHandlers("Find", "Standard",
				CmdHandlerFind, null);

			commandTarget.RegisterCommandHandlers("Replace", "Standard",
				CmdHandlerReplace, null);

			commandTarget.RegisterCommandHandlers("FindInFiles", "Standard",
				CmdHandlerFindInFiles, null);

			commandTarget.RegisterCommandHandlers("ReplaceInFiles", "Standard",
				CmdHandlerReplaceInFiles, null);
			

			// View
			commandTarget.RegisterCommandHandlers("ShowFindResults", "Standard",
				CmdHandlerShowFindResults, null);

			commandTarget.RegisterCommandHandlers("IncSearch", "Standard",
				CmdHandlerIncSearch, CmdHandlerIncSearchStatus);

			commandTarget.RegisterCommandHandlers("IncSearchReverse", "Standard",
				CmdHandlerReverseIncSearch, CmdHandlerIncSearchStatus);

			commandTarget.RegisterCommandHandlers("IncSearchFromBegin", "Standard",
				CmdHandlerIncSearchBegin, CmdHandlerIncSearchStatus);
			// The search command helper registers its own handlers after the find commands have
			// been bound.
			SearchCommands.Register(this);
		}

		commandTarget.RegisterCommandHandlers("ShowStartPage", "Standard",
			CmdHandlerShowStartPage, null);

		if (specifics.Features.PropertyBrowser)
		{
			commandTarget.RegisterCommandHandlers("ShowProperties", "Standard",
				CmdHandlerShowProperties, null);
		}

		if (specifics.Features.OutputWindow)
		{
			// Misc
			commandTarget.RegisterCommandHandlers("ShowOutput", "Standard",
				CmdHandlerShowOutput, null);
		}

		if (specifics.Features.ErrorList)
		{
			commandTarget.RegisterCommandHandlers("ShowErrorList", "Standard",
				CmdHandlerShowErrorList, null);
		}

		if (specifics.Features.DocumentOutline)
		{
			commandTarget.RegisterCommandHandlers("ShowDocOutline", "Standard",
				CmdHandlerShowDocOutline, null);
		}

		if (specifics.Features.SettingsManagment)
		{
			commandTarget.RegisterCommandHandlers("SettingsWizard", "Standard",
				CmdHandlerSettingsWizard, null);
		}

		if (specifics.Features.OptionsWindow)
		{
			commandTarget.RegisterCommandHandlers("Options", "Standard",
				CmdHandlerOptions, null);
		}

		// Undo and redo list popups share one execute handler and one status handler, which tell
		// the two apart by command name.
		commandTarget.RegisterCommandHandlers("UndoListPopup", "Standard",
			ShowExpandedUndoListHandler, ShowExpandedUndoListStatusHandler);
		commandTarget.RegisterCommandHandlers("RedoListPopup", "Standard",
			ShowExpandedUndoListHandler, ShowExpandedUndoListStatusHandler);
		// The undo, clipboard, save and view-switch handlers are registered through a static
		// helper that accepts any command target.
		RegisterUndoCommands(commandTarget);
	}

	/// <summary>
	/// Binds Undo, Redo, Cut, Copy, Paste, Save, NextDocView and PrevDocView on the given target.
	/// The handlers are static and take their context from ServiceManager, not from the target.
	/// </summary>
	internal static void RegisterUndoCommands(ICommandTarget commandTarget)
	{
		// Edit
		commandTarget.RegisterCommandHandlers("Undo", "Standard",
			CmdHandlerUndo, CmdHandlerUndoStatus);

		commandTarget.RegisterCommandHandlers("Redo", "Standard",
			CmdHandlerRedo, CmdHandlerRedoStatus);

		commandTarget.RegisterCommandHandlers("Cut", "Standard",
			CmdHandlerCutCopyPaste, CmdHandlerCutCopyPasteStatus);

		commandTarget.RegisterCommandHandlers("Copy", "Standard",
			CmdHandlerCutCopyPaste, CmdHandlerCutCopyPasteStatus);

		commandTarget.RegisterCommandHandlers("Paste", "Standard",
			CmdHandlerCutCopyPaste, CmdHandlerCutCopyPasteStatus);

		commandTarget.RegisterCommandHandlers("Save", "Standard",
			CmdHandlerFileSave, CmdHandlerFileSaveStatus);

		// View
		commandTarget.RegisterCommandHandlers("NextDocView", "Standard",
			cmdHandlerActivateDocView, null);
		commandTarget.RegisterCommandHandlers("PrevDocView", "Standard",
			cmdHandlerActivateDocView, null);
	}

	/// <summary>
	/// Walks up from the focused control through its parents and returns true when the given
	/// control is the focused control itself or one of its ancestors. A null focused control yields
	/// false.
	/// </summary>
	private static bool IsControlInFocus(Control ctrl, Control focusedCtrl)
	{
		while (focusedCtrl != null)
		{
			if (focusedCtrl == ctrl)
				return true;
			focusedCtrl = focusedCtrl.Parent;
		}
		return false;
	}

	/// <summary>
	/// Runs the settings wizard.
	/// </summary>
	public static void RunSettingsWizard()
	{
		// Creates a new runner and runs the wizard each time it is called.
		SettingsWizardRunner runner = new SettingsWizardRunner();
		runner.Run();
	}

	private static void CmdHandlerOpen(ICommand command, ref CommandStatus status, object arg)
	{
		Encoding encoding;
		// Goes through the IUIShell service rather than an instance, because the handler is
		// static.
		ServiceManager.UIShell.OpenFilesViaOpenDialog(null, out encoding, null);
	}
	/// <summary>
	///   Handles the New (New File dialog) command
	/// </summary>
	/// <param name = "command">Command</param>
	/// <param name = "status">Status</param>
	/// <param name = "arg">Arguments</param>
	private static void CmdHandlerNewFileSlot(ICommand command, ref CommandStatus status, object arg)
	{
		ServiceManager.UIShell.ShowNewItemDialog(null, null, null);
	}

	/// <summary>
	///   Handles the Save As (Save File As dialog) command status
	/// </summary>
	/// <param name = "command">Command</param>
	/// <param name = "status">Status</param>
	/// <param name = "arg">Arguments</param>
	private static void CmdHandlerFileSaveAsFileStatus(ICommand command, ref CommandStatus status, object arg)
	{
		// The project window counts as the save target only when it is the active window and a
		// current project exists.
		IDocument doc = ServiceManager.Documents.ActiveDocument;
		IProjectService projects = ServiceManager.TryGetService<IProjectService>();
		bool hierarchyFocused = projects != null && ServiceManager.Windows.ActiveWindow == projects.Window
			&& projects.CurrentProject != null;

		// && binds tighter than ||, so the command is enabled for an active document that
		// implements IPersistFileFormat, or whenever the project window holds the focus.
		command.Enabled = doc != null && doc is IPersistFileFormat || hierarchyFocused;

		string saveAsTarget = "";
		if (command.Enabled)
		{
			// When the project window is focused, the project name wins over the active document's
			// name.
			if (hierarchyFocused)
			{
				saveAsTarget = ServiceManager.Projects.CurrentProject.Name;
			}
			else
			{
				saveAsTarget = EncodingDetector.GetFileTitle(doc.Moniker);
			}
		}
		else
		{
			saveAsTarget = ShellSR.SelectedItem;
		}
		// The target name is cut to at most 40 characters before it is put into the command text,
		// and the disabled state shows a generic selected-item label instead.
		saveAsTarget = EncodingDetector.Shorten(saveAsTarget, 40);
		command.Text = string.Format(CultureInfo.CurrentCulture, ShellSR.SaveAsCmdText, saveAsTarget);
	}

	private static void CmdHandlerFileSaveAsFileSlot(ICommand command, ref CommandStatus status, object arg)
	{
		IProjectService projects = ServiceManager.TryGetService<IProjectService>();
		IDocumentService docs = ServiceManager.Documents;
		IDocument activeDoc = docs.ActiveDocument;

		// The project is saved when no document is active or the project window is active. Without
		// a current project, control falls through to saving the active document.
		if (projects != null && (activeDoc == null || ServiceManager.Windows.ActiveWindow == projects.Window))
		{
			if (projects.CurrentProject != null)
			{
				// Quiet together with Prompt is the option set used for Save As of both projects
				// and documents here.
				ServiceManager.UIShell.SaveProject(projects.CurrentProject, SaveOptions.Quiet | SaveOptions.Prompt);
				return;
			}
		}

		if (activeDoc != null)
			docs.SaveDocument(activeDoc, SaveOptions.Quiet | SaveOptions.Prompt, null);
	}

	private static void CmdHandlerFileSaveAllStatus(ICommand command, ref CommandStatus status, object arg)
	{
		IProjectService projects = ServiceManager.TryGetService<IProjectService>();
		IDocumentService docs = ServiceManager.TryGetService<IDocumentService>();
		// Enabled when at least one document or one project is open. Either service may be
		// missing, and a missing service counts as empty.
		command.Enabled = (docs != null && docs.Count > 0) || (projects != null && projects.Projects.Count > 0);
	}

	private static void CmdHandlerFileSaveAllSlot(ICommand command, ref CommandStatus status, object arg)
	{
		// A null project makes SaveProject save every project and every open document.
		ServiceManager.UIShell.SaveProject(null, SaveOptions.None);
	}

	#region Edit commands

	private static void CmdHandlerUndoStatus(ICommand command, ref CommandStatus status, object arg)
	{
		IDocument activeDocument = ServiceManager.Documents.ActiveDocument;
		// Undo is offered only when the active document's window, or for a dependent document its
		// parent's window, is the active window; otherwise the command reports NotSupported.
		if (CheckCommonCmdActiveState())
		{
			IOleUndoManager undoMgr = activeDocument.UndoManager as IOleUndoManager;
			if (undoMgr == null)
			{
				// A document without an OLE undo manager decides availability itself through
				// CanUndo.
				command.Enabled = activeDocument.CanUndo;
				return;
			}
			string desc;
			// With an OLE undo manager, undo is available exactly when there is a last undo unit
			// whose description can be read.
			command.Enabled = (undoMgr.GetLastUndoDescription(out desc) == S_OK);
		}
		else
			status = CommandStatus.NotSupported;
	}

	private static void CmdHandlerUndo(ICommand command, ref CommandStatus status, object arg)
	{
		IDocument activeDocument = ServiceManager.Documents.ActiveDocument;
		if (CheckCommonCmdActiveState())
		{
			IOleUndoManager undoMgr = (IOleUndoManager)activeDocument.UndoManager;
			if (undoMgr == null)
				activeDocument.Undo();
			else
				undoMgr.UndoTo(null);
		}
		else
			status = CommandStatus.NotSupported;
	}

	private static void CmdHandlerRedoStatus(ICommand command, ref CommandStatus status, object arg)
	{
		IDocument activeDocument = ServiceManager.Documents.ActiveDocument;
		if (CheckCommonCmdActiveState())
		{
			IOleUndoManager undoMgr = activeDocument.UndoManager as IOleUndoManager;
			if (undoMgr == null)
			{
				// Mirrors the undo status: CanRedo without an OLE manager, otherwise a readable
				// last redo description.
				command.Enabled = activeDocument.CanRedo;
				return;
			}
			string desc;
			command.Enabled = (undoMgr.GetLastRedoDescription(out desc) == S_OK);
		}
		else
			status = CommandStatus.NotSupported;
	}

	private static void CmdHandlerRedo(ICommand command, ref CommandStatus status, object arg)
	{
		IDocument activeDocument = ServiceManager.Documents.ActiveDocument;
		if (CheckCommonCmdActiveState())
		{
			IOleUndoManager undoMgr = (IOleUndoManager)activeDocument.UndoManager;
			if (undoMgr == null)
				activeDocument.Redo();
			else
				undoMgr.RedoTo(null);
		}
		else
			status = CommandStatus.NotSupported;
	}

	#region find

	/// <summary>
	/// Handles the Find command.
	/// </summary>
	/// <param name="command">The command.</param>
	/// <param name="status">The status.</param>
	/// <param name="arg">Command argument.</param>
	private static void CmdHandlerFind(ICommand command, ref CommandStatus status, object arg)
	{
		// Each find handler passes its own FindAction to SearchCommands.Find, which opens the
		// matching search mode.
		SearchCommands.Find(FindAction.Find);
	}

	/// <summary>
	/// Handles the Replace command.
	/// </summary>
	/// <param name="command">The command.</param>
	/// <param name="status">The status.</param>
	/// <param name="arg">Command argument.</param>
	private static void CmdHandlerReplace(ICommand command, ref CommandStatus status, object arg)
	{
		SearchCommands.Find(FindAction.Replace);
	}

	/// <summary>
	/// Handles the FindInFiles command.
	/// </summary>
	/// <param name="command">The command.</param>
	/// <param name="status">The status.</param>
	/// <param name="arg">Command argument.</param>
	private static void CmdHandlerFindInFiles(ICommand command, ref CommandStatus status, object arg)
	{
		SearchCommands.Find(FindAction.FindInFiles);
	}

	/// <summary>
	/// Handles the ReplaceInFiles command.
	/// </summary>
	/// <param name="command">The command.</param>
	/// <param name="status">The status.</param>
	/// <param name="arg">Command argument.</param>
	private static void CmdHandlerReplaceInFiles(ICommand command, ref CommandStatus status, object arg)
	{
		SearchCommands.Find(FindAction.ReplaceInFiles);
	}

	/// <summary>
	/// Handles the ShowFindResults command.
	/// </summary>
	/// <param name="command">The command.</param>
	/// <param name="status">The status.</param>
	/// <param name="arg">Command argument.</param>
	private static void CmdHandlerShowFindResults(ICommand command, ref CommandStatus status, object arg)
	{
		// Shows the find results through the search helper; the null first argument is passed as
		// is.
		SearchCommands.ShowResults(null, true);
	}

	/// <summary>
	/// Handles the IncSearch command.
	/// </summary>
	/// <param name="command">The command.</param>
	/// <param name="status">The status.</param>
	/// <param name="arg">Command argument.</param>
	private static void CmdHandlerIncSearch(ICommand command, ref CommandStatus status, object arg)
	{
		// Incremental search works only on an active editor that offers a search target, and the
		// status is set to Handled even when there is none.
		ITextSearchProvider textSearch = ServiceManager.TextEditors.ActiveEditor as ITextSearchProvider;
		if (textSearch != null)
			SearchCommands.IncrementalSearch(textSearch.SearchTarget as ISearchable, false, false);
		status = CommandStatus.Handled;
	}

	/// <summary>
	/// Handles the ReverseIncSearch command.
	/// </summary>
	/// <param name="command">The command.</param>
	/// <param name="status">The status.</param>
	/// <param name="arg">Command argument.</param>
	private static void CmdHandlerReverseIncSearch(ICommand command, ref CommandStatus status, object arg)
	{
		ITextSearchProvider textSearch = ServiceManager.TextEditors.ActiveEditor as ITextSearchProvider;
		if (textSearch != null)
			SearchCommands.IncrementalSearch(textSearch.SearchTarget as ISearchable, true, false);
		status = CommandStatus.Handled;
	}

	/// <summary>
	/// Handles the IncSearchFromBegin command.
	/// </summary>
	/// <param name="command">The command.</param>
	/// <param name="status">The status.</param>
	/// <param name="arg">Command argument.</param>
	private static void CmdHandlerIncSearchBegin(ICommand command, ref CommandStatus status, object arg)
	{
		ITextSearchProvider textSearch = ServiceManager.TextEditors.ActiveEditor as ITextSearchProvider;
		if (textSearch != null)
			SearchCommands.IncrementalSearch(textSearch.SearchTarget as ISearchable, false, true);
		status = CommandStatus.Handled;
	}

	private static void CmdHandlerIncSearchStatus(ICommand command, ref CommandStatus status, object arg)
	{
		ITextSearchProvider textSearch = ServiceManager.TextEditors.ActiveEditor as ITextSearchProvider;
		// All three incremental search commands share this check: they are enabled only when the
		// active editor can provide a search target.
		command.Enabled = (textSearch != null);
	}

	#endregion

	#endregion

	#region Status bar commands

	/// <summary>
	/// Handles the ShowStartPage command.
	/// </summary>
	/// <param name="command">The command.</param>
	/// <param name="status">The status.</param>
	/// <param name="arg">Command argument.</param>
	private static void CmdHandlerShowStartPage(ICommand command, ref CommandStatus status, object arg)
	{
		IToolWindow wnd = 
			(IToolWindow)ServiceManager.Windows.FindToolWindow(PaneIds.StartPage);
		// Finding no start page window is not an error; the command then does nothing.
		if (wnd != null)
			wnd.Activate();
	}

	/// <summary>
	/// Handles the ShowProperties command.
	/// </summary>
	/// <param name="command">The command.</param>
	/// <param name="status">The status.</param>
	/// <param name="arg">Command argument.</param>
	private static void CmdHandlerShowProperties(ICommand command, ref CommandStatus status, object arg)
	{
		ServiceManager.PropertyBrowser.Window.Activate();
	}

	/// <summary>
	/// Handles the ShowOutput command.
	/// </summary>
	/// <param name="command">The command.</param>
	/// <param name="status">The status.</param>
	/// <param name="arg">Command argument.</param>
	private static void CmdHandlerShowOutput(ICommand command, ref CommandStatus status, object arg)
	{
		((IOutputService)(ServiceManager.Output)).Window.Activate();
	}

	/// <summary>
	/// Handles the ShowErrorList command.
	/// </summary>
	/// <param name="command">The command.</param>
	/// <param name="status">The status.</param>
	/// <param name="arg">Command argument.</param>
	private static void CmdHandlerShowErrorList(ICommand command, ref CommandStatus status, object arg)
	{
		ServiceManager.ErrorList.Window.Activate();
	}

	/// <summary>
	/// Handles the ShowDocOutline command.
	/// </summary>
	/// <param name="command">The command.</param>
	/// <param name="status">The status.</param>
	/// <param name="arg">Command argument.</param>
	private static void CmdHandlerShowDocOutline(ICommand command, ref CommandStatus status, object arg)
	{
		IToolWindow wnd = 
			(IToolWindow)ServiceManager.Windows.FindToolWindow(PaneIds.DocumentOutline);
		if (wnd != null) 
			wnd.Activate();
	}

	/// <summary>
	/// Handles the SettingsWizard command.
	/// </summary>
	/// <param name="command">The command.</param>
	/// <param name="status">The status.</param>
	/// <param name="arg">Command argument.</param>
	private static void CmdHandlerSettingsWizard(ICommand command, ref CommandStatus status, object arg)
	{
		RunSettingsWizard();
	}

	private static void CmdHandlerOptions(ICommand command, ref CommandStatus status, object arg)
	{
		// A string argument names the options page to open; any other argument is passed as null.
		ServiceManager.Options.EditOptions(arg as string);
	}

	#endregion

	private static void ShowExpandedUndoListStatusHandler(ICommand command, ref CommandStatus status, object arg)
	{
		IDocument activeDocument = ServiceManager.Documents.ActiveDocument;
		// The list is rebuilt only for the focused document. With no OLE undo manager or no list
		// command it stays hidden and disabled.
		if (CheckCommonCmdActiveState())
		{
			bool visible = false;
			IOleUndoManager undoMgr = activeDocument.UndoManager as IOleUndoManager;
			if (undoMgr != null)
			{
				IListCommand listCommand = command as IListCommand;
				if (listCommand != null)
				{
					// The items are cleared and refilled from the undo or redo enumerator on every
					// status query, so the list always reflects the current stack.
					listCommand.Items.Clear();
					IEnumOleUndoUnits enumUnits;
					int result;
					if (command.Name == "UndoListPopup")
						result = undoMgr.EnumUndoable(out enumUnits);
					else
						result = undoMgr.EnumRedoable(out enumUnits);
					if (result == S_OK)
					{
						IOleUndoUnit[] units = new IOleUndoUnit[1];
						int actualNumberOfUnitsRetrieved;
						// Units are fetched one at a time until the enumerator stops returning
						// S_OK or returns none. Units whose description cannot be read are not
						// listed.
						while ((enumUnits.Next(1, units, out actualNumberOfUnitsRetrieved) == S_OK) &&
							(actualNumberOfUnitsRetrieved > 0))
						{
							string desc;
							if (units[0].GetDescription(out desc) == S_OK)
							{
								listCommand.Items.Add(desc);
							}
						}
					}
					// The popup is shown and enabled only when at least one description was
					// collected.
					visible = listCommand.Items.Count > 0;
				}
			}
			command.Enabled = visible;
			command.Visible = visible;
		}
		else
			status = CommandStatus.NotSupported;
	}

	private static void ShowExpandedUndoListHandler(ICommand command, ref CommandStatus status, object arg)
	{
		IDocument activeDocument = ServiceManager.Documents.ActiveDocument;
		IOleUndoManager undoMgr = activeDocument.UndoManager as IOleUndoManager;
		if (undoMgr != null)
		{
			IListCommand listCommand = command as IListCommand;
			IEnumOleUndoUnits enumUnits;
			bool undoOperation = (command.Name == "UndoListPopup");
			int result;
			if (undoOperation)
				result = undoMgr.EnumUndoable(out enumUnits);
			else
				result = undoMgr.EnumRedoable(out enumUnits);
			if (result == S_OK)
			{
				Control ctrl = activeDocument.Window.ActiveView.Control as Control;
				if (ctrl != null)
					UnsafeNativeMethods.SendMessage(ctrl.Handle, WM_SETREDRAW, 0, 0);

				// Picking list entry N means undoing or redoing entries 0 through N. For selected
				// index 2, three units are fetched, and the last fetched unit, units[2], is the
				// target.
				IOleUndoUnit[] units = new IOleUndoUnit[listCommand.SelectedIndex + 1];
				int actualNumberOfUnitsRetrieved;
				if ((enumUnits.Next(units.Length, units, out actualNumberOfUnitsRetrieved) == S_OK) &&
					(actualNumberOfUnitsRetrieved > 0))
				{
					if (undoOperation)
					{
						// UndoTo with a unit undoes that unit together with every unit above it on
						// the stack; RedoTo does the same for redo.
						undoMgr.UndoTo(units[units.Length - 1]);
					}
					else
					{
						undoMgr.RedoTo(units[units.Length - 1]);
					}
				}
				if (ctrl != null)
				{
					UnsafeNativeMethods.SendMessage(ctrl.Handle, WM_SETREDRAW, 1, 0);
					// After repainting is enabled again, the control and its children are
					// invalidated so the result of all the undone steps is drawn at once.
					ctrl.Invalidate(true);
				}
			}
		}
	}

	#region Common command handlers

	private static void CmdHandlerCutCopyPasteStatus(ICommand command, ref CommandStatus status, object arg)
	{
		bool bEnabled = false;
		IClipboardUser wndToUse = null;
		ITextEditor textEditor = null;
		// The active text editor is consulted only when the text editor service is already loaded.
		if (ServiceManager.IsServiceLoaded(typeof(ITextEditorService)))
			textEditor = ServiceManager.TextEditors.ActiveEditor;
		// A focused text editor takes priority. Otherwise the clipboard target is the active
		// view's control in a document window or the hosted control in a tool window, when that
		// control handles the clipboard.
		if (textEditor != null && ((Control)textEditor).Focused)
		{
			wndToUse = (IClipboardUser)textEditor;
			bEnabled = true;
		}
		else
		{
			IWindow wnd = ServiceManager.Windows.ActiveWindow;
			if (wnd is IDocumentWindow && ((IDocumentWindow)wnd).ActiveView != null)
			{
				wndToUse = ((IDocumentWindow)wnd).ActiveView.Control as IClipboardUser;
			}
			else if (wnd is IToolWindow)
			{
				wndToUse = ((IToolWindow)wnd).HostedControl as IClipboardUser;
			}
		}

		// A target that is itself a text editor is also accepted without a focus check.
		bEnabled |= wndToUse is ITextEditor;

		bool bResult = false;
		if (wndToUse != null)
		{
			// Any other target must contain the keyboard focus; when it does not, the command
			// reports NotSupported.
			if (bEnabled || (wndToUse as Control).ContainsFocus)
			{
				// Each command's availability comes from the target's own CanPaste, CanCopy or
				// CanCut. The command stays visible even when it is disabled.
				switch (command.Name)
				{
					case "Paste":
						bResult = wndToUse.CanPaste;
						break;
					case "Copy":
						bResult = wndToUse.CanCopy;
						break;
					case "Cut":
						bResult = wndToUse.CanCut;
						break;
				}
				command.Visible = true;
				command.Enabled = bResult;
				status = CommandStatus.Handled;
			}
			else
				status = CommandStatus.NotSupported;
		}
		else
			status = CommandStatus.NotSupported;
	}

	private static void CmdHandlerCutCopyPaste(ICommand command, ref CommandStatus status, object arg)
	{
		IClipboardUser wndToUse = null;
		ITextEditor textEditor = ServiceManager.TextEditors.ActiveEditor;
		// Picks the same kind of clipboard target as the status handler, but without checking
		// whether the text editor service is loaded or where the focus is.
		if (textEditor != null && ((Control)textEditor).Focused)
		{
			wndToUse = (IClipboardUser)textEditor;
		}
		else
		{
			IWindow wnd = ServiceManager.Windows.ActiveWindow;
			if (wnd is IDocumentWindow && ((IDocumentWindow)wnd).ActiveView != null)
			{
				wndToUse = ((IDocumentWindow)wnd).ActiveView.Control as IClipboardUser;
			}
			else if (wnd is IToolWindow)
			{
				wndToUse = ((IToolWindow)wnd).HostedControl as IClipboardUser;
			}
		}
		
		string name = command.Name;
		// Handled is reported unless no clipboard target was found.
		status = CommandStatus.Handled;
		if (wndToUse != null)
		{
			switch (name)
			{
				case "Paste":
					wndToUse.Paste();
					break;
				case "Copy":
					wndToUse.Copy();
					break;
				case "Cut":
					wndToUse.Cut();
					break;
			}
		}
		else
			status = CommandStatus.NotSupported;
	}

	private static void CmdHandlerFileSaveStatus(ICommand command, ref CommandStatus status, object arg)
	{
		IDocument doc = ServiceManager.Documents.ActiveDocument;
		IProject prj = null;
		IProjectService projects = ServiceManager.TryGetService<IProjectService>();
		if (projects != null)
		{
			prj = projects.CurrentProject;
			// While the project window is active, the active document is ignored and Save applies
			// to the current project.
			if (ServiceManager.Windows.ActiveWindow == projects.Window)
			{
				doc = null;
			}
		}
		
		bool bEnabled = false;
		bool bVisible = true;
		string saveTargetName = "";
		if (doc != null)
		{
			// A document can be saved when it is modified, or when it is new and the document
			// service recognises its moniker as a file document.
			bEnabled = doc != null && (doc.Modified || (doc.IsNew && 
				ServiceManager.Documents.IsFileDocument(doc.Moniker)));
			if (bEnabled)
			{
				// A new document is labelled by its name and a saved one by its moniker, cut to 40
				// characters. An empty result falls back to the shortened name.
				saveTargetName = EncodingDetector.Shorten(doc.IsNew ? doc.Name : doc.Moniker, 40);
				if (doc != null && String.IsNullOrEmpty(saveTargetName))
				{
					saveTargetName = EncodingDetector.Shorten(doc.Name, 40);
				}
			}
		}
		else if (prj != null)
		{
			saveTargetName = EncodingDetector.Shorten(prj.Name, 40);
			// A project can be saved when it is new or modified. It stays visible only for a null
			// argument or a project item argument.
			bEnabled = prj.IsNew || prj.Modified;
			bVisible = (arg == null || arg is IProjectItem);
		}
		// The label is always the save text, a space and the target name, and the name is empty
		// when nothing can be saved.
		command.Text = ShellSR.SaveFileCmdText + " " + saveTargetName;
		command.Enabled = bEnabled;
		command.Visible = bVisible;
	}

	private static void CmdHandlerFileSave(ICommand command, ref CommandStatus status, object arg)
	{
		IDocument doc = ServiceManager.Documents.ActiveDocument;
		IProject prj = null;
		IProjectService projects = ServiceManager.TryGetService<IProjectService>();
		if (projects != null)
		{
			prj = projects.CurrentProject;
			// The same target choice as the status handler: a document first, unless the project
			// window is active, then the current project.
			if (ServiceManager.Windows.ActiveWindow == projects.Window)
			{
				doc = null;
			}
		}
		if (doc != null)
		{
			ServiceManager.Documents.SaveDocument(doc, SaveOptions.None, null);
		}
		else if (prj != null)
		{
			ServiceManager.UIShell.SaveProject(prj, SaveOptions.None);
		}
	}
	
	private static void cmdHandlerActivateDocView(ICommand command, 
		ref CommandStatus status, object arg)
	{
		IDocumentWindow wnd = ServiceManager.Windows.ActiveWindow as IDocumentWindow;
		if (wnd == null)
		{
			status = CommandStatus.NotSupported;
			return;
		}
		// Finds the index of the active view; it stays -1 when the active view is not in the
		// collection.
		IDocumentViewCollection views = wnd.Document.Views;
		int count = views.Count;
		int activeViewIndex = -1;
		for (int n = 0; n < count; ++n)
		{
			if (wnd.ActiveView == views[n])
			{
				activeViewIndex = n;
				break;
			}
		}

		// NextDocView steps forward and PrevDocView backward, wrapping at either end and skipping
		// hidden views. With 3 views, active index 2 and step +1, the index wraps to 0; if view 0
		// is hidden, the next pass lands on 1.
		int step = (command.Name == "NextDocView") ? +1 : -1;
		// At most count - 1 steps are taken, so the loop ends even when every other view is
		// hidden, and a single view is never stepped.
		for (int n = 1; n < count; ++n)
		{
			activeViewIndex += step;
			if (activeViewIndex >= count)
				activeViewIndex = 0;
			else if (activeViewIndex < 0)
				activeViewIndex += count;

			if (views[activeViewIndex].Visible)
				break;
		}
		if (count > 0)
			wnd.ActiveView = views[Math.Max(activeViewIndex, 0)];
	}

	#endregion

	/// <summary>
	/// Checks common commands active state.
	/// </summary>
	/// <returns>Result of checking</returns>
	private static bool CheckCommonCmdActiveState()
	{
		IDocument activeDocument = ServiceManager.Documents.ActiveDocument;
		IWindow activeWindow = ServiceManager.Windows.ActiveWindow;
		// Fails without both an active document and an active window.
		if ((activeDocument == null) || (activeWindow == null))
			return false;
		// The document's own window being active is enough. Otherwise a dependent document
		// qualifies when its parent document's window is the active one.
		if (activeDocument.Window == activeWindow)
			return true;
		IDependedDocument subDocument = activeDocument as IDependedDocument;
		if (subDocument == null)
			return false;
		return (subDocument.ParentDocument != null) && (subDocument.ParentDocument.Window == activeWindow);
	}
	#endregion
}
