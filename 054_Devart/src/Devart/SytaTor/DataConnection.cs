/*
 * Holds one saved database connection and acts as its node in the explorer tree. Settings are read
 * from and written to an IObjectStorage, such as a registry key. Secret values are kept in
 * SecurityInfo and stored as 1/0 flags under a "SecurityInfo" subnode, with the encoded values
 * written beside it. The provider-specific IDataConnectionSupport is either assigned directly for
 * a new connection or built lazily from the provider service on first access. Until it exists,
 * unrecognised stored properties are held in a hashtable and replayed into it. Its StateChange
 * event drives icon, node-status and output updates and the StateChanged event.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.SytaTor.Utils;
using Devart.Shell.CommonRes;

namespace Devart.SytaTor
{
  public sealed partial class DataConnection : IDataConnection, IDisposable
  {
    #region Fields

    /// <summary>
    /// Enumerated to check name uniqueness, cast to IHierarchy to reach the explorer window in
    /// Close, and asked to SaveConnections after renames and password prompts.
    /// </summary>
    private IDataConnectionService connectionService;

    /// <summary>
    /// Stored properties that are not in savedProperties and not security keys; built only by
    /// LoadOptions when no support exists yet. Fed into the support when it is lazily created, and
    /// written back by SaveOptions while the support is still absent.
    /// </summary>
    private Hashtable connectionConfiguration;
    private IDataConnectionSupport connectionSupport;
    private Guid provider;

    /// <summary>
    /// Shared by SaveOptions, LoadOptions and savedProperties, so these values are never copied
    /// into connectionConfiguration.
    /// </summary>
    internal const string ModifyDateKey = "ModifyDate";
    internal const string IdKey = "Id";

    // node manager's part
    private IHierarchy parentHierarchy;

    /// <summary>
    /// The connection string with SecurityInfo parameters cut out; this is what is saved and shown,
    /// while connectionString keeps the full values.
    /// </summary>
    private string displayConnectionString;
    private string connectionString;

    #region IBrowsable

    private IComponent browseObject;

    #endregion

    /// <summary>
    /// Set only when lazy support creation fails with OperationAbortedException, and exposed as
    /// CouldNotBeOpened; nothing in this class clears it.
    /// </summary>
    private bool nodeError;
    private bool isExpanded;
    /// <summary>
    /// Exposed as SuppressConnectForm and reset to false each time Close runs on an open
    /// connection.
    /// </summary>
    private bool suppressConnectForm;
    private Image categoryImage;
    private string categoryName;
    private Guid categoryId;
    private DateTime modifyDate;
    private Guid id;
    private bool isNew;
    private bool isModified;
    /// <summary>
    /// Starts true. It becomes false when lazy support creation fails with an ordinary exception.
    /// From then on ConnectionSupport throws instead of retrying, the node is a leaf, editing is
    /// off and IconIndex returns 1205.
    /// </summary>
    private bool validated = true;
    /// <summary>
    /// True only while the storage constructor runs LoadOptions, so a stored name is accepted even
    /// if another connection already uses it.
    /// </summary>
    private bool isLoaded;
    /// <summary>
    /// Maps a connection-string key to its secret value; a null value means the key is known but
    /// its secret is not saved.
    /// </summary>
    private Dictionary<string, string> hashSecurity;

    private string name = string.Empty;
    private bool allObjects = true;
    private bool schemaGrouping = true;

    private EventHandler eventStateChanged; //StateChanged event
    private EventHandler eventCategoryChanged;

    /// <summary>
    /// Owner window for prompts. It is the explorer tool window's control when not in console mode
    /// and the explorer service exists, otherwise the active tool window's control, and otherwise
    /// the main window.
    /// </summary>
    internal static System.Windows.Forms.IWin32Window DbExplorerWindow
    {
      get
      {
        IExplorerService explorer = null;
        
        if (ServiceManager.UIShell.GUIMode != Devart.Shell.GUIMode.Console)
          explorer = ServiceManager.GetService<IExplorerService>();
        
        if (explorer != null)
          return ((IToolWindow)explorer.Window).HostedControl;

        IToolWindow toolWindow = ServiceManager.Windows.ActiveWindow as IToolWindow;

        if (toolWindow != null)
          return toolWindow.HostedControl;

        return ServiceManager.MainWindow;
      }
    }
    #endregion Fields


    public DataConnection(IDataConnectionService service, Microsoft.Win32.RegistryKey connectionKey)
      : this(service, new RegistryStorage(connectionKey))
    {
    }

    /// <summary>
    /// The fresh id and current time are placeholders. LoadOptions replaces the id when one is
    /// stored and sets the date to DateTime.MinValue when none is stored. The support is left null
    /// and created on first ConnectionSupport access.
    /// </summary>
    public DataConnection(IDataConnectionService service, IObjectStorage storage)
    {
      this.id = Guid.NewGuid();
      this.modifyDate = DateTime.Now;

      connectionService = service;

      if (storage != null)
      {
        isLoaded = true;
        LoadOptions(storage);
        isLoaded = false;
      }
    }

    /// <summary>
    /// Used for a brand-new connection. The support is attached at once, which also gives the
    /// connection a unique default name and a schema type.
    /// </summary>
    public DataConnection(IDataConnectionService service, IDataConnectionSupport support)
    {
      this.id = Guid.NewGuid();
      this.modifyDate = DateTime.Now;

      isNew = true;

      connectionService = service;
      AssignConnectionSupport(support);

      validated = true;
    }

    #region Public Properties

    /// <summary>
    /// Gets the Server Version
    /// </summary>
    [ReadOnly(true)]
    public string ServerVersion
    {
      get
      {
        if (connectionSupport == null)
          return String.Empty;
        else
          return connectionSupport.ServerVersion;
      }
    }

    #endregion
    #region Public Methods

    /// <summary>
    /// Detaches from any previous support before attaching the new one, so state changes are not
    /// handled twice. Provider, connection string and secrets are then copied from the support.
    /// SecurityInfo must be filled before the display string is cut, because
    /// CutUnnecessaryParameters relies on it. SetSchemaType(true) then limits allObjects to what
    /// the support can show.
    /// </summary>
    public void AssignConnectionSupport(IDataConnectionSupport connectionSupport)
    {
      if (this.connectionSupport != null)
        this.connectionSupport.StateChange -= connectionSupport_StateChange;

      this.connectionSupport = connectionSupport;

      this.connectionSupport.DataConnection = this;
      // Any earlier name is replaced by the support's default name made unique among the service's
      // connections.
      name = SytaTorUtils.MakeUniqueName(this, this.connectionSupport.GetDefaultName());

      this.connectionSupport.StateChange += new EventHandler(connectionSupport_StateChange);
      provider = this.connectionSupport.Provider;
      this.connectionString = this.connectionSupport.ConnectionString;
      hashSecurity = this.connectionSupport.GetSecurityInfo();
      displayConnectionString = DbConnectionString.CutUnnecessaryParameters(this.connectionString, SecurityInfo);

      SetSchemaType(true);
    }

    public void LoadOptions(RegistryKey key)
    {
      LoadOptions(new RegistryStorage(key));
    }

    public void LoadOptions(IObjectStorage storage)
    {
      // The "Database" value must parse as a Guid. The "" default passed to new Guid throws
      // FormatException, which is not caught here.
      string strProvider = GetValue<string>(storage, "Database", "");
      provider = new Guid(strProvider);

      // The name is taken without ConnectionNameUtils normalisation (updateName false). When
      // called outside the constructor, a clash with another connection throws MessageException.
      SetAndValidateName(GetValue<string>(storage, "Name", ""), true, false);

      this.connectionString = GetValue<string>(storage, "ConnectionString", "");
      try
      {
        // If decoding raises KeyNotFoundException, the older layout is read instead: one top-level
        // "Password" value.
        DecodeSecurityInfo(storage, ref connectionString);
      }
      catch (KeyNotFoundException)
      {
        object oPassword = storage["Password"];

        if (oPassword != null)
        {
          string pwd = string.Empty;
          // A byte array is decoded; any other non-null value leaves the password empty.
          if (oPassword is Array)
            pwd = MiscUtils.DecodeString((byte[])oPassword, secretDataBytesPart1, secretDataBytesPart2);
          SecurityInfo["Password"] = pwd;

          DbConnectionString connectionString = new DbConnectionString(this.connectionString);
          connectionString["Password"] = pwd;
          this.connectionString = connectionString.ToString();
        }
        else
          SecurityInfo["Password"] = null;
      }
      // Recomputed only after SecurityInfo is filled, so the secrets just read are cut from the
      // saved form.
      displayConnectionString = DbConnectionString.CutUnnecessaryParameters(this.connectionString, SecurityInfo);

      ShowAllObjects = GetValue<bool>(storage, "ShowAllObjects", false);
      GroupObjects = GetValue<bool>(storage, "GroupObjects", true);

      // An empty id leaves the connection without a category; a malformed one is ignored through
      // the FormatException catch.
      string strCategoryId = GetValue<string>(storage, "CategoryId", string.Empty);
      try
      {
        if (!String.IsNullOrEmpty(strCategoryId))
          UpdateCategory(new Guid(strCategoryId));
      }
      catch (FormatException)
      { }

      // Parsed with the invariant culture to match how SaveOptions writes it; a missing or
      // unparsable value becomes DateTime.MinValue.
      string strModifyDate = storage[ModifyDateKey] as string;
      if (!String.IsNullOrEmpty(strModifyDate))
      {
        if (!DateTime.TryParse(strModifyDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out modifyDate))
          modifyDate = DateTime.MinValue;
      }
      else
        modifyDate = DateTime.MinValue;
      // SaveOptions writes the id in "B" form, which the Guid constructor accepts; a malformed
      // value throws FormatException here.
      string strId = storage[IdKey] as string;
      if (!String.IsNullOrEmpty(strId))
        id = new Guid(strId);

      //load connection
      if (connectionSupport != null)
      {
        ObjectSerializer.LoadObject(storage, connectionSupport);
        // The support receives the full string, secrets included, only when a password is saved;
        // otherwise it gets the cut display string.
        connectionSupport.ConnectionString = SavePassword ? connectionString : displayConnectionString;
      }
      else
      {
        //connectionSupport == null
        connectionConfiguration = new Hashtable();
        StorePrivateProperties(storage);
      }
    }

    public void SaveOptions(RegistryKey key)
    {
      SaveOptions(new RegistryStorage(key));
    }

    /// <summary>
    /// Clears the new and modified flags, then writes the fixed keys. The ConnectionString saved is
    /// the display form with the secrets removed. Support properties, or the preserved
    /// configuration, come next, and EncodeSecurityInfo runs last to add the secrets.
    /// </summary>
    public void SaveOptions(IObjectStorage storage)
    {
      isNew = isModified = false;

      storage["Database"] = Provider;
      storage["Name"] = this.Name;
      storage["ConnectionString"] = this.DisplayConnectionString;
      storage["ShowAllObjects"] = ShowAllObjects.ToString();
      storage["CategoryId"] = this.CategoryId;
      storage["GroupObjects"] = GroupObjects.ToString();
      // The invariant culture keeps the text readable by LoadOptions whatever the current culture
      // is.
      storage[ModifyDateKey] = modifyDate.ToString(CultureInfo.InvariantCulture);
      storage[IdKey] = id.ToString("B");

      if (connectionSupport != null)
        ObjectSerializer.SaveObject(storage, connectionSupport);
      else
        LoadPrivateProperties(storage);

      EncodeSecurityInfo(storage);
    }

    /// <summary>
    /// Does nothing while the shell is unloading. Otherwise it stores the id, rebuilds the category
    /// image and name, refreshes the node and raises CategoryChanged, even when the id is
    /// unchanged.
    /// </summary>
    public void UpdateCategory(Guid categoryId)
    {
      if (ServiceManager.IsUnloading)
        return;

      this.categoryId = categoryId;

      UpdateCategoryImage();

      if (parentHierarchy != null)
        parentHierarchy.UpdateNodeStatus(this);

      if (eventCategoryChanged != null)
        eventCategoryChanged(this, EventArgs.Empty);
    }
    #endregion
    #region Private Property

    internal bool CouldNotBeOpened
    {
      get { return nodeError; }
    }

    internal DateTime ModifyDate
    {
      get { return modifyDate; }
    }

    public Guid Id
    {
      get { return id; }
    }

    internal bool IsModified
    {
      get { return isModified; }
    }

    internal bool IsNew
    {
      get { return isNew; }
    }
    #endregion
    #region Private Methods

    // This version keeps a connection in the service's one list only: none was shared with another collection.
    internal bool WasSharedBetweenCollections()
    {
      return false;
    }

    /// <summary>
    /// Stamps the local time; EditText calls this before saving all connections.
    /// </summary>
    internal void SetModified()
    {
      modifyDate = DateTime.Now;
      isModified = true;
    }

    /// <summary>
    /// Method to validate current connection name.
    /// </summary>
    /// <param name="aName">Connection name</param>
    /// <returns>True - connection name is unique, false - otherwise</returns>
    private bool Validate(string aName)
    {
      // Compares against every other connection in the service without regard to case, so "Prod"
      // and "prod" clash. The instance itself is skipped by reference.
      foreach (IDataConnection connection in connectionService)
      {
        if (connection == (this))
          continue;

        if (String.Compare(aName, connection.Name, StringComparison.OrdinalIgnoreCase) == 0)
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Does nothing when the name is unchanged (an exact, case-sensitive match). Null becomes
    /// empty. With updateName set, the name first passes through ConnectionNameUtils.Validate. On a
    /// clash the old name stays and aThrow picks between throwing and showing an error.
    /// </summary>
    private void SetAndValidateName(string aName, bool aThrow, bool updateName)
    {
      if (name != aName)
      {
        //if new name is null set it as String.Empty
        if (aName == null)
          aName = String.Empty;

        //validate new name
        if (!String.IsNullOrEmpty(aName) && updateName)
          aName = SytaTor.Utils.ConnectionNameUtils.Validate(aName, !isLoaded);


        //if connection is used or new name is unique
        if (isLoaded || Validate(aName))
        {
          //just assign new name 
          name = aName;
        }
        else
        {
          //form warning message
          string message = String.Format(CultureInfo.CurrentCulture,
            CommonServicesSR.ConnectionNameExists, aName);
          //if need to generate error
          if (aThrow)
            throw new MessageException(message);
          else
            ServiceManager.Messages.ShowError(null, message); //show error
        }

        // Runs after a successful rename and after a shown-but-rejected one; a thrown clash skips
        // it.
        UpdateConnection();
      }
    }

    /// <summary>
    /// LoadOptions fills SecurityInfo before calling this, which keeps security keys out of the
    /// preserved properties.
    /// </summary>
    private void StorePrivateProperties(IObjectStorage storage)
    {
      foreach (string propertyName in storage.GetChildrenNames())
      {
        if (propertyName != "SecurityInfo" && Array.IndexOf(savedProperties, propertyName) < 0 && !SecurityInfo.ContainsKey(propertyName))
        {
          connectionConfiguration.Add(propertyName, storage[propertyName]);
        }
      }
    }

    /// <summary>
    /// Writes the preserved properties into storage, so a connection whose support was never
    /// created keeps its unknown settings across saves.
    /// </summary>
    private void LoadPrivateProperties(IObjectStorage storage)
    {
      foreach (object propertyName in connectionConfiguration.Keys)
      {
        storage[propertyName.ToString()] = connectionConfiguration[propertyName];
      }
    }

    /// <summary>
    /// Ignored while unloading. The icon depends on IsOpen, so the category image is rebuilt before
    /// the node is refreshed. On open, a support that prompted for a password triggers
    /// SaveConnections. Connected or Disconnected is logged, then StateChanged is raised.
    /// </summary>
    private void connectionSupport_StateChange(object sender, EventArgs e)
    {
      if (ServiceManager.IsUnloading)
        return;

      UpdateCategoryImage();

      if (parentHierarchy != null)
        parentHierarchy.UpdateNodeStatus(this);

      if (IsOpen)
      {
        if ((sender as IDataConnectionSupport).PromptForPassword)
          connectionService.SaveConnections(); //need to save the gotten password before closing, otherwise it will be lost

        ServiceManager.Output.OutputString("General", String.Format(CultureInfo.CurrentCulture, CommonServicesSR.Connected, Name), false);
      }
      else
        ServiceManager.Output.OutputString("General", String.Format(CultureInfo.CurrentCulture, CommonServicesSR.Disconnected, Name), false);

      if (eventStateChanged != null)
        eventStateChanged(this, EventArgs.Empty);
    }

    #region Nodes

    /// <summary>
    /// An invalid connection is collapsed in the explorer before its status is refreshed.
    /// </summary>
    private void NodeStatusNeedUpdated()
    {
      if (parentHierarchy != null)
      {
        if (!this.IsValid)
        {
          IExplorerService explorer = ServiceManager.GetService<IExplorerService>();
          if (explorer != null)
            explorer.HierarchyWindow.CollapseNode(this);
        }

        parentHierarchy.UpdateNodeStatus(this);
      }
    }

    /// <summary>
    /// Only runs in normal GUI mode. Off the UI thread, the node update is marshalled and run
    /// synchronously through SyncInvoke.
    /// </summary>
    private void UpdateConnection()
    {
      if (ServiceManager.UIShell.GUIMode != GUIMode.Normal)
        return;

      if (ServiceManager.SyncInvoke.InvokeRequired)
      {
        MethodInvoker methodInvoker = NodeStatusNeedUpdated;
        ServiceManager.SyncInvoke.Invoke(methodInvoker, null);
        return;
      }

      NodeStatusNeedUpdated();
    }
    #endregion
    #region SecurityInfo

    /// <summary>
    /// Does nothing when SecurityInfo is empty. First it writes a 1 or 0 flag per key in the
    /// "SecurityInfo" subnode. Then it writes each non-null value at top level under the same key
    /// name. Keys with null values get only their 0 flag.
    /// </summary>
    private void EncodeSecurityInfo(IObjectStorage storage)
    {
      if (SecurityInfo.Count == 0)
        return;

      storage.OpenSubNode("SecurityInfo", true);
      bool warningDisplayed = false;
      foreach (KeyValuePair<string, string> pair in SecurityInfo)
        storage["" + pair.Key + ""] = pair.Value != null ? 1 : 0;
      storage.CloseSubNode();
      foreach (KeyValuePair<string, string> pair in SecurityInfo)
      {
        if (pair.Value != null)
        {
          try
          {
            byte[] code = MiscUtils.EncodeString(pair.Value, secretDataBytesPart1, secretDataBytesPart2);
            storage["" + pair.Key + ""] = code;
          }
          catch (CryptographicException)
          {
            // The warning is shown at most once per call; later failures in the same save stay
            // silent.
            if (!warningDisplayed)
            {
              IMessageService messageService = ServiceManager.TryGetService<IMessageService>();
              if (messageService != null)
              {
                messageService.ShowWarning(null, DbErrorsRes.PasswordEncryptionError);
              }
              else
              {
                MessageBox.Show(
                  null,
                  DbErrorsRes.PasswordEncryptionError,
                  ServiceManager.Shell.ApplicationName,
                  MessageBoxButtons.OK,
                  MessageBoxIcon.Warning
                );
              }
              warningDisplayed = true;
            }
            // On encryption failure the value is stored as plain text; DecodeSecurityInfo reads
            // both byte arrays and strings.
            storage["" + pair.Key + ""] = pair.Value;
          }
        }
      }
    }

    /// <summary>
    /// A 0 flag records the key as null. Flagged keys not yet in SecurityInfo are then read from
    /// top level, decoded, recorded and merged into the connection string. For flags {Password:1,
    /// User:0}, User becomes null and the decoded Password is set in the string. A non-numeric flag
    /// makes int.Parse throw FormatException.
    /// </summary>
    private void DecodeSecurityInfo(IObjectStorage storage, ref string connectionString)
    {
      storage.OpenSubNode("SecurityInfo");
      string[] kNames = storage.GetChildrenNames();
      DbConnectionString savedConnStr = new DbConnectionString(connectionString);
      foreach (string kName in kNames)
        if (int.Parse(storage[kName].ToString()) == 0)
          this.SecurityInfo[kName] = null;
      storage.CloseSubNode();

      foreach (string kName in kNames)
      {
        if (!this.SecurityInfo.ContainsKey(kName))
        {
          object readStr = storage[kName];
          string readStrS = null;
          if (readStr is Array)
            readStrS = MiscUtils.DecodeString((byte[])readStr, secretDataBytesPart1, secretDataBytesPart2);
          else
            readStrS = readStr as string;
          // An empty secret is recorded but not written into the connection string.
          if (!string.IsNullOrEmpty(readStrS))
            savedConnStr[kName] = readStrS;
          this.SecurityInfo[kName] = readStrS;
        }
      }

      connectionString = savedConnStr.ToString();
    }

    [Browsable(true)] //should be visible in Properties view
    [ReadOnly(true)]
    public bool SavePassword
    {
      // True when "Password", or failing that "Pwd", holds a non-null value. {"Password": ""}
      // gives true; {"Pwd": null} alone gives false.
      get
      {
        string password;
        SecurityInfo.TryGetValue("Password", out password);
        if (password == null)
          SecurityInfo.TryGetValue("Pwd", out password);
        return (password != null);
      }
      set
      {
        // Saved means a "Password" value is kept, possibly empty; not saved drops both keys.
        if (value == SavePassword)
          return;
        SecurityInfo["Password"] = value ? string.Empty : null;
        if (!value)
          SecurityInfo["Pwd"] = null;
      }
    }
    #endregion
    #endregion

    #region IDataConnection Members

    [Browsable(false)]
    public IDictionary<string, string> SecurityInfo
    {
      // Created on demand with capacity 4, so callers can always index into it even before any
      // secrets are loaded.
      get
      {
        if (hashSecurity == null)
          hashSecurity = new Dictionary<string, string>(4);
        return hashSecurity;
      }
    }

    [Browsable(false)]
    public Guid Provider
    {
      get
      {
        return provider;
      }
    }

    [Browsable(false)]
    public string Name
    {
      get
      {
        return name;
      }
      set
      {
        SetAndValidateName(value, true, true);
      }
    }

    [ReadOnly(true)]
    [DisplayName("Connection String")]
    public string DisplayConnectionString
    {
      get
      {
        return displayConnectionString;
      }
      // Reading ConnectionSupport here may create the support and can throw. If the current name
      // was generated automatically and now clashes with another connection, a new unique default
      // name is generated.
      set
      {
        this.connectionString = value;
        this.displayConnectionString = DbConnectionString.CutUnnecessaryParameters(this.connectionString, SecurityInfo);
        this.ConnectionSupport.ConnectionString = value;

        if (this.ConnectionSupport.IsNameAutoGenerated(name))
        {
          if (!SytaTorUtils.IsUniqueConnectionName(this))
            this.name = SytaTorUtils.MakeUniqueName(this, this.ConnectionSupport.GetDefaultName());
        }
      }
    }

    [Browsable(false)]
    public Guid CategoryId
    {
      get { return categoryId; }
      set { UpdateCategory(value); }
    }

    [Browsable(true)] //should be visible in Properties view
    [DisplayName("Document Category")]
    public string CategoryName
    {
      get { return categoryName; }
    }

    [Browsable(false)]
    public IDataConnectionSupport ConnectionSupport
    {
      // Lazy creation goes through the provider service. Full secrets are passed only when a
      // password is saved. The support is subscribed to, given the preserved properties, and has
      // its schema type set before the connection is marked valid. An aborted creation sets
      // nodeError and keeps the connection valid; any other failure marks it invalid. Either way
      // the exception is rethrown.
      get
      {
        if (connectionSupport == null)
        {
          if (validated)
          {
            try
            {
              IDatabaseProviderService metaData = ServiceManager.GetService<IDatabaseProviderService>();
              connectionSupport = metaData[Provider].CreateObject("DataConnectionSupport") as IDataConnectionSupport;
              connectionSupport.DataConnection = this;

              connectionSupport.ConnectionString = (SavePassword) ? connectionString : displayConnectionString;
              connectionSupport.StateChange += new EventHandler(connectionSupport_StateChange);
              ObjectSerializer.LoadObject(new HashTableStorage(connectionConfiguration), connectionSupport);
              SetSchemaType(true);
              IsValid = true;
            }
            catch (Exception e)
            {
              if (e is Devart.Shell.OperationAbortedException)
                nodeError = true;
              else
                IsValid = false;

              throw;
            }
          }
          else
            throw new MessageException(String.Format(CultureInfo.CurrentCulture, "Failed to load database provider for {0}.", ServiceManager.GetService<IDatabaseProviderService>()[Provider].DisplayName));
        }
        return connectionSupport;
      }
    }

    [Browsable(false)]
    public bool IsConnectionSupportCreated
    {
      get { return connectionSupport != null; }
    }

    #region Explorer's part implementation (INode ...)

    [Browsable(false)]
    public bool InTransaction
    {
      get
      {
        if (connectionSupport == null)
          return false;
        else
          return connectionSupport.InTransaction;
      }
    }

    [DisplayName("Open")]
    public bool IsOpen
    {
      get
      {
        if (connectionSupport == null)
          return false;
        else
          return connectionSupport.IsOpen;
      }
    }

    [Browsable(false)]
    public bool IsValid
    {
      get
      {
        return validated;
      }
      // Only a real change triggers the node refresh.
      set
      {
        if (validated != value)
        {
          validated = value;
          UpdateConnection();
        }
      }
    }

    [Browsable(false)]
    public bool ShowAllObjects
    {
      get
      {
        return allObjects;
      }
      // Only a real change has any effect. An existing support gets a recomputed SchemaType,
      // without the capability check that SetSchemaType(true) applies.
      set
      {
        if (allObjects != value)
        {
          allObjects = value;

          if (connectionSupport != null)
          {
            SetSchemaType(false);
          }

          UpdateConnection();
        }
      }
    }

    [Browsable(false)]
    public bool GroupObjects
    {
      get
      {
        return schemaGrouping;
      }
      set
      {
        if (schemaGrouping != value)
        {
          schemaGrouping = value;

          if (connectionSupport != null)
          {
            SetSchemaType(false);
          }

          UpdateConnection();
        }
      }
    }

    /// <summary>
    /// When true is passed, allObjects is first adjusted to the support's capabilities: switched on
    /// if it cannot show only the current schema, and off if it cannot show all schemas. The result
    /// is None unless allObjects is set. With allObjects set, grouping picks GroupBySchema and no
    /// grouping picks AllSchemas. The support must already exist.
    /// </summary>
    private void SetSchemaType(bool isCalledFromConnectionSupport)
    {
      SchemaType schemaType = SchemaType.None;
      
      if (isCalledFromConnectionSupport)
      {
        if (!allObjects && !(bool)connectionSupport.GetProperty("CanShowCurrentSchema"))
          allObjects = true;
        else if (allObjects && !(bool)connectionSupport.GetProperty("CanShowAllSchemas"))
          allObjects = false;
      }

      if (allObjects)
        schemaType = schemaGrouping ? SchemaType.GroupBySchema : SchemaType.AllSchemas;

      connectionSupport.SchemaType = schemaType;
    }

    public void Open()
    {
      ConnectionSupport.Open();
    }

    /// <summary>
    /// Acts only on an open connection. An open transaction is committed if the user agrees and
    /// rolled back otherwise. Selection is checked before closing so a node of this connection that
    /// was selected can be reselected afterwards. Outside unloading, the node is collapsed and
    /// refreshed.
    /// </summary>
    public void Close()
    {
      if (IsOpen)
      {
        if (ConnectionSupport.InTransaction)
        {
          if (ServiceManager.Messages.AskQuestion(DbExplorerWindow, String.Format(CultureInfo.CurrentCulture, DbStringsRes.DataConnectionSupport_CommitOnClose, Name)))
            ConnectionSupport.Commit();
          else
            ConnectionSupport.Rollback();
        }

        bool selected = false;
        // While document window is active we need to find connection node and select it
        // Select node need for make Close command enabled with correct status
        if ((!ServiceManager.IsUnloading) && (ServiceManager.UIShell.GUIMode != GUIMode.Console))
        {
          // True when any selected node's top-level node is this connection.
          selected = System.Linq.Enumerable.Any(((IHierarchy)connectionService).HierarchyWindow.SelectedNodes, node => ((IHierarchy)connectionService).HierarchyWindow.GetTopLevelNode(node) == this);
        }

        ConnectionSupport.Close();
        
        SuppressConnectForm = false;
        if (!ServiceManager.IsUnloading)
        {
          IsExpanded = false;
          UpdateConnection();
          if (selected)
          {
            ((IHierarchy)connectionService).HierarchyWindow.SelectNode(this, true);
          }
        }
      }
    }
    #endregion
    #endregion

    #region Public interface
    
    /// <summary>
    /// Occurs when the connection opens or closes.
    /// </summary>
    public event EventHandler StateChanged
    {
      add { eventStateChanged += value; }
      remove { eventStateChanged -= value; }
    }

    /// <summary>
    /// Occurs when the connection category changes.
    /// </summary>
    public event EventHandler CategoryChanged
    {
      add { eventCategoryChanged += value; }
      remove { eventCategoryChanged -= value; }
    }

    #endregion


    #region INode implementation

    [Browsable(false)]
    public bool AllowFilterChilds
    {
      get { return false; }
    }

    [Browsable(false)]
    public object BrowseObject
    {
      // Rebuilt on every read. A closed connection uses a one-space offset with this object first.
      // An open one uses an offset of i+4 spaces, where i is the provider's index (index 2 gives 6
      // spaces), with the support first. It stays null if no provider matches. The "Connection
      // String" property is then set by reflection to the display string.
      get
      {
        browseObject = null;
        if (!IsOpen)
        {
          browseObject = Devart.Shell.Common.BrowseComponentBuilder.GetBrowseComponent(" ", this, Name, connectionSupport, false);
        }
        else
        {
          IDatabaseProviderService metaData = ServiceManager.GetService<IDatabaseProviderService>();
          for (int i = 0; i < metaData.Count; i++)
          {
            if (metaData[i].Guid == connectionSupport.Provider)
            {
              string offset = "".PadRight(i + 4, ' ');
              browseObject = Devart.Shell.Common.BrowseComponentBuilder.GetBrowseComponent(offset, connectionSupport, Name, this, false);
              break;
            }
          }
        }
        if (browseObject != null)
          browseObject.GetType().GetProperty("Connection String").SetValue(browseObject, displayConnectionString, null);

        return browseObject;
      }
    }

    [Browsable(false)]
    public IHierarchy NestedHierarchy
    {
      get
      {
        return ConnectionSupport.Hierarchy;
      }
    }

    [Browsable(false)]
    public int IconIndex
    {
      // Invalid takes precedence over open, and open over closed.
      get
      {
        if (!validated)
          return 1205;
        if (IsOpen)
          return 1203;

        return 1204;
      }
    }

    [Browsable(false)]
    public Image Image
    {
      get { return categoryImage; }
    }

    [Browsable(false)]
    public string Text
    {
      // The provider name is added only when more than one provider is registered, e.g. "Local
      // (Provider)"; a blank provider name falls back to UnknownProviderName.
      get
      {
        IDatabaseProviderService metaData = ServiceManager.GetService<IDatabaseProviderService>();

        if (metaData.Count > 1)
        {
          string caption = metaData[Provider].DisplayName;
          if (String.IsNullOrEmpty(caption))
            caption = CommonServicesSR.UnknownProviderName;

          return String.Format(CultureInfo.CurrentCulture, "{0} ({1})", this.Name, caption);
        }
        else
        {
          return this.Name;
        }
      }
    }

    [Browsable(false)]
    public string ToolTip
    {
      // Built from Text, then the category name in parentheses when a category is set, then the
      // quoted display string, e.g. Local (Dev): 'Server=x'.
      get
      {
        StringBuilder tooltip = new StringBuilder(Text);
        if (CategoryId != Guid.Empty && !string.IsNullOrEmpty(categoryName))
          tooltip.Append(" (").Append(categoryName).Append(")");
        tooltip.Append(": '").Append(DisplayConnectionString).Append("'");

        return tooltip.ToString();
      }
    }

    [Browsable(false)]
    public bool CanEditText
    {
      get { return validated; }
    }

    [Browsable(false)]
    public bool CanDeleteNode
    {
      get { return true; }
    }


    /// <summary>
    /// Determines if node is leaf and cannot have childs.
    /// </summary>
    [Browsable(false)]
    public bool IsAlwaysLeaf
    {
      get
      {
        return !validated;
      }
      // A connection is a leaf while it is not valid; that is not set from outside.
      set { }
    }

    [Browsable(false)]
    public string DisplayText
    {
      get { return Text; }
    }

    [Browsable(false)]
    public bool AllowFilterChildren
    {
      get { return false; }
    }

    [Browsable(false)]
    public bool AllowCountChildren
    {
      get { return false; }
    }

    /// <summary>
    /// Determines when node is expanded(when true - collapsed otherwise).
    /// </summary>
    [Browsable(false)]
    public bool IsExpanded
    {
      get
      {
        return isExpanded;
      }
      set
      {
        isExpanded = value;
      }
    }

    [Browsable(false)]
    public string EditText
    {
      get
      {
        return Name;
      }
      // The log message is built before renaming so it holds the old name. A clash throws before
      // anything is saved. Otherwise the connection is stamped modified, all connections are
      // saved, and the rename is logged.
      set
      {
        string msgText = String.Empty;
        if (value != Name)
          msgText = String.Format(CultureInfo.CurrentCulture, CommonServicesSR.ConnectionModifiedRename, Name, value);
        SetAndValidateName(value, true, true);
        SetModified();
        connectionService.SaveConnections();
        if (!string.IsNullOrEmpty(msgText))
          ServiceManager.Output.OutputString("General", msgText, false);
      }
    }

    [Browsable(false)]
    public IHierarchy ParentHierarchy
    {
      get { return parentHierarchy; }
      set { parentHierarchy = value; }
    }

    [Browsable(false)]
    public bool HasNestedHierarchy
    {
      get { return true; }
    }

    /// <summary>
    /// Indcates if node has any references and can be expanded
    /// </summary>
    [Browsable(false)]
    public bool HasReferences
    {
      get { return false; }
    }

    /// <summary>
    /// Gets the overlay index of the node.
    /// </summary>
    [Browsable(false)]
    public int OverlayIndex
    {
      get { return -1; }
    }

    /// <summary>
    /// Gets the object represented by the node.
    /// </summary>
    [Browsable(false)]
    public object NodeObject
    {
      get { return this; }
    }

    /// <summary>
    /// Not used real NodeID.
    /// </summary>
    [Browsable(false)]
    public INode ParentNode
    {
      get
      {
        return null;
      }
      set
      {
      }
    }

    [Browsable(false)]
    public bool SuppressConnectForm
    {
      get { return suppressConnectForm; }
      set { suppressConnectForm = value; }
    }

    [Browsable(false)]
    public Font Font
    {
      get { return WinUtils.FontTahoma; }
    }

    #region Public methods

    public bool ConfirmDeleteNode()
    {
      return ConfirmRemove(DbExplorerWindow);
    }

    /// <summary>
    /// Closing may prompt to commit or roll back an open transaction before the cached browse
    /// object is dropped.
    /// </summary>
    public void OnDelete(bool deleteNodeObject)
    {
      Close();
      browseObject = null;
    }

    public bool OnDoubleClick()
    {
      return false;
    }
    #endregion

    #region NodeProvider

    [Browsable(false)]
    public bool HasDataObject
    {
      get { return true; }
    }

    /// <summary>
    /// While the connection is valid, the support's drag data is tried first; any failure is traced
    /// and a new DataObject is used instead. Either way the result carries this connection under
    /// "CF_META_DATA_CONNECTION" and its name as text.
    /// </summary>
    public IDataObject CreateDataObject()
    {
      IDataObject dataObject = null;
      if (validated)
      {
        try
        {
          dataObject = ((IHierarchyDropSource)ConnectionSupport).CreateDataObject();
        }
        catch (Exception ex)
        {
          Tracer.WriteException(ex);
        }
      }

      if (dataObject == null)
      {
        dataObject = new DataObject("CF_META_DATA_CONNECTION", this);
      }
      else
        dataObject.SetData("CF_META_DATA_CONNECTION", this);

      dataObject.SetData(DataFormats.Text, Name);

      return dataObject;
    }

    #endregion

    public override string ToString()
    {
      return name;
    }
    #endregion

    #region Clone & Dispose
    public void Dispose()
    {
      //Do nothing atm
    }
    /// <summary>
    /// The new connection gets its own support from the same factory, a new id and a unique default
    /// name, since the name is not copied. Flags, parent hierarchy and secrets are copied across,
    /// and CopyTo then transfers the support's settings.
    /// </summary>
    public object Clone()
    {
      IDataConnectionSupport support = (IDataConnectionSupport)(ConnectionSupport.Factory.CreateObject("DataConnectionSupport"));
      DataConnection result = new DataConnection(connectionService, support);

      result.IsValid = IsValid;
      result.ShowAllObjects = ShowAllObjects;
      result.GroupObjects = GroupObjects;
      result.ParentHierarchy = ParentHierarchy;

      foreach (KeyValuePair<string, string> pair in SecurityInfo)
        result.SecurityInfo[pair.Key] = pair.Value;

      ConnectionSupport.CopyTo(support);

      return result;
    }
    #endregion

    /// <summary>
    /// A note is appended when documents use this connection. Returns true only if the user agrees
    /// and, when there are bound documents, closing them succeeds.
    /// </summary>
    internal bool ConfirmRemove(System.Windows.Forms.IWin32Window owner)
    {
      string msg = CommonServicesSR.DataConnection_ConfirmRemove;
      List<IDocument> boundDocuments = GetBoundDocuments();
      if (boundDocuments.Count > 0)
        msg += CommonServicesSR.DataConnection_ConfirmRemoveNote;

      return (ServiceManager.Messages.AskQuestionFormatted(owner, msg, name)
        && (boundDocuments.Count == 0 || ServiceManager.Documents.CloseDocuments(boundDocuments, Devart.Shell.SaveOptions.None)));
    }

    /// <summary>
    /// Clears the image and name first, then stops early when there is no category, category
    /// service, category provider or matching category. Otherwise it combines the node icon with
    /// the category's image.
    /// </summary>
    private void UpdateCategoryImage()
    {
      categoryImage = null;
      categoryName = string.Empty;
      if (categoryId == Guid.Empty)
        return;
      ICategoryService categoryService = ServiceManager.GetService<ICategoryService>();
      if (categoryService == null)
        return;
      ICategoryProvider provider = categoryService.GetCategoryProvider(Provider);
      if (provider != null)
      {
        ICategory category = provider.GetCategory(CategoryId);
        if (category != null)
        {
          categoryName = category.Name;
          ICategoryImageProvider imageProvider = categoryService.GetCategoryImageProvider(Provider);
          Image icon = ServiceManager.Images.GetImage(this.IconIndex, this.OverlayIndex);
          icon.Tag = this.IconIndex;
          categoryImage = imageProvider.GetComplexImage(category, icon, ImageLocationType.ReferenceLocation);
        }
      }
    }

    /// <summary>
    /// Any conversion failure returns the default. A stored "True" gives true for bool, but a null
    /// value throws for bool and so gives the default, while for string it converts to null rather
    /// than the default.
    /// </summary>
    private T GetValue<T>(IObjectStorage storage, string name, T defValue)
    {
      try
      {
        return (T)Convert.ChangeType(storage[name], typeof(T));
      }
      catch
      {
        return defValue;
      }
    }

    /// <summary>
    /// Documents that expose a support are matched against this connection's support, which creates
    /// it if needed. Other documents are matched through their UsedConnections list.
    /// </summary>
    private List<IDocument> GetBoundDocuments()
    {
      List<IDocument> documents = new List<IDocument>();
      IConnectable connectable;
      foreach (IDocument document in ServiceManager.Documents)
      {
        connectable = document as IConnectable;
        if (connectable != null)
        {
          if (connectable.ConnectionSupport == ConnectionSupport)
            documents.Add(document);
        }
        else
        {
          IDataConnectionUser connectionUser = document as IDataConnectionUser;
          if (connectionUser != null)
          {
            if (connectionUser.UsedConnections != null && connectionUser.UsedConnections.Contains(this))
              documents.Add(document);
          }
        }
      }
      return documents;
    }

    #region Secured Members
    static byte[] secretDataBytesPart1 = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
    static byte[] secretDataBytesPart2 = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

    #endregion Secured Members

    #region Saved Members

    // Do not localize
    static readonly string[] savedProperties = { "Database", "SavePassword", "ConnectionString", "Name", "ShowAllObjects", "CategoryId", "GroupObjects", ModifyDateKey, IdKey };

    #endregion Saved Members
  }
}
