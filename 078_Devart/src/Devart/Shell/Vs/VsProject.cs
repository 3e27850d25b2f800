using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace Devart.Shell.Vs
{
  /// <summary>
  /// Abstract base for a shell project: keeps a moniker-to-node index for lookups, caches the
  /// selection until the shell reports a change, and turns the shell's add/open/persist calls into
  /// the virtual hooks below. Dispose must be called to drop the selection-event subscription made
  /// in the constructor.
  /// </summary>
  public abstract class VsProject: VsHierarchy2, IVsProject2,
    IVsSelectionEvents, IVsGetCfgProvider, IDisposable
  {
    #region Members

    /// <summary>
    /// Id of a project in RunningDocumentTable
    /// </summary>
    private uint projectCookie;
    /// <summary>
    /// storing files with their Monikers
    /// </summary>
    protected Hashtable itemsWithMoniker;
    /// <summary>
    /// Reference to the factory which was used to create this project.
    /// </summary>
    protected VsProjectFactory projectFactory;
    /// <summary>
    /// Determine whether to requery on selection list each time it's requested
    /// </summary>
    private bool isRequerySelection = true;
    /// <summary>
    /// cached selection list
    /// </summary>
    private ArrayList curSelection;
    /// <summary>
    /// Project configurations provider
    /// </summary>
    private VsProjCfgProvider cfgCore;
    /// <summary>
    /// Project GUID
    /// </summary>
    protected Guid projectGuid = Guid.Empty;

    private bool enableHierEvents = false;
    private int silentActions;

    #endregion
    #region Constructors

    /// <summary>
    /// Project constructor
    /// </summary>
    /// <param name="sp">The Service provider of the project</param>
    /// <param name="factory">The VSShellInterfaces.VSProjectFactory object that create this project</param>
    /// <param name="fileName">The file name associated with this project</param>
    /// <param name="fLoad">Set to true if loading an existint project, else set to false</param>
    public VsProject(System.IServiceProvider sp, VsProjectFactory factory,
        string fileName, bool fLoad)
    {
      systemServiceProvider = sp;
      serviceProvider = sp as IOleServiceProvider;
      projectFactory = factory;        // not AddRef for the factory
      documentName = fileName;
      itemsWithMoniker = new Hashtable();
      (systemServiceProvider.GetService(typeof(SVsShellMonitorSelection)) as IVsMonitorSelection)
        .AdviseSelectionEvents(this, out projectCookie);
      // Events stay off during construction; the moniker index is still filled because OnNotify
      // updates it whether or not events are enabled.
      EnableHierEvents = false;
      // Initialize runs before the configuration provider is created and before Load/Save, so
      // overrides must not rely on cfgCore yet. It receives !fLoad, so true means a new project.
      Initialize(fileName, !fLoad);
      cfgCore = CreateCfgProvider();
      if (fLoad)
      {
        if (!Load(fileName, false))
        {
          (systemServiceProvider.GetService(typeof(SVsShellMonitorSelection)) as IVsMonitorSelection)
            .UnadviseSelectionEvents(projectCookie);
          projectCookie = 0;
          throw new Exception("Failed to load project!");
        }
      }
      else
      {
        // A new project is written out at once, so the file exists on disk before the shell first
        // asks for it.
        Save(fileName, false);
      }
      // Building or loading the hierarchy raises item notifications, and OnNotify marks the
      // project dirty for each one; this clears that, so a freshly opened project is not reported
      // as modified.
      Dirty = false;
      // Hierarchy events are forwarded to the base only from here on, so items added while loading
      // raise no shell events.
      EnableHierEvents = true;
    }

    #endregion
    #region Properties

    /// <summary>
    /// Determine whether any hierarchy events is enabled
    ///   Can be overridden to prevent the project from processing hierarchy events 
    /// and to prevent its hierarchy (items) from requesting the specific ones 
    /// in some cases.
    /// </summary>
    public virtual bool EnableHierEvents
    {
      get { return enableHierEvents; }
      set { enableHierEvents = value; }
    }

    /// <summary>
    /// Determine whether any interactive dialogs should be displayed.
    /// When SilentActions returns true, no dialogs should be displayed.
    /// </summary>
    public virtual bool SilentActions
    {
      get { return silentActions != 0; }
      // A counter, not a flag: nested callers each set true and later false, and dialogs are
      // suppressed until every one has cleared it. Unbalanced false calls make the count negative,
      // which also reads as silent.
      set
      {
        if (value)
          silentActions++;
        else
          silentActions--;
      }
    }

    /// <summary>
    /// Get format list of the registered document types which the document factory produce
    /// In the format: n1;EXT1;n2;EXT2; where N is a type of a file, EXT is its extension
    /// </summary>
    public virtual string FormatList
    {
      // Pairs of name and extension separated by ';'. Empty by default, in which case GetCurFile
      // always reports format 0.
      get { return string.Empty; }
    }

    #endregion
    #region Project System Methods

    /// <summary>
    /// Create a new instance of the VSShellInterfaces.VSItem class
    /// </summary>
    /// <param name="fileName">File the item created from</param>
    /// <param name="fCreateNew">Should new item be created</param>
    /// <returns>The new instance</returns>
    public virtual VsHierarchyNode CreateItem(string fileName, bool fCreateNew)
    {
      return null;
    }

    /// <summary>
    /// Determines the default parent node to take unconditionally
    /// </summary>
    /// <param name="item">An item to add to hierarchy</param>
    /// <returns>New parent or null if not defined</returns>
    public virtual VsHierarchyNode GetDefaultNode(VsHierarchyNode item)
    {
      return null;
    }

    /// <summary>
    /// Determines whether the node can persist the item.
    /// </summary>
    /// <param name="node">The node</param>
    /// <param name="item">An item to add to hierarchy</param>
    /// <returns>Whether the item can be persised by the node</returns>
    public virtual bool CanNodePersistItem(VsHierarchyNode node, VsHierarchyNode item)
    {
      return false;
    }

    /// <summary>
    /// Can the file be added to project
    /// </summary>
    /// <param name="moniker">File to verify</param>
    /// <returns>Whether the file can be added to project</returns>
    public virtual bool CanFileBeAdded(string moniker)
    {
      return true;
    }

    /// <summary>
    /// Can the file be a member of the project
    /// </summary>
    /// <param name="moniker">File to verify</param>
    /// <returns>Whether the file can be a member of project</returns>
    public virtual bool CanFileBeAMember(string moniker)
    {
      return true;
    }

    /// <summary>
    /// Create new project configuration provider
    /// May be overriden to provide configured built of project.
    /// </summary>
    /// <returns>New configuration provider</returns>
    public virtual VsProjCfgProvider CreateCfgProvider()
    {
      return new VsProjCfgProvider(this);
    }

    /// <summary>
    /// Initialize a VSProject object which represents a new or existing 
    /// VSProject content.
    /// </summary>
    /// <param name="filename">If fNew is true, this is the project template filename. 
    /// Otherwise, it is the project file to load from.</param>
    /// <param name="fNew">If true, the new project should be initialized for a wizard. 
    /// Otherwise, the project should be initialized from the project file.</param>
    public virtual void Initialize(string filename, bool fNew)
    {
    }

    /// <summary>
    /// Save the project to a given project file
    /// </summary>
    /// <param name="filename">File to save to</param>
    /// <param name="fSaveCopy">Whether the file should be used as current or its copy should be saved</param>
    /// <returns>Under all cases true</returns>
    public virtual bool Save(string filename, bool fSaveCopy)
    {
      return true;
    }

    /// <summary>
    /// Load project from a given project file
    /// </summary>
    /// <param name="filename">File to load project from</param>
    /// <param name="fReadOnly">Open project as read_only</param>
    /// <returns>Whether the project was successfully loaded</returns>
    public virtual bool Load(string filename, bool fReadOnly)
    {
      return true;
    }

    /// <summary>
    /// Open editor of a item
    /// </summary>
    /// <param name="item">Item to open editor for</param>
    /// <param name="logicalView">The required view type</param>
    /// <returns>Whether the operation has succeed</returns>
    public virtual bool OpenItemEditor(VsHierarchyNode item, Guid logicalView)
    {
      if (item == null)
        return false;
      return item.OpenEditor(logicalView);
    }

    #endregion
    #region IVsProject

    public int AddItem(uint itemidLoc, VSADDITEMOPERATION dwAddItemOperation,
      string pszItemName, uint cFilesToOpen, string[] rgpszFilesToOpen,
      IntPtr hwndDlgOwner, VSADDRESULT[] pResult)
    {
      Guid rguidEditorType = Guid.Empty;
      Guid rguidLogicalView = VSConstants.LOGVIEWID_Primary;
      return AddItemWithSpecific(itemidLoc, dwAddItemOperation, pszItemName,
          cFilesToOpen, rgpszFilesToOpen, hwndDlgOwner, 1u,
          ref rguidEditorType, string.Empty, ref rguidLogicalView, pResult);
    }

    public virtual int AddItemWithSpecific(uint itemidLoc, VSADDITEMOPERATION dwAddItemOperation,
      string pszItemName, uint cFilesToOpen, string[] rgpszFilesToOpen,
      IntPtr hwndDlgOwner, uint grfEditorFlags, ref Guid rguidEditorType,
      string pszPhysicalView, ref Guid rguidLogicalView, VSADDRESULT[] pResult)
    {

      // CLONEFILE makes a copy of each file; OPENFILE adds the file where it is. Any other
      // operation, such as a wizard or linking, is refused with E_NOTIMPL.
      bool copy = false;
      if (dwAddItemOperation == VSADDITEMOPERATION.VSADDITEMOP_CLONEFILE)
        copy = true;
      else if (dwAddItemOperation != VSADDITEMOPERATION.VSADDITEMOP_OPENFILE)
        return -2147467263; // E_NOTIMPL

      ArrayList selList = GetSelectedItems();
      // Exactly one selected node is required as the target parent; with none or several selected
      // the add is rejected before any file is touched.
      if (selList.Count != 1)
        return -2147418113; // E_UNEXPECTED

      uint added = 0;
      for (uint i = 0; i < cFilesToOpen; ++i)
      {
        if (CanFileBeAdded(rgpszFilesToOpen[i]))
        {
          VsHierarchyNode item = CreateItem(rgpszFilesToOpen[i], copy);
          if (item != null)
          {
            VsHierarchyNode parent = selList[0] as VsHierarchyNode;

            // Can the parent node persist the item?
            if (!CanNodePersistItem(parent, item))
            {
              // When the selected node cannot hold the item, the project's default parent is used
              // instead; if there is none, that file is skipped and the loop goes on.
              parent = GetDefaultNode(item);
              if (parent == null)
                continue;
            }
            if (parent.AddItem(item) == 0)
              added++;
          }
        }
      }
      // Partial success counts as success: the call fails only when not one of the files was
      // added, and then pResult reports Failure. pResult must have at least one element.
      if (added == 0)
      {
        pResult[0] = VSADDRESULT.ADDRESULT_Failure;
        return -2147467259;  // E_FAIL
      }
      pResult[0] = VSADDRESULT.ADDRESULT_Success;

      return 0;  // S_OK
    }

    public virtual int GenerateUniqueItemName(uint itemidLoc, string
        pszExt, string pszSuggestedRoot, out string pbstrItemName)
    {
      pbstrItemName = string.Empty;
      return -2147467263; // E_NOTIMPL
    }

    /// <summary>
    /// No per-item service provider is offered; returning S_OK with null lets the shell fall back
    /// to its own.
    /// </summary>
    public int GetItemContext(uint itemid, out IOleServiceProvider ppSP)
    {
      ppSP = null;
      return 0; // S_OK
    }

    public virtual int GetMkDocument(uint itemid, out string pbstrMkDocument)
    {
      pbstrMkDocument = string.Empty;
      VsHierarchyNode item = GetItem(itemid);
      if (item == null)
        return -2147024809; // E_INVALIDARG

      pbstrMkDocument = item.Moniker;
      return 0;  // S_OK
    }

    public virtual int IsDocumentInProject(string pszMkDocument, out int pfFound,
        VSDOCUMENTPRIORITY[] pdwPriority, out uint pitemid)
    {
      pfFound = 0;
      // uint.MaxValue is VSITEMID_NIL, meaning not found. pdwPriority must hold at least one
      // element, because every branch writes to it.
      pitemid = uint.MaxValue;
      VsHierarchyNode item = GetItem(pszMkDocument);
      if (item != null)
      {
        pfFound = 1;
        pitemid = item.ItemId;
        // A file that is already in the hierarchy but fails CanFileBeAMember is still reported as
        // found, with non-member priority.
        if (CanFileBeAMember(pszMkDocument))
          pdwPriority[0] = VSDOCUMENTPRIORITY.DP_Standard;
        else
          pdwPriority[0] = VSDOCUMENTPRIORITY.DP_NonMember;
      }
      else if (CanFileBeAdded(pszMkDocument))
      {
        if (CanFileBeAMember(pszMkDocument))
          pdwPriority[0] = VSDOCUMENTPRIORITY.DP_CanAddAsNonMember;
        else
          pdwPriority[0] = VSDOCUMENTPRIORITY.DP_CanAddAsExternal;
      }
      else
        pdwPriority[0] = VSDOCUMENTPRIORITY.DP_Unsupported;

      return 0;  // S_OK
    }

    public virtual int RemoveItem(uint dwReserved, uint itemid, out int pfResult)
    {
      pfResult = 0;
      return -2147467263; // E_NOTIMPL
    }

    public virtual int ReopenItem(uint itemid, ref Guid rguidEditorType,
      string pszPhysicalView, ref Guid rguidLogicalView, IntPtr punkDocDataExisting,
      out IVsWindowFrame ppWindowFrame)
    {
      ppWindowFrame = null;
      VsHierarchyNode item = GetItem(itemid);
      if (item != null && OpenItemEditor(item, rguidLogicalView))
      {
        ppWindowFrame = item.WindowFrame;
        return 0;
      }
      return -2147467259;  // E_FAIL
    }

    public virtual int OpenItem(uint itemid, ref Guid rguidLogicalView,
      IntPtr punkDocDataExisting, out IVsWindowFrame ppWindowFrame)
    {
      Guid rguidEditorType = Guid.Empty;
      return OpenItemWithSpecific(itemid, 1, ref rguidEditorType,
        string.Empty, ref rguidLogicalView, punkDocDataExisting, out ppWindowFrame);
    }

    public virtual int OpenItemWithSpecific(uint itemid, uint grfEditorFlags,
      ref Guid rguidEditorType, string pszPhysicalView, ref Guid rguidLogicalView,
      IntPtr punkDocDataExisting, out IVsWindowFrame ppWindowFrame)
    {
      ppWindowFrame = null;
      VsHierarchyNode item = GetItem(itemid);
      if (item == null)
        return -2147467259;  // E_FAIL

      // The code returned when the editor cannot be opened differs from the E_FAIL used for an
      // unknown item id.
      if (!OpenItemEditor(item, rguidLogicalView))
        return -2147221492;

      ppWindowFrame = item.WindowFrame;
      return 0;
    }

    public virtual int TransferItem(string pszMkDocumentOld, string pszMkDocumentNew, IVsWindowFrame punkWindowFrame)
    {
      return -2147467263;  // E_NOTIMPL
    }

    #endregion
    #region IVsSelectionEvents

    // We will use lazy initialization when filling the list in the GetSelectedItems
    public virtual int OnCmdUIContextChanged(uint dwCmdUICookie, int fActive)
    {
      return 0; // S_OK
    }

    public virtual int OnElementValueChanged(uint elementid, object varValueOld, object varValueNew)
    {
      return 0; // S_OK
    }

    public virtual int OnSelectionChanged(IVsHierarchy pHierOld, uint itemidOld, IVsMultiItemSelect pMISOld,
      ISelectionContainer pSCOld, IVsHierarchy pHierNew, uint itemidNew, IVsMultiItemSelect pMISNew,
      ISelectionContainer pSCNew)
    {
      // Only marks the cached list as stale; GetSelectedItems queries again on its next call, so
      // frequent selection changes cost nothing until the list is needed.
      isRequerySelection = true;
      return 0; // S_OK
    }

    #endregion
    #region IPersistFileFormat

    public int GetClassID(out Guid pClassID)
    {
      pClassID = ProjectType;
      return 0;  // S_OK
    }

    public int GetCurFile(out string ppszFilename, out uint pnFormatIndex)
    {
      ppszFilename = documentName;
      pnFormatIndex = 0;
      string ext = Path.GetExtension(documentName);
      // The extension entries sit at the odd indices of the split list; Substring(1) drops their
      // first character before comparing with Path.GetExtension. The format index is i/2, so
      // "A;.x;B;.y" gives index 1 for ".y". Matching ignores case, and the first match wins.
      string[] exts = FormatList.Split(';');
      // Init new file with default format type. In case when we have several
      // file formats with the same extension this will be the first loaded from exts list.
      for (int i = 1; i < exts.Length; i += 2)
      {
        if (string.Compare(ext, exts[i].Substring(1), true) == 0)
        {
          pnFormatIndex = (uint)(i >> 1);
          break;
        }
      }

      return 0;  // S_OK
    }

    /// <summary>
    /// Gets the list of file extensions that the IVsPersistFileFormat object 
    /// can open, and the name of each file type.
    /// </summary>
    /// <param name="ppszFormatList">[in,out] Pointer to an array of file format types supported by the 
    /// IVsPersistFileFormat object. The items of the list are formatted as follows: "Format_Name\n file_extension\n". 
    /// For example, "C# File (*.cs)\n*.cs\nVisual C# Files (*.csproj)\n*.csproj\n"
    /// This string that will appear in the File Type list box of the common dialog box.
    /// </param>
    /// <returns>If the method succeeds, it returns VS_OK. If it fails, it returns an error code. </returns>
    public virtual int GetFormatList(out string ppszFormatList)
    {
      ppszFormatList = FormatList.Replace(';', '\n');
      // Guarantees a trailing newline. For "A;.x" the result is "A\n.x\n"; if FormatList already
      // ends in ';' no second newline is added.
      if (ppszFormatList.LastIndexOf("\n") != ppszFormatList.Length - 1)
        ppszFormatList += "\n";

      return 0;  // S_OK
    }

    public virtual int InitNew(uint nFormatIndex)
    {
      return 0;  // S_OK
    }

    /// <summary>
    /// Determines whether the DocData object has been modified since 
    /// it was last saved.
    /// </summary>
    /// <param name="pfIsDirty">
    /// True if the object has been modified since it was last saved.</param>
    /// <returns>If successful, returns S_OK; otherwise, returns an error code.</returns>
    public virtual int IsDirty(out int pfIsDirty)
    {
      pfIsDirty = Dirty ? 1 : 0;
      return VSConstants.S_OK;
    }

    /// <summary>
    /// Causes the DocData object to open the specified file, or 
    /// the object's stored current file if no parameter-passed file exists.
    /// </summary>
    /// <param name="pszFilename">Path of file to be opened. If NULL, the object 
    /// opens its current file (as retrieved through GetCurFile).</param>
    /// <param name="grfMode">File access (READ, WRITE, or READWRITE) and share 
    /// (SHARE_DENY_NONE, SHARE_DENY_READ, or SHARE_DENY_WRITE) mode (used only in direct mode).</param>
    /// <param name="fReadOnly">If TRUE, the file is to be opened in read-only mode.</param>
    /// <returns>If successful, returns S_OK; otherwise, returns an error code.</returns>
    public int Load(string pszFilename, uint grfMode, int fReadOnly)
    {
      if (!Load(pszFilename, fReadOnly != 0))
        return VSConstants.E_FAIL;
      else
        return VSConstants.S_OK;
    }

    /// <summary>
    /// Saves the DocData object to the specified filename.
    /// </summary>
    /// <param name="pszFilename">The file name in which to save the document.</param>
    /// <param name="fRemember">
    /// True if the DocData object file name is to be used as the current file. 
    /// False if you are saving a copy elsewhere.</param>
    /// <param name="nFormatIndex">
    /// The 1-based index of the current format within the list of 
    /// possible formats defined in GetFormatList.
    /// This value is ignored if fRemember is FALSE.</param>
    /// <returns>If successful, returns S_OK; otherwise, returns an error code.</returns>
    public int Save(string pszFilename, int fRemember, uint nFormatIndex)
    {
      // fRemember is inverted into the save-copy flag. Dirty is cleared only when the saved file
      // becomes the current one, so saving a copy leaves the project modified.
      if (!Save(pszFilename, fRemember == 0))
        return VSConstants.E_FAIL;

      if (fRemember != 0)
        Dirty = false;
      return 0;  // S_OK
    }

    /// <summary>
    /// Notifies the IVsPersistFileFormat object that a document has been saved.
    /// </summary>
    /// <param name="pszFilename">The file name in which to save the document.</param>
    /// <returns>If successful, returns S_OK; otherwise, returns an error code.</returns>
    public virtual int SaveCompleted(string pszFilename)
    {
      return VSConstants.S_OK;
    }

    #endregion
    #region IVsGetCfgProvider

    public int GetCfgProvider(out IVsCfgProvider ppCfgProvider)
    {
      // cfgCore is whatever CreateCfgProvider returned; an override that returns null makes this
      // report E_FAIL.
      ppCfgProvider = cfgCore;
      if (cfgCore != null)
        return VSConstants.S_OK;
      else
        return VSConstants.E_FAIL;
    }

    #endregion
    #region Others

    protected virtual void OnItemAdded(VsHierarchyNode item)
    {
      string moniker = item.Moniker;
      // File monikers are lower-cased so that lookups ignore case for file paths; other monikers
      // stay case-sensitive. The same rule must be applied wherever the index is read or written.
      if (ServiceManager.Documents.IsFileDocument(moniker))
        moniker = moniker.ToLower();

      // Empty monikers are not indexed, and the first node registered under a moniker keeps the
      // key, so a duplicate neither replaces it nor throws.
      if (moniker != string.Empty && itemsWithMoniker[moniker] == null)
        itemsWithMoniker.Add(moniker, item);

      if (item != null)
      {
        // Recurses through the whole subtree, so adding a folder also indexes every descendant.
        item = item.FirstChild;
        while (item != null)
        {
          OnItemAdded(item);
          item = item.NextSibling;
        }
      }
    }

    protected virtual void OnItemRemoved(VsHierarchyNode item)
    {
      string moniker = item.Moniker;
      if (ServiceManager.Documents.IsFileDocument(moniker))
        moniker = moniker.ToLower();
      // Removes by key whatever node holds it, even if that is a different node with the same
      // moniker.
      itemsWithMoniker.Remove(moniker);
      if (item != null)
      {
        item = item.FirstChild;
        while (item != null)
        {
          OnItemRemoved(item);
          item = item.NextSibling;
        }
      }
    }

    protected virtual void OnItemRenamed(VsHierarchyNode item, string oldMoniker, string newMoniker)
    {
      // Case folding is decided from the new moniker only and then applied to both keys.
      if (ServiceManager.Documents.IsFileDocument(newMoniker))
      {
        oldMoniker = oldMoniker.ToLower();
        newMoniker = newMoniker.ToLower();
      }
      if (oldMoniker != newMoniker)
      {
        // If the old key is not indexed, the renamed node itself is registered under the new key.
        // Add throws if the new key is already present.
        VsHierarchyNode item1 = itemsWithMoniker[oldMoniker] as VsHierarchyNode;
        if (item1 != null)
          itemsWithMoniker.Remove(oldMoniker);
        else
          item1 = item;
        itemsWithMoniker.Add(newMoniker, item1);
      }
    }

    public VsHierarchyNode GetItem(string moniker)
    {
      if (ServiceManager.Documents.IsFileDocument(moniker))
        moniker = moniker.ToLower();
      // Returns null for an unknown moniker, because Hashtable's indexer yields null rather than
      // throwing.
      return itemsWithMoniker[moniker] as VsHierarchyNode;
    }

    public override bool GetProperty(VsHIProperty propId, out object pvar)
    {
      switch (propId)
      {
        case VsHIProperty.ProjectIDGuid:
          pvar = projectGuid;
          return true;

        case VsHIProperty.ProjectDir:
          if (!string.IsNullOrEmpty(Moniker))
            pvar = Path.GetDirectoryName(Moniker);
          else
            pvar = string.Empty;
          // The project directory is derived from the project moniker.
          return true;

        case VsHIProperty.ConfigurationProvider:
          pvar = cfgCore;
          return true;

        case VsHIProperty.DefaultEnableBuildProjectCfg:
          pvar = true;
          return true;

        case VsHIProperty.DefaultEnableDeployProjectCfg:
          pvar = true;
          return true;
      }
      return base.GetProperty(propId, out pvar);
    }

    public override bool SetProperty(VsHIProperty propId, object var)
    {
      if (propId == VsHIProperty.ProjectIDGuid)
      {
        // Throws InvalidCastException if var is not a boxed Guid.
        projectGuid = (Guid)var;
        return true;
      }

      return base.SetProperty(propId, var);
    }

    public virtual Guid ProjectType
    {
      get { return projectFactory.ProjectType; }
    }

    public virtual Guid ProjectID
    {
      get { return projectGuid; }
      set { projectGuid = value; }
    }

    public override ArrayList GetSelectedItems()
    {
      if (isRequerySelection)
      {
        curSelection = base.GetSelectedItems();
        isRequerySelection = false;
      }
      return curSelection;
    }

    public override void OnNotify(VsHierNotify notify, VsHierarchyNode item, params object[] args)
    {
      // Every notification marks the project dirty, including ones that arrive while hierarchy
      // events are disabled.
      Dirty = true;
      switch (notify)
      {
        case VsHierNotify.ItemAdded:
          OnItemAdded(item);
          break;
        case VsHierNotify.ItemRemoved:
          OnItemRemoved(item);
          break;
        case VsHierNotify.ItemRenamed:
          // A rename notification must carry the old and new monikers as args[0] and args[1].
          OnItemRenamed(item, (string)args[0], (string)args[1]);
          break;
      }
      if (EnableHierEvents)
        base.OnNotify(notify, item, args);
    }

    /// <summary>
    /// Release the memory and destroy the object
    /// </summary>
    public virtual void Dispose()
    {
      // Order matters: the index is cleared, then selection events are unadvised using the cookie
      // from the constructor, and the cookie is zeroed so a second Dispose does not unadvise
      // twice.
      if (itemsWithMoniker != null)
      {
        itemsWithMoniker.Clear();
        itemsWithMoniker = null;
      }
      if (projectCookie != 0)
      {
        (systemServiceProvider.GetService(typeof(SVsShellMonitorSelection)) as IVsMonitorSelection)
          .UnadviseSelectionEvents(projectCookie);
        projectCookie = 0;
      }
      if (cfgCore is IDisposable)
        ((IDisposable)cfgCore).Dispose();
    }

    #endregion
  }

  #region VsInvProjItem
  /// <summary>
  /// Hierarchy node for a single document. Until a document is attached it knows only the moniker
  /// it was created with; OpenEditor creates the document on first use.
  /// </summary>
  public class VsInvProjItem : VsHierarchyNode
  {
    public VsInvProjItem(string moniker)
    {
      Name = moniker;
      documentName = moniker;
      documentMoniker = moniker;
    }

    protected IDocument document;
    protected string documentMoniker = string.Empty;

    public IDocument Document
    {
      get { return document; }
      set
      {
        document = value;
        // Assigning null keeps the name and moniker values from the last document, so OpenEditor
        // can recreate a document from documentMoniker.
        if (document != null)
        {
          Name = document.Name;
          documentName = document.Moniker;
          NewUnsaved = document.IsNew;
          Dirty = document.Modified;
          // A negative ImageId means no image, and the current icon is kept.
          if (document.ImageId >= 0)
            this.Icon = new VsHierarchyNode.IconDesc(ServiceManager.Images.GetImageIndex(document.ImageId));
          documentMoniker = document.Moniker;
        }
      }
    }

    public override bool GetProperty(VsHIProperty propId, out object pvar)
    {
      if (propId == VsHIProperty.Document)
      {
        pvar = Document;
        return true;
      }
      return base.GetProperty(propId, out pvar);
    }

    public override bool SetProperty(VsHIProperty propId, object var)
    {
      if (propId == VsHIProperty.Document)
      {
        this.Document = var as IDocument;
        // Setting the document to null through this property also detaches the window frame and
        // removes this node from the root hierarchy.
        if (document == null)
        {
          base.WindowFrame = null;
          Root.RemoveItem(this, false);
        }
        return true;
      }

      return base.SetProperty(propId, var);
    }

    public override bool Save(VSSAVEFLAGS saveFlags)
    {
      if (document == null)
        return false;
      SaveOptions so = 0;
      // SaveAs forces the save and SilentSave saves silently. Any other flag saves with no
      // options.
      if (saveFlags == VSSAVEFLAGS.VSSAVE_SaveAs)
        so = SaveOptions.Force;
      else
        if (saveFlags == VSSAVEFLAGS.VSSAVE_SilentSave)
          so = SaveOptions.Silent;

      return ServiceManager.Documents.SaveDocument(document, so, null);
    }

    public override bool OpenEditor(Guid logicalView)
    {
      if (document == null)
        this.Document = ServiceManager.Documents.CreateDocument(
            documentMoniker, LogicalViewToString(logicalView),
            EditorFactory, false,
            null, // encoding
            null, //parent hierarchy
            null // parent node
            ) as IDocument;
      // Failing to create a document throws, while failing to get a window returns false; callers
      // must handle both outcomes.
      if (document == null)
        throw new Exception(string.Format(ErrorsRes.CannotOpenEditor, documentMoniker));

      if (document.Window == null)
        document.Window = ServiceManager.Windows.CreateDocumentWindow(document);
      if (document.Window == null)
      {
        // The document is dropped without closing it, so the next OpenEditor creates a new one.
        document = null;
        return false;
      }
      WindowFrame = (ServiceManager.GetService<IVsWindowService>()).GetWindowFrame(document.Window);
      return true;
    }

    protected virtual string LogicalViewToString(Guid logViewId)
    {
      // Maps view GUIDs to the names the document service expects. Code and Debugging share
      // "Code", and an unknown view gives an empty name.
      if (logViewId == VSConstants.LOGVIEWID_TextView)
        return "Text";
      else
        if (logViewId == VSConstants.LOGVIEWID_Designer)
          return "Design";
        else
          if (logViewId == VSConstants.LOGVIEWID_Code || logViewId == VSConstants.LOGVIEWID_Debugging)
            return "Code";
          else
            return string.Empty;
    }
  }
  #endregion
}
