/*
 * Implements a database security tool window: a tree of principals on the left and, on the right,
 * an editor or collection viewer chosen for the selected object's type and cached per type.
 * IsObjectModified tracks unsaved edits; it adds or strips a trailing "*" on the caption and
 * drives the Save, Undo and View Changes commands. Tree navigation, connection changes and closing
 * go through SaveChanges first, which asks Yes/No/Cancel and throws OperationCanceledException on
 * Cancel. NodeChanged and NodeDeleted events from the hierarchy are queued in XmodifiedObjects and
 * reconciled with the open editor when the tree control unlocks. Mode picks the watermark text and
 * whether the header labels show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Devart.Common;
using Microsoft.Win32;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.Controls;
using Devart.SytaTor;
using Devart.SytaTor.Controls;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.CodeDom;

namespace Devart.SytaTor.Security
{
  /// <summary>
  /// Subclasses supply the current connection user and can override editor and viewer creation,
  /// schema type, registry extras, the Create button action and the header label text.
  /// </summary>
  public abstract class DbSecurityManager : ConnectableToolWindowControl, ISecurityManager
  {
    /// <summary>
    /// Gap in pixels used for button placement, label spacing and the left panel's minimum width
    /// (btnDelete.Right + SpacerWidth).
    /// </summary>
    protected const int SpacerWidth = 4;
    private BarButtonItem btRefresh;
    private BarButtonItem btStopRefresh;
    private BarButtonItem btSave;
    private BarButtonItem btUndo;
    private BarButtonItem btShowSql;
    /// <summary>
    /// Drop-down menu attached to btnCreate; btnCreate_KeyDown opens it on Alt+Down.
    /// </summary>
    protected PopupMenu pmNewObject;
    
    /// <summary>
    /// One editor control per object type, created lazily by getEnabledControl and reused for later
    /// selections of that type, so its event handlers are attached only once.
    /// </summary>
    private Dictionary<String, UserControl> editorCache = new Dictionary<String, UserControl>();
    /// <summary>
    /// Same per-type cache as editorCache, but for collection viewers, used only when
    /// ShowViewerForCollection is true.
    /// </summary>
    private Dictionary<String, UserControl> collectionViewerCache = new Dictionary<String, UserControl>();

    protected SplitContainerControl splitterSecurity;
    private LineControl lineHeaderPanel1;
    private LineControl lineHeaderPanel2;
    private BorderControl lineTopPanel1;
    private BorderControl lineRightPanel1;
    private BorderControl lineTopPanel2;
    private BorderControl lineRightPanel2;
    private PanelControl pnHeaderPanel1;
    private PanelControl pnHeaderPanel2;
    protected DropDownButton btnCreate;
    protected SimpleButton btnDelete;
    protected LabelControl lbEditor;
    protected LabelControl lbTarget;
    private CustomLinkLabel watermark;
    /// <summary>
    /// Left-hand tree; InitializeComponent hands it SaveChanges and ShowEditor as callbacks, so its
    /// navigation runs through this class.
    /// </summary>
    protected DbSecurityHierarchyControl hierarchyControl;

    /// <summary>
    /// Backing field; SaveChanges reads it directly, all other code goes through IsObjectModified
    /// so the caption and controls stay in step.
    /// </summary>
    private bool isObjectModified;
    /// <summary>
    /// Non-principal object asked for by ShowObjectPrivileges while a different principal was
    /// shown; the next ShowEditor reads and clears it, then focuses its privileges in the new
    /// editor.
    /// </summary>
    private IDbObject privilegedObject;

    /// <summary>
    /// True only while ApplyChanges runs; SaveChanges then returns at once and isDocumentModified
    /// reports false, so tree events raised by the apply itself raise no prompts.
    /// </summary>
    private bool ignoreChanges;
    private DbSecurityManagerModes mode;
    /// <summary>
    /// Objects changed or deleted in the tree while an editor is open. NodeChanged adds Update only
    /// when the key is absent, while OnNodeDeleted overwrites, so Deleted wins over Update. Cleared
    /// on RefreshStarted and after each reconciliation in securityManager_Unlocked.
    /// </summary>
    private Dictionary<DbObject, ChangeKind> XmodifiedObjects;

    /// <summary>
    /// The control currently docked in the right panel, either an editor or a viewer;
    /// CurrentEditorControl and CurrentCollectionViewer cast it and yield null for the other kind.
    /// </summary>
    private Control span;
    private IIocContainer container;

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected DbSecurityManager(IIocContainer container, Guid provider)
      : base(provider)
    {
      this.container = container;
      // Must run first: every later line in the constructor touches controls created here.
      InitializeComponent();
      InitializeConfiguration();
      
      XmodifiedObjects = new Dictionary<DbObject, ChangeKind>();

      // Runs after InitializeComponent because it sets splitterSecurity.SplitterPosition from the
      // stored width.
      LoadRegistryAdditionalInfoInternal();
      WinUtils.FixFPU();

      lbEditor.Font = new Font(VisualStyleConstants.FontUI.FontFamily, 9.5f, FontStyle.Regular);      
      lbTarget.Font = new Font(VisualStyleConstants.FontUI.FontFamily, 9.5f, FontStyle.Bold);

      // Both header buttons share the shell image list, so the image indexes below refer to it.
      btnCreate.ImageList = btnDelete.ImageList = ServiceManager.Images.ImageList;
      btnCreate.ImageIndex = ServiceManager.Images.GetImageIndex(1609);
      btnDelete.ImageIndex = ServiceManager.Images.GetImageIndex(9);
      btnCreate.Text = SR.CreateNewUser;

      RegisterCommandHandlers();
      // The Mode setter only reacts to a change of value, so the initial watermark text is set
      // here directly.
      CreateWatermarkRefreshLink();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void UpdateHelpKeyword(object component)
    {
      // Starts from the window's own keyword; an editor replaces it with its active page's
      // keyword, a viewer with its own unless that is TopicNotFound.
      string helpKeyword = base.HelpKeyword;
      DbObjectEditor dbObjectEditor = component as DbObjectEditor;
      if (dbObjectEditor != null)
        helpKeyword = dbObjectEditor.ActiveEditorPage.HelpKeyword;

      DbObjectCollectionViewer collectionEditor = component as DbObjectCollectionViewer;
      if (collectionEditor != null)
        helpKeyword = collectionEditor.HelpKeyword == CommonHelpKeywords.TopicNotFound ? helpKeyword : collectionEditor.HelpKeyword;

      // The context is rewritten and marked dirty only when the first keyword differs, so repeated
      // focus events with the same keyword do nothing.
      bool isSameHelp = (this.HelpContext.Keywords.Count > 0) && (this.HelpContext.Keywords[0].Value == helpKeyword);
      if (!isSameHelp)
      {
        this.HelpContext.Keywords.Clear();
        this.HelpContext.Keywords.Add(new HelpKeyword(helpKeyword));
        this.HelpContext.IsDirty = true;
      }
    }

    public override string ShortcutContext
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return "SecurityManager";
      }
    }

    protected override ICommandTarget ActiveCommandTarget
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        // The focused control inside the split container, if it is a command target; the Refresh
        // and StopRefresh handlers step aside when it is anything but the tree.
        return this.splitterSecurity.GetContainerControl().ActiveControl as ICommandTarget;
      }
    }
    protected IIocContainer Container
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return container;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // The splitter width is stored while the controls still exist, before base disposal.
        SaveRegistryAdditionalInfoInternal();
        if (this.SecurityHierarchy != null)
        {
          this.SecurityHierarchy.NodeChanged -= SecurityHierarchy_NodeChanged;
          this.SecurityHierarchy.NodeDeleted -= SecurityHierarchy_NodeDeleted;
        }
      }
      base.Dispose(disposing);
    }

    #region Properties

    /// <summary>
    /// Principal whose privileges ShowObjectPrivileges opens when it is given a non-principal
    /// object.
    /// </summary>
    protected abstract DbPrincipal ConnectionCurrentUser
    {
      get;
    }

    /// <summary>
    /// Read once in InitializeComponent, which runs inside the base constructor, so an override
    /// executes before the subclass constructor body.
    /// </summary>
    protected virtual bool IsCollectionViewerSupported
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Passed to RefreshSecurity and to the hierarchy's SchemaType; the base setter ignores the
    /// value.
    /// </summary>
    protected virtual SchemaType SchemaType
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return SchemaType.Default;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
      }
    }

    protected DbObjectEditorControl CurrentEditorControl
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.span as DbObjectEditorControl;
      }
    }

    protected DbObjectCollectionViewer CurrentCollectionViewer
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.span as DbObjectCollectionViewer;
      }
    }

    // Modifies window's caption too.
    private bool IsObjectModified
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.isObjectModified;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        // Acts only on a change of value, so the caption and UpdateControls are touched once per
        // transition.
        if (this.isObjectModified != value)
        {
          this.isObjectModified = value;
          if (this.Window != null)
          {
            if (this.isObjectModified)
            {
              // The star is added once: a caption "Security Manager" becomes "Security Manager*",
              // and a second set finds the star already present.
              if (!this.Window.FullCaption.EndsWith("*"))
                this.Window.FullCaption = this.Window.Caption + "*";
            }
            else
            {
              // Drops only the last character, the star added above.
              if (this.Window.FullCaption.EndsWith("*"))
                this.Window.FullCaption = this.Window.FullCaption.Substring(0, this.Window.FullCaption.Length - 1);
            }
          }
          this.UpdateControls();
        }
      }
    }

    protected DbSecurityManagerModes Mode
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.mode;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        // None, NoEditor and NoRights each set their watermark text and hide the header labels;
        // the editing and view modes leave the panel to ShowEditor.
        if (this.mode != value)
        {
          this.mode = value;
          switch (this.mode)
          {
            case DbSecurityManagerModes.None:
              CreateWatermarkRefreshLink();
              this.HideEditorControl(true);
              break;
            case DbSecurityManagerModes.NoEditor:
              CreateWatermarkIncompatibleTypesLink();
              this.HideEditorControl(true);
              break;
            case DbSecurityManagerModes.NoRights:
              CreateWatermarkNoPrivilegesLink();
              this.HideEditorControl(true);
              break;
            case DbSecurityManagerModes.EditingObject:
            case DbSecurityManagerModes.NewObject:
            case DbSecurityManagerModes.View:
              break;
          }
          this.UpdateControls();
        }
      }
    }

    public IHierarchy SecurityHierarchy
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return hierarchyControl.Hierarchy;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      private set
      {
        // Handlers are removed from the old hierarchy before it is replaced, so events from a
        // previous connection stop reaching this window.
        if (this.SecurityHierarchy != null)
        {
          this.SecurityHierarchy.NodeChanged -= SecurityHierarchy_NodeChanged;
          this.SecurityHierarchy.NodeDeleted -= SecurityHierarchy_NodeDeleted;
          this.SecurityHierarchy.RefreshStarted -= SecurityHierarchy_RefreshStarted;
        }
        // The cast means the value must be an ISecurityDataConnectionHierarchy or null; anything
        // else throws InvalidCastException.
        hierarchyControl.Hierarchy = (ISecurityDataConnectionHierarchy)value;
        if (value != null)
        {
          this.SecurityHierarchy.NodeChanged += SecurityHierarchy_NodeChanged;
          this.SecurityHierarchy.NodeDeleted += SecurityHierarchy_NodeDeleted;
          this.SecurityHierarchy.RefreshStarted += SecurityHierarchy_RefreshStarted;
        }
      }
    }

    public IDbObject EditingObject
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        // Null when the right panel holds a viewer or nothing.
        DbObjectEditorControl editorControl = CurrentEditorControl;
        if (editorControl != null)
          return editorControl.DbObjectEditor.GetDbObject();
        return null;
      }
    }

    #endregion

    #region Toolbar support
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void InitializeToolbar()
    {
      base.InitializeToolbar();

      // Without the command or image services there is nothing to bind the toolbar buttons to.
      if (!ServiceManager.IsServiceRegistered<ICommandService>() || !ServiceManager.IsServiceRegistered<IImageRepository>())
        return;

      BindButton(btRefresh, "Refresh", "Standard", true, true);
      BindButton(btStopRefresh, "StopRefresh", "Standard", true, true);
      BindButton(btSave, "Save", "Standard", false, false);
      BindButton(btUndo, "Undo", "Standard", true, true);

      btShowSql.Caption = CommonServicesSR.ScriptChangesCmdText;
      btShowSql.ImageIndex = ServiceManager.Images.GetImageIndex(1348);
      // Stripping "&" removes the mnemonic marker, so "&Save" shows as "Save".
      btSave.Caption = btSave.Hint = GlossaryRes.SaveButton.Replace("&", string.Empty);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnToolWindowActivated()
    {
      base.OnToolWindowActivated();

      // Keeps both header buttons visible: btnDelete sits at x 108 with width 100, so Right is 208
      // and the minimum becomes 212, the same value InitializeComponent starts with.
      splitterSecurity.Panel1.MinSize = btnDelete.Right + SpacerWidth;

    }

    #endregion

    #region ISecurityManager Members
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void FindObject(IDbObject dbObject)
    {
      // Brings the window onto dbObject's connection and waits for any refresh before the path is
      // searched.
      FlashMyControl(dbObject);

      // The tree is searched by the object's alternative path for the current schema type; an
      // unfound path ends in NotExistedException.
      INode foundNode = this.SecurityHierarchy.ExpandPath(dbObject.GetAlternativePath(hierarchyControl.Hierarchy.SchemaType), false, true, true);
      if (foundNode == null)
        throw new NotExistedException(dbObject.FullName);

      foundNode.ParentHierarchy.HierarchyWindow.SelectNode(foundNode, true);
    }

    void FlashMyControl(IDbObject dbObject)
    {
      // A reload is needed when the subclass switched the schema type or no hierarchy is loaded
      // yet.
      bool doFlash = CheckAndSetSchemaType(dbObject.ConnectionSupport.DataConnection.ShowAllObjects) || !hierarchyControl.HasHierarchies;

      this.Window.Activate();
      if (ConnectionSupport != dbObject.ConnectionSupport)
      {
        this.SetConnectionSupport(dbObject.ConnectionSupport, false);
        doFlash = true;
      }

      // No reload on the first activation or after the window was closed, even when one of the
      // conditions above held.
      doFlash = doFlash && !IsFirstActivation && !this.WasClosed;

      if (doFlash) this.Reload(false);

      // Pumps the message loop until the refresh ends so callers see a loaded tree; other UI
      // events run re-entrantly meanwhile.
      while (this.SecurityHierarchy.IsRefreshing)
      {
        System.Windows.Forms.Application.DoEvents();
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddNewObject(IDbObject dbObject)
    {
      // The window is switched to the object's connection only when it is not already on screen.
      if (!this.IsOnScreen)
        FlashMyControl(dbObject);

      // Cancel in the prompt throws OperationCanceledException here, so no new object is added.
      SaveChanges(SaveReason.TreeNavigation);
      // An unnamed object takes the default name of a fresh template object of the same type.
      if (dbObject.Name == null)
      {
        IDbObject template = hierarchyControl.Hierarchy.SecurityObject.CreateDbObject(dbObject.ObjectType);
        dbObject.Name = template.Name;
      }
      AddNewObjectInternal(dbObject);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddNewObject(string objectType)
    {
      SaveChanges(SaveReason.TreeNavigation);
      AddNewObjectInternal(objectType);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnConnectionChanging(bool deleting)
    {
      base.OnConnectionChanging(deleting);

      // changes will come lost
      SaveChanges(SaveReason.ConnectionModifying);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnClosing()
    {
      // Cancel throws before base.OnClosing runs, so the window stays open with its edits.
      SaveChanges(SaveReason.WindowClosing);
      base.OnClosing();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual bool CheckAndSetSchemaType(bool isShowAllObjects)
    {
      // A true result makes FlashMyControl reload the tree; the base never changes the schema
      // type.
      return false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void SetConnectionSupport(IDataConnectionSupport newConnectionSupport, bool silent)
    {
      // Pending edits are settled while the old connection is still attached.
      if (IsObjectModified)
      {
        SaveChanges(SaveReason.ConnectionModifying);
      }
      base.SetConnectionSupport(newConnectionSupport, silent);

      if (newConnectionSupport == null)
      {
        Mode = DbSecurityManagerModes.None;
        SecurityHierarchy = null;
      }
      else
      {
        // A fresh hierarchy is resolved for each connection; the SecurityHierarchy setter moves
        // the event handlers to it.
        SecurityHierarchy = Container.Resolve<ISecurityDataConnectionHierarchy>(newConnectionSupport);
      }
      this.UpdateControls();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void InternalReload()
    {
      base.InternalReload();

      if (ConnectionSupport == null)
      {
        Mode = DbSecurityManagerModes.None;
      }
      else
      {
        try
        {
          // The connection is opened before the tree refresh; any failure in either step sets None
          // and is reported instead of propagated.
          this.OpenConnection();
          hierarchyControl.RefreshSecurity(SchemaType);
        }
        catch (Exception ex)
        {
          Mode = DbSecurityManagerModes.None;
          ServiceManager.HandleException(this, ex);
        }
      }
      this.UpdateControls();
    }
    #endregion

    #region Abstract methods
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void UpdateControls()
    {
      base.UpdateControls();

      btShowSql.Enabled = IsObjectModified;
      // Create is disabled without a loaded tree, without rights and during a refresh.
      btnCreate.Enabled = Mode != DbSecurityManagerModes.None && Mode != DbSecurityManagerModes.NoRights && !SecurityHierarchy.IsRefreshing;
      // The Delete button is updated through a queued SyncInvoke call rather than inline.
      ServiceManager.SyncInvoke.BeginInvoke(new MethodInvoker(updateDeleteControlAndIcon), null);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void updateDeleteControlAndIcon()
    {
      btnDelete.Enabled = hierarchyControl.CanDeleteSelectedNodes();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void UpdateDetailLabelTextInternal(bool clear)
    {
      // The base ignores clear and always shows the same caption.
      lbEditor.Text = ProviderSR.SecurityManagerDetailsFor;
    }

    protected virtual bool ShowViewerForCollection
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        // When false, a selected collection gets the editor cached for its item type instead of a
        // viewer.
        return false;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual bool CanShowEditor(object instance)
    {
      // A false result sends ShowEditor into NoEditor mode.
      return instance != null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected void SaveChanges(SaveReason saveReason)
    {
      // During ApplyChanges no prompt is shown.
      if (ignoreChanges)
        return;

      IDbObject dbObject = EditingObject;
      if (isObjectModified && dbObject != null)
      {
        // Groups get a general message; a user or any other object gets a message formatted with
        // GetSaveChangesObjectName.
        string message = dbObject.ObjectType == "PrincipalGroup" ? SR.ObjectsModification :
            string.Format(dbObject.ObjectType == "User" ? SR.UserModification : SR.ObjectModification, GetSaveChangesObjectName(dbObject));
        string[] buttons = { GlossaryRes.YesButton, GlossaryRes.NoButton, GlossaryRes.CancelButton };
        // The returned index matches the buttons array: 0 is Yes, 1 is No, anything else Cancel.
        int button = ServiceManager.Messages.ShowCustomMessage(ServiceManager.MainWindow, message, DbStringsRes.SecurityManager, buttons, 0, 2, MessageBoxIcon.Question);
        if (button == 0)
          try
          {
            // If applying fails, a hidden window is brought forward so the user sees the error,
            // then the exception is rethrown.
            ApplyChanges();
          }
          catch
          {
            if (!this.Window.Visible)
              this.Window.Activate();
            throw;
          }
        else if (button == 1)
        {
          // No discards the edits; under SQL Server Management Studio the editor is reloaded from
          // its object, and a connection change rebuilds the tree.
          this.IsObjectModified = false;
          if (ServiceManager.Shell.IdeType == IdeType.MicrosoftSqlServerManagementStudio)
            CurrentEditorControl.Reload(CurrentEditorControl.DbObjectEditor.GetDbObject(), false);
          if (saveReason == SaveReason.ConnectionModifying)
            hierarchyControl.ReHierarchize(null);
        }
        else
          throw new OperationCanceledException();
      }
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    protected void AddNewObjectInternal(IDbObject dbObject)
    {
      // ShowEditor clears IsObjectModified, so it is set afterwards to leave the new unsaved
      // object marked and Save enabled; the tree selection is hidden because no node matches it
      // yet.
      ServiceManager.Wait.Start();
      try
      {
        hierarchyControl.HideSelection();
        ShowEditor(dbObject);
        this.IsObjectModified = true;
      }
      finally
      {
        ServiceManager.Wait.Stop();
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual string GetSaveChangesObjectName(IDbObject dbObject)
    {
      return dbObject.FullName;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void AddNewObjectInternal(string objectType)
    {
      // The object comes from the hierarchy's security object for the given type, the same source
      // AddNewObject(IDbObject) uses for default names.
      AddNewObjectInternal((IDbObject)hierarchyControl.Hierarchy.SecurityObject.CreateDbObject(objectType));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void CreateClicked()
    {
      // The base Create button always starts a new User.
      AddNewObject("User");
    }

    /// <summary>
    /// Receives the opened settings key after the splitter width is read; not called when the key
    /// does not exist.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void LoadRegistryAdditionalInfo(RegistryKey key)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void SaveRegistryAdditionalInfo(RegistryKey key)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void OnLabelTargetDoubleClick()
    {      
    }

    /// <summary>
    /// Records a deleted node for reconciliation when the tree unlocks; the edited object's
    /// modified flag is left to that reconciliation.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void OnNodeDeleted(INode node)
    {
      DbObject dbObject = node.NodeObject as DbObject;
      if (dbObject != null)
        XmodifiedObjects[dbObject] = ChangeKind.Deleted;
    }
    #endregion

    #region Class methods
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void HideEditorControl(bool showWatermarks)
    {
      // True hides both labels and clears the target text; false shows them.
      lbEditor.Visible = !showWatermarks;
      lbTarget.Visible = !showWatermarks;
      UpdateDetailLabelTextInternal(showWatermarks);
      // The target label is placed right after the auto-sized editor label, SpacerWidth pixels
      // apart.
      lbTarget.Left = lbEditor.Right + SpacerWidth;
      if (showWatermarks)
        lbTarget.Text = string.Empty;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private UserControl getEnabledControl(object selectedObject)
    {
      // The cache key is a group's ItemType, an object's ObjectType, or, failing both, the
      // collection's ItemType.
      string type = null;
      bool isViewerControl = false;
      {
        DbPrincipalGroup group = selectedObject as DbPrincipalGroup;
        if (group != null)
          type = group.ItemType;
        else
        {
          IDbObject dbObject = selectedObject as IDbObject;
          if (dbObject != null)
            type = dbObject.ObjectType;
          else
          {
            var collection = selectedObject as IDbObjectCollection;
            type = collection.ItemType;
            isViewerControl = ShowViewerForCollection;
          }
        }
      }
      UserControl result;
      if (isViewerControl)
      {
        // Selecting two users in turn reuses the one editor built for the first; if the factory
        // throws, nothing is stored and the next selection tries again.
        if (!collectionViewerCache.ContainsKey(type))
          collectionViewerCache[type] = CreateViewerControl(type);
        result = collectionViewerCache[type];
      }
      else
      {
        if (!editorCache.ContainsKey(type))
          editorCache[type] = CreateEditorControl(type);
        result = editorCache[type];
      }
      return result;
    }

    /// <summary>The editor of principals of the type: the provider's editor factory makes it, unless a manager makes its own.</summary>
    protected virtual IDbSecurityEditor CreateSecurityEditor(string objectType)
    {
      return ((IDbObjectEditorFactory)ConnectionSupport.Factory.CreateObject("ObjectEditorFactory")).CreateSecurityEditor(objectType, this);
    }

    protected virtual IDbObjectCollectionViewer CreateCollectionViewer(string objectType)
    {
      // Viewers come from the same provider factory as editors.
      return ((IDbObjectEditorFactory)ConnectionSupport.Factory.CreateObject("ObjectEditorFactory")).CreateCollectionViewer(objectType);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private UserControl CreateEditorControl(string type)
    {
      // Handlers attach once per cached editor: its changes set IsObjectModified and page switches
      // update the help keyword.
      IDbSecurityEditor editor = CreateSecurityEditor(type);
      editor.DbObjectChanged += new EventHandler(this.CurrentEditorControl_DbObjectChanged);
      editor.ActiveEditorPageChanged += new EventHandler(SecurityManager_GotFocus);
      return (UserControl)editor;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private UserControl CreateViewerControl(string type)
    {
      IDbObjectCollectionViewer viewer = CreateCollectionViewer(type);
      viewer.SelectionChanged += new EventHandler(viewer_SelectedObjectChanged);
      viewer.ObjectSelected += new EventHandler(viewer_ObjectSelected);
      return (UserControl)viewer;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ShowEditor(object selectedObject)
    {
      // Cleared first: the control shown next starts unmodified, and AddNewObjectInternal re-sets
      // it afterwards.
      IsObjectModified = false;

      ServiceManager.SyncInvoke.BeginInvoke(new MethodInvoker(updateDeleteControlAndIcon), null);

      // Without an editor, the tree selection is still published to the window's selected objects.
      if (!CanShowEditor(selectedObject))
      {
        Mode = DbSecurityManagerModes.NoEditor;
        setWindowSelectedObject();
        return;
      }

      UserControl nextCtrl;

      // Read and cleared at once so a pending privileges target applies to this selection only.
      IDbObject iFindByObject = privilegedObject;
      privilegedObject = null;

      // The native focus is remembered so it can be restored after the controls are swapped.
      IntPtr spanHandle = Devart.Common.UnsafeNativeMethods.GetFocus();

      try
      {
        // A factory NotSupportedException means no editor exists for this type, shown as NoEditor.
        nextCtrl = getEnabledControl(selectedObject);
      }
      catch (NotSupportedException)
      {
        Mode = DbSecurityManagerModes.NoEditor;
        return;
      }

      IDbObjectEditor editor = nextCtrl as IDbObjectEditor;
      if (editor != null)
      {
        IDbObject dbObject = (IDbObject)selectedObject;
        // New objects get NewObject mode, which later skips focus restoring and lets Save add a
        // tree node.
        Mode = dbObject.ObjectState == DbObjectState.New ? DbSecurityManagerModes.NewObject : DbSecurityManagerModes.EditingObject;
        try
        {
          // An initialization failure is taken as missing rights; the mode is set before the
          // exception is rethrown.
          editor.Initialize(dbObject, null);
        }
        catch
        {
          Mode = DbSecurityManagerModes.NoRights;
          throw;
        }
      }
      else
      {
        // Collections show in View mode; child loading runs under the wait cursor, a load failure
        // switches to NoRights, and the viewer is reloaded either way.
        Mode = DbSecurityManagerModes.View;
        IDbObjectCollectionViewer viewer = nextCtrl as IDbObjectCollectionViewer;

        ServiceManager.Wait.Start();
        try
        {
          
          try
          {
            ((IContainerObject)selectedObject).CreateChildren(null, null, false, SchemaType.Default, null);
          }
          catch
          {
            Mode = DbSecurityManagerModes.NoRights;
          }
        }
        finally
        {
          ServiceManager.Wait.Stop();
        }

        viewer.Reload((IDbObjectCollection)selectedObject);
      }

      // Only a different control is swapped in: the old one is removed, which also clears
      // IsObjectModified, and the new one is positioned, added and shown.
      if (this.span != (Control)nextCtrl)
      {
        ShowEditorControlInternal(false);
        PrepareEditorControl((Control)nextCtrl);

        splitterSecurity.Panel2.Controls.Add((Control)nextCtrl);
        this.span = (Control)nextCtrl;
        nextCtrl.Visible = true;
        UpdateHelpKeyword(nextCtrl);
      }

      // Runs once the new editor is in place, so the privileges are shown in it.
      if (iFindByObject != null)
        FindPrivilegesObject(iFindByObject);

      // Moves the watermark behind the editor and brings the header labels back.
      watermark.SendToBack();
      HideEditorControl(false);

      // For existing objects focus goes back to the remembered window if it still exists and is
      // enabled; new objects keep the focus the editor gave them.
      if (Mode != DbSecurityManagerModes.NewObject)
      {
        if (Devart.Common.UnsafeNativeMethods.IsWindow(spanHandle) && Devart.Common.UnsafeNativeMethods.IsWindowEnabled(spanHandle))
          Devart.Common.UnsafeNativeMethods.SetFocus(spanHandle);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void PrepareEditorControl(Control control)
    {
      // Docking is off: the control sits below the header line, extends one pixel past each side,
      // fills the remaining height and follows the panel through its anchors.
      control.Dock = DockStyle.None;
      control.Location = new Point(-1, lineHeaderPanel2.Bottom + 1);
      control.Size = new Size(splitterSecurity.Panel2.ClientRectangle.Width + 2, splitterSecurity.Panel2.ClientRectangle.Height - lineHeaderPanel2.Bottom);
      control.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ShowEditorControlInternal(bool showWatermarks)
    {
      // Removing the shown control also clears the modified flag; ShowEditor calls this with
      // false.
      if (this.span != null)
      {
        IsObjectModified = false;

        splitterSecurity.Panel2.Controls.Remove(this.span);
        this.span = null;
      }

      if (showWatermarks)
        this.HideEditorControl(true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void setWindowSelectedObject()
    {
      // In View mode the window gets the viewer's current selection, or null when no viewer is
      // shown.
      if (this.Window == null)
        return;

      if (Mode == DbSecurityManagerModes.View)
      {
        object selected = null;
        IDbObjectCollectionViewer viewer = (IDbObjectCollectionViewer)this.span;
        if (viewer != null)
          selected = viewer.SelectedObject;
        ((ISelectedObjectsContainer)this.Window).SelectedObject = selected;
        return;
      }

      // Otherwise each selected node's BrowseObject is published; if any node has none, the
      // selection becomes null as a whole.
      ArrayList selection = new ArrayList();
      foreach (INode node in hierarchyControl.SelectedNodes)
      {
        object browseObject = node.BrowseObject;
        if (browseObject == null)
        {
          selection = null;
          break;
        }
        selection.Add(browseObject);
      }
      ((ISelectedObjectsContainer)this.Window).SelectedObjects = selection;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ApplyChanges()
    {
      ServiceManager.Wait.Start();
      // Suppresses prompts raised by tree events that the apply itself causes; restored in the
      // finally block.
      ignoreChanges = true;
      try
      {
        DbObjectEditorControl editorControl = CurrentEditorControl;
        // The editor can veto the apply, which cancels it by OperationCanceledException.
        if (!editorControl.ConfirmApplyChanges())
          throw new OperationCanceledException();

        DbObject dbObject = editorControl.DbObjectEditor.GetDbObject();
        ApplyChangesResult result = editorControl.DbObjectEditor.ApplyChanges();
        if (result == ApplyChangesResult.SuccessWithWarnings || result == ApplyChangesResult.Success)
        {
          // A newly created object is added to the tree, selected and refreshed, and from then on
          // edited as an existing object.
          if (Mode == DbSecurityManagerModes.NewObject)
          {
            dbObject.IsNotCreated = false;
            INode node = ((ISecurityDataConnectionHierarchy)this.SecurityHierarchy).AddObject(dbObject);
            IsObjectModified = false;
            hierarchyControl.SelectNode(node, true);
            hierarchyControl.RefreshSecurity();
            Mode = DbSecurityManagerModes.EditingObject;
          }
        }
        else if (Mode == DbSecurityManagerModes.NewObject)
          return;

        // Re-reads the object's General part, then updates the selected nodes and reloads the
        // editor from the object.
        dbObject.PartialDescribe(true, new string[] { "General" });
        hierarchyControl.Hierarchy.UpdateNodesAfterApply(hierarchyControl.SelectedNodes);
        editorControl.Reload(dbObject, true);
        IsObjectModified = false;
      }
      finally
      {
        ignoreChanges = false;
        ServiceManager.Wait.Stop();
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RejectChanges()
    {
      ServiceManager.Wait.Start();
      try
      {
        // The current editor must be a DbSecurityEditor; the cast throws otherwise.
        DbSecurityEditor securityEditor = (DbSecurityEditor)CurrentEditorControl.DbObjectEditor;
        securityEditor.RejectChanges();
      }
      finally
      {
        ServiceManager.Wait.Stop();
      }
      // After undo a new object stays modified because it is still unsaved, while an existing one
      // becomes clean.
      IsObjectModified = Mode == DbSecurityManagerModes.NewObject;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void LoadRegistryAdditionalInfoInternal()
    {
      try
      {
        // The path is the shell's per-user registry root plus a fixed subkey; OpenSubKey yields
        // null when it is absent and nothing is restored.
        string keyName = ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + "Tool Windows\\Security Manager\\";
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyName))
        {
          if (key != null)
          {
            // A missing value keeps the current splitter position; any registry error is swallowed
            // so settings never stop the window from opening.
            splitterSecurity.SplitterPosition = (int)key.GetValue("SecurityObjectsWidth", splitterSecurity.SplitterPosition);
            LoadRegistryAdditionalInfo(key);
          }
        }
      }
      catch (Exception)
      {
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SaveRegistryAdditionalInfoInternal()
    {
      try
      {
        string keyName = ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + "Tool Windows\\Security Manager\\";
        // CreateSubKey opens or creates the key; write errors are swallowed like read errors.
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyName))
        {
          if (key != null)
          {
            key.SetValue("SecurityObjectsWidth", splitterSecurity.SplitterPosition);
            SaveRegistryAdditionalInfo(key);
          }
        }
      }
      catch (Exception)
      {
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ShowChangesScript()
    {
      ServiceManager.Wait.Start();
      try
      {
        // The script is formatted with the provider's language service and opened as a new SQL
        // document bound to this connection.
        ICodeFormatter formatter = ServiceManager.GetContainer(ConnectionSupport.Provider).Resolve<IDbLanguageService>().CreateFormatter();
        string text = GetChangesText(true);
        DocumentUtils.OpenNewSqlDocument(formatter.FormatText(text), ConnectionSupport);
      }
      finally
      {
        ServiceManager.Wait.Stop();
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetChangesText(bool formatted)
    {
      if (EditingObject == null)
        return null;

      // Existing objects give their ALTER text, new ones their DDL; with no editing object the
      // result is null.
      if (EditingObject.ObjectState != DbObjectState.New)
        return CurrentEditorControl.GetCurrentAlterText(formatted);

      return CurrentEditorControl.GetCurrentDdlText(formatted);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void FindPrivilegesObject(IDbObject dbObject)
    {
      // Only editors that implement IDbSecurityEditor can show privileges; otherwise nothing
      // happens.
      IDbSecurityEditor securityEditor = CurrentEditorControl as IDbSecurityEditor;
      if (securityEditor != null)
        securityEditor.ShowPrivileges(dbObject);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CreateWatermarkRefreshLink()
    {
      // The link range covers the command's tooltip within the text: for a text "Press Refresh to
      // load" and tooltip "Refresh", LinkArea starts at 6 with length 7.
      ICommand btRefresh = ServiceManager.Commands.FindCommand("Refresh", "Standard");
      watermark.Text = string.Format(CultureInfo.CurrentCulture, ProviderSR.SecurityWatermarkRefresh, btRefresh.ToolTip);
      watermark.LinkArea = new LinkArea(watermark.Text.IndexOf(btRefresh.ToolTip), btRefresh.ToolTip.Length);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CreateWatermarkNoPrivilegesLink()
    {
      // Built the same way, but the link covers the Refresh toolbar button's caption.
      watermark.Text = string.Format(CultureInfo.CurrentCulture, ProviderSR.SecurityWatermarkNoRights, btRefresh.Caption);
      watermark.LinkArea = new LinkArea(watermark.Text.IndexOf(btRefresh.Caption), btRefresh.Caption.Length);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CreateWatermarkIncompatibleTypesLink()
    {
      watermark.Text = ProviderSR.SecurityWatermarkIncompartibleTypes;
      // An empty LinkArea leaves no clickable part.
      watermark.LinkArea = new LinkArea();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    bool isCurrentObjectEditing(IDbObject eventObject)
    {
      // Objects are compared by moniker; when a group is open, a match on any of its users counts.
      if ((eventObject != null) && (CurrentEditorControl != null))
      {
        string objectId = eventObject != null ? DocumentUtils.GenerateObjectMoniker(eventObject) : null;
        DbObject active = CurrentEditorControl.DbObjectEditor.GetDbObject();
        DbPrincipalGroup activeGroup = active as DbPrincipalGroup;
        if (activeGroup != null)
          return getActiveUser(activeGroup, objectId) != null;
        else
          return DocumentUtils.GenerateObjectMoniker(active) == objectId;
      }
      else
        return false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    IDbObject getActiveUser(DbPrincipalGroup group, string eventObjectId)
    {
      // Linear search of the group's users by moniker; null when none matches.
      foreach (IDbPrincipal userObj in group.Users)
      {
        IDbObject user = userObj as IDbObject;
        if (DocumentUtils.GenerateObjectMoniker(user) == eventObjectId)
          return user;
      }
      return null;
    }

    private bool isDocumentModified
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        // Returns whether the editor may be replaced: false during ApplyChanges, true when
        // unmodified, otherwise the user's answer to the outside-modification question.
        if (!ignoreChanges)
          if (this.IsObjectModified)
            return Devart.Shell.ServiceManager.Messages.AskQuestionFormatted(CurrentEditorControl, SR.OutsideObjectModification, this.Name);
          else
            return true;
        else
          return false;
      }
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    private IDbObject getTreeNodeChanges(DbObject eventObject, DbObject activeObject, out bool isPrivilegeChanged)
    {
      isPrivilegeChanged = false;

      DbObject resultObject = null;
      DbPrincipalGroup principalGroup = eventObject as DbPrincipalGroup;
      DbPrincipalGroup principalActiveGroup = null;

      // Entries not about the open object are dropped first, so an empty queue means nothing
      // affects the editor.
      updateListXModifiedObjects();

      if (XmodifiedObjects.Count == 0)
        return null;

      int index;

      if (principalGroup != null)
      {
        // Deleted users are removed from both group copies at the same index, which keeps them
        // parallel: users [A, B, C] with B deleted become [A, C] in each.
        principalActiveGroup = (DbPrincipalGroup)activeObject;
        // search for some users changes
        foreach (KeyValuePair<DbObject, ChangeKind> pair in XmodifiedObjects)
        {
          if (pair.Value == ChangeKind.Deleted)
          {
            isPrivilegeChanged = true;
            index = principalGroup.Users.IndexOf((IDbPrincipal)pair.Key);
            principalGroup.Users.RemoveAt(index);
            principalActiveGroup.Users.RemoveAt(index);
          }
        }
        if (isPrivilegeChanged)
        {
          // A group left empty returns null; OnSelectedNodeChanged handles the zero-user case.
          if (principalGroup.Users.Count == 0)
            return null;

          resetGroup(principalActiveGroup);
          resultObject = principalGroup;
        }

        resetGroup(principalGroup);
      }

      DbObject fromObject = eventObject;
      foreach (KeyValuePair<DbObject, ChangeKind> changes in XmodifiedObjects)
      {
        DbObject toObject = changes.Key;
        if (changes.Value == ChangeKind.Update)
        {
          // For a group, each updated user is compared with the matching member of the open group
          // rather than the group itself.
          if (principalGroup != null)
            fromObject = (DbObject)getActiveUser(principalGroup, DocumentUtils.GenerateObjectMoniker(toObject));

          // toObject is described like fromObject and compared; if they differ, it is copied onto
          // fromObject, and the group or the object is reported.
          toObject.DescribeAs(fromObject);
          bool alteredPrivileges = !Object.Equals(toObject, fromObject);
          if (alteredPrivileges)
          {
            toObject.CopyTo(fromObject, true);
            if (principalGroup != null)
              resultObject = principalGroup;
            else
              resultObject = toObject;
          }
        }

        else
        {
          // The open non-group object was deleted elsewhere. If it had edits and the user declines
          // to close, it stays open as a new unsaved object in NewObject mode; otherwise its
          // modified flag is cleared.
          if (principalGroup == null)
          {
            if (IsObjectModified)
            {
              if (!Devart.Shell.ServiceManager.Messages.AskQuestionFormatted(this, SR.AskCloseOnDelete, this.Name))
              {
                Mode = DbSecurityManagerModes.NewObject;
                activeObject.ObjectState = DbObjectState.New;
                activeObject.IsNotCreated = true;
                activeObject.CopyTo(eventObject, true);
                hierarchyControl.HideSelection();
                IsObjectModified = true;
              }
              else
                IsObjectModified = false;
            }
            else
              IsObjectModified = false;
            return null;
          }
        }
      }
      return resultObject;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnSelectedNodeChanged(DbObject eventObject, DbObject activeObject)
    {
      bool hasChanges = false;
      DbPrincipalGroup principalGroup = eventObject as DbPrincipalGroup;
      DbPrincipalGroup eventGroup = null;

      // hasChanges is set only when users were removed from a group.
      IDbObject dbObject = getTreeNodeChanges(eventObject, activeObject, out hasChanges);
      IDbPrincipal principal = null;

      if (principalGroup != null)
      {
        eventGroup = (DbPrincipalGroup)activeObject;
        // A group reduced to one user is shown as that user's editor, using the matching user from
        // the active group copy.
        if (principalGroup.Users.Count == 1)
        {
          dbObject = (DbObject)principalGroup.Users[0];
          principalGroup = null;
          principal = eventGroup.Users[0];
        }
        else if (principalGroup.Users.Count == 0)
        {
          if (IsObjectModified)
          {
            ServiceManager.Messages.ShowWarning(CurrentEditorControl, SR.AllUsersHaveBeenRemoved);
            IsObjectModified = false;
          }
          return;
        }
      }

      // A changed object replaces the editor only if isDocumentModified allows it; the flag is
      // then cleared.
      if ((dbObject != null) && isDocumentModified)
      {
        ShowEditor(dbObject);
        IsObjectModified = false;
      }
      else if (hasChanges)
      {
        // After removals, a single remaining user is shown and stays modified, a larger group is
        // reloaded, and a warning follows in both cases.
        if (principal != null)
        {
          ShowEditor(dbObject);
          CurrentEditorControl.Reload((IDbObject)principal, false);
          IsObjectModified = true;
        }
        else
        {
          CurrentEditorControl.Reload((IDbObject)eventGroup, false);
        }

        ServiceManager.Messages.ShowWarning(CurrentEditorControl, SR.SomeUsersHaveBeenRemoved);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void resetGroup(DbPrincipalGroup group)
    {
      // Commits the group's pending modifications, then resets its privileges.
      group.ApplyModifications();
      group.ResetPrivileges();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void updateListXModifiedObjects()
    {
      // The keys are copied because removing from a dictionary while enumerating it throws
      // InvalidOperationException.
      ICollection<DbObject> keys = new List<DbObject>(XmodifiedObjects.Keys);

      foreach (DbObject changed in keys)
        if (!isCurrentObjectEditing(changed))
          XmodifiedObjects.Remove(changed);
    }

    #endregion

    #region Initialize Component
    /// <summary>
    /// Builds the controls with layout suspended: Panel1 holds the tree, header buttons and border
    /// lines, Panel2 the watermark, header labels and lines, and editors are added to Panel2 later.
    /// Panel1 is fixed so resizing changes only the editor side, and the tree receives SaveChanges
    /// and ShowEditor as its callbacks.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void InitializeComponent()
    {
      this.btRefresh = new BarButtonItem();
      this.btStopRefresh = new BarButtonItem();
      this.btSave = new BarButtonItem();
      this.btUndo = new BarButtonItem();
      this.btShowSql = new BarButtonItem();
      this.pmNewObject = new PopupMenu();

      this.splitterSecurity = new SplitContainerControl();
      this.lbEditor = new LabelControl();
      this.lbTarget = new LabelControl();
      this.pnHeaderPanel1 = new PanelControl();
      this.pnHeaderPanel2 = new PanelControl();
      btnCreate = new DropDownButton();
      btnDelete = new SimpleButton();
      hierarchyControl = new DbSecurityHierarchyControl();
      this.watermark = new CustomLinkLabel();

      this.lineHeaderPanel1 = new LineControl();
      this.lineHeaderPanel2 = new LineControl();
      this.lineTopPanel1 = new BorderControl();
      this.lineRightPanel1 = new BorderControl();
      this.lineTopPanel2 = new BorderControl();
      this.lineRightPanel2 = new BorderControl();

      ((ISupportInitialize)(this.barManager)).BeginInit();
      ((ISupportInitialize)(this.barAndDockingController)).BeginInit();

      this.pnHeaderPanel1.SuspendLayout();
      this.pnHeaderPanel2.SuspendLayout();

      this.splitterSecurity.SuspendLayout();
      this.SuspendLayout();

      // 
      // splitterSecurity
      // 
      this.splitterSecurity.Name = "splitterSecurity";
      this.splitterSecurity.Dock = DockStyle.Fill;
      this.splitterSecurity.Size = new System.Drawing.Size(200, 150);
      this.splitterSecurity.Width = 400;
      this.splitterSecurity.SplitterPosition = 212;
      this.splitterSecurity.FixedPanel = SplitFixedPanel.Panel1;
      this.splitterSecurity.TabIndex = 0;
      this.splitterSecurity.TabStop = false;
      this.splitterSecurity.Panel1.MinSize = 212;
      this.splitterSecurity.Panel1.Controls.Add(this.hierarchyControl);
      this.splitterSecurity.Panel1.Controls.Add(lineHeaderPanel1);
      this.splitterSecurity.Panel1.Controls.Add(pnHeaderPanel1);
      this.splitterSecurity.Panel1.Controls.Add(lineRightPanel2);
      this.splitterSecurity.Panel1.Controls.Add(lineTopPanel1);
      this.splitterSecurity.Panel2.Controls.Add(this.watermark);
      this.splitterSecurity.Panel2.Controls.Add(this.lineHeaderPanel2);
      this.splitterSecurity.Panel2.Controls.Add(this.pnHeaderPanel2);
      this.splitterSecurity.Panel2.Controls.Add(this.lineRightPanel1);
      this.splitterSecurity.Panel2.Controls.Add(this.lineTopPanel2);
      this.splitterSecurity.Panel2.Enter += new EventHandler(this.pnSplitSecurity_Panel2_Enter);
      this.splitterSecurity.Panel2.Leave += new EventHandler(this.SecurityManager_GotFocus);

      this.lineTopPanel1.Dock = DockStyle.Top;
      this.lineTopPanel1.Height = 1;
      this.lineTopPanel1.Name = "lineTopPanel1";
      this.lineRightPanel2.Dock = DockStyle.Right;
      this.lineRightPanel2.Width = 1;
      this.lineRightPanel2.Name = "lineRightPanel1";

      this.lineTopPanel2.Dock = DockStyle.Top;
      this.lineTopPanel2.Height = 1;
      this.lineTopPanel2.Name = "lineTopPanel2";
      this.lineRightPanel1.Dock = DockStyle.Left;
      this.lineRightPanel1.Width = 1;
      this.lineRightPanel1.Name = "lineRightPanel1";

      this.lineHeaderPanel1.Dock = DockStyle.Top;
      this.lineHeaderPanel1.Height = 1;
      this.lineHeaderPanel1.Name = "lineHeaderPanel1";
      this.lineHeaderPanel2.Dock = DockStyle.Top;
      this.lineHeaderPanel2.Height = 1;
      this.lineHeaderPanel2.Name = "lineHeaderPanel2";

      this.lbEditor.Location = new Point(5, 7);
      this.lbEditor.AutoSize = true;
      this.lbEditor.Name = "lbEditor";
      this.lbEditor.Margin = new Padding(0);
      this.lbEditor.DoubleClick += new EventHandler(this.lbTarget_DoubleClick);

      this.lbTarget.Location = new Point(5, 7);
      this.lbTarget.AutoSize = true;
      this.lbTarget.Name = "lbTarget";
      this.lbTarget.Margin = new Padding(0);
      this.lbTarget.Font = VisualStyleConstants.FontUIBold;
      this.lbTarget.DoubleClick += new EventHandler(this.lbTarget_DoubleClick);

      this.btnCreate.DropDownControl = this.pmNewObject;
      this.btnCreate.Location = new Point(SpacerWidth, SpacerWidth);
      this.btnCreate.Name = "btnCreate";
      this.btnCreate.ShowArrowButton = false;
      this.btnCreate.KeyDown += new KeyEventHandler(this.btnCreate_KeyDown);
      this.btnCreate.Size = new Size(100, 23);
      this.btnCreate.TabIndex = 1;
      this.btnCreate.Click += new EventHandler(this.btnCreate_Click);

      this.btnDelete.Location = new Point(108, SpacerWidth);
      this.btnDelete.Name = "btnDelete";
      this.btnDelete.Text = "Delete";
      this.btnDelete.Size = new Size(100, 23);
      this.btnDelete.TabIndex = 2;
      this.btnDelete.Click += new EventHandler(this.btnDelete_Click);

      this.pnHeaderPanel1.Dock = DockStyle.Top;
      this.pnHeaderPanel1.Controls.Add(this.btnCreate);
      this.pnHeaderPanel1.Controls.Add(this.btnDelete);
      this.pnHeaderPanel1.BorderStyle = BorderStyles.NoBorder;
      this.pnHeaderPanel1.Name = "pnHeaderPanel1";
      this.pnHeaderPanel1.Size = new System.Drawing.Size(100, 32);
      this.pnHeaderPanel1.TabIndex = 1;

      this.pnHeaderPanel2.Dock = DockStyle.Top;
      this.pnHeaderPanel2.BorderStyle = BorderStyles.NoBorder;
      this.pnHeaderPanel2.Controls.Add(this.lbTarget);
      this.pnHeaderPanel2.Controls.Add(this.lbEditor);      
      this.pnHeaderPanel2.Name = "pnHeaderPanel2";
      this.pnHeaderPanel2.Size = new System.Drawing.Size(100, 32);
      this.pnHeaderPanel2.TabIndex = 1;

      this.barManager.Form = this;
      this.barManager.Items.AddRange(new BarItem[] {
            this.btRefresh,
            this.btStopRefresh,
            this.btSave,
            this.btUndo,
            this.btShowSql});
      this.barManager.MaxItemId = 1;
      this.toolBar.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
            new LinkPersistInfo(this.btRefresh),
            new LinkPersistInfo(this.btStopRefresh),
            new LinkPersistInfo(this.btSave, true),
            new LinkPersistInfo(this.btUndo),
            new LinkPersistInfo(this.btShowSql, true)});

      this.btRefresh.Enabled = false;
      this.btRefresh.Id = 0;
      this.btStopRefresh.Id = 1;
      this.btStopRefresh.Enabled = false;

      this.pmNewObject.Manager = this.barManager;
      this.pmNewObject.Name = "pmNewObject";

      this.btSave.Enabled = false;
      this.btSave.Id = 4;
      this.btSave.PaintStyle = BarItemPaintStyle.CaptionGlyph;
      this.btUndo.Enabled = false;
      this.btUndo.Id = 5;
      this.btUndo.PaintStyle = BarItemPaintStyle.CaptionGlyph;
      this.btShowSql.Caption = "View Changes";
      this.btShowSql.Enabled = false;
      this.btShowSql.Id = 6;
      this.btShowSql.ItemClick += new ItemClickEventHandler(this.btShowSql_ItemClick);
      this.btShowSql.Hint = "View Changes as SQL in the New Window";
      this.btShowSql.PaintStyle = BarItemPaintStyle.CaptionGlyph;

      this.hierarchyControl.IsCollectionViewerSupported = IsCollectionViewerSupported;
      this.hierarchyControl.Dock = DockStyle.Fill;
      this.hierarchyControl.SaveChangesAction = SaveChanges;
      this.hierarchyControl.ShowEditorAction = ShowEditor;
      this.hierarchyControl.TabIndex = 2;
      this.hierarchyControl.Unlock += new EventHandler<UnlockEventArgs>(this.securityManager_Unlocked);
      this.hierarchyControl.Lock += new EventHandler(securityManager_Locked);
      this.hierarchyControl.HierarchyError += new EventHandler<HierarchyAsyncErrorEventArgs>(hierarchyControl_HierarchyError);
      this.hierarchyControl.GotFocus += new EventHandler(this.hierarchyControl_GotFocus);
      this.hierarchyControl.LostFocus += new EventHandler(this.SecurityManager_GotFocus);

      this.watermark.AutoSize = false;
      this.watermark.Dock = DockStyle.Fill;
      this.watermark.Location = new Point(0, 60);
      this.watermark.Name = "watermark";
      this.watermark.Size = new System.Drawing.Size(150, 25);
      this.watermark.TabIndex = 1;
      this.watermark.TextAlign = ContentAlignment.MiddleCenter;
      this.watermark.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.watermark_LinkClicked);

      this.Controls.Add(this.splitterSecurity);
      this.Name = "DbSecurityManager";
      this.Size = new System.Drawing.Size(608, 456);
      this.Enter += new EventHandler(this.SecurityManager_GotFocus);
      this.splitterSecurity.ResumeLayout(false);

      ((ISupportInitialize)(this.barManager)).EndInit();
      ((ISupportInitialize)(this.barAndDockingController)).EndInit();
      this.ResumeLayout(false);

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void InitializeConfiguration()
    {
      // Localized texts replace the literals set in InitializeComponent, so this must run after
      // it.
      btShowSql.Hint = ProviderRes.DbSecurityManager_btShowSql_Hint;
      this.btnDelete.Text = ProviderRes.DbSecurityManager_btnDelete_Text;
      this.btShowSql.Caption = ProviderRes.DbSecurityManager_btShowSql_Caption;
    }
    #endregion

    #region Events
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void btnCreate_KeyDown(object sender, KeyEventArgs e)
    {
      // Alt+Down opens the new-object menu from the keyboard.
      if (e.Alt && e.KeyCode == Keys.Down)
        btnCreate.ShowDropDown();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CurrentEditorControl_DbObjectChanged(object s, EventArgs e)
    {
      IsObjectModified = true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void viewer_ObjectSelected(object sender, EventArgs e)
    {
      // A viewer's chosen object is looked up in the tree; SelectedObject must be an IDbObject.
      hierarchyControl.SelectObject((IDbObject)((IDbObjectCollectionViewer)sender).SelectedObject);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void viewer_SelectedObjectChanged(object sender, EventArgs e)
    {
      setWindowSelectedObject();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void btShowSql_ItemClick(object sender, ItemClickEventArgs e)
    {
      ShowChangesScript();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void btnCreate_Click(object sender, EventArgs e)
    {
      CreateClicked();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void btnDelete_Click(object sender, EventArgs e)
    {
      hierarchyControl.DeleteSelectedNodes();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void securityManager_Unlocked(object sender, UnlockEventArgs e)
    {
      // Queued outside changes are reconciled once the tree unlocks; the queue is cleared in
      // finally, so a failed or cancelled reconciliation leaves no stale entries.
      this.UpdateControls();

      if (XmodifiedObjects.Count != 0 && CurrentEditorControl != null)
      {
        try
        {
          OnSelectedNodeChanged(CurrentEditorControl.DbObjectEditor.GetDbObject(), CurrentEditorControl.DbObjectEditor.LocalObject);
        }
        finally
        {
          XmodifiedObjects.Clear();
        }
      }

      // After a tree error the mode is left as the error handler set it.
      if (e.AfterError)
        return;

      // With nodes loaded and NoRights, the selection is re-prepared; an empty tree falls back to
      // None unless an unsaved new object is open.
      if (hierarchyControl.Nodes.Count > 0)
      {
        if (Mode == DbSecurityManagerModes.NoRights)
          hierarchyControl.PrepareGoToDocument(hierarchyControl.SelectedNodes);
      }
      else
      {
        if (Mode != DbSecurityManagerModes.NewObject)
          Mode = DbSecurityManagerModes.None;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void securityManager_Locked(object sender, EventArgs e)
    {
      UpdateControls();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void hierarchyControl_HierarchyError(object sender, HierarchyAsyncErrorEventArgs e)
    {
      // Tree errors show the no-rights watermark; a fatal connection error swaps in the refresh
      // link.
      Mode = DbSecurityManagerModes.NoRights;
      if (ConnectionSupport.IsFatalError(e.Exception))
        CreateWatermarkRefreshLink();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void watermark_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
    {
      // The watermark link works only while Refresh is enabled.
      if (btRefresh.Enabled)
        btRefresh.PerformClick();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SecurityHierarchy_NodeDeleted(object sender, NodeEventArgs e)
    {
      OnNodeDeleted(e.Node);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SecurityHierarchy_RefreshStarted(object sender, NodeEventArgs e)
    {
      // A refresh rebuilds the tree, so queued changes are dropped.
      XmodifiedObjects.Clear();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SecurityHierarchy_NodeChanged(object sender, NodeEventArgs e)
    {
      DbObject dbObject = e.Node.NodeObject as DbObject;
      // Only the first change of an object is recorded; an existing entry, including Deleted, is
      // kept.
      if (dbObject != null && !XmodifiedObjects.ContainsKey(dbObject))
      {
        XmodifiedObjects.Add(dbObject, ChangeKind.Update);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SecurityManager_GotFocus(object s, EventArgs e)
    {
      UpdateHelpKeyword(s);
      UpdateControls();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void hierarchyControl_GotFocus(object s, EventArgs e)
    {
      // Focusing the tree also publishes its selection to the window.
      SecurityManager_GotFocus(s, e);
      setWindowSelectedObject();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void pnSplitSecurity_Panel2_Enter(object s, EventArgs e)
    {
      // With an editor open, its local object becomes the window's selected object; with neither
      // editor nor viewer, the cast yields null and the base help keyword is kept.
      if (CurrentEditorControl != null)
      {
        SecurityManager_GotFocus(CurrentEditorControl.DbObjectEditor, e);
        ((ISelectedObjectsContainer)this.Window).SelectedObject = CurrentEditorControl.DbObjectEditor.LocalObject;
      }
      else if (ShowViewerForCollection && CurrentCollectionViewer != null)
        SecurityManager_GotFocus(CurrentCollectionViewer, e);
      else
        SecurityManager_GotFocus(s as DbObjectEditor, e);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void lbTarget_DoubleClick(object sender, EventArgs e)
    {
      OnLabelTargetDoubleClick();
    }

    #endregion

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RegisterCommandHandlers()
    {
      // Each shell command gets an execute handler and an update handler that sets its enabled
      // state.
      this.RegisterCommandHandlers("Refresh", "Standard",
        CommandHandler_Refresh, CommandHandler_Refresh_Update);

      this.RegisterCommandHandlers("StopRefresh", "Standard",
        CommandHandler_StopRefresh, CommandHandler_StopRefresh_Update);

      this.RegisterCommandHandlers("Save", "Standard",
        CommandHandler_Save, CommandHandler_Save_Update);

      this.RegisterCommandHandlers("Undo", "Standard",
        CommandHandler_Undo, CommandHandler_Undo_Update);
    }

    #region ISecurityManager Members
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ShowObjectPrivileges(IDbObject dbObject)
    {
      // A principal is opened directly; any other object opens the current connection user with
      // that object's privileges in focus.
      bool isPrincipal = dbObject is IDbPrincipal;
      IDbObject principal = isPrincipal ? dbObject : this.ConnectionCurrentUser;
      IDbObject activeObject = EditingObject;
      if ((activeObject != null) && (dbObject != null) &&
          (activeObject.GetPath() == principal.GetPath()))
      {
        // The same principal is already open, so privileges are shown now instead of through
        // privilegedObject.
        if (!isPrincipal)
          FindPrivilegesObject(dbObject);
      }
      else if (!isPrincipal)
        privilegedObject = dbObject;

      // Selecting the node goes through the tree's callbacks, which prompt for unsaved edits and
      // then call ShowEditor.
      hierarchyControl.Hierarchy.SchemaType = this.SchemaType;
      hierarchyControl.SelectObject(principal);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CommandHandler_Refresh(ICommand command, ref CommandStatus status, object objParameter)
    {
      // A focused child other than the tree handles Refresh itself, but only when hierarchies
      // exist.
      if (ActiveCommandTarget != null && ActiveCommandTarget != hierarchyControl && hierarchyControl.HasHierarchies)
      {
        status = CommandStatus.LeaveDefaultProcessing;
        return;
      }

      hierarchyControl.RefreshSecurity(SchemaType);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CommandHandler_Refresh_Update(ICommand command, ref CommandStatus status, object objParameter)
    {
      if (ActiveCommandTarget != null && ActiveCommandTarget != hierarchyControl)
      {
        status = CommandStatus.LeaveDefaultProcessing;
        return;
      }

      // Refresh is enabled with a connection and no refresh already running.
      command.Enabled = ConnectionSupport != null && (hierarchyControl.Hierarchy == null || !hierarchyControl.Hierarchy.IsRefreshing);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CommandHandler_StopRefresh(ICommand command, ref CommandStatus status, object objParameter)
    {
      if (ActiveCommandTarget != null && ActiveCommandTarget != hierarchyControl)
      {
        status = CommandStatus.LeaveDefaultProcessing;
        return;
      }

      // Stops the tree's running operation.
      hierarchyControl.CancelOperation();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CommandHandler_StopRefresh_Update(ICommand command, ref CommandStatus status, object objParameter)
    {
      if (ActiveCommandTarget != null && ActiveCommandTarget != hierarchyControl)
      {
        status = CommandStatus.LeaveDefaultProcessing;
        return;
      }

      command.Enabled = hierarchyControl.Hierarchy != null && hierarchyControl.Hierarchy.IsRefreshing;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CommandHandler_Save(ICommand command, ref CommandStatus status, object objParameter)
    {
      // Exceptions from ApplyChanges, including cancellation, leave this handler unhandled.
      ApplyChanges();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CommandHandler_Save_Update(ICommand command, ref CommandStatus status, object objParameter)
    {
      command.Enabled = IsObjectModified;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CommandHandler_Undo(ICommand command, ref CommandStatus status, object objParameter)
    {
      RejectChanges();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CommandHandler_Undo_Update(ICommand command, ref CommandStatus status, object objParameter)
    {
      // Undo applies only to existing objects with edits; a new object has nothing to revert to.
      command.Enabled = IsObjectModified && EditingObject != null && EditingObject.ObjectState != DbObjectState.New;
    }
    #endregion
  }
}
