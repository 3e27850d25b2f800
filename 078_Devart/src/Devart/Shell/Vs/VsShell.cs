/*
 * Hosts the application shell inside Visual Studio and connects the product's services, commands,
 * documents and settings to the IDE's own services. The constructor wraps the IDE service
 * provider, stops early in setup mode, detects automation, locates the main window of the current
 * thread and registers the object as an OLE component for idle callbacks. Start then loads the UI
 * cache, core settings, startup modules and command handlers, while RegisterObjectsWithGuid pairs
 * each service GUID with a creator that mostly receives the same wrapped provider. The IUIShell
 * members route opening, saving and closing of documents and projects through IDE document,
 * solution and running-document-table services. Settings are exported and imported as XML byte
 * blobs per category, and Dispose revokes the OLE registration and disposes the BarManager created
 * during settings initialization.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Reflection;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;
using System.Text;
using System.Globalization;
using System.Windows.Forms.Design;
using System.Xml;
using Microsoft.VisualStudio;
using VSOLE = Microsoft.VisualStudio.OLE.Interop;
using Constants = Microsoft.VisualStudio.VSConstants;
using DevExpress.XtraBars;
using Devart.Shell.Controls;
using Devart.Shell.ErrorReport;
using Devart.Shell.IocService;
using Devart.Shell.Options;
using Devart.Shell.Utils;
using Devart.Common;
using Devart.Shell.Interfaces;
using Devart.Shell.CommonRes;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Devart.Shell.Projects;
using Devart.Shell.TextEditor;
using ObjectViewControl = Devart.SytaTor.ObjectViewControl;

namespace Devart.Shell.Vs
{
  public class VsShell : Shell, IUIShell, IVsUserSettings, VSOLE.IOleComponent
  {
    /// <summary>
    /// Wrapper over the IDE service provider passed in the init parameters; every IDE service
    /// lookup in this class goes through it.
    /// </summary>
    VsServiceProvider serviceProvider;
    GUIMode guiMode;
    /// <summary>
    /// Cookie returned by FRegisterComponent; 0 means not registered, and Dispose resets it to 0
    /// after revoking.
    /// </summary>
    uint hOleCompMgr;
    /// <summary>
    /// Process and thread ids of the constructing thread, compared by EnumWindowsProc to pick a
    /// window owned by this thread.
    /// </summary>
    int iProcessId;
    int iThreadId;

    /// <summary>
    /// Cache for the per-user registry root with the IDE major version appended; filled on the
    /// first CurrentUser request in GetRegistryRoot.
    /// </summary>
    string userRegistryRoot;

    public VsShell(VsInitParameters parameters)
      : base(parameters)
    {
      // A missing registry root aborts construction before any IDE service is touched.
      if (String.IsNullOrEmpty(parameters.RegistryRoot))
        throw new OperationAbortedException();
      serviceProvider = new VsServiceProvider(parameters.ServiceProvider);

      InitializeCore();
      Application.SafeTopLevelCaptionFormat = parameters.ProductInfo.GetString(ProductInfoString.Company);
      IVsAppCommandLine cmdLine = (IVsAppCommandLine)serviceProvider.GetService(typeof(SVsAppCommandLine));
      int result; string resultValue;
      // GetOption returns an HRESULT, so a non-negative value means the call succeeded, and a
      // non-zero result means the option is present.
      if (cmdLine != null && cmdLine.GetOption("setup", out result, out resultValue) >= 0 && result != 0)
      {
        // In setup mode the UI cache is built, the object disposes itself and construction aborts,
        // so callers get OperationAbortedException both here and for a missing registry root.
        guiMode = GUIMode.Setup;
        CreateUICache(true, false);
        Dispose();
        throw new OperationAbortedException();
      }

      IVsShell shell = (IVsShell)serviceProvider.GetService(typeof(SVsShell));
      object result2;
      result2 = VsShellUtilities.IsInAutomationFunction(serviceProvider);
      {
        // The value arrives boxed, so a true bool or a non-zero int or long sets macro mode; any
        // other value leaves the mode unchanged.
        if (result2 is bool && (bool)result2
          || result2 is int && (int)result2 != 0
          || result2 is long && (long)result2 != 0)
          guiMode = GUIMode.Macro;
      }

      object result3 = null;
      iThreadId = UnsafeNativeMethods.GetCurrentThreadId();
      using (Process me = Process.GetCurrentProcess())
        iProcessId = me.Id;
      // EnumWindows calls EnumWindowsProc for each top-level window until it returns false;
      // result3 stays null when no window matches, and MainWindow is then left as it was.
      UnsafeNativeMethods.EnumWindows(new UnsafeNativeMethods.EnumWindowsCallback2(EnumWindowsProc), ref result3);
      if (result3 != null)
        ServiceManager.MainWindow = (Win32Window)result3;

      Tracer.WriteLine("Registering VsShell as OLE component...");
      // Registration comes last; once it succeeds hOleCompMgr is non-zero and Dispose must revoke
      // it.
      RegisterAsOleComponent();
    }

    /// <summary>
    /// Stays true until FDoIdle finds the error report service and initializes it once.
    /// </summary>
    bool IsStart = true;

    /// <summary>
    /// Lists the .config files beside the assembly that defines the runtime type of ProductInfo;
    /// CreateIocContainerService only checks that at least one exists.
    /// </summary>
    string[] GetConfigurationList()
    {
      return Directory.GetFiles(Path.GetDirectoryName(ServiceManager.Shell.ProductInfo.GetType().Assembly.Location), "*.config");
    }

    public override void Start()
    {
      // The UI cache is loaded before settings, then the category image provider is registered
      // before startup modules load, and command handlers are registered last.
      LoadUICache();
      InitializeCoreSettings();

      ServiceManager.Container.RegisterSingletone<CategoryImageProvider, ICategoryImageProvider>();

      ((ModuleManagerBase)ServiceManager.Modules).LoadStartupModules();

      RegisterCommandHandlers();
    }


    public override void Dispose()
    {
      // The BarManager stored by InitializeCoreSettings is read from Globals before base.Dispose
      // runs and disposed only after it.
      BarManager barManager = null;
      if (ServiceManager.Globals != null && ServiceManager.Globals.GetVariableExists("BarManager"))
        barManager = (BarManager)ServiceManager.Globals["BarManager"];

      // Revocation happens only when registration succeeded; resetting the cookie makes a repeated
      // Dispose skip this block.
      if (hOleCompMgr != 0)
      {
        VSOLE.IOleComponentManager componentManager = serviceProvider.GetService(typeof(VSOLE.SOleComponentManager)) as VSOLE.IOleComponentManager;
        if (componentManager != null)
          componentManager.FRevokeComponent(hOleCompMgr);
        hOleCompMgr = 0;
      }

      base.Dispose();

      if (barManager != null)
        barManager.Dispose();
    }


    public override void InitializeCoreSettings()
    {
      base.InitializeCoreSettings();

      // The BarManager is bound to a plain unparented Control and the shared image list, then
      // published under the "BarManager" key that Dispose reads back.
      BarManager barManager = new BarManager();
      barManager.Form = new Control();
      barManager.Images = ServiceManager.Images.ImageList;
      ServiceManager.Globals["BarManager"] = barManager;
      // Exposes the IDE service provider to command sets through a global variable.
      ServiceManager.Globals[CommandSet.ExternalServiceProviderGlobalVariable] = serviceProvider;

      string rootKey;
      ILocalRegistry2 regInfo = serviceProvider.GetService(typeof(SLocalRegistry)) as ILocalRegistry2;
      regInfo.GetLocalRegistryRoot(out rootKey);
      // For a local root R and a configured folder F the path becomes R\UserSettings\F, which the
      // category settings store then uses.
      string userSettingsFolder = rootKey + "\\UserSettings\\" + ((VsInitParameters)InitParameters).UserSettingsFolder;
      CategorySettingsStore.SetRegistryPath(userSettingsFolder);
            
      ServiceManager.Container.RegisterSingletone<DteEvents, IVsDteEvents>();
    }


    /// <summary>
    /// Only the CurrentUser hive is changed: the base root loses a trailing separator and gains the
    /// IDE major version, so a base root "Software\Product\" with major version 11 becomes
    /// "Software\Product 11\". After the first call the cached value is returned without looking at
    /// the base result again.
    /// </summary>
    public override string GetRegistryRoot(Microsoft.Win32.RegistryHive registryHive)
    {
      string registryRoot = base.GetRegistryRoot(registryHive);
      if (registryHive == Microsoft.Win32.RegistryHive.CurrentUser)
      {
        if (!string.IsNullOrEmpty(userRegistryRoot))
          return userRegistryRoot;

        if (registryRoot[registryRoot.Length - 1] == Path.DirectorySeparatorChar)
          registryRoot = registryRoot.Remove(registryRoot.Length - 1);

        registryRoot = userRegistryRoot = string.Format(CultureInfo.InvariantCulture, @"{0} {1}\", registryRoot, ((VsInitParameters)InitParameters).IdeVersion.Major);
      }

      return registryRoot;
    }


    /// <summary>
    /// Throws a MessageException when the assembly folder has no .config file; otherwise a fresh
    /// container is returned.
    /// </summary>
    protected override object CreateIocContainerService()
    {
      string[] configurationFiles = GetConfigurationList();
      if (configurationFiles == null || configurationFiles.Length == 0)
        throw new MessageException(String.Format(ErrorsRes.ConfigurationFileNotFoundError, string.Empty));

      return new IocContainerService();
    }

    // IUIShell
    public GUIMode GUIMode
    {
      get
      {
        return guiMode;
      }
    }


    /// <summary>
    /// Not supported in this host; both accessors throw.
    /// </summary>
    public bool IsProjectOpening
    {
      get { throw new NotImplementedException("This method should not be called under VS."); }
      set { throw new NotImplementedException("This method should not be called under VS."); }
    }


    /// <summary>
    /// Success is decided by the running document table rather than by the return value of
    /// OpenEditor, which may be null even when the IDE opened the file.
    /// </summary>
    public bool OpenFile(string filePath, Encoding encoding)
    {
      OpenEditor(filePath, null, Guid.Empty, encoding, null, null);
      IVsRunningDocumentTable rdt = (IVsRunningDocumentTable)serviceProvider.GetService(typeof(SVsRunningDocumentTable));
      IVsHierarchy hier;
      uint itemid;
      IntPtr docInit;
      uint cookie = 0;
      // Success means the file appears in the running document table. RDT_NoLock takes no lock, so
      // nothing needs unlocking; the document data it hands back is counted and released here.
      int hr = rdt.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, filePath, out hier, out itemid, out docInit, out cookie);
      if (docInit != IntPtr.Zero)
        Marshal.Release(docInit);
      return hr == VSConstants.S_OK;
    }


    /// <summary>
    /// An open solution is closed first, and a failed close returns false without opening anything.
    /// </summary>
    public bool OpenProject(string projectFilePath)
    {
      IVsSolution solution = serviceProvider.GetService(typeof(SVsSolution)) as IVsSolution;
      object result = null;
      // The property value is unboxed directly as a bool.
      solution.GetProperty((int)__VSPROPID.VSPROPID_IsSolutionOpen, out result);
      if ((bool)result)
        if (solution.CloseSolutionElement(1, null, 0) != VSConstants.S_OK)
          return false;

      IVsExternalFilesManager filesManager =
        (IVsExternalFilesManager)serviceProvider.GetService(typeof(SVsExternalFilesManager).GUID);
      IVsProject proj;
      filesManager.GetExternalFilesProject(out proj);

      // The same empty GUID is passed by reference for both GUID arguments, and the created
      // project pointer is not used; only the HRESULT decides the result.
      Guid guid = Guid.Empty;
      IntPtr ptr = IntPtr.Zero;
      return solution.CreateProject(ref guid, projectFilePath, null, null, 0x00000002, ref guid, out ptr) == VSConstants.S_OK;
    }


    public bool OpenProject(IProject project)
    {
      throw new NotImplementedException("This method should not be called under VS.");
    }


    /// <summary>
    /// Opens or activates a document through the IDE. An already open document reuses its frame;
    /// otherwise the editor factory and physical view are chosen, and the document is opened
    /// through its owning project or, with no owner, through a temporary item in the invisible
    /// project. The matching IDocument window is returned, or null when the document service does
    /// not know the moniker or no view can be mapped.
    /// </summary>
    public IDocumentWindow OpenEditor(string moniker, string view, System.Guid factoryId, Encoding encoding,
      IHierarchy hierarchy, INode node)
    {
      if (String.IsNullOrEmpty(moniker))
        throw new ArgumentException("Document moniker must be specified.", "moniker");

      int retCode;

      IVsUIShellOpenDocument shellOpenDocument = serviceProvider.GetService(typeof(SVsUIShellOpenDocument)) as IVsUIShellOpenDocument;

      Guid logicalView = VSConstants.LOGVIEWID_Primary;

      // A null or unknown view name keeps the primary logical view.
      switch (view)
      {
        case DocumentViewType.Text: logicalView = VSConstants.LOGVIEWID_TextView; break;
        case DocumentViewType.Code: logicalView = VSConstants.LOGVIEWID_Code; break;
        case DocumentViewType.Design: logicalView = VSConstants.LOGVIEWID_Designer; break;
      }

      IVsUIHierarchy uiHierOpen;
      uint[] itemidOpen = new uint[] { 0xffffffff };
      int documentOpen;
      IVsWindowFrame windowFrameOpen;

      // IDO_IgnoreLogicalView makes a document count as open in any view; documentOpen is non-zero
      // when it is, and windowFrameOpen then holds its frame.
      retCode = shellOpenDocument.IsDocumentOpen(
       null, 0xffffffff, moniker, ref logicalView,
         (uint)__VSIDOFLAGS.IDO_IgnoreLogicalView, out uiHierOpen,
         itemidOpen, out windowFrameOpen, out documentOpen);

      VsInvisibleProject invisibleProject = ((VsDocumentService)ServiceManager.Documents).GetInvisibleProject();
      // The invisible project makes sure a solution exists before project membership is queried
      // below.
      invisibleProject.EnsureSolutionExists(true);

      IVsUIHierarchy uiHier;
      uint itemid;
      int projDoc;
      VSOLE.IServiceProvider spp;
      // uiHier and itemid receive the project that already contains the document, if any; they are
      // the fallback target when no node is given.
      retCode = shellOpenDocument.IsDocumentInAProject(moniker, out uiHier, out itemid, out spp, out projDoc);

      IVsUIHierarchy targetHier = null;
      uint targetItemId = 0xffffffff;
      // An explicit node takes priority and fixes the target hierarchy and item.
      if (node != null)
        VsProjUtil.Node2HierItemId(node, out targetHier, out targetItemId, serviceProvider);

      IVsWindowFrame windowFrame = null;

      if (documentOpen == 0)
      {
        bool isFileDocument = ServiceManager.Documents.IsFileDocument(moniker);
        Guid openerDocumentFactoryId = Guid.Empty;
        string ignorePhysView = string.Empty;
        // Only file documents get a standard factory; for other monikers openerDocumentFactoryId
        // stays empty, so any non-empty factoryId is treated as a specific editor.
        if (isFileDocument)
        {
          IVsEditorFactory fac;
          retCode = shellOpenDocument.GetStandardEditorFactory(
            0,
            ref openerDocumentFactoryId, moniker, ref logicalView, out ignorePhysView, out fac);
        }

        Guid factory = factoryId;
        string physView = string.Empty;
        if (isFileDocument)
        {
          // An empty factoryId means the standard factory, so factory and openerDocumentFactoryId
          // are equal and the project or standard-editor paths below are taken.
          if (factory == Guid.Empty)
            factory = openerDocumentFactoryId;
          retCode = shellOpenDocument.MapLogicalView(ref factory, ref logicalView, out physView);

          // When a requested factory cannot map the view, the standard factory is tried once; if
          // both fail the method returns null without opening anything.
          if (retCode < 0 && factory != openerDocumentFactoryId)
          {
            factory = openerDocumentFactoryId;
            retCode = shellOpenDocument.MapLogicalView(ref factory, ref logicalView, out physView);
          }

          if (retCode < 0)
            return null;
        }


        if (targetHier == null)
        {
          targetHier = uiHier;
          targetItemId = itemid;
        }

        bool associateWithInvisibleProject = false;

        if (targetHier != null)
        {
          // A factory different from the standard one means a specific editor was requested, and
          // it is recorded on the project item before opening.
          if (factory != openerDocumentFactoryId)
          {
            // The target hierarchy must be a VsProject, or this cast throws. The chosen factory is
            // stored on the project item.
            VsProject proj = (VsProject)targetHier;
            proj.GetItem(targetItemId).EditorFactory = factory;
            retCode = shellOpenDocument.OpenDocumentViaProjectWithSpecific(moniker, 0, ref factory, physView, ref logicalView,
              out spp, out uiHier, out itemid, out windowFrame);
          }
          else
            retCode = shellOpenDocument.OpenDocumentViaProject(moniker, ref logicalView, out spp, out uiHier, out itemid,
              out windowFrame);
        }
        else
        {
          // Documents without an owning hierarchy are added as a temporary item of the invisible
          // project so the editor has a hierarchy to open under.
          associateWithInvisibleProject = true;
          targetHier = invisibleProject;
          
          targetItemId = invisibleProject.AddItem(moniker);

          if (factory != openerDocumentFactoryId)
            retCode = shellOpenDocument.OpenSpecificEditor(
              0, moniker, ref factory, physView, ref logicalView, "%3",
              (IVsUIHierarchy)invisibleProject, targetItemId, 
              IntPtr.Zero, (VSOLE.IServiceProvider)serviceProvider, out windowFrame);
          else
            retCode = shellOpenDocument.OpenStandardEditor(
              (uint)__VSOSEFLAGS.OSE_ChooseBestStdEditor, moniker, ref logicalView, "%3",
              targetHier, targetItemId,
              IntPtr.Zero, (VSOLE.IServiceProvider)serviceProvider, out windowFrame);

          // Once a frame exists, the document is handed over to the external files manager under
          // the same moniker.
          if (windowFrame != null)
          {
            IVsExternalFilesManager filesManager =
            (IVsExternalFilesManager)serviceProvider.GetService(typeof(SVsExternalFilesManager).GUID);
            retCode = filesManager.TransferDocument(moniker, moniker, windowFrame);
          }
        }

        // The temporary item is removed whether or not a frame was created.
        if (associateWithInvisibleProject)
          invisibleProject.RemoveItemById(targetItemId);
      }
      else
      {
        // An already open document owned by a different hierarchy than the requested target
        // triggers a warning, but its existing frame is still used.
        if (targetHier != null && uiHier != targetHier)
          ServiceManager.Messages.ShowWarning(null, ShellSR.DocumentOpenedByAnotherProject);

        windowFrame = windowFrameOpen;
      }

      if (windowFrame != null)
        windowFrame.Show();

      IDocument document = ServiceManager.Documents.FindDocument(moniker);
      if (document != null)
      {
        IDocumentWindow documentWindow = document.Window;

        // A named view is activated only when both the window and that view exist on the document.
        if (!String.IsNullOrEmpty(view))
        {
          IDocumentView documentView = document.Views[view];
          if (documentWindow != null && documentView != null)
            documentWindow.ActiveView = documentView;
        }

        return documentWindow;
      }
      else
        return null;
    }


    /// <summary>
    /// Without project support nothing is saved and false is returned.
    /// </summary>
    public bool SaveProject(IProject project, SaveOptions saveOptions)
    {
      if (((VsInitParameters)InitParameters).Features.ProjectSupport)
        return ((SolutionProjectService)ServiceManager.Projects).SaveProject(project, saveOptions);

      return false;
    }


    /// <summary>
    /// A null project passes a null hierarchy, so the whole solution element is closed; a project
    /// that maps to no hierarchy returns false.
    /// </summary>
    public bool CloseProject(IProject project, SaveOptions saveOptions)
    {
      IVsHierarchy projectHierarchy = null;

      if (project != null)
      {
        projectHierarchy = VsProjUtil.Proj2Hier(project, serviceProvider);
        if (projectHierarchy == null)
          return false;
      }

      IVsSolution solution = serviceProvider.GetService(typeof(SVsSolution)) as IVsSolution;
      // Only the low eight bits are kept, so any extra flag bits above them do not affect the
      // switch; values outside the three listed options throw.
      saveOptions &= (SaveOptions)0xFF;

      __VSSLNSAVEOPTIONS options;

      switch (saveOptions)
      {
        case SaveOptions.PromptSave: options = (__VSSLNSAVEOPTIONS)30; break;
        case SaveOptions.Discard: options = (__VSSLNSAVEOPTIONS)1; break;
        case SaveOptions.SilentSave: options = (__VSSLNSAVEOPTIONS)32; break;
        default: throw new ArgumentException("Invalid save option.", "saveOptions");
      }

      return solution.CloseSolutionElement((uint)options, projectHierarchy, 0) == VSConstants.S_OK;
    }

#pragma warning disable 618
    /// <summary>
    /// Runs the AddNewItem command on the hierarchy of the project's first child node; the result
    /// is always false, and a null project does nothing.
    /// </summary>
    public bool ShowNewItemDialog(string[] groups, IProject project, INode folder)
    {
      if (project != null)
      {
        Guid guidVSStd97 = typeof(VSConstants.VSStd97CmdID).GUID;
        IVsUIHierarchy hier;
        uint itemId;
        VsProjUtil.Node2HierItemId(((IHierarchy)project).GetChild(null, 0), out hier, out itemId, serviceProvider);

        if (hier != null)
          ((VSOLE.IOleCommandTarget)hier).Exec(ref guidVSStd97, (uint)VSConstants.VSStd97CmdID.AddNewItem, 0, IntPtr.Zero, IntPtr.Zero);
      }

      return false;
    }


    public string[] SelectDocumentFilesViaOpenDialog(string initialDirectory, out Encoding encoding, string defaultFileFilter)
    {
      // The encoding is always reported as Encoding.Default; the dialog does not choose it.
      encoding = Encoding.Default;
      IVsUIShell shell = serviceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell;
      int capacity = 4096;
      // The buffer holds 4096 UTF-16 characters, two bytes each; writing a zero first makes it
      // start as an empty string.
      IntPtr buffer = Marshal.AllocCoTaskMem(capacity * 2);
      Marshal.WriteInt32(buffer, 0);

      VSOPENFILENAMEW openStruct = new VSOPENFILENAMEW();
      openStruct.lStructSize = (uint)Marshal.SizeOf(openStruct);
      openStruct.hwndOwner = ServiceManager.Windows.DialogOwner.Handle;
      openStruct.dwFlags = 0x200;
      openStruct.pwzDlgTitle = ShellSR.OpenFileDialogCaption;
      openStruct.nMaxFileName = (uint)capacity;
      openStruct.pwzFileName = buffer;
      openStruct.pwzInitialDir = initialDirectory;
      openStruct.nFileExtension = 0;
      openStruct.nFileOffset = 0;
      openStruct.dwHelpTopic = 0x00;

      string fileFilters = ServiceManager.Documents.GetOpenDialogFilter(FilterUsages.All);
      // Filter entries are separated by '|'; replacing them with NUL and adding one more NUL gives
      // the double-NUL-terminated list the dialog expects.
      openStruct.pwzFilter = fileFilters.Replace('|', '\0').ToString() + '\0';
      uint filterIndex = 0;
      // Only the pattern part after the first '|' of defaultFileFilter is matched against the
      // filter list.
      if (!string.IsNullOrEmpty(defaultFileFilter))
      {
        string[] filterParts = defaultFileFilter.Split('|');

        if (filterParts.Length > 1)
        {
          string[] filters = fileFilters.Split('|');
          // Filter entries alternate description and pattern, so patterns sit at odd indexes.
          // Pattern index i maps to one-based pair i / 2 + 1; for example i = 3 gives 2. Patterns are compared
          // case-insensitively. With no match the index stays 0.
          for (uint i = 1; i < filters.Length; i += 2)
          {
            if (string.Compare(filters[i], filterParts[1], true, CultureInfo.InvariantCulture) == 0)
            {
              filterIndex = (uint)(i / 2) + 1;
              break;
            }
          }
        }
      }

      openStruct.nFilterIndex = filterIndex;

      // On a failed or cancelled dialog hResult is negative and an empty array is returned.
      int hResult = shell.GetOpenFileNameViaDlg(new VSOPENFILENAMEW[] { openStruct });
      var resultFileList = new List<string>();
      if (hResult >= 0)
      {
        long current = 0;
        string directory = string.Empty;
        // The buffer is read as consecutive NUL-terminated strings until an empty one; an existing
        // directory becomes the prefix for the names that follow. For "D", "a.sql", "b.sql" with D
        // a folder the result is D\a.sql and D\b.sql, and a single full path is kept as it is
        // since the prefix is empty.
        while (true)
        {
          string fileName = Marshal.PtrToStringUni(new IntPtr(buffer.ToInt64() + current));
          if (string.IsNullOrEmpty(fileName))
            break;

          if (!File.Exists(fileName) && Directory.Exists(fileName))
            directory = fileName;
          else
            resultFileList.Add(Path.Combine(directory, fileName));

          // The offset is in bytes, so each string advances by its length plus the terminator,
          // times two.
          current += (fileName.Length + 1) * 2;
        }
      }

      Marshal.FreeCoTaskMem(buffer);

      string[] result = new string[resultFileList.Count];
      resultFileList.CopyTo(result);

      return result;
    }


    public void OpenFilesViaOpenDialog(string initialDirectory, out Encoding encoding, string defaultFileFilter)
    {
      // UI context updates are suspended while the files open and resumed in the finally block;
      // the first file that fails to open stops the loop and the rest are skipped.
      string[] fileNames = SelectDocumentFilesViaOpenDialog(initialDirectory, out encoding, defaultFileFilter);

      if (fileNames != null)
      {
        IUIContextsService contextsService = ServiceManager.UIContexts;

        contextsService.SetUIContextChangesSuspense(true);
        try
        {
          foreach (string fileName in fileNames)
          {
            if (!OpenFile(fileName, encoding))
              return;
          }
        }
        finally
        {
          contextsService.SetUIContextChangesSuspense(false);
        }
      }
    }

    public override void SetupUI()
    {
      ICommandService commandService = ServiceManager.Commands;
      ICommandBarService commandBarService = ServiceManager.CommandBars;
      IUIContextsService uiContextsService = ServiceManager.UIContexts;

      // The text editor and project command groups are registered before base.SetupUI, which runs
      // after them.
      commandService.RegisterCommandGroup(CommandGroups.TextEditor, typeof(ShellBase).GUID);
      commandService.RegisterCommandGroup(CommandGroups.Project, typeof(ShellBase).GUID);

      base.SetupUI();

      uiContextsService.RegisterUIContext(StudioConstants.VsCoreEditorName, VSConstants.GUID_TextEditorFactory);
      uiContextsService.RegisterUIContext(StudioConstants.VsDocumentName, new Guid("44CCAC47-4BB9-4cac-9C0F-4AE71348EE8E"));

      VsStandardCommands.SetupUI();
      TextEditorUI.SetupUI();

      // Project commands and project UI are added only when the host features enable project
      // support.
      if (((VsInitParameters)InitParameters).Features.ProjectSupport)
      {
        commandService.AddCommand(CommandNames.ProjectUnload, CommandGroups.Project, null, ProjectsSR.CmdProjectUnloadText, ProjectsSR.CmdProjectUnloadToolTip, (int)IconID.Nothing, CommandBehaviour.Default);
        commandService.AddCommand(CommandNames.ProjectReload, CommandGroups.Project, null, ProjectsSR.CmdProjectReloadText, ProjectsSR.CmdProjectReloadToolTip, (int)IconID.Nothing, CommandBehaviour.Default);
        commandService.AddCommand(CommandNames.ProjectSetAsStartup, CommandGroups.Project, null, ProjectsSR.CmdProjectSetAsStartupText, ProjectsSR.CmdProjectSetAsStartupToolTip, (int)IconID.Nothing, CommandBehaviour.Default);
        ProjectUI.SetupUI();
      }
    }


    /// <summary>
    /// "Shell" and "Text" get host-specific option groups; any other id falls back to the base
    /// class.
    /// </summary>
    public override IOptionGroup CreateOptionGroup(string id)
    {
      switch (id)
      {
        case "Shell":
          return new VsShellOptionGroup();
        case "Text":
          return new TextOptionGroup();
      }

      return base.CreateOptionGroup(id);
    }


    protected override void RegisterCommandHandlers()
    {
      // IDE command registration comes first, then the base handlers, then the standard and, with
      // project support, project handlers bound to this shell.
      VsCommandRegistrar.RegisterCommands();

      base.RegisterCommandHandlers();

      IShellFeatures features = ((VsInitParameters)InitParameters).Features;


      VsStandardCommands.RegisterCommandHandlers(this, features.ProjectSupport);

      if (features.ProjectSupport)
        ProjectUI.RegisterCommandHandlers(this);
    }


    protected override void RegisterCoreServices()
    {
      // The error report service is added before the base core services are registered.
      ServiceManager.AddService(
        typeof(IErrorReportService).GUID, new UnhandledExceptionHelper());

      base.RegisterCoreServices();
    }

    protected override int GetApplicationCode(bool useProductVersion = true)
    {
      // Multiplication binds tighter than XOR, so the code is common ^ (product * version) ^
      // buildType ^ 0x13C7DF02; a null version hashes as the empty string.
      int commonCode = this.IdeType.ToString().GetHashCode();

      int hashCode = ProductInfo.GetString(ProductInfoString.Product).GetHashCode();
      int ver = (ProductInfo.GetString(ProductInfoString.Version) ?? String.Empty).GetHashCode();

      int buildType = ProductInfo.BuildType.ToString().GetHashCode();
      return commonCode ^ hashCode * ver ^ buildType ^ 0x13C7DF02;
    }


    /// <summary>
    /// Returning false stops EnumWindows; the first window of this process and thread whose style
    /// value has bit 0x80000 set and bit 0x80 clear is stored in wndArg.
    /// </summary>
    private bool EnumWindowsProc(IntPtr hWnd, ref object wndArg)
    {
      int threadId, processId = 0;
      threadId = (int)UnsafeNativeMethods.GetWindowThreadProcessId(hWnd, ref processId);
      if (processId == iProcessId && threadId == iThreadId)
      {
        int windowStyle = (int)UnsafeNativeMethods.GetWindowLong(hWnd, -16);

        if ((windowStyle & 0x80000) != 0 && (windowStyle & 0x80) == 0)
        {
          wndArg = new Win32Window(hWnd);
          return false;
        }
      }

      return true;
    }

    protected override object CreateModuleManager()
    {
      return new VsModuleManager(serviceProvider);
    }


    /// <summary>
    /// Each service GUID is paired with its creator; the project service and the ObjectView tool
    /// window are paired only with project support.
    /// </summary>
    protected override void RegisterObjectsWithGuid()
    {
      base.RegisterObjectsWithGuid();

      RegisterObjectWithGuid(typeof(IVisualStyleService).GUID, CreateVisualStyleService);

      RegisterObjectWithGuid(typeof(ICommandService).GUID, CreateCommandService);
      RegisterObjectWithGuid(typeof(ICommandBarService).GUID, CreateCommandBarService);

      RegisterObjectWithGuid(typeof(IUIContextsService).GUID, CreateUIContextsService);

      RegisterObjectWithGuid(typeof(IWindowService).GUID, CreateWindowService);

      RegisterObjectWithGuid(typeof(IPropertyBrowserService).GUID, CreatePropertyBrowserService);

      RegisterObjectWithGuid(typeof(IStatusBarService).GUID, CreateStatusBarService);

      RegisterObjectWithGuid(typeof(ITextEditorService).GUID, CreateTextEditorService);

      RegisterObjectWithGuid(typeof(IDocumentService).GUID, CreateDocumentService);

      RegisterObjectWithGuid(typeof(IOutputService).GUID, CreateOutputService);

      RegisterObjectWithGuid(typeof(IErrorListService).GUID, CreateErrorListService);

      RegisterObjectWithGuid(typeof(IFileChangeService).GUID, CreateFileChangeService);

      RegisterObjectWithGuid(typeof(Devart.Shell.Debugger.IDebuggerService).GUID, CreateDbg8DebuggerService);

      RegisterObjectWithGuid(typeof(IProjectUpdateManager).GUID, CreateUpdateProjectManager);

      RegisterObjectWithGuid(typeof(IHelpService).GUID, CreateHelpService);

      RegisterObjectWithGuid(typeof(IOptionService).GUID, CreateOptionService);

      RegisterObjectWithGuid(typeof(ICategoryService).GUID, CreateCategoryService);

      if (((VsInitParameters)InitParameters).Features.ProjectSupport)
      {
        RegisterObjectWithGuid(typeof(IProjectService).GUID, CreateProjectService);
        RegisterObjectWithGuid(ToolWindows.ObjectView, CreateObjectViewControl);
      }

      // These four IDE-specific service GUIDs resolve through GetService to the general services
      // registered above.
      ServiceManager.RegisterService(typeof(IVsCommandService).GUID, GetService);
      ServiceManager.RegisterService(typeof(IVsWindowService).GUID, GetService);
      ServiceManager.RegisterService(typeof(IVsDocumentService).GUID, GetService);
      ServiceManager.RegisterService(typeof(IVsOutputService).GUID, GetService);
    }

    private object CreateVisualStyleService()
    {
      return new VisualStyles.VisualStyleService(((VsInitParameters)InitParameters).ServiceProvider, InitParameters);
    }

    protected override object CreateImageRepositoryService()
    {
      // The repository receives true for IDE major version 11 or later.
      return new Vs2012ImageRepository((InitParameters.IdeVersion.Major >= 11));
    }

    protected override object CreateUIContextsService()
    {
      return new UIContextServiceManager(this.serviceProvider);
    }

    /// <summary>
    /// Writes the category as XML inside a Settings root element into a UTF-16 memory stream and
    /// passes the bytes to the IDE writer, returning its HRESULT; any exception is logged and
    /// turned into E_FAIL.
    /// </summary>
    public int ExportSettings(string categoryID, IVsSettingsWriter writer)
    {

      int err = VSConstants.S_OK;
      XmlTextWriter xmlWriter = null;
      try
      {
        MemoryStream stream = new MemoryStream(512);
        xmlWriter = new XmlTextWriter(stream, Encoding.Unicode);
        xmlWriter.WriteStartElement("Settings");

        CategorySettingsStore.ExportCategory(categoryID, xmlWriter);

        xmlWriter.WriteEndElement();
        // Flush pushes the writer's buffered output into the stream before its bytes are copied.
        xmlWriter.Flush();

        byte[] bytes = stream.ToArray();

        err = writer.WriteSettingBytes(categoryID, bytes, bytes.Length);
      }
      catch (Exception ex)
      {
        Tracer.WriteException(ex);
        err = VSConstants.E_FAIL;
      }
      finally
      {
        if (xmlWriter != null)
          xmlWriter.Close();
      }

      return err;
    }

    /// <summary>
    /// Reads up to 1 MB of category bytes and imports them; restartRequired is always 0, and no
    /// data or any exception gives E_FAIL.
    /// </summary>
    public int ImportSettings(string categoryID, IVsSettingsReader reader, uint flags, ref int restartRequired)
    {
      restartRequired = 0;

      int err = VSConstants.S_OK;
      XmlTextReader xmlReader = null;
      try
      {
        int actualBytes = 0;
        byte[] bytes = new byte[1024 * 1024];
        reader.ReadSettingBytes(categoryID, ref bytes[0], out actualBytes, bytes.Length);

        if (actualBytes > 0)
        {
          xmlReader = new XmlTextReader(new MemoryStream(bytes));
          // DTD processing is prohibited and no resolver is set, so the settings XML cannot pull
          // in external entities.
          xmlReader.DtdProcessing = DtdProcessing.Prohibit;
          xmlReader.XmlResolver = null;
          // MoveToContent stops on the root element and Read moves past it, so the category store
          // starts reading inside the Settings element.
          xmlReader.MoveToContent();
          xmlReader.Read();
          CategorySettingsStore.ImportCategory(categoryID, xmlReader);
        }
        else
          err = VSConstants.E_FAIL;
      }
      catch (Exception ex)
      {
        Tracer.WriteException(ex);
        err = VSConstants.E_FAIL;
      }
      finally
      {
        if (xmlReader != null)
          xmlReader.Close();
      }

      return err;
    }



    /// <summary>
    /// Registers only once; the component asks for idle time and periodic idle time every 1000
    /// milliseconds, and the cookie lands in hOleCompMgr.
    /// </summary>
    void RegisterAsOleComponent()
    {
      VSOLE.IOleComponentManager oleCompMgr = serviceProvider.GetService(typeof(VSOLE.SOleComponentManager)) as VSOLE.IOleComponentManager;
      if (hOleCompMgr == 0 && oleCompMgr != null)
      {
        VSOLE.OLECRINFO[] crinfo = new VSOLE.OLECRINFO[1];
        crinfo[0].cbSize = (uint)Marshal.SizeOf(typeof(VSOLE.OLECRINFO));
        crinfo[0].grfcrf = (uint)VSOLE._OLECRF.olecrfNeedIdleTime | (uint)VSOLE._OLECRF.olecrfNeedPeriodicIdleTime;
        crinfo[0].grfcadvf = (uint)VSOLE._OLECADVF.olecadvfModal | (uint)VSOLE._OLECADVF.olecadvfRedrawOff | (uint)VSOLE._OLECADVF.olecadvfWarningsOff;
        crinfo[0].uIdleTimeInterval = 1000;
        oleCompMgr.FRegisterComponent(this, crinfo, out hOleCompMgr);
      }
    }

    /// <summary>
    /// Always lets the component manager continue its message loop.
    /// </summary>
    public int FContinueMessageLoop(uint uReason, IntPtr pvLoopData, VSOLE.MSG[] pMsgPeeked)
    {
      return 1;
    }

    /// <summary>
    /// While IsStart is true each idle call looks up the error report service; the first time it is
    /// found as an UnhandledExceptionBaseHelper it is initialized once and later calls skip the
    /// lookup. Returning 0 requests no further idle time.
    /// </summary>
    public int FDoIdle(uint grfidlef)
    {
      if (IsStart)
      {
        UnhandledExceptionBaseHelper errorReportService = ServiceManager.GetService<IErrorReportService>() as UnhandledExceptionBaseHelper;
        IsStart = errorReportService == null;
        if (!IsStart)
          errorReportService.Initialize(false);
      }
      return 0;
    }

    /// <summary>
    /// Returning 0 leaves every message to normal processing.
    /// </summary>
    public int FPreTranslateMessage(VSOLE.MSG[] pMsg)
    {
      return 0;
    }

    /// <summary>
    /// Always agrees to termination without prompting.
    /// </summary>
    public int FQueryTerminate(int fPromptUser)
    {
      return 1;
    }

    public int FReserved1(uint dwReserved, uint message, IntPtr wParam, IntPtr lParam)
    {
      return 1;
    }

    /// <summary>
    /// No window is exposed to the component manager.
    /// </summary>
    public IntPtr HwndGetWindow(uint dwWhich, uint dwReserved)
    {
      return IntPtr.Zero;
    }

    /// <summary>
    /// The remaining activation, state and termination notifications are accepted and ignored.
    /// </summary>
    public void OnActivationChange(VSOLE.IOleComponent pic, int fSameComponent, VSOLE.OLECRINFO[] pcrinfo, int fHostIsActivating, VSOLE.OLECHOSTINFO[] pchostinfo, uint dwReserved)
    {
    }

    public void OnAppActivate(int fActive, uint dwOtherThreadID)
    {
    }

    public void OnEnterState(uint uStateID, int fEnter)
    {
    }

    public void OnLoseActivation()
    {
    }

    public void Terminate()
    {
    }

    /// <summary>
    /// Maps the four IDE-specific service GUIDs to their general counterparts; any other GUID gives
    /// null.
    /// </summary>
    object GetService(Guid serviceGuid)
    {
      if (serviceGuid == typeof(IVsCommandService).GUID)
        return ServiceManager.GetService<ICommandService>();

      if (serviceGuid == typeof(IVsWindowService).GUID)
        return ServiceManager.GetService<IWindowService>();

      if (serviceGuid == typeof(IVsDocumentService).GUID)
        return ServiceManager.GetService<IDocumentService>();

      if (serviceGuid == typeof(IVsOutputService).GUID)
        return ServiceManager.GetService<IOutputService>();

      return null;
    }

    #region Register object creators
    private object CreateCommandService()
    {
      return new VsCommandService();
    }
    private object CreateCommandBarService()
    {
      return new BroadcastingCommandBarManager(serviceProvider);
    }
    private object CreateWindowService()
    {
      return new VsWindowManager(serviceProvider);
    }
    private object CreatePropertyBrowserService()
    {
      return new PropertyBrowserService(serviceProvider);
    }
    private object CreateStatusBarService()
    {
      return new StatusBarService(serviceProvider);
    }
    private object CreateTextEditorService()
    {
      return new TextEditorFactory();
    }
    private object CreateDocumentService()
    {
      return new VsDocumentService(serviceProvider);
    }
    private object CreateOutputService()
    {
      return new VsOutputService(serviceProvider);
    }
    private object CreateErrorListService()
    {
      return new ErrorListService(serviceProvider);
    }
    private object CreateFileChangeService()
    {
      return new FileChangeWatcher(serviceProvider);
    }
    private object CreateDbg8DebuggerService()
    {
      return new DebuggerServiceWrapper(serviceProvider);
    }
    private object CreateProjectService()
    {
      return new SolutionProjectService();
    }
    /// <summary>
    /// Returns the existing project service, so one object serves both as project service and
    /// update manager.
    /// </summary>
    private object CreateUpdateProjectManager()
    {
      return ServiceManager.Projects;
    }
    private object CreateHelpService()
    {
      return new VsHelpService(serviceProvider);
    }
    private object CreateOptionService()
    {
      return new OptionsPageNavigator();
    }
    private object CreateCategoryService()
    {
      return new CategoryService();
    }
    private object CreateObjectViewControl()
    {
      return new ObjectViewControl();
    }
    #endregion
  }
}
