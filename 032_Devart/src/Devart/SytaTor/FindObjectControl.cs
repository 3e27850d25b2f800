/*
 * Implements a tool-window panel that gathers search settings (search text, search mode,
 * databases, object types and match options) and passes them to a per-provider find object that
 * runs the search. Find objects are created once per database provider, cached by provider Guid,
 * and subscribed to start/stop events that switch the Start button caption. Each connection change
 * rebinds the cached object to the new connection. The `databases` collection, the `fullStatus`
 * text and the checked popup list are kept in step: the popup is filled from the provider plus the
 * current selection, and closing it rebuilds the selection. Option check boxes and the two MRU
 * lists are loaded from the current-user registry when the handle is created and saved when it is
 * destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using Microsoft.Win32;
using System.Drawing;
using System.Text;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Common;
using Devart.Shell.Controls;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.Utils.Win;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Devart.SytaTor.Controls;
using Devart.SytaTor.Data;
using Devart.SytaTor.Utils;
using Devart.SytaTor.Interfaces;

namespace Devart.SytaTor
{
  /// <summary>
  /// Tool-window control for object search. It keeps one find object per provider, and the
  /// isInternalCheck flag stops check-box handlers from re-entering each other while the code
  /// itself changes check states.
  /// </summary>
  public class FindObjectControl : ConnectableToolWindowControl, IFindObjectControl, IConnectable
  {
    #region protected memners
    protected CheckEdit chkAllDatabases;
    protected CheckEdit chkWildCards;
    protected CheckedListBoxControl lbxDatabases;
    protected SimpleButton btStart;
    protected MRUEdit cbFindWhat;
    /// <summary>
    /// Selected database names in the order they were added. They are joined into the status text
    /// and passed to the find object as owners when a search starts.
    /// </summary>
    protected System.Collections.Specialized.StringCollection databases = new System.Collections.Specialized.StringCollection();
    #endregion
    #region private members
    /// <summary>
    /// Find object for the current connection. It is null when the provider creates none, or after
    /// the connection's node has been deleted.
    /// </summary>
    private IDbObjectFindProvider findProvider;
    /// <summary>
    /// Cache of find objects keyed by provider Guid. Each object is added once, when its event
    /// handlers are attached.
    /// </summary>
    private Hashtable findProviders;
    private System.ComponentModel.Container components = null;
    private MRUEdit cbObjectName;
    private PopupContainerControl popupDatabases;
    private PopupContainerEdit cbOwner;
    private CheckEdit chkSelectAll;
    private SimpleButton btSourseObjects;
    private LabelControl lbObjectType;
    private CheckEdit rbFullText;
    private CheckEdit rbDataSearch;
    private CheckEdit rbSimpleSearch;
    private LabelControl lbNameFilter;
    private LabelControl lbFindWhat;
    private LabelControl lbOwner;
    private ConnectionComboBox cbConnection;
    private LabelControl lbConnection;
    /// <summary>
    /// Text shown in the database box; cbOwner_QueryDisplayText always displays this value.
    /// </summary>
    private string fullStatus = "";
    private DevExpress.XtraTreeList.TreeList tvObjectTypeView;
    private ExpandableControl exLookIn;
    private ExpandableControl exFindOptions;
    private CheckEdit chkCase;
    private CheckEdit chkWholWord;
    private CheckEdit chkTextOutput;
    /// <summary>
    /// A single delegate instance that InitializeComponent attaches to the ExpandedChanged event of
    /// both expandable panels.
    /// </summary>
    private System.EventHandler expandableControlExpanded;
    /// <summary>
    /// Set while code changes check states, so the check handlers return early instead of
    /// recomputing or cascading.
    /// </summary>
    private bool isInternalCheck = false;
    #endregion
    #region constructor
    public FindObjectControl()
      : base(Guid.Empty)
    {
			this.HelpKeyword = DbHelpKeywords.FindObjects;
      findProviders = new Hashtable();
      // Must be created before InitializeComponent, which attaches this delegate to the panels;
      // assigned later, the panels would be given a null handler.
      this.expandableControlExpanded = new System.EventHandler(this.expandableControlExpanded_Handler);

      InitializeComponent();
      // Runs after InitializeComponent so the resource texts replace the designer texts.
      Localization();

      tvObjectTypeView.SelectImageList = ServiceManager.Images.ImageList;
      // btStart_Click compares the caption with this exact string to choose between starting and
      // cancelling, so this line must follow Localization, which sets a different caption.
      btStart.Text = SytaTor.CommonServicesSR.FindObjectForm_StartSearch;

      exFindOptions.Parent = this;
      exFindOptions.IsExpanded = false;
      exLookIn.Parent = this;

      exFindOptions.Text = SytaTor.CommonServicesSR.FindOptions;
      exLookIn.Text = SytaTor.CommonServicesSR.LookIn;

      // The handler removes itself on the first show and collapses both panels once.
      this.VisibleChanged += this_VisibleChanged_Handler;

      cbConnection.Provider = this.Provider;

      IDataConnectionService dataConnectionService = ServiceManager.GetService<IDataConnectionService>();
      // Detached again in Dispose.
      dataConnectionService.NodeDeleted += new EventHandler<NodeEventArgs>(DataConnectionService_NodeDeleted);

      lbObjectType.SendToBack();
    }
    #endregion
    #region overridings properties
    /// <summary>
    /// Height reaches the bottom of the Start button, plus 8 pixels, plus twice a system metric
    /// read as a border width. Example: bottom 573 and metric 4 give 573 + 8 + 8 = 589.
    /// </summary>
    public override System.Drawing.Size FloatingSize
    {
      get
      {
        // Reads system metric 33 through the native call; its value is treated here as the border
        // width.
        int borderWidth = UnsafeNativeMethods.GetSystemMetrics(33);
        return new Size(ClientSize.Width, btStart.Bottom + 8 + borderWidth * 2);
      }
    }
    #endregion
    #region private members
    private string initialDatabase = null;
    public string InitialDatabase
    {
      get
      {
        return this.initialDatabase;
      }
      // Clearing Tag makes FillDatabaseList rebuild the list on the next popup. A null value
      // leaves no database selected. A non-empty value becomes the only selection. An empty value
      // takes the database from the connection, but only when the window can take focus or
      // connects on activation.
      set
      {
        lbxDatabases.Tag = null; //clear cached items
        lbxDatabases.Items.Clear();

        this.initialDatabase = value;
        databases.Clear();
        cbOwner.Text = fullStatus = string.Empty;

        if (value != null)
        {
            if (value != string.Empty)
        {
            databases.Add(value);
              // With one database the status is just that name.
              fullStatus = GetStatusString();
              cbOwner.Text = fullStatus;
            }
            else if (((Visible && CanFocus) || ConnectOnActivate) && ConnectionSupport != null) // none yet when the window was shown first by Find Object: its connection set while hidden was dropped
        {
          try
          {
            if (ConnectionSupport.Database != string.Empty)
            {
              fullStatus = ConnectionSupport.Database;
              	// The connection's database name is both selected and shown.
              	databases.Add(ConnectionSupport.Database);
            }
            else 
                {
              		// With no databases selected the joined status is an empty string.
              		fullStatus = GetStatusString();
            }
            	cbOwner.Text = fullStatus;
          }
          catch (Exception e)
          {
            // Connection errors go to the shell's handler instead of leaving the setter.
            ServiceManager.HandleException(this, e);
          }
        }
      }
    }
    }
    protected override DevExpress.XtraEditors.ComboBoxEdit ConnectionListComboBox
    {
      get
      {
        return cbConnection;
      }
    }
    protected override bool MultypleProvidersSupported
    {
      get
      {
        return true;
      }
    }
    #endregion
    /// <summary>
    /// Returns null for a provider whose find object has not yet been created or could not be
    /// created.
    /// </summary>
    public IDbObjectFindProvider GetFindProvider(Guid guidId)
    {
      return (IDbObjectFindProvider)findProviders[guidId];
    }
    public void SetProvider(Guid provider)
    {
      this.Provider = provider;
    }
    /// <summary>
    /// Focuses the search box and selects all its text. The selection is posted with BeginInvoke so
    /// it runs after focus handling; BeginInvoke needs a window handle, which is why one is created
    /// first.
    /// </summary>
    public override void OnToolWindowActivated()
    {
      base.OnToolWindowActivated();
      if (ServiceManager.Shell.IdeType == IdeType.VSIX)
      {
        this.OnFloatingSizeChanged();
      }

      if (!cbFindWhat.ContainsFocus)
        cbFindWhat.Focus(); 

      if (!this.IsHandleCreated)
        this.CreateHandle();
      this.BeginInvoke((MethodInvoker)delegate
      {
        this.cbFindWhat.SelectionStart = 0;
        this.cbFindWhat.SelectionLength = this.cbFindWhat.Text.Length;
      });
    }
    /// <summary>
    /// Positions the panels and the Start button once the control loads.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      RecalculateControlRects();
    }
    #region private funcmembers
    /// <summary>
    /// Joins the selected names with "; ". Example: A, B, C gives "A; B; C". An empty selection
    /// gives "".
    /// </summary>
    private string GetStatusString()
    {
      StringBuilder sbStatus = new StringBuilder();
      int databaseCount = databases.Count;
      for (int i = 0; i < databaseCount; i++)
      {
        sbStatus.Append(databases[i]);
        if (i < databaseCount - 1)
          sbStatus.Append("; ");
      }
      return sbStatus.ToString();
    }
    /// <summary>
    /// Checks only backslash escapes: each backslash must be followed by ?, * or another backslash.
    /// Example: "a\*b" passes, "a\b" fails, and a trailing "\" fails. Every other character, and
    /// the empty string, passes.
    /// </summary>
    private bool IsMask(string mask)
    {
      string wildCardChars = "?*\\";
      for (int i = 0; i < mask.Length; i++)
      {
        if (mask[i] == '\\')
        {
          if (i < mask.Length - 1)
          {
            if (wildCardChars.IndexOf(mask[i + 1]) < 0)
              return false;
            else
              i++;
          }
          else
            return false;
        }
      }
      return true;
    }
    /// <summary>
    /// Tag marks the item list as built. A rebuild merges the provider's databases with selected
    /// names the provider did not return. Check marks are then synced to `databases`, and the first
    /// checked item is selected. Example: provider [master, sales] with selection [sales, archive]
    /// gives items archive, master, sales (the list sorts ascending), with archive and sales
    /// checked.
    /// </summary>
    private void FillDatabaseList()
    {
      if (lbxDatabases.Tag == null)
      {
        ArrayList databaseNames = new ArrayList();
        // Uses findProvider without a null check; cbOwner_QueryPopUp only calls this method when
        // findProvider is set.
        databaseNames.AddRange(findProvider.GetAvailableDatabases());

        for (int i = 0; i < databases.Count; i++)
        {
          if (databaseNames.IndexOf(databases[i]) < 0)
            databaseNames.Add(databases[i]);
        }

        lbxDatabases.Items.Clear();
        for (int i = 0; i < databaseNames.Count; i++)
        {
          lbxDatabases.Items.Add(new CheckedListBoxItem(databaseNames[i].ToString()));
        }
        lbxDatabases.Tag = true;
      }

      // Runs on every popup, not only after a rebuild, so the check marks always match the current
      // selection.
      for (int i = 0; i < lbxDatabases.Items.Count; i++)
      {
        bool checkfound = false;
        for (int j = 0; j < databases.Count; j++)
        {
          if ((string)lbxDatabases.Items[i].Value == databases[j])
          {
            lbxDatabases.SetItemChecked(i, true);
            checkfound = true;
            break;
          }
        }
        if (!checkfound)
          lbxDatabases.SetItemChecked(i, false);
      }

      for (int i = 0; i < lbxDatabases.Items.Count; i++)
      {
        if (lbxDatabases.Items[i].CheckState == CheckState.Checked)
        {
          lbxDatabases.SelectedIndex = i;
          break;
        }
      }
    }
    /// <summary>
    /// Creates the provider's find object through the provider service the first time a provider is
    /// seen. NotSupportedException gives null, which is not cached, so creation is tried again next
    /// time. Events are attached only at creation, so each object is subscribed once. Cached
    /// objects are given the current connection on every call.
    /// </summary>
    private IDbObjectFindProvider GetFindProvider(IDataConnectionSupport connectionSupport)
    {
      IDbObjectFindProvider provider;
      if (!findProviders.ContainsKey(connectionSupport.Provider))
      {
        try
        {
          IDatabaseProviderService dbProviderService = ServiceManager.GetService<IDatabaseProviderService>();
          provider = (IDbObjectFindProvider)dbProviderService[connectionSupport.Provider].CreateObject("ObjectFindProvider");
        }
        catch (NotSupportedException)
        {
          provider = null;
        }

        if (provider == null)
            return null;

        provider.OperationStart += new EventHandler(findProvider_OperationStart);
        provider.OperationStop += new EventHandler<Devart.Shell.EventArgs<bool>>(findProvider_OperationStop);
        findProviders.Add(connectionSupport.Provider, provider);
      }
      else
        provider = (IDbObjectFindProvider)findProviders[connectionSupport.Provider];
      provider.ConnectionSupport = connectionSupport;
      return provider;
    }
    /// <summary>
    /// Rebuilds the type tree for the current search mode. All types are checked when the tree was
    /// empty or Select all is checked; otherwise a type keeps its check by name. Setting
    /// isInternalCheck matters because RecalculateCheckSelectAllState changes chkSelectAll, whose
    /// handler would otherwise check or uncheck every node.
    /// </summary>
    private void ObjectType_CheckChanged()
    {
      isInternalCheck = true;
      try
      {
        // Counted before ClearNodes, so "empty" means the tree held no types before this rebuild.
        bool checkAll = GetObjectTypes(false).Count == 0 || chkSelectAll.Checked;
        tvObjectTypeView.Visible = false; //hide treelist before refreshing check states for nodes, after - make visible; otherwise treelist refreshes check states bitween setting nodes
        List<string> types = findProvider != null ? findProvider.GetSearchObjectTypes(CurrentMode) : null;
        List<string> checkedTypes = GetObjectTypes(true);
        tvObjectTypeView.ClearNodes();
        if (types != null)
          foreach (string objectType in types)
            AppendObjectType(objectType, checkAll || checkedTypes.Contains(objectType));
        RecalculateCheckSelectAllState();
        tvObjectTypeView.Visible = true;
      }
      finally
      {
        isInternalCheck = false;
      }
    }
    /// <summary>
    /// Example: with 5 types, 2 checked gives Indeterminate, 5 gives Checked and 0 gives Unchecked.
    /// An empty tree also gives Unchecked.
    /// </summary>
    private void RecalculateCheckSelectAllState()
    {
      int allCount = GetObjectTypes(false).Count;
      int selectedCount = GetObjectTypes(true).Count;
      chkSelectAll.CheckState = selectedCount == 0 ? CheckState.Unchecked : allCount == selectedCount ? CheckState.Checked : CheckState.Indeterminate;
    }
    /// <summary>
    /// Binds the find object to the new connection and re-enables the controls. It picks the
    /// database or schema label from a server property, and only when that property is supported
    /// and true. It then rebuilds the types for the new provider.
    /// </summary>
    protected void AfterConnectionSupportChange(IDataConnectionSupport connectionSupport)
    {
      findProvider = GetFindProvider(connectionSupport);

      btStart.Enabled = true;
      chkSelectAll.Enabled = true;
      btSourseObjects.Enabled = true;
      tvObjectTypeView.Enabled = true;

      bool UseSchemaInLocalization = connectionSupport.ServerInformation.IsPropertySupported("UseSchemaInLocalization")
      && (bool)connectionSupport.ServerInformation.GetProperty("UseSchemaInLocalization");

      if (UseSchemaInLocalization)
      {
        lbOwner.Text = SytaTor.CommonServicesSR.FindObjectControl_lbSchemaText;
      }
      else
      {
        lbOwner.Text = SytaTor.CommonServicesRes.FindObjectControl_lbOwner_Text;
      }
      // Rebuilds the title from the base caption, so only the current connection is shown.
      this.Text = SytaTor.CommonServicesRes.FindObjectControl_this_Text + " - [" + ConnectionSupport.DataConnection.Name + "]";

      ObjectType_CheckChanged();

      // SetConnectionSupport resets initialDatabase when the connection changes, so a new
      // connection seeds the selection from its own database and turns off "all databases".
      if (this.initialDatabase == null)
      {
          InitialDatabase = ConnectionSupport.Database;
          chkAllDatabases.CheckState = CheckState.Unchecked;
      }
    }
    #endregion
    #region overriding members
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // Removing a new delegate works because delegates compare equal by target and method.
      if (disposing)
      {
        IDataConnectionService dataConnectionService = ServiceManager.GetService<IDataConnectionService>();
        if (dataConnectionService != null)
          dataConnectionService.NodeDeleted -= new EventHandler<NodeEventArgs>(DataConnectionService_NodeDeleted);
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }
    /// <summary>
    /// CreateSubKey creates the options key if it is missing. Defaults are off for output as text,
    /// match case and whole word, and on for wildcards. Errors are only traced, so the check boxes
    /// keep their defaults. The MRU key is opened read-only; when it is missing, nothing is loaded.
    /// </summary>
    protected override void OnHandleCreated(System.EventArgs e)
    {
      string root = ServiceManager.Shell.GetRegistryRoot(Microsoft.Win32.RegistryHive.CurrentUser);
      RegistryKey key = null;
      try
      {
        key = Registry.CurrentUser.CreateSubKey(root + @"Tool Windows\Find Object");

        if (key != null)
        {
          chkTextOutput.Checked = Convert.ToBoolean(key.GetValue("OutputAsText", false));
          chkCase.Checked = Convert.ToBoolean(key.GetValue("MatchCase", false));
          chkWholWord.Checked = Convert.ToBoolean(key.GetValue("MatchWholeWord", false));
          chkWildCards.Checked = Convert.ToBoolean(key.GetValue("UseWildCards", true));
        }
      }
      catch (Exception ex)
      {
        Tracer.WriteException(ex);
      }
      finally
      {
        if (key != null)
          key.Close();
      }

      try
      {
        key = Registry.CurrentUser.OpenSubKey(root + @"MRU Lists\Find Object");

        if (key != null)
        {
          // One list object serves both MRU lists: its items are cleared and its MaxCount is reset
          // before the second load.
          Devart.Shell.Common.MruList list = new Devart.Shell.Common.MruList();
          list.MaxCount = cbObjectName.Properties.MaxItemCount;
          list.LoadFromRegistry(key, "ObjectName");
          foreach (string s in list.ItemList)
            cbObjectName.Properties.Items.Add(s);

          list.ItemList.Clear();
          list.MaxCount = cbFindWhat.Properties.MaxItemCount;
          list.LoadFromRegistry(key, "ObjectFindWhat");
          foreach (string s in list.ItemList)
            cbFindWhat.Properties.Items.Add(s);
        }
      }
      catch (Exception ex)
      {
        Tracer.WriteException(ex);
      }
      finally
      {
        if (key != null)
          key.Close();
      }

      // The base handler runs after the settings are restored.
      base.OnHandleCreated(e);
    }
    /// <summary>
    /// Mirrors OnHandleCreated: it writes the four options and both MRU lists, each capped at its
    /// combo's MaxItemCount. Registry errors are traced and do not stop the handle from being
    /// destroyed.
    /// </summary>
    protected override void OnHandleDestroyed(System.EventArgs e)
    {
      string root = ServiceManager.Shell.GetRegistryRoot(Microsoft.Win32.RegistryHive.CurrentUser);
      RegistryKey key = null;
      try
      {
        key = Registry.CurrentUser.CreateSubKey(root + @"Tool Windows\Find Object");

        if (key != null)
        {
          key.SetValue("MatchCase", chkCase.Checked);
          key.SetValue("MatchWholeWord", chkWholWord.Checked);
          key.SetValue("UseWildCards", chkWildCards.Checked);
          key.SetValue("OutputAsText", chkTextOutput.Checked);
        }
      }
      catch (Exception ex)
      {
        Tracer.WriteException(ex);
      }
      finally
      {
        if (key != null)
          key.Close();
      }

      try
      {
        key = Registry.CurrentUser.CreateSubKey(root + @"MRU Lists\Find Object");

        if (key != null)
        {
          Devart.Shell.Common.MruList list = new Devart.Shell.Common.MruList();
          list.MaxCount = cbObjectName.Properties.MaxItemCount;
          foreach (string s in cbObjectName.Properties.Items)
            list.AddItem(s);
          // ItemName is set before each save, and the list is cleared between the two uses.
          list.ItemName = "ObjectName";
          list.SaveToRegistry(key, "ObjectName");

          list.ItemList.Clear();
          list.MaxCount = cbFindWhat.Properties.MaxItemCount;
          foreach (string s in cbFindWhat.Properties.Items)
            list.AddItem(s);
          list.ItemName = "ObjectFindWhat";
          list.SaveToRegistry(key, "ObjectFindWhat");

        }
      }
      catch (Exception ex)
      {
        Tracer.WriteException(ex);
      }
      finally
      {
        if (key != null)
          key.Close();
      }
      base.OnHandleDestroyed(e);
    }
    /// <summary>
    /// Return makes the Start button active before the base dialog-key processing runs.
    /// </summary>
    protected override bool ProcessDialogKey(Keys keyData)
    {
      if (keyData == Keys.Return)
        this.ActiveControl = btStart;
      return base.ProcessDialogKey(keyData);
    }
    /// <summary>
    /// Returning false while a drop-down is open leaves its keys alone. Escape hides only a
    /// floating window. Enter starts the search directly, except in the BDS IDE and while Start is
    /// disabled.
    /// </summary>
    protected override bool ProcessKeyPreview(ref Message m)
    {
      if (cbFindWhat.IsPopupOpen || cbObjectName.IsPopupOpen || cbOwner.IsPopupOpen)
        return false;
      if ((m.Msg == NativeMethods.WM_KEYDOWN))
      {
        if (((int)m.WParam == (int)Keys.Escape) && this.Window.IsFloating)
        {
          Window.Visible = false;
          return true;
        }
        if (ServiceManager.Shell.IdeType != IdeType.BDS && ((int)m.WParam == (int)Keys.Enter) && btStart.Enabled)
        {
          btStart.Focus();
          this.btStart_Click(btStart, EventArgs.Empty);
          return true;
        }
      }

      return base.ProcessKeyPreview(ref m);
    }

    /// <summary>
    /// initialDatabase is cleared only for a different connection, so reselecting the same one
    /// keeps the database choice. Controls stay disabled when no connection remains.
    /// </summary>
    protected override void SetConnectionSupport(IDataConnectionSupport newConnectionSupport, bool silent)
    {
      if (this.ConnectionSupport != newConnectionSupport)
      {
        this.initialDatabase = null;
      }

      base.SetConnectionSupport(newConnectionSupport, silent);

      chkSelectAll.Enabled = false;
      btSourseObjects.Enabled = false;
      tvObjectTypeView.Enabled = false;
      btStart.Enabled = false;

      if (this.ConnectionSupport != null)
        AfterConnectionSupportChange(ConnectionSupport);
    }
    #endregion

    /// <summary>
    /// Acts only when the deleted node is the find object's own connection. It drops the find
    /// object, disables Start and clears both the database text and the type tree.
    /// </summary>
    private void DataConnectionService_NodeDeleted(object sender, NodeEventArgs e)
    {
      if (findProvider != null)
      if (findProvider.ConnectionSupport != null)
      if (findProvider.ConnectionSupport.DataConnection == e.Node)
      {
        findProvider = null;
        btStart.Enabled = false;
          cbOwner.Text = fullStatus = string.Empty;
          cbOwner.Refresh();
        tvObjectTypeView.ClearNodes();
      }
    }

    #region 4.0 text redraw methods ==========    
    /// <summary>
    /// Places the find options panel below the look-in panel and the start button below the find options panel.
    /// </summary>
    private void RecalculateControlRects()
    {
      // Example: if exLookIn ends at 513, exFindOptions starts at 523; with a height of 105 it
      // ends at 628, and Start moves to 638. The floating size then changes because it depends on
      // the button's bottom.
      int distance = 10;
      exFindOptions.Top = exLookIn.Bottom + distance;
      btStart.Top = exFindOptions.Bottom + distance;
      OnFloatingSizeChanged();
    }

    #endregion == 4.0 text redraw methods

    /// <summary>
    /// GetTypeGroupName(string.Empty) returning null means a flat tree. Otherwise the tree has two
    /// levels and group nodes are skipped. Node Tags hold the raw type names, not the displayed
    /// text.
    /// </summary>
    private List<string> GetObjectTypes(bool checkedOnly)
    {
      List<string> result = new List<string>();
      string groupName = findProvider != null ? findProvider.GetTypeGroupName(string.Empty) : null;
      if (groupName == null)
      {
        foreach (TreeListNode node in tvObjectTypeView.Nodes)
        {
          if (!checkedOnly || node.Checked)
            result.Add((string)node.Tag);
        }
      }
      else
      {
        foreach (TreeListNode groupNode in tvObjectTypeView.Nodes)
          foreach (TreeListNode node in groupNode.Nodes)
          {
            if (!checkedOnly || node.Checked)
              result.Add((string)node.Tag);
          }
      }
      return result;
    }
    /// <summary>
    /// A group node is created the first time its group is seen, tagged with the group name and
    /// given the group's "Folder" image. A type that already exists is not added again. A new type
    /// node shows the localized text and updates its group's check state.
    /// </summary>
    private void AppendObjectType(string objectType, bool checkAdded = false)
    {
      TreeListNodes nodes = null;
      TreeListNode typenode = null;

      string groupName = findProvider != null ? findProvider.GetTypeGroupName(objectType) : null;
      if (groupName == null)
      {
        nodes = this.tvObjectTypeView.Nodes;
      }
      else
      {
        typenode = FindNode(this.tvObjectTypeView.Nodes, groupName);
        if (typenode == null)
        {
          typenode = this.tvObjectTypeView.AppendNode(new object[] { groupName }, null);
          typenode.Tag = groupName;
          typenode.ImageIndex = typenode.SelectImageIndex = ServiceManager.Images.GetImageIndex(SytaTorUtils.GetImageByTypeCollection(groupName + "Folder"));
        }
        nodes = typenode.Nodes;
      }
      TreeListNode node = FindNode(nodes, objectType);
      if (node == null)
      {
        node = this.tvObjectTypeView.AppendNode(new object[] { SytaTorUtils.GetStringResourceByType(objectType, true) }, typenode);
        node.Tag = objectType;
        node.ImageIndex = node.SelectImageIndex = ServiceManager.Images.GetImageIndex(SytaTorUtils.GetImageByType(objectType));
        node.Checked = checkAdded;
        if (typenode != null)
          typenode.CheckState = GetNodeCollectionCheck(typenode.Nodes);
      }
      tvObjectTypeView.ExpandAll();
    }
    /// <summary>
    /// If the type node is not found, nothing changes. Otherwise its group's state is recomputed
    /// from its siblings.
    /// </summary>
    private void SetupObjectType(string otype, bool value)
    {
      TreeListNodes nodes = null;
      string groupName = findProvider != null ? findProvider.GetTypeGroupName(otype) : null;
      if (groupName == null)
      {
        nodes = this.tvObjectTypeView.Nodes;
      }
      else
      {
        TreeListNode typenode = FindNode(this.tvObjectTypeView.Nodes, groupName);
        if (typenode != null)
          nodes = typenode.Nodes;
      }
      TreeListNode node = FindNode(nodes, otype);
      if (node != null)
      {
        node.Checked = value;
        if (node.ParentNode != null)
          node.ParentNode.CheckState = GetNodeCollectionCheck(nodes);
      }
    }
    /// <summary>
    /// Matches on Tag and returns the first match, or null.
    /// </summary>
    private TreeListNode FindNode(TreeListNodes nodes, string key)
    {
      foreach (TreeListNode node in nodes)
      {
        if ((string)node.Tag == key)
          return node;
      }
      return null;
    }
    /// <summary>
    /// Example: one checked and one unchecked gives Indeterminate; all checked gives Checked; all
    /// unchecked or none gives Unchecked. Indeterminate children are ignored.
    /// </summary>
    private CheckState GetNodeCollectionCheck(TreeListNodes nodes)
    {
      bool isChecked = false;
      bool isUnchecked = false;
      foreach (TreeListNode node in nodes)
      {
        if (node.CheckState == CheckState.Checked)
          isChecked = true;
        else if (node.CheckState == CheckState.Unchecked)
          isUnchecked = true;
      }
      if (isChecked)
        return isUnchecked ? CheckState.Indeterminate : CheckState.Checked;
      return CheckState.Unchecked;
    }

    #region //Designed
    /// <summary>
    /// Fixed designer layout. Localization replaces the texts, and RecalculateControlRects moves
    /// the find options panel and the Start button.
    /// </summary>
    private void InitializeComponent()
    {
      this.chkTextOutput = new CheckEdit();
      this.chkWholWord = new CheckEdit();
      this.chkCase = new CheckEdit();
      this.chkWildCards = new CheckEdit();
      this.cbOwner = new PopupContainerEdit();
      this.popupDatabases = new PopupContainerControl();
      this.chkAllDatabases = new CheckEdit();
      this.lbxDatabases = new CheckedListBoxControl();
      this.cbObjectName = new MRUEdit();
      this.lbNameFilter = new LabelControl();
      this.btStart = new SimpleButton();
      this.cbFindWhat = new MRUEdit();
      this.rbDataSearch = new CheckEdit();
      this.rbFullText = new CheckEdit();
      this.rbSimpleSearch = new CheckEdit();
      this.lbFindWhat = new LabelControl();
      this.lbOwner = new LabelControl();
      this.btSourseObjects = new SimpleButton();
      this.chkSelectAll = new CheckEdit();
      this.lbObjectType = new LabelControl();
      this.lbConnection = new LabelControl();
      this.cbConnection = new ConnectionComboBox();
      this.exFindOptions = new ExpandableControl();
      this.exLookIn = new ExpandableControl();
      this.tvObjectTypeView = new DevExpress.XtraTreeList.TreeList();

      ((System.ComponentModel.ISupportInitialize)(this.cbConnection.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbOwner.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.popupDatabases)).BeginInit();
      this.popupDatabases.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.lbxDatabases)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbObjectName.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbFindWhat.Properties)).BeginInit();
      this.exFindOptions.SuspendLayout();
      this.exLookIn.SuspendLayout();
      this.SuspendLayout();
      //
      // barManager
      //
      this.barManager.Form = null;
      this.toolBar.Visible = false;
      //
      // btStart
      //
      this.btStart.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.btStart.Location = new System.Drawing.Point(142, 550);
      this.btStart.Name = "btStart";
      this.btStart.Size = new System.Drawing.Size(112, 23);
      this.btStart.TabIndex = 7;
      this.btStart.Enabled = false;
      this.btStart.Click += new System.EventHandler(this.btStart_Click);
      //
      // cbFindWhat
      //
      this.cbFindWhat.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.cbFindWhat.EditValue = "";
      this.cbFindWhat.Enabled = true;
      this.cbFindWhat.Location = new System.Drawing.Point(8, 24);
      this.cbFindWhat.Name = "cbFindWhat";
      this.cbFindWhat.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
      this.cbFindWhat.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
      this.cbFindWhat.Properties.CaseSensitiveSearch = true;
      this.cbFindWhat.Properties.MaxItemCount = 20;
      this.cbFindWhat.Properties.ValidateOnEnterKey = false;
      this.cbFindWhat.Size = new System.Drawing.Size(256, 20);
      this.cbFindWhat.TabIndex = 1;
      cbFindWhat.Properties.CloseUp += new CloseUpEventHandler(comboBox_ResetPopupSize);
      //
      // rbSimpleSearch
      //
      this.rbSimpleSearch.Properties.AutoWidth = true;
      this.rbSimpleSearch.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
      this.rbSimpleSearch.Properties.RadioGroupIndex = 0;
      this.rbSimpleSearch.Location = new System.Drawing.Point(16, 49);
      this.rbSimpleSearch.Name = "rbFullText";
      this.rbSimpleSearch.Size = new System.Drawing.Size(224, 16);
      this.rbSimpleSearch.TabIndex = 2;
      this.rbSimpleSearch.Checked = true;
      this.rbSimpleSearch.CheckedChanged += new System.EventHandler(this.rbSimpleSearch_CheckedChanged);
      //
      // rbFullText
      //
      this.rbFullText.Properties.AutoWidth = true;
      this.rbFullText.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
      this.rbFullText.Properties.RadioGroupIndex = 0;
      this.rbFullText.Location = new System.Drawing.Point(16, 68);
      this.rbFullText.Name = "rbFullText";
      this.rbFullText.Size = new System.Drawing.Size(224, 16);
      this.rbFullText.TabIndex = 3;
      this.rbFullText.CheckedChanged += new System.EventHandler(this.rbFullText_CheckedChanged);
      //
      // rbDataSearch
      //
      this.rbDataSearch.Properties.AutoWidth = true;
      this.rbDataSearch.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
      this.rbDataSearch.Properties.RadioGroupIndex = 0;
      this.rbDataSearch.Location = new System.Drawing.Point(16, 87);
      this.rbDataSearch.Name = "rbDataSearch";
      this.rbDataSearch.Size = new System.Drawing.Size(224, 16);
      this.rbDataSearch.TabIndex = 4;
      this.rbDataSearch.CheckedChanged += new System.EventHandler(this.rbDataSearch_CheckedChanged);
      //
      // lbFindWhat
      //
            this.lbFindWhat.AutoSizeMode = LabelAutoSizeMode.Vertical;
      this.lbFindWhat.Location = new System.Drawing.Point(10, 7);
      this.lbFindWhat.Name = "lbFindWhat";
      this.lbFindWhat.Size = new System.Drawing.Size(63, 15);
      this.lbFindWhat.TabIndex = 0;
      //
      // exLookIn
      //
      this.exLookIn.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.exLookIn.Controls.Add(cbConnection);
      this.exLookIn.Controls.Add(lbConnection);
      this.exLookIn.Controls.Add(cbOwner);
      this.exLookIn.Controls.Add(cbObjectName);
      this.exLookIn.Controls.Add(lbNameFilter);
      this.exLookIn.Controls.Add(lbOwner);
      this.exLookIn.Controls.Add(lbObjectType);
      this.exLookIn.Controls.Add(tvObjectTypeView);
      this.exLookIn.Controls.Add(chkSelectAll);
      this.exLookIn.Controls.Add(btSourseObjects);

      this.exLookIn.Location = new System.Drawing.Point(8, 110);
      this.exLookIn.Name = "exLookIn";
      this.exLookIn.Size = new System.Drawing.Size(256, 403);
      this.exLookIn.TabIndex = 5;
      this.exLookIn.ExpandedChanged += this.expandableControlExpanded;
      this.exLookIn.ExpandedChanged += this.expandableControlExpanded;
      //
      // lbConnection
      //
      this.lbConnection.AutoSizeMode = LabelAutoSizeMode.Vertical;
      this.lbConnection.Location = new System.Drawing.Point(6, 1);
      this.lbConnection.Name = "lbConnection";
      this.lbConnection.Size = new System.Drawing.Size(44, 17);
      this.lbConnection.TabIndex = 0;
      this.lbConnection.Text = "&Connection:";
      //
      // cbConnection
      //
      this.cbConnection.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.cbConnection.EditValue = "";
      this.cbConnection.Location = new System.Drawing.Point(6, 18);
      this.cbConnection.Name = "cbConnection";
      this.cbConnection.Size = new System.Drawing.Size(134, 20);
      this.cbConnection.TabIndex = 1;
      this.cbConnection.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
      this.cbConnection.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
      this.cbConnection.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
      this.cbConnection.Properties.DropDownRows = 25;
      this.cbConnection.Properties.ValidateOnEnterKey = true;
      this.cbConnection.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
      this.cbConnection.SelectedIndexChanged += new System.EventHandler(this.cbConnection_SelectedIndexChanged);
      this.cbConnection.Properties.CloseUp += new DevExpress.XtraEditors.Controls.CloseUpEventHandler(comboBox_ResetPopupSize);

      //
      // lbOwner
      //
			this.lbOwner.AutoSizeMode = LabelAutoSizeMode.Vertical;
      this.lbOwner.Location = new System.Drawing.Point(6, 43);
      this.lbOwner.Name = "lbOwner";
      this.lbOwner.Size = new System.Drawing.Size(44, 17);
      this.lbOwner.TabIndex = 2;
      //
      // cbOwner
      //
      this.cbOwner.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.cbOwner.EditValue = "";
      this.cbOwner.Location = new System.Drawing.Point(6, 60);
      this.cbOwner.Name = "cbOwner";
      this.cbOwner.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
      this.cbOwner.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
      this.cbOwner.Properties.PopupControl = popupDatabases;
      this.cbOwner.Properties.ValidateOnEnterKey = true;
      this.cbOwner.Size = new System.Drawing.Size(134, 20);
      this.cbOwner.TabIndex = 3;
      this.cbOwner.QueryResultValue += new DevExpress.XtraEditors.Controls.QueryResultValueEventHandler(this.cbOwner_QueryResultValue);
      this.cbOwner.QueryDisplayText += new DevExpress.XtraEditors.Controls.QueryDisplayTextEventHandler(this.cbOwner_QueryDisplayText);
      this.cbOwner.QueryPopUp += new CancelEventHandler(this.cbOwner_QueryPopUp);
      //
      // popupDatabases
      //
      this.popupDatabases.Controls.Add(chkAllDatabases);
      this.popupDatabases.Controls.Add(lbxDatabases);
      this.popupDatabases.Location = new System.Drawing.Point(96, 16);
      this.popupDatabases.Name = "popupDatabases";
      this.popupDatabases.Size = new System.Drawing.Size(240, 136);
      this.popupDatabases.TabIndex = 0;
      //
      // chkAllDatabases
      //
      this.chkAllDatabases.Properties.AutoWidth = true;
      this.chkAllDatabases.Properties.AllowGrayed = true;
      this.chkAllDatabases.Location = new System.Drawing.Point(8, 6);
      this.chkAllDatabases.Name = "chkAllDatabases";
      this.chkAllDatabases.Size = new System.Drawing.Size(200, 16);
      this.chkAllDatabases.TabIndex = 1;
      this.chkAllDatabases.CheckStateChanged += new System.EventHandler(this.chkAllDatabases_CheckStateChanged);
      //
      // lbxDatabases
      //
      this.lbxDatabases.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.lbxDatabases.CheckOnClick = true;
      this.lbxDatabases.ItemHeight = 15;
      this.lbxDatabases.Location = new System.Drawing.Point(4, chkAllDatabases.Bottom + 2);
      this.lbxDatabases.Name = "lbxDatabases";
      this.lbxDatabases.Size = new System.Drawing.Size(235, 108);
      this.lbxDatabases.TabIndex = 0;
      this.lbxDatabases.SortOrder = SortOrder.Ascending;
      this.lbxDatabases.ItemCheck += new DevExpress.XtraEditors.Controls.ItemCheckEventHandler(this.lbxDatabases_ItemCheck);
      //
      // lbNameFilter
      //
      this.lbNameFilter.AutoSizeMode = LabelAutoSizeMode.Vertical;
      this.lbNameFilter.Location = new System.Drawing.Point(6, 85);
      this.lbNameFilter.Name = "lbName";
      this.lbNameFilter.Size = new System.Drawing.Size(37, 16);
      this.lbNameFilter.TabIndex = 4;
      //
      // cbObjectName
      //
      this.cbObjectName.EditValue = "";
      this.cbObjectName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.cbObjectName.Location = new System.Drawing.Point(6, 102);
      this.cbObjectName.Name = "cbName";
      this.cbObjectName.Enabled = false;
      this.cbObjectName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
      this.cbObjectName.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
      this.cbObjectName.Properties.CaseSensitiveSearch = true;
      this.cbObjectName.Properties.MaxItemCount = 20;
      this.cbObjectName.Size = new System.Drawing.Size(134, 20);
      this.cbObjectName.TabIndex = 5;
      cbObjectName.Properties.CloseUp += new CloseUpEventHandler(comboBox_ResetPopupSize);
      //
      // lbObjectType
      //
      this.lbObjectType.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;      
      this.lbObjectType.AutoSizeMode = LabelAutoSizeMode.Vertical;
      this.lbObjectType.Location = new System.Drawing.Point(6, 128);
      this.lbObjectType.Name = "lbObjectType";
      this.lbObjectType.Size = new System.Drawing.Size(240, 16);
      this.lbObjectType.TabIndex = 6;
      //
      // tvObjectTypeView
      //
      this.tvObjectTypeView.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.tvObjectTypeView.Columns.Add();
      this.tvObjectTypeView.Columns[0].VisibleIndex = 0;
      this.tvObjectTypeView.OptionsView.ShowColumns = false;
      this.tvObjectTypeView.OptionsView.ShowHorzLines = false;
      this.tvObjectTypeView.OptionsView.ShowIndicator = false;
      this.tvObjectTypeView.OptionsView.ShowVertLines = false;
      this.tvObjectTypeView.OptionsView.ShowIndicator = false;
      this.tvObjectTypeView.OptionsView.ShowCheckBoxes = true;
      this.tvObjectTypeView.TreeLineStyle = DevExpress.XtraTreeList.LineStyle.Percent50;
      this.tvObjectTypeView.OptionsView.ShowButtons = true;
      this.tvObjectTypeView.OptionsBehavior.AllowCopyToClipboard = false;
      this.tvObjectTypeView.OptionsBehavior.AllowRecursiveNodeChecking = true;
      this.tvObjectTypeView.OptionsBehavior.Editable = false;
      this.tvObjectTypeView.AfterCheckNode += new DevExpress.XtraTreeList.NodeEventHandler(this.tvObjectType_AfterCheckNode);
      this.tvObjectTypeView.Location = new System.Drawing.Point(6, 145);
      this.tvObjectTypeView.Name = "tvObjectTypeView";
      this.tvObjectTypeView.Size = new System.Drawing.Size(134, 203);
      this.tvObjectTypeView.TabIndex = 7;
      this.tvObjectTypeView.Enabled = false;
      //
      // chkSelectAll
      //
      this.chkSelectAll.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.chkSelectAll.Location = new System.Drawing.Point(16, 355);
      this.chkSelectAll.Name = "chkSelectAll";
      this.chkSelectAll.Properties.AllowGrayed = true;
      this.chkSelectAll.Size = new System.Drawing.Size(115, 32);
      this.chkSelectAll.Properties.AutoHeight = true;
      this.chkSelectAll.Properties.AutoWidth = true;
      this.chkSelectAll.TabIndex = 8;
      this.chkSelectAll.Enabled = false;
      this.chkSelectAll.CheckStateChanged += new System.EventHandler(this.chkSelectAll_CheckStateChanged);
      //
      // btSourseObjects
      //
      this.btSourseObjects.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.btSourseObjects.Location = new System.Drawing.Point(26, 353);
      this.btSourseObjects.Name = "chkSourseObjects";
      this.btSourseObjects.Size = new System.Drawing.Size(112, 23);
      this.btSourseObjects.TabIndex = 9;
      this.btSourseObjects.Enabled = false;
      this.btSourseObjects.Click += new System.EventHandler(this.btSourseObjects_Click);
      //
      // exFindOptions
      //
      this.exFindOptions.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.exFindOptions.Controls.Add(chkWildCards);
      this.exFindOptions.Controls.Add(chkTextOutput);
      this.exFindOptions.Controls.Add(chkWholWord);
      this.exFindOptions.Controls.Add(chkCase);
      this.exFindOptions.Location = new System.Drawing.Point(8, 522);
      this.exFindOptions.Name = "exFindOptions";
      this.exFindOptions.Size = new System.Drawing.Size(256, 105);
      this.exFindOptions.TabIndex = 6;
      this.exFindOptions.ExpandedChanged += this.expandableControlExpanded;
      this.exFindOptions.ExpandedChanged += this.expandableControlExpanded;

      //
      // chkCase
      //
      this.chkCase.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.chkCase.Location = new System.Drawing.Point(6, 1);
      this.chkCase.Properties.AutoWidth = true;
      this.chkCase.Name = "chkCase";
      this.chkCase.Size = new System.Drawing.Size(240, 16);
      this.chkCase.TabIndex = 1;
      //
      // chkWholWord
      //
      this.chkWholWord.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.chkWholWord.Location = new System.Drawing.Point(6, 21);
      this.chkWholWord.Properties.AutoWidth = true;
      this.chkWholWord.Name = "chkWholWord";
      this.chkWholWord.Size = new System.Drawing.Size(240, 16);
      this.chkWholWord.TabIndex = 2;
      //
      // chkWildCards
      //
      this.chkWildCards.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.chkWildCards.Properties.AutoWidth = true;
      this.chkWildCards.Location = new System.Drawing.Point(6, 41);
      this.chkWildCards.Name = "chkWildCards";
      this.chkWildCards.Size = new System.Drawing.Size(240, 16);
      this.chkWildCards.TabIndex = 3;
      //
      // chkTextOutput
      //
      this.chkTextOutput.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.chkTextOutput.Properties.AutoWidth = true;
      this.chkTextOutput.Location = new System.Drawing.Point(6, 61);
      this.chkTextOutput.Name = "chkTextOutput";
      this.chkTextOutput.Size = new System.Drawing.Size(240, 16);
      this.chkTextOutput.TabIndex = 4;
      //
      // texts
      //
      this.btStart.Text = "Find";
      this.rbFullText.Text = "Search ob&ject DDL";
      this.rbDataSearch.Text = "Search table &data";
      this.rbSimpleSearch.Text = "Search object na&mes";
      this.lbFindWhat.Text = "Fi&nd what:";
      this.exLookIn.Text = "Text";
      this.lbOwner.Text = "Databas&e:";
      this.chkAllDatabases.Text = "Check all";
      this.lbNameFilter.Text = "Object name filte&r:";
      this.lbObjectType.Text = "Object &types:";
      this.chkSelectAll.Text = "Select &all";
      this.btSourseObjects.Text = "Source o&bjects";
      this.btSourseObjects.ToolTip = "Select all source objects";
      this.exFindOptions.Text = "Text";
      this.chkCase.Text = "Matc&h case";
      this.chkWholWord.Text = "Match who&le word";
      this.chkWildCards.Text = "Use &wildcards";
      this.chkTextOutput.Text = "O&utput as text";
      //
      // FindObjectsForm
      //
      this.ClientSize = new System.Drawing.Size(275, 520);
      this.Controls.Add(exLookIn);
      this.Controls.Add(exFindOptions);
      this.Controls.Add(btStart);
      this.Controls.Add(cbFindWhat);
      this.Controls.Add(lbFindWhat);
      this.Controls.Add(rbFullText);
      this.Controls.Add(rbDataSearch);
      this.Controls.Add(rbSimpleSearch);
      this.MinimumSize = new System.Drawing.Size(270, 440);
      this.Name = "FindObjectsForm";
      this.Text = "Find objects";
      ((System.ComponentModel.ISupportInitialize)(this.cbConnection.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbOwner.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.popupDatabases)).EndInit();
      this.popupDatabases.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.lbxDatabases)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbObjectName.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbFindWhat.Properties)).EndInit();
      this.exFindOptions.ResumeLayout(false);
      this.exLookIn.ResumeLayout(false);

      this.ResumeLayout(false);
    }
    #endregion

    /// <summary>
    /// Resource texts for every caption; the constructor and AfterConnectionSupportChange later
    /// overwrite the Start caption, the owner label and the title.
    /// </summary>
    private void Localization()
    {
      btStart.Text = SytaTor.CommonServicesRes.FindObjectControl_btStart_Text;

      rbDataSearch.Text = SytaTor.CommonServicesRes.FindObjectControl_rbDataSearch_Text;
      rbFullText.Text = SytaTor.CommonServicesRes.FindObjectControl_rbFullTextSearch_Text;
      rbSimpleSearch.Text = SytaTor.CommonServicesRes.FindObjectControl_rbSimpleSearch_Text;
      lbFindWhat.Text = SytaTor.CommonServicesRes.FindObjectControl_lbFindWhat_Text;

      exLookIn.Text = SytaTor.CommonServicesRes.FindObjectControl_exLookIn_Text;
      lbOwner.Text = SytaTor.CommonServicesRes.FindObjectControl_lbOwner_Text;

      chkAllDatabases.Text = SytaTor.CommonServicesRes.FindObjectControl_chkAllDatabases_Text;

      lbNameFilter.Text = SytaTor.CommonServicesRes.FindObjectControl_lbName_Text;
      lbObjectType.Text = SytaTor.CommonServicesRes.FindObjectControl_lbObjectType_Text;

      chkSelectAll.Text = SytaTor.CommonServicesRes.FindObjectControl_chkSelectAll_Text;
      btSourseObjects.Text = SytaTor.CommonServicesRes.FindObjectControl_btSourseObjects_Text;
      btSourseObjects.ToolTip = SytaTor.CommonServicesRes.FindObjectControl_btSourseObjects_ToolTip;
      exFindOptions.Text = SytaTor.CommonServicesRes.FindObjectControl_exFindOptions_Text;

      chkCase.Text = SytaTor.CommonServicesRes.FindObjectControl_chkCase_Text;
      chkWholWord.Text = SytaTor.CommonServicesRes.FindObjectControl_chkWholeWord_Text;
      chkWildCards.Text = SytaTor.CommonServicesRes.FindObjectControl_chkWildCards_Text;
      chkTextOutput.Text = SytaTor.CommonServicesRes.FindObjectControl_chkTextOutput_Text;
      this.Text = SytaTor.CommonServicesRes.FindObjectControl_this_Text;
      this.lbConnection.Text = SytaTor.CommonServicesRes.FindObjectControl_lbConnection_Text;
    }

    /// <summary>
    /// The name filter is enabled only for text and data searches; for name searches btStart_Click
    /// replaces the filter with the search text. Each radio button rebuilds the types only when it
    /// becomes checked, so each switch rebuilds once.
    /// </summary>
    private void rbSimpleSearch_CheckedChanged(object sender, EventArgs e)
    {
      cbObjectName.Enabled = !this.rbSimpleSearch.Checked;
      if (this.rbSimpleSearch.Checked)
        ObjectType_CheckChanged();
    }

    private void rbFullText_CheckedChanged(object sender, EventArgs e)
    {
      if (this.rbFullText.Checked)
        ObjectType_CheckChanged();
    }

    private void rbDataSearch_CheckedChanged(object sender, System.EventArgs e)
    {
      if (this.rbDataSearch.Checked)
        ObjectType_CheckChanged();
    }

    /// <summary>
    /// Clicking can leave the box Indeterminate, because AllowGrayed is on; that state is turned
    /// into Unchecked. The flag stops lbxDatabases_ItemCheck from running for each item the loop
    /// checks.
    /// </summary>
    private void chkAllDatabases_CheckStateChanged(object sender, EventArgs e)
    {
      if (isInternalCheck)
        return;
      isInternalCheck = true;
      if (chkAllDatabases.CheckState == CheckState.Indeterminate)
        chkAllDatabases.CheckState = CheckState.Unchecked;
      bool isChecked = chkAllDatabases.Checked;
      for (int i = 0; i < this.lbxDatabases.Items.Count; i++)
        this.lbxDatabases.SetItemChecked(i, isChecked);
      isInternalCheck = false;
    }

    /// <summary>
    /// Sets "all databases" from the count of checked items: none gives Unchecked, all gives
    /// Checked, anything else gives Indeterminate.
    /// </summary>
    private void lbxDatabases_ItemCheck(object sender, DevExpress.XtraEditors.Controls.ItemCheckEventArgs e)
    {
      if (isInternalCheck)
        return;
      isInternalCheck = true;
      int checkedCount = this.lbxDatabases.CheckedItems.Count;
      if (checkedCount == 0)
        this.chkAllDatabases.CheckState = CheckState.Unchecked;
      else if (checkedCount == this.lbxDatabases.Items.Count)
        this.chkAllDatabases.CheckState = CheckState.Checked;
      else
        this.chkAllDatabases.CheckState = CheckState.Indeterminate;
      isInternalCheck = false;
    }

    private void cbOwner_QueryDisplayText(object sender, DevExpress.XtraEditors.Controls.QueryDisplayTextEventArgs e)
    {
      e.DisplayText = fullStatus;
    }

    /// <summary>
    /// Rebuilds the selection from the checked items when the popup returns its value.
    /// cbOwner_QueryPopUp also calls it with null arguments, which are not used.
    /// </summary>
    private void cbOwner_QueryResultValue(object sender, QueryResultValueEventArgs e)
    {
        databases.Clear();

      for (int i = 0; i < this.lbxDatabases.Items.Count; i++)
        if (this.lbxDatabases.Items[i].CheckState == CheckState.Checked)
          databases.Add(lbxDatabases.Items[i].ToString());

      fullStatus = GetStatusString();
    }

    #region EventHandlers
    /// <summary>
    /// The caption decides the action: the start caption with an enabled button starts a search,
    /// anything else cancels. Validation checks the search-text mask, then non-empty text (for
    /// example "**" with wildcards fails), then the name-filter mask. Databases are filled in if
    /// none are chosen, and at least one type must be checked. The settings are then copied to the
    /// find object.
    /// </summary>
    private void btStart_Click(System.Object sender, System.EventArgs e)
    {
      if (btStart.Text == SytaTor.CommonServicesSR.FindObjectForm_StartSearch && btStart.Enabled)
      {
        #region validations
        if (chkWildCards.Checked)
          if (!IsMask(cbFindWhat.EditValue.ToString()))
          {
            chkWildCards.Focus();
            ServiceManager.Messages.ShowWarning(null, string.Format(SytaTor.CommonServicesSR.FindObjectForm_Invalid_DataMask, cbFindWhat.Text));
        return;

          }
        if (!rbSimpleSearch.Checked)
          if ((cbFindWhat.Text.Trim('*') == string.Empty && chkWildCards.Checked) || cbFindWhat.Text == string.Empty)
          {
            cbFindWhat.Focus();
            ServiceManager.Messages.ShowWarning(null, string.Format(SytaTor.CommonServicesSR.FindObjectForm_Invalid_DataMask, cbFindWhat.Text));
        return;


          }

        if (cbObjectName.Enabled)
          if (!IsMask(cbObjectName.EditValue.ToString()))
          {
            cbObjectName.Focus();
            ServiceManager.Messages.ShowWarning(null, string.Format(SytaTor.CommonServicesSR.FindObjectForm_Invalid_DataMask, cbObjectName.Text));
        return;
          }
        #endregion

        // With no database chosen, the connection is opened and its database is used, or every
        // available database when it names none.
        if (cbOwner.Text == string.Empty)
        {
          ConnectionSupport.Open();

          if (ConnectionSupport.Database != string.Empty)
            databases.Add(ConnectionSupport.Database);
          else
            databases.AddRange(findProvider.GetAvailableDatabases());

          cbOwner.Properties.BeginInit();
              fullStatus = GetStatusString();
              cbOwner.Text = fullStatus;
              cbOwner.Refresh();
          cbOwner.Properties.EndInit();
        }

        if (cbOwner.Text == string.Empty)
        {
          exLookIn.IsExpanded = true;
          cbOwner.Focus();
          ServiceManager.Messages.ShowWarning(null, SytaTor.CommonServicesSR.FindObjectForm_No_Database);

      return;
        }

        if (GetObjectTypes(true).Count == 0)
        {
          tvObjectTypeView.Focus();
          ServiceManager.Messages.ShowWarning(null, SytaTor.CommonServicesSR.FindObjectForm_No_ObjectTypes);

      return;
    }

        findProvider.FindTypes = GetObjectTypes(true);
        
        FindOptions findOption = new FindOptions();
        findOption.OutputAsText = chkTextOutput.Checked;
        findOption.UseWildCards = chkWildCards.Checked;
        findOption.MatchCase = chkCase.Checked;
        findOption.MatchWholeWord = chkWholWord.Checked;
            // Owners count as "all" only when the box is fully checked, not when it is
            // Indeterminate.
            findOption.CheckAllOwners = chkAllDatabases.CheckState == CheckState.Checked;
        findProvider.FindOptions = findOption;

        string[] owners = new string[databases.Count];

        for (int i = 0; i < databases.Count; i++)
        {
          owners[i] = databases[i];
        }
        findProvider.OwnerObjects = owners;

        findProvider.FindWhat = this.cbFindWhat.EditValue.ToString();
        findProvider.NameFilter = cbObjectName.EditValue.ToString();
        ObjectSearchMode mode = CurrentMode;
        if (mode == ObjectSearchMode.SimpleSearch)
            findProvider.NameFilter = findProvider.FindWhat;
        findProvider.StartSearch(mode, true);
      }
      else
      {
        findProvider.CancelOperation();
      }
    }

    private void expandableControlExpanded_Handler(object sender, EventArgs e)
    {
      RecalculateControlRects();
    }

    /// <summary>
    /// Indeterminate turns into Unchecked, so a click from a mixed state clears every type. The
    /// flag stops tvObjectType_AfterCheckNode from running for each node.
    /// </summary>
    private void chkSelectAll_CheckStateChanged(object sender, System.EventArgs e)
    {
      if (isInternalCheck)
        return;
      if (chkSelectAll.CheckState == CheckState.Indeterminate)
        chkSelectAll.CheckState = CheckState.Unchecked;
      isInternalCheck = true;
      try
      {
        bool isChecked = chkSelectAll.CheckState == CheckState.Checked;
        foreach(string objectItem in this.GetObjectTypes(false))
        SetupObjectType(objectItem, isChecked);
      }
      finally
      {
        isInternalCheck = false;
      }
    }

    /// <summary>
    /// The popup is cancelled when there is no find object. Otherwise the list is filled and the
    /// selection and status are rebuilt, so the display matches the checks. The popup is sized to
    /// the box width.
    /// </summary>
    private void cbOwner_QueryPopUp(object sender, CancelEventArgs e)
    {
      if (findProvider == null)
      {
        e.Cancel = true;
      return;
    }

      FillDatabaseList();
      cbOwner_QueryResultValue(null, null);
      fullStatus = GetStatusString();
      cbOwner.Text = fullStatus;
      popupDatabases.Width = cbOwner.Width;
    }

    /// <summary>
    /// Checks exactly the listed source-type names and unchecks every other type. Select all is
    /// recomputed while the flag is still set, so its handler returns early.
    /// </summary>
    private void btSourseObjects_Click(object sender, System.EventArgs e)
    {
      if (isInternalCheck)
        return;
      isInternalCheck = true;

      foreach (string objectType in this.GetObjectTypes(false))
      {
        if (objectType == @"Trigger" || objectType == @"Function" || objectType == @"Procedure" || objectType == @"Package" || objectType == @"Event" || objectType == @"PackageBody" || objectType == @"ArrayType" || objectType == @"ObjectType" || objectType == @"TableType" || objectType == @"TypeBody")
          SetupObjectType(objectType, true);
        else
          SetupObjectType(objectType, false);
      }
      RecalculateCheckSelectAllState();
      isInternalCheck = false;
    }

    /// <summary>
    /// A user check on a node only updates the Select all box.
    /// </summary>
    private void tvObjectType_AfterCheckNode(object sender, System.EventArgs e)
    {
      if (isInternalCheck)
        return;
      isInternalCheck = true;
      try
      {
        RecalculateCheckSelectAllState();
      }
      finally
      {
        isInternalCheck = false;
      }
    }

    /// <summary>
    /// Changing the caption makes the next btStart_Click cancel instead of start.
    /// </summary>
    private void findProvider_OperationStart(object sender, System.EventArgs e)
    {
      this.btStart.Text = SytaTor.CommonServicesSR.FindObjectForm_StopSearch;
    }

    private void findProvider_OperationStop(object sender, Devart.Shell.EventArgs<bool> a)
    {
      this.btStart.Text = SytaTor.CommonServicesSR.FindObjectForm_StartSearch;
    }

    /// <summary>
    /// Runs once: on the first show it unsubscribes itself and collapses both panels.
    /// </summary>
    private void this_VisibleChanged_Handler(object sender, System.EventArgs e)
    {
      if (this.Visible)
      {
        this.VisibleChanged -= this_VisibleChanged_Handler;
        exLookIn.IsExpanded = false;
        exFindOptions.IsExpanded = false;
      }
    }

    private void cbConnection_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      base.OnConnectionListSelectedIndexChanged();
    }

    /// <summary>
    /// Sets the closed drop-down's popup window size to empty.
    /// </summary>
    private void comboBox_ResetPopupSize(object sender, System.EventArgs e)
    {
        ((IPopupControl)sender).PopupWindow.Size = Size.Empty;
      }
      #endregion

    #region IFindObjectControl Members

    /// <summary>
    /// Checked in the order data search, DDL search, name search. The setter checks a radio button,
    /// whose handler then rebuilds the type tree.
    /// </summary>
    public ObjectSearchMode CurrentMode
    {
      get
      {
        if (rbDataSearch.Checked)
          return ObjectSearchMode.DataSearch;
        else if (rbFullText.Checked)
          return ObjectSearchMode.FullTextSearch;
        else
          return ObjectSearchMode.SimpleSearch;
      }
      set
      {
        if (value == ObjectSearchMode.DataSearch)
          rbDataSearch.Checked = true;
        else if (value == ObjectSearchMode.FullTextSearch)
          rbFullText.Checked = true;
        else
          rbSimpleSearch.Checked = true;
      }
    }

    #endregion

    /// <summary>
    /// Cancels a running search when the connection is being deleted.
    /// </summary>
    public override void OnConnectionChanging(bool deleting)
    {
      base.OnConnectionChanging(deleting);
      if (deleting && findProvider != null)
      {
        findProvider.CancelOperation();
      }
    }
  }
}
