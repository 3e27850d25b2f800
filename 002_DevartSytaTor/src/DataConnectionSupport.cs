/*
 * Keeps one logical database connection on top of a list of provider connections, guarded by
 * syncRoot: it opens them on the calling thread or in the background, hands them out through
 * LockIDbConnection and UnlockIDbConnection according to the locking mode, and closes them
 * together. The entry a single-connection mode or a transaction hands to every locker is stored in
 * singleConnection and called pinned here; the first connection InternalOpen opens is called the
 * primary. BeginTransaction only sets a flag, the next lock begins the provider transaction and
 * pins the connection, and Commit or Rollback requested while it is locked wait until it is
 * unlocked. Each connection-string change bumps stateVersion, which kill requests record and then
 * run on a background queue. Fatal provider errors close the whole logical connection. The object
 * manager, hierarchies and security objects are built on first use, and StateChange is raised on
 * the UI thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;
using Devart.Common;
using Devart.SytaTor.Data;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.Security;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Common.OptionGroup;

namespace Devart.SytaTor
{
    /// <summary>
    /// Abstract base for a provider data connection: subclasses create connections, commands,
    /// adapters and schema objects, while this class owns the connection list, the open and closed
    /// state, connection locking and transaction bookkeeping.
    /// </summary>
    public abstract class DataConnectionSupport : IDataConnectionSupport, IContainerObject, ICloneable, IDisposable,
        IDbObjectDescriberHost, IHierarchyDropSource, ISummaryObject, INotifyPropertyChanged
    {
        #region Constructors

        /// <summary>
        /// Provider is the key used to look up the provider service and the IoC container.
        /// isUnicode starts true, so GetEncoding returns UTF-8 until a connection string sets
        /// Unicode to false.
        /// </summary>
        protected DataConnectionSupport(Guid provider)
        {
            Provider = provider;
            this.isUnicode = true;
        }

        /// <summary>
        /// Dispose(false) does work only when disposing is true, so finalization releases nothing
        /// and only the managed Dispose path cleans up.
        /// </summary>
        ~DataConnectionSupport()
        {
            Dispose(false);
        }

        #endregion

        #region Abstract members

        public abstract DataSet CreateDataSet();

        public abstract IDbDataTable CreateDataTable();

        public abstract IDbScript CreateScript(string scriptText);

        /// <summary>
        /// The args are ignored here and the call goes to the one-argument overload; a subclass
        /// must override this to make use of them.
        /// </summary>
        public virtual object GetProperty(string propertyName, params object[] args) { return GetProperty(propertyName); }

        public abstract string[] GetDatabaseNames(IDbCommandExtension command, bool forceUpdate);

        protected abstract string GetDefaultNameInternal();

        public abstract IDbObject FindDatabase(string databaseName, IDbCommandExtension command);

        protected abstract bool IsFatalError(DbConnectionErrorEventArgs e);

        protected abstract void DoInsertChild(int index, object child);

        public abstract IDbConnectionExtension CreateIDbConnection();

        public abstract IDbCommandExtension CreateCommand(string commandText);

        public abstract IDbCommandBuilder CreateCommandBuilder();

        public abstract IDbDataAdapterExtension CreateDataAdapter();

        public abstract bool LoginEquivalentTo(string connectionString);

        public abstract IDbObject CreateObjectByType(string fullName, bool cacheObject, bool describe, bool throwError, string parentType, params string[] types);

        public abstract IDbObject DescribeDatabaseObject(string name, bool throwError, params string[] types);

        public abstract Dictionary<string, string> GetSecurityInfo();

        public abstract void CreateChildren(IList list, IDbCommandExtension command, bool force, SchemaType schemaType, IAsyncOperation asyncOperation);

        public abstract void ClearChildren();

        public abstract object Clone();

        #endregion

        #region Public

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Order matters: the hierarchy goes first while the connection still exists, then the
        /// connection is closed if open, then the object manager is disposed, and DataConnection is
        /// detached last. Close errors are swallowed so disposal always reaches the later steps.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (dataConnectionHierarchy is IDisposable)
                {
                    ((IDisposable)dataConnectionHierarchy).Dispose();
                    dataConnectionHierarchy = null;
                }

                if ((IsOpen))
                    try
                    {
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                if (dbObjectManager != null)
                    ((IDisposable)dbObjectManager).Dispose();

                DataConnection = null;
            }
        }

        /// <summary>
        /// Every provider connection owned by this object, with its lock and doom flags.
        /// OpenAsyncCancel replaces the list with a new one, so a background open that was
        /// cancelled keeps working on, and then clears, the old list only.
        /// </summary>
        private List<ConnectionEntry> dbConnections = new List<ConnectionEntry>();
        /// <summary>
        /// Current database object manager
        /// </summary>
        [Browsable(false)]
        public IDbObjectManager DbObjectManager
        {
            get
            {
                // The manager is built lazily under syncRoot. If ClearDbObjectManager left the old
                // manager parked, its event subscribers are moved to the new one, so listeners
                // survive a schema or login change.
                lock (syncRoot)
                {
                    if (dbObjectManager == null)
                    {
                        dbObjectManager = CreateObjectManager();
                        if (oldDbObjectManager != null)
                        {
                            ((DbObjectManager)oldDbObjectManager).MoveEventsTo(dbObjectManager);
                            oldDbObjectManager = null;
                        }
                    }
                }
                return dbObjectManager;
            }
        }

        [Browsable(false)]
        public IDataConnection DataConnection { get; set; }

        #region Events

        /// <summary>
        /// Raised by ClearDbObjectManager after the current manager has been disposed and cleared,
        /// so handlers that read DbObjectManager get a new instance.
        /// </summary>
        public event EventHandler<EventArgs> DbObjectManagerInvalidated;

        #endregion

        #endregion

        #region IDataConnectionSupport Members

        [Browsable(false)]
        public virtual bool PromptForPassword
        {
            get
            {
                // A prompt is needed when there is no DataConnection, no stored security values,
                // or any value is null; for example User set and Password null gives true.
                return DataConnection == null || DataConnection.SecurityInfo.Count <= 0 ||
                    DataConnection.SecurityInfo.Values.Contains((string)null);
            }
        }

        /// <summary>
        /// syncRoot guards the connection list, the open and transaction flags and the lazy object
        /// manager. structureSyncRoot is handed to each DbObjectManager for its own locking.
        /// </summary>
        private object syncRoot = new object();
        private object structureSyncRoot = new object();
        private IServerInformation serverInformation;
        private SchemaType schemaType;
        private bool isUnicode;
        /// <summary>
        /// Information about database server
        /// </summary>
        [Browsable(false)]
        public virtual IServerInformation ServerInformation
        {
            get { return serverInformation; }
            protected set { serverInformation = value; }
        }

        [Browsable(false)]
        public virtual SchemaType SchemaType
        {
            get
            {
                // Outside the standalone IDE, the schema type is meaningless without a
                // DataConnection, so reading it throws there.
                if (DataConnection == null && ServiceManager.Shell.IdeType != IdeType.Standalone)
                    throw new InvalidOperationException("DataConnection property is not initialized");
                return schemaType;
            }
            set
            {
                // Only a real change does work. Server hides all objects; every other value shows
                // them, and grouping is on only for Group. The hierarchy is then cleared and the
                // manager parked, because the visible object set has changed.
                if (schemaType != value)
                {
                    if (DataConnection == null && ServiceManager.Shell.IdeType != IdeType.Standalone)
                        throw new InvalidOperationException("DataConnection property is not initialized");
                    schemaType = value;
                    if (DataConnection != null)
                        if (value == SytaTor.SchemaType.Server)
                            DataConnection.ShowAllObjects = false;
                        else
                        {
                            DataConnection.ShowAllObjects = true;
                            DataConnection.GroupObjects = (value == SytaTor.SchemaType.Group);
                        }
                    ClearHierarchy();
                }
            }
        }

        /// <summary>
        /// Execution timeout
        /// </summary>
        [Browsable(false), Persistent]
        public int ExecutionTimeout
        {
            get
            {
                return executionTimeout;
            }
            // The new timeout is pushed at once into every command TuneCommand still tracks, so
            // already-created commands follow the setting too.
            set
            {
                executionTimeout = value;
                UpdateCommandList();
            }
        }

        [Browsable(true)]
        public virtual string Database
        {
            get
            {
                lock (syncRoot)
                {
                    // While closed, the name comes from NonexclusiveConnection, which creates and
                    // adds an unopened entry if the list is empty. While open, it is the value
                    // RefreshBaseServerInformation stored.
                    if (!isOpen)
                        return NonexclusiveConnection.Database;
                    return database;
                }
            }

            // OnDatabaseChanged fires only on an actual change, so setting the same name twice,
            // for example from CopyTo, raises nothing.
            private set
            {
                if (database != value)
                {
                    database = value;
                    OnDatabaseChanged();
                }
            }
        }

        [Browsable(false)]
        public IDatabaseProviderObjectFactory Factory
        {
            get
            {
                // Created once from the provider service entry for Provider (object "Factory") and
                // cached; SetConnectionString uses it to build the connection-string builder.
                if (factory == null)
                {
                    factory = ServiceManager.GetService<IDatabaseProviderService>()[Provider].
                        CreateObject("Factory") as IDatabaseProviderObjectFactory;
                }
                return factory;
            }
        }

        [ReadOnly(true)]
        public string ServerVersion
        {
            get
            {
                // The version is kept after Close, but callers see an empty string whenever the
                // connection is not open.
                if (IsOpen)
                    return serverVersion;
                return string.Empty;
            }
        }

        /// <summary>
        /// Indicates whether current connection supports IDbConnection killing.
        /// </summary>
        /// <value>true if current connection supports IDbConnection killing.; otherwise, false.</value>
        [Browsable(false)]
        public virtual bool SupportKillIDbConnection
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region Protected Members
        #region Fields
        /// <summary>
        /// The provider transaction started by AquireTransaction on the pinned connection;
        /// EndTransaction passes it to LeaveTransaction and clears it.
        /// </summary>
        protected IDbTransaction transaction;
        private IDatabaseProviderObjectFactory factory;

        private bool isOpen;
        /// <summary>
        /// True while the credentials dialog is pending; Open returns at once during that time, so
        /// a second dialog is not started.
        /// </summary>
        private bool isConnectFormOpen;
        /// <summary>
        /// Non-null while a background open is pending; IsBusy, Open, OpenAsync and InternalClose
        /// all check it.
        /// </summary>
        private IAsyncResult openAsyncResult;
        /// <summary>
        /// Set for the span of InternalClose so nested closes, error handling and failover do
        /// nothing while connections are being torn down.
        /// </summary>
        protected bool isClosing;

        private string database;
        private string serverVersion;

        /// <summary>
        /// inTransaction means BeginTransaction was called. The two request flags record a Commit
        /// or Rollback deferred because the pinned connection was locked; UnlockIDbConnection acts
        /// on them.
        /// </summary>
        private bool inTransaction;
        private bool commitRequested;
        private bool rollbackRequested;

        private ConnectionLockingMode connectionLockingMode;
        /// <summary>
        /// The pinned entry given to every locker while a single-connection mode or a transaction
        /// is active; null means lockers pick any free entry.
        /// </summary>
        private ConnectionEntry singleConnection;

        private int executionTimeout;
        /// <summary>
        /// Weak references, so tracking a command for timeout updates does not keep it alive; dead
        /// references are pruned in UpdateCommandList.
        /// </summary>
        private List<WeakReference> commands;

        #endregion

        protected IIocContainer Container
        {
            // Resolved again on every access from the service manager by Provider; nothing is
            // cached here.
            get { return ServiceManager.GetContainer(Provider); }
        }

        private INodeFactory dbObjectNodeFactory;
        [Browsable(false)]
        public INodeFactory DbObjectNodeFactory
        {
            get
            {
                // Resolved once from the container with this object as argument and cached.
                if (dbObjectNodeFactory == null)
                {
                    dbObjectNodeFactory = Container.Resolve<INodeFactory>(this);
                }
                return dbObjectNodeFactory;
            }
        }

        [Browsable(false)]
        protected virtual string DefaultDatabase
        {
            // Null in the base class; ChangeDatabase falls back to it, and IsDatabaseRestoreNeeded
            // treats it as equal to an empty Database.
            get { return null; }
        }
        #endregion

        #region Protected

        /// <summary>
        /// Exists only while a kill worker runs; null tells KillIDbConnectionAsync that it must
        /// start a new worker.
        /// </summary>
        private Queue<DoomedConnectionInfo> doomedConnections;

        public void ChangeDatabase(IDbConnection connection, string databaseName)
        {
            // The default is used only when both the requested and the current database are empty.
            // For example, requesting "" while Database is "Sales" leaves the connection
            // unchanged, and with the base null default nothing happens at all.
            if (string.IsNullOrEmpty(databaseName) && string.IsNullOrEmpty(Database))
                databaseName = DefaultDatabase;
            if (!string.IsNullOrEmpty(databaseName))
            {
                ChangeDatabaseInternal(connection, databaseName);
            }
        }

        /// <summary>
        /// Creates default connection name
        /// </summary>
        public string GetDefaultName()
        {
            lock (SyncRoot)
            {
                // The subclass proposal is passed through ConnectionNameUtils.Validate under the
                // lock, so IsNameAutoGenerated compares against the same validated form.
                return ConnectionNameUtils.Validate(GetDefaultNameInternal(), false);
            }
        }

        public string[] GetDatabaseNames(bool forceUpdate)
        {
            // A null command leaves it to the subclass to choose or create its own command.
            return GetDatabaseNames(null, forceUpdate);
        }

        /// <summary>
        /// Guards CreateHierarchy against re-entry while the hierarchy is being resolved.
        /// </summary>
        private bool creatingHierarchy;
        private IHierarchy dataConnectionHierarchy;

        private IHierarchy securityHierarchy;
        private DbSecurity securityObject;

        protected void ClearHierarchy(bool assignNewManager = false)
        {
            // An existing hierarchy clears itself; without one, the subclass clears its own
            // children. The object manager is reset in both cases, and assignNewManager true
            // builds its replacement at once.
            if (dataConnectionHierarchy != null)
                dataConnectionHierarchy.ClearHierarchy();
            else
                ClearChildren();
            ClearDbObjectManager(assignNewManager);
        }

        /// <summary>
        /// Incremented at the start of each SetConnectionString. Kill requests store the value they
        /// saw so KillIDbConnection can tell whether the connection string has changed since the
        /// request.
        /// </summary>
        private int stateVersion;

        private void ClearDbObjectManager(bool assignNewManager = false)
        {
            if (dbObjectManager != null)
            {
                IDbObjectManager old;
                // Disposal happens under syncRoot so the DbObjectManager getter cannot hand out
                // the manager being disposed. Moving events is done outside the lock, and the
                // getter takes the lock itself.
                lock (syncRoot)
                {
                    old = dbObjectManager;
                    ((IDisposable)dbObjectManager).Dispose();
                    dbObjectManager = null;
                }
                // With assignNewManager the getter builds the replacement now and takes the
                // subscribers. Otherwise the old manager is parked, and the next getter call moves
                // its events over.
                if (assignNewManager)
                    ((DbObjectManager)old).MoveEventsTo(DbObjectManager);
                else
                    oldDbObjectManager = old;
                if (DbObjectManagerInvalidated != null)
                    DbObjectManagerInvalidated(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Retrieves extended provider specific properties/objects
        /// </summary>
        /// <param name="propertyName">Property name</param>
        /// <returns>Property value or object</returns>
        public virtual object GetProperty(string propertyName)
        {
            // SecurityObject and SecurityHierarchy are built on first request and cached; unknown
            // names return null. CreateSecurityObject throws in the base class, so
            // "SecurityObject" works only in subclasses that override it.
            switch (propertyName)
            {
                case "Encoding":
                    return GetEncoding();

                case "ConnectionLockingMode":
                    return connectionLockingMode;

                case "SecurityObject":
                    if (securityObject == null)
                        securityObject = CreateSecurityObject();
                    return securityObject;


                case "SecurityHierarchy":
                    if (securityHierarchy == null)
                        securityHierarchy = CreateSecurityHierarchy();
                    return securityHierarchy;

                case "CanShowAllSchemas":
                    return true;
            }
            return null;

        }

        protected virtual DbSecurity CreateSecurityObject()
        {
            throw new NotSupportedException();
        }

        private ISecurityDataConnectionHierarchy CreateSecurityHierarchy()
        {
            // Resolved from the provider container with this object as argument; cached by
            // GetProperty.
            return ServiceManager.GetContainer(Provider).Resolve<ISecurityDataConnectionHierarchy>(this);
        }

        #region KillIDbConnection

        /// <summary>
        /// One queued kill request: the entry, the state version at request time, and an optional
        /// callback with its arguments.
        /// </summary>
        protected class DoomedConnectionInfo
        {
            public DataConnectionSupport.ConnectionEntry Entry;
            public Action<object[]> PostKillAction;
            public object[] PostKillActionArgs;
            public int StateVersion;
        }

        /// <summary>
        /// Marks the matching entry doomed so open, lock and close skip it, then queues it. A
        /// connection not in the list is not queued. The null check and the worker's reset to null
        /// both run under syncRoot, so a request made just as the worker exits starts a new worker
        /// and is not lost.
        /// </summary>
        public void KillIDbConnectionAsync(IDbConnection connection, Action<object[]> postKillAction, object[] postKillActionArgs)
        {
            bool first = false;
            lock (syncRoot)
            {
                if (doomedConnections == null)
                {
                    first = true;
                    doomedConnections = new Queue<DoomedConnectionInfo>();
                }
                foreach (ConnectionEntry entry in dbConnections)
                {
                    if (entry.Connection == connection)
                    {
                        entry.IsDoomed = true;
                        doomedConnections.Enqueue(new DoomedConnectionInfo()
                        {
                            Entry = entry,
                            StateVersion = stateVersion,
                            PostKillAction = postKillAction,
                            PostKillActionArgs = postKillActionArgs
                        });
                        break;
                    }
                }
                if (first)
                {
                    // The worker runs through delegate BeginInvoke on a thread-pool thread and
                    // drains the queue until it finds it empty.
                    new MethodInvoker(() =>
                    {
                        while (true)
                        {
                            DoomedConnectionInfo info;
                            lock (syncRoot)
                            {
                                if (doomedConnections.Count == 0)
                                {
                                    doomedConnections = null;
                                    break;
                                }
                                // Only the dequeue happens under the lock; the kill itself runs
                                // outside it, so a slow server call does not block lockers.
                                info = doomedConnections.Dequeue();
                            }
                            try
                            {
                                KillIDbConnection(info.Entry.Connection, info.StateVersion);
                                // IsDoomed is cleared after the kill returns. If the kill throws,
                                // the error is reported, the entry is released and the worker
                                // goes on with the rest of the queue.
                                info.Entry.IsDoomed = false;
                                // The callback runs on the worker thread, not the UI thread.
                                if (info.PostKillAction != null)
                                    info.PostKillAction(info.PostKillActionArgs);
                            }
                            catch (Exception ex)
                            {
                                info.Entry.IsDoomed = false;
                                ServiceManager.HandleExceptionThreadSafe(this, ex);
                            }
                        }
                    }).BeginInvoke(null, null);
                }
            }
        }

        /// <summary>
        /// The base class kills nothing. A null stateVersion means the caller did not record a
        /// state version.
        /// </summary>
        protected virtual void KillIDbConnection(IDbConnection connection, int? stateVersion) { }
        public virtual void KillIDbConnection(IDbConnection connection)
        {
            KillIDbConnection(connection, null);
        }

        /// <summary>
        /// Executes SQL commands
        /// </summary>
        /// <param name="commandText"> SQL commands seperated by delimiter</param>
        public virtual void ExecuteNonQuery(string commandText)
        {
            QueryHelper.ExecuteNonQuery(this, commandText);
        }

        public bool IsNameAutoGenerated(string connectionName)
        {
            // The check is case-insensitive in the current culture: empty, the default name
            // itself, or the default name followed only by digits. With default "Conn", "conn12"
            // is true, while "Conn 2" and "Connx" are false.
            if (string.IsNullOrEmpty(connectionName))
                return true;

            string connNameToLower = connectionName.ToLower(CultureInfo.CurrentCulture);
            string defNameToLower = GetDefaultName().ToLower(CultureInfo.CurrentCulture);

            if (connNameToLower == defNameToLower)
                return true;
            else if (connNameToLower.Length > defNameToLower.Length && connNameToLower.Substring(0, defNameToLower.Length) == defNameToLower)
            {
                for (int j = defNameToLower.Length; j < connNameToLower.Length; j++)
                    if (!Char.IsDigit(connNameToLower, j))
                        return false;
                return true;
            }
            else
                return false;
        }

        protected object SyncRoot { get { return syncRoot; } }

        protected object StructureSyncRoot { get { return structureSyncRoot; } }

        /// <summary>
        /// When true, Open first closes the open connection, without clearing the hierarchy, and
        /// then opens it again.
        /// </summary>
        protected virtual bool NeedReopenConnection
        {
            get { return false; }
        }

        protected static void ProcessTableFillError(object sender, FillErrorEventArgs e)
        {
            // For constraint, null and overflow errors the fill goes on: the first constraint
            // named in the error message is removed. If none matches, all constraints are dropped
            // and every column allows nulls and stops auto-incrementing, so later rows cannot fail
            // the same way.
            if (e.Errors is ConstraintException || e.Errors is NoNullAllowedException || e.Errors is OverflowException)
            {
                e.Continue = true;
                ConstraintCollection cc = e.DataTable.Constraints;
                for (int i = 0; i < cc.Count; i++)
                    if (e.Errors.Message.IndexOf(cc[i].ConstraintName, StringComparison.Ordinal) >= 0)
                    {
                        cc.RemoveAt(i);
                        return;
                    }
                e.DataTable.Constraints.Clear();
                foreach (DataColumn dc in e.DataTable.Columns)
                {
                    dc.AllowDBNull = true;
                    dc.AutoIncrement = false;
                }
            }
            else if (e.Errors is OverflowException)
            {
                e.Continue = false;
            }
            else if (e.Errors is FormatException)
            {
                // A value that cannot be parsed stops the fill rather than loading a wrong row.
                e.Continue = false;
            }
            else if (ServiceManager.AsyncOperations.Target.InvokeRequired)
            {
                // Other errors are reported from here only off the UI thread; on the UI thread
                // Continue is left unchanged for the adapter to act on.
                ServiceManager.HandleExceptionThreadSafe(sender, e.Errors);
            }
        }

        #endregion

        #region Protected virtual

        protected int StateVersion
        {
            get { return stateVersion; }
        }

        protected virtual void SetConnectionString(string newConnectionString)
        {
            // The version is bumped before anything else, so a kill queued earlier sees a newer
            // state even if this method throws.
            ++stateVersion;
            string cs;
            if (ServiceManager.Shell.IdeType == IdeType.VisualStudio ||
                ServiceManager.Shell.IdeType == IdeType.Standalone ||
                ServiceManager.Shell.IdeType == IdeType.SytaTorStudio)
            {
                // In these IDE types the string is normalised through the provider builder. An
                // unparsable string becomes InvalidConnectionStringException. Pooling and
                // enlistment are forced off, Transaction Scope Local is set when supported, and
                // the Unicode flag is read for GetEncoding.
                var csb = (DbConnectionStringBuilder)Factory.CreateObject("ConnectionString");
                try
                {
                    csb.ConnectionString = newConnectionString;
                }
                catch (ArgumentException e)
                {
                    throw new InvalidConnectionStringException(e, newConnectionString);
                }
                // force disable pooling
                csb["Pooling"] = false;
                if (csb.ContainsKey("Unicode"))
                    isUnicode = (bool)csb["Unicode"];
                csb["EnList"] = false;
                if (csb.ContainsKey("Transaction Scope Local"))
                    csb["Transaction Scope Local"] = true;
                cs = csb.ConnectionString;
            }
            else
                cs = newConnectionString;
            // Existing connection objects are reused with the new string rather than recreated.
            if (dbConnections.Count > 0)
            {
                for (int i = 0; i < dbConnections.Count; i++)
                    AssignConnectionStringToIDbConnection(dbConnections[i].Connection, cs);
            }
            // ConnectionString still returns the old value here, because the field is written
            // last. A change of login, judged on the raw new string, clears the hierarchy and
            // moves listeners to a new object manager; changes with an equivalent login keep the
            // cached objects.
            if (!string.IsNullOrEmpty(ConnectionString) && !LoginEquivalentTo(newConnectionString))
                ClearHierarchy(true);
            this.connectionString = cs;
        }

        protected virtual void AssignConnectionStringToIDbConnection(IDbConnection connection, string connectionString)
        {
            connection.ConnectionString = connectionString;
        }

        /// <summary>
        /// Encoding.Default is used only when the connection string set Unicode to false; otherwise
        /// UTF-8.
        /// </summary>
        protected virtual Encoding GetEncoding()
        {
            if (!isUnicode)
                return Encoding.Default;
            return Encoding.UTF8;
        }

        protected virtual void OnDatabaseChanged()
        {
        }

        /// <summary>
        /// Describes only the parts listed in data, through PartialDescribe.
        /// </summary>
        protected void DescribeDbObject(ref IDbObject dbObject, ref Exception lastException, params string[] data)
        {
            DescribeDbObjectInternal(ref dbObject, ref lastException,
                localDbObject => localDbObject.PartialDescribe(false, data));
        }

        /// <summary>
        /// Describes by the groups listed in data, through Describe.
        /// </summary>
        protected void DescribeDbObjectByGroups(ref IDbObject dbObject, ref Exception lastException, params string[] data)
        {
            DescribeDbObjectInternal(ref dbObject, ref lastException, localDbObject => localDbObject.Describe(data, false, null));
        }

        /// <summary>
        /// A null connection is ignored.
        /// </summary>
        protected virtual void ChangeDatabaseInternal(IDbConnection connection, string databaseName)
        {
            if (connection != null)
                connection.ChangeDatabase(databaseName);
        }

        private void DescribeDbObjectInternal(ref IDbObject dbObject, ref Exception lastException, Action<IDbObject> describe)
        {
            // A null object leaves lastException untouched. On success the old error is cleared.
            // On DbException or MessageException the object becomes null and the error is kept, so
            // a caller can try several candidates and keep the last failure; other exceptions
            // propagate and leave both ref values unchanged.
            if (dbObject == null)
                return;
            try
            {
                describe(dbObject);
                lastException = null;
            }
            catch (DbException e)
            {
                dbObject = null;
                lastException = e;
            }
            catch (MessageException e)
            {
                dbObject = null;
                lastException = e;
            }
        }

        private void UpdateCommandList()
        {
            // Rebuilds the list with only the live commands and sets each one's timeout; it is a
            // no-op when nothing is tracked.
            if (commands != null && commands.Count > 0)
            {
                var newCommandsList = new List<WeakReference>(commands.Count);
                foreach (WeakReference cmdRef in commands)
                {
                    IDbCommandExtension cmd = cmdRef.Target as IDbCommandExtension;
                    if (cmd != null)
                    {
                        cmd.CommandTimeout = executionTimeout;
                        newCommandsList.Add(cmdRef);
                    }
                }

                commands = newCommandsList;
            }
        }
        #endregion
        #endregion

        #region ISummaryObject

        [Browsable(false)]
        public string Caption
        {
            get
            {
                if (DataConnection == null)
                    return string.Empty;
                return DataConnection.Name;
            }
        }

        [Browsable(false)]
        public string Description
        {
            get
            {
                if (DataConnection == null)
                    return string.Empty;
                // Formatted as the name followed by the display connection string in parentheses,
                // for example "Local (server=x)".
                return string.Format(CultureInfo.CurrentCulture, "{0} ({1})", DataConnection.Name, DataConnection.DisplayConnectionString);
            }
        }

        [Browsable(false)]
        public ISummaryObject Parent
        {
            get { return null; }
        }

        [Browsable(false)]
        public SummaryTypes SupportedTypes
        {
            get { return SummaryTypes.Reports; }
        }

        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        [Browsable(false)]
        public Guid Provider { get; private set; }

        [Browsable(false)]
        public string Name
        {
            get { return string.Empty; }
        }
        #endregion

        #region IHierarchySource Members

        [Browsable(false)]
        public IHierarchy Hierarchy
        {
            get
            {
                // A hierarchy exists only when the Object Explorer module is registered. A null
                // result from CreateHierarchy leaves the field null, so the next read tries again.
                if (ServiceManager.Modules.IsModuleRegistered(CommonModules.ObjectExplorerGuid))
                {
                    if (dataConnectionHierarchy == null)
                        dataConnectionHierarchy = CreateHierarchy();
                    return dataConnectionHierarchy;
                }
                return null;
            }
        }
        #endregion

        #region Protected virtual

        protected virtual IDataConnectionHierarchy CreateHierarchyInternal()
        {
            // Returns null when the container has no hierarchy registered for this provider.
            if (Container.IsRegistered<IDataConnectionHierarchy>())
                return Container.Resolve<IDataConnectionHierarchy>(this, true);
            return null;
        }

        private IDataConnectionHierarchy CreateHierarchy()
        {
            // A re-entrant call made while resolving the hierarchy gets null instead of recursing;
            // the finally block resets the flag even if resolution throws.
            if (creatingHierarchy)
                return null;
            creatingHierarchy = true;
            try
            {
                return CreateHierarchyInternal();
            }
            finally
            {
                creatingHierarchy = false;
            }
        }

        #endregion

        #region Fields

        private IDbObjectManager dbObjectManager;
        private IDbObjectManager oldDbObjectManager;

        /// <summary>
        /// Starts empty, so CheckConnectionString rejects any open before a string is set.
        /// </summary>
        private string connectionString = string.Empty;
        [ReadOnly(true)]

        public virtual string ConnectionString
        {
            get
            {
                lock (syncRoot)
                {
                    return connectionString;
                }
            }

            set
            {
                lock (syncRoot)
                {
                    // The equality test is done under the lock, but the close is done outside it,
                    // because InternalClose takes the lock itself and raises events. The hierarchy
                    // is kept; SetConnectionString decides whether to clear it.
                    if (connectionString == value)
                        return;
                }
                if (IsOpen)
                    InternalClose(false);
                lock (syncRoot)
                {
                    SetConnectionString(value);
                }
            }
        }

        [Browsable(false)]
        public bool InTransaction
        {
            get
            {
                // Turns false as soon as Commit or Rollback is requested, even though the provider
                // transaction stays live until the connection is unlocked.
                return inTransaction && !commitRequested && !rollbackRequested;
            }
        }

        [Browsable(false)]
        public bool IsBusy
        {
            get { return openAsyncResult != null; }
        }

        [Browsable(false)]
        public bool IsOpen
        {
            get { return isOpen; }
        }

        [Browsable(false)]
        public virtual bool AllowSchemaTypeChanging
        {
            get { return true; }
        }

        [Browsable(false)]
        protected ConnectionLockingMode ConnectionLockingMode
        {
            get { return connectionLockingMode; }
            set
            {
                connectionLockingMode = value;
            }
        }
        #endregion


        #region Open/OpenAsync/OpenNonConncurrent/OpenAsyncCancel
        /// <summary>
        /// Opens the connection.
        /// </summary>
        public virtual void Open()
        {
            // A pending background open is awaited first, so the synchronous path does not open a
            // second set of connections.
            if (openAsyncResult != null)
                openAsyncResult.AsyncWaitHandle.WaitOne();

            lock (syncRoot)
            {
                // Returns early if already open or if a credentials dialog is pending.
                if (NeedReopenConnection)
                    InternalClose(false);
                if (isOpen || isConnectFormOpen)
                    return;
                // When credentials are missing and the dialog is allowed, only the pending flag is
                // set; the dialog is shown after the lock is released.
                if (PromptForPassword && DataConnection != null && !DataConnection.SuppressConnectForm)
                {
                    isConnectFormOpen = true;
                }
                else
                {
                    // SuppressConnectForm is reset here so that suppressing the dialog lasts only
                    // one open.
                    if (DataConnection != null)
                        DataConnection.SuppressConnectForm = false;
                    // The synchronous open runs on the caller's thread against the live list, then
                    // calls the parameterless hook.
                    InternalOpen(dbConnections, null);
                    InternalOpenCallback();
                }
            }
            // The dialog is shown outside syncRoot and on the UI thread. A cancelled dialog throws
            // OperationCanceledException out of Open.
            if (!isOpen)
            {
                // PromptForPassword may be set in InternalOpen
                if (PromptForPassword)
                {
                    if (ServiceManager.AsyncOperations.Target.InvokeRequired)
                        ServiceManager.AsyncOperations.Target.Invoke((MethodInvoker)ShowCredentialsForm, null);
                    else
                        ShowCredentialsForm();
                }
            }
            else
            {
                // StateChange is raised only for an open that succeeded in this call.
                OnStateChange();
            }
        }
        /// <summary>
        /// Opens the connection asynchronously.
        /// </summary>
        public void OpenAsync()
        {
            lock (syncRoot)
            {
                // Nothing happens when already open or already opening. InternalOpen runs on a
                // thread-pool thread and then calls InternalOpenCallback; this path never shows
                // the credentials dialog.
                if (openAsyncResult == null && !isOpen)
                {
                    var state = new AsyncOperationState();
                    InternalOpenDelegate openDelegate = InternalOpen;
                    openAsyncResult = openDelegate.BeginInvoke(dbConnections,
                        state, InternalOpenCallback, state);
                }
            }
        }

        public void OpenAsyncCancel()
        {
            lock (syncRoot)
            {
                // Setting Canceled makes the background InternalOpen stop at its next check and
                // clear the list it captured. Replacing dbConnections ensures that list is never
                // reused. The completed event is raised here with cancelled set, and the later
                // callback then skips it.
                if (openAsyncResult != null)
                {
                    ((AsyncOperationState)openAsyncResult.AsyncState).Canceled = true;
                    openAsyncResult = null;
                    dbConnections = new List<ConnectionEntry>();
                    if (OpenAsyncCompleted != null)
                        OpenAsyncCompleted(this, new AsyncCompletedEventArgs(null, true, null));
                }
            }
        }

        /// <summary>
        /// Performs internal open operation sunchronously or asynchronously (depending on IAsyncOperation state).
        /// </summary>
        public void OpenFromAsyncOperation(IAsyncOperation asyncOperation)
        {
            // Two paths. If credentials are needed, Open runs on the UI thread, and a failure to
            // end up open becomes cancellation. Otherwise a background open is started and polled
            // so the caller's cancel request can stop it.
            if (asyncOperation == null)
                throw new ArgumentNullException("asyncOperation");
            if (isOpen)
                return;
            if (PromptForPassword && DataConnection != null && !DataConnection.SuppressConnectForm)
            {
                ISynchronizeInvoke invoke = ServiceManager.AsyncOperations.Target;
                if (invoke.InvokeRequired)
                {
                    invoke.Invoke(new MethodInvoker(Open), null);
                    if (!isOpen)
                        throw new OperationCanceledException();

                }
                else
                {
                    try
                    {
                        Open();
                    }
                    catch (OperationCanceledException)
                    {
                        asyncOperation.Cancel();
                        throw;
                    }
                }

            }
            else
            {
                if (DataConnection != null)
                    DataConnection.SuppressConnectForm = false;
                IAsyncResult result;
                lock (syncRoot)
                {
                    OpenAsync();
                    // If an open was already pending, result is that pending open and this call
                    // waits on it too; null means the connection was already open.
                    result = openAsyncResult;
                }
                if (result != null)
                {
                    // Cancel requests are checked every 50 ms while waiting.
                    while (!result.AsyncWaitHandle.WaitOne(50, false))
                    {
                        if (asyncOperation.CancelRequested)
                        {
                            OpenAsyncCancel();
                            throw new OperationCanceledException();
                        }
                    }
                    AsyncOperationState state = (AsyncOperationState)result.AsyncState;
                    if (state.Canceled)
                        throw new OperationCanceledException();
                    // Open errors go to OpeningError handlers; an unhandled error is reported and
                    // becomes OperationCanceledException.
                    if (state.Error != null)
                        OnOpeningError(state.Error);
                }
            }
        }
        #endregion

        private delegate void InternalOpenDelegate(List<ConnectionEntry> connections, AsyncOperationState asyncOperationState);
        private delegate DialogResult ShowDialogInvoker();

        /// <summary>
        /// IsLocked means the entry was handed out by LockIDbConnection and not yet unlocked.
        /// IsDoomed means a kill is queued. Both keep the entry from being reused or closed by this
        /// class.
        /// </summary>
        protected class ConnectionEntry
        {
            public IDbConnectionExtension Connection;
            public bool IsLocked;
            public bool IsDoomed;

            public ConnectionEntry(IDbConnectionExtension connection, bool isLocked)
            {
                Connection = connection;
                IsLocked = isLocked;
            }
        }

        /// <summary>
        /// Shared between the caller and the background open: OpenAsyncCancel writes Canceled, and
        /// InternalOpen writes Error instead of throwing.
        /// </summary>
        protected class AsyncOperationState
        {
            public bool Canceled;
            public Exception Error;
        }

        protected virtual void OnOpeningError(Exception e)
        {
            // Handlers may set Handled to take over the error; otherwise it is reported and the
            // open ends as cancelled.
            OpeningErrorEventArgs args = new OpeningErrorEventArgs(e);
            if (OpeningError != null)
                OpeningError(this, args);
            if (!args.Handled)
            {
                ServiceManager.HandleExceptionThreadSafe(this, e);
                throw new OperationCanceledException();
            }
        }

        /// <summary>
        /// Returning true swallows the exception, and InternalOpen then continues past its catch
        /// and sets isOpen.
        /// </summary>
        protected virtual bool HandleInternalException(Exception ex, bool isAsync)
        {
            return false;
        }

        protected virtual bool IsServerConnectionSupported(IServerInformation ServerInformation)
        {
            return true;
        }



        /// <summary>
        /// Line breaks in the version string become spaces so it fits one line. Setting Database
        /// may raise OnDatabaseChanged. ServerInformation must already be assigned by the subclass,
        /// since it is dereferenced here.
        /// </summary>
        protected virtual void RefreshBaseServerInformation(IDbConnectionExtension connection)
        {
            serverVersion = ((DbConnection)connection).ServerVersion.Replace("\n", " ");
            Database = connection.Database;
            ServerInformation.SetProperty("ServerVersion", serverVersion);
        }

        private void ShowCredentialsForm()
        {
            // The dialog is built by the provider service, initialised with this object, and
            // disposed by the using block. It is shown modally on the UI thread, and any result
            // other than OK throws OperationCanceledException.
            using (ConnectFormBase connectForm = ServiceManager.GetService<IDatabaseProviderService>()[Provider].
                CreateObject("DataConnectionPromptDialog") as ConnectFormBase)
                try
                {
                    connectForm.StartPosition = FormStartPosition.CenterScreen;
                    connectForm.Initialize(this);
                    DialogResult dialogResult;
                    if (ServiceManager.AsyncOperations.Target.InvokeRequired)
                        dialogResult = (DialogResult)ServiceManager.AsyncOperations.Target.Invoke(
                            (ShowDialogInvoker)connectForm.ShowDialog, null);
                    else
                        dialogResult = connectForm.ShowDialog();
                    if (dialogResult != DialogResult.OK)
                        throw new OperationCanceledException();
                }
                finally
                {
                    // The pending flag is cleared even when the dialog throws, so a later Open is
                    // not blocked.
                    isConnectFormOpen = false;
                }
        }

        /// <summary>
        /// Opens every entry that is not doomed, and the first one becomes the primary; with none,
        /// a new unlocked entry is created from the stored string. The primary is then checked,
        /// with server information refreshed and the version tested, and every usable entry gets
        /// session setup. Each cancel check clears the captured list and returns without marking
        /// the connection open.
        /// </summary>
        private void InternalOpen(List<ConnectionEntry> connections, AsyncOperationState asyncOperationState)
        {
            IDbConnectionExtension connection = null;
            try
            {
                // Validates the connection string before any network work, so an empty string
                // fails fast.
                OnBeforeConnectionOpen(asyncOperationState);
                if (connections.Count > 0)
                {
                    for (int elemIndex = 0; elemIndex < connections.Count; elemIndex++)
                    {
                        if (!connections[elemIndex].IsDoomed)
                        {
                            connections[elemIndex].Connection.Open();
                            if (connection == null)
                                connection = connections[elemIndex].Connection;
                        }
                        if ((asyncOperationState != null) && asyncOperationState.Canceled)
                        {
                            ClearConnectionList(connections);
                            return;
                        }
                    }
                }
                if (connection == null)
                {
                    connection = CreateIDbConnection();
                    AssignConnectionStringToIDbConnection(connection, connectionString);
                    connections.Add(new ConnectionEntry(connection, false));
                    connection.Open();
                    if ((asyncOperationState != null) && asyncOperationState.Canceled)
                    {
                        ClearConnectionList(connections);
                        return;
                    }
                }
                SubscribeConnectionError(connection);
                RefreshBaseServerInformation(connection);
                // An unsupported server version aborts the open; the catch below then closes and
                // clears every connection opened so far.
                if (!IsServerConnectionSupported(ServerInformation))
                {
                    throw new NotSupportedException(
                        String.Format(CultureInfo.InvariantCulture,
                        ProviderSR.ServerVersionIsNotSupported,
                        ServerInformation.ServerVersion));
                }
                ServerInformation.Refresh(connection);


                if ((asyncOperationState != null) && asyncOperationState.Canceled)
                {
                    ClearConnectionList(connections);
                    return;
                }
                for (int i = 0; i < connections.Count; i++)
                {
                    if (!connections[i].IsDoomed)
                        InitializeSession(connections[i].Connection);
                    if ((asyncOperationState != null) && asyncOperationState.Canceled)
                    {
                        ClearConnectionList(connections);
                        return;
                    }
                    // Entries after the first get error subscription here; the primary was
                    // subscribed above.
                    if (i != 0)
                        SubscribeConnectionError(connections[i].Connection);
                }
            }
            catch (Exception ex)
            {
                // Any failure closes and forgets all connections. A background open records the
                // error in the shared state, and a synchronous one rethrows.
                ClearConnectionList(connections);
                if (!HandleInternalException(ex, asyncOperationState != null))
                {
                    if (asyncOperationState != null)
                    {
                        asyncOperationState.Error = ex;
                        return;
                    }
                    throw;
                }
            }
            this.isOpen = true;
        }

        private void InternalOpenCallback(IAsyncResult result)
        {
            bool stateChanged = false;
            bool success = false;
            lock (syncRoot)
            {
                // A result that no longer matches openAsyncResult means the open was cancelled, or
                // superseded, after it started. In that case neither the completed event nor
                // StateChange is raised, because OpenAsyncCancel already reported it.
                stateChanged = (result != openAsyncResult);
                if (!stateChanged)
                {
                    AsyncOperationState state = (AsyncOperationState)result.AsyncState;
                    openAsyncResult = null;
                    success = !state.Canceled && (state.Error == null);
                    if (!state.Canceled && OpenAsyncCompleted != null)
                        OpenAsyncCompleted(this, new AsyncCompletedEventArgs(state.Error, false, null));
                }
            }
            // The parameterless hook runs whatever the outcome, outside the lock.
            InternalOpenCallback();
            if (!stateChanged && success)
                OnStateChange();
        }


        protected virtual void InternalOpenCallback() { }

        #region Close

        /// <summary>
        /// A public close also clears the hierarchy and the object manager.
        /// </summary>
        public void Close()
        {
            InternalClose(true);
        }

        protected void InternalClose(bool clearHierarchy)
        {
            bool stateChanged = false;
            lock (syncRoot)
            {
                // Does nothing if already closed or closing. A pending background open is
                // cancelled instead of closed.
                if (!isOpen || isClosing)
                    return;
                if (openAsyncResult != null)
                {
                    OpenAsyncCancel();
                    return;
                }
                isClosing = true;
            }
            try
            {
                // Closing is raised before any connection is touched and outside the lock, so
                // handlers can still use the connections.
                if (Closing != null)
                    Closing(this, EventArgs.Empty);
                lock (syncRoot)
                {
                    CloseConnections(dbConnections);
                    dbConnections.Clear();
                    // Any open transaction is dropped without commit or rollback, because the
                    // connections carrying it are now closed.
                    EndTransaction();
                    // In multiple-connections mode the pinned entry is cleared only by
                    // EndTransaction, and only during a transaction.
                    if (connectionLockingMode != ConnectionLockingMode.MultipleConnections)
                        singleConnection = null;
                    isOpen = false;
                    stateChanged = true;
                }

                if (clearHierarchy)
                    ClearHierarchy();
            }
            finally
            {
                // The flag is reset even if a Closing handler or a close throws, so the object can
                // be closed again later.
                isClosing = false;
            }
            if (stateChanged)
                OnStateChange();
        }

        protected virtual void CloseConnections(IList<ConnectionEntry> connectionEntries)
        {
            if (dbConnections.Count > 0)
            {
                for (int i = 0; i < dbConnections.Count; i++)
                {
                    // Doomed entries belong to the kill worker and locked ones to their current
                    // users, so neither is closed. Locking on the connection matches
                    // OpenConnection, so a close cannot interleave with an open and its session
                    // setup. DbException on close is ignored.
                    if (!dbConnections[i].IsDoomed && !dbConnections[i].IsLocked)
                    {
                        try
                        {
                            lock (dbConnections[i].Connection)
                            {
                                dbConnections[i].Connection.Close();
                            }
                        }
                        catch (DbException)
                        {
                        }
                    }
                }
            }
        }
        #endregion


        /// <summary>
        /// Runs after each connection opens: in InternalOpen, in OpenConnection and after a
        /// failover reconnect.
        /// </summary>
        protected virtual void InitializeSession(IDbConnectionExtension connection)
        { }

        protected virtual void OnStateChange()
        {
            if (StateChange != null)
            {
                // StateChange is posted with BeginInvoke to the async-operation target, or else to
                // SyncInvoke while it is alive, so the caller never waits for handlers. With no
                // target it is raised directly.
                IAsyncOperationService asyncOperationService = ServiceManager.TryGetService<IAsyncOperationService>();
                ISynchronizeInvoke target = null;
                if (asyncOperationService != null)
                    target = asyncOperationService.Target;
                else if ((ServiceManager.SyncInvoke != null) && !ServiceManager.SyncInvoke.IsDisposed)
                    target = ServiceManager.SyncInvoke;
                if ((target != null) && target.InvokeRequired)
                    target.BeginInvoke(new Action(RaiseStateChange), null);
                else
                    RaiseStateChange();
            }
        }

        private void RaiseStateChange()
        {
            // Handlers are checked again because they may have been removed before the posted call
            // runs.
            if (StateChange != null)
                StateChange(this, EventArgs.Empty);
        }

        protected virtual void OnIDbConnectionLocked(IDbConnectionExtension connection, string databaseName)
        {
            // A locked connection is switched to the requested database; an empty name keeps the
            // current one.
            if (!string.IsNullOrEmpty(databaseName))
                ChangeDatabase(connection, databaseName);
        }

        protected virtual void OnIDbConnectionUnlocking(IDbConnection connection, bool doCommit, bool restoreSession)
        {
            // Closed connections, or a closed logical connection, need no restore. Otherwise a
            // connection left on another database is switched back to Database, so the next locker
            // gets the configured database.
            if (isOpen && connection.State == ConnectionState.Open)
            {
                if (IsDatabaseRestoreNeeded(connection, restoreSession))
                {
                    bool databaseChanged = false;
                    try
                    {
                        ChangeDatabase(connection, Database);
                        databaseChanged = true;
                    }
                    catch (DbException)
                    {
                    }
                    catch (InvalidOperationException)
                    {
                        // InvalidOperationException is tolerated only when the connection closed
                        // under the switch.
                        if (connection.State == ConnectionState.Closed)
                            return;
                        throw;
                    }
                    // If the switch failed and nothing is pinned, the connection is closed instead
                    // of being handed out later on the wrong database.
                    if (IsDatabaseRestoreNeeded(connection, !databaseChanged) && singleConnection == null)
                    {
                        try
                        {
                            connection.Close();
                        }
                        catch (DbException)
                        {
                        }
                    }
                }
            }
        }

        protected virtual bool IsDatabaseRestoreNeeded(IDbConnection connection, bool restoreDatabase)
        {
            // Names are compared with the provider's converter. For example, with Database "Sales"
            // a connection on "Sales" needs no restore, while one on "Archive" does. An empty
            // Database also accepts a connection on DefaultDatabase.
            var objectNameConverter = Container.Resolve<ISchemaObjectNameConverter>();
            return !(objectNameConverter.Compare(connection.Database,
                database) == 0 || string.IsNullOrEmpty(database) && objectNameConverter.Compare(connection.Database, DefaultDatabase) == 0);
        }

        protected virtual void OnBeforeConnectionOpen(AsyncOperationState asyncOperationState)
        {
            // The lock path passes null, since only a background open has a state object.
            CheckConnectionString();
        }

        protected virtual void CheckConnectionString()
        {
            // Reports an empty connection string as MessageException, which reaches the user as a
            // plain message.
            if (string.IsNullOrEmpty(ConnectionString))
                throw new MessageException(DbErrorsRes.EmptyConnectionString);
        }

        public virtual void CreateDatabaseObject()
        {
            throw new NotImplementedException();
        }

        #region Network connection support

        public IDbConnectionExtension LockIDbConnection(string database = null)
        {

            Exception exception = null;
            IDbConnectionExtension connection = null;
            bool toOpen = false;
            try
            {
                lock (syncRoot)
                {
                    // In single-shared mode every caller shares the pinned connection at once. In
                    // the other modes a caller waits while the pinned connection is locked.
                    // Monitor.Wait releases syncRoot and times out every 500 ms, so waiters
                    // recheck the condition at least that often.
                    while (singleConnection != null && (singleConnection.IsLocked && connectionLockingMode != ConnectionLockingMode.SingleSharedConnection))
                        Monitor.Wait(syncRoot, 500);
                    if (singleConnection != null)
                    {
                        singleConnection.IsLocked = true;
                        connection = singleConnection.Connection;
                        // A pinned connection dropped by the server is reopened while the logical
                        // connection is open, before it is handed out again.
                        if (isOpen && connection.State == ConnectionState.Closed)
                        {
                            OnBeforeConnectionOpen(null);
                            OpenConnection(connection);
                        }
                    }
                    else
                    {
                        OnBeforeConnectionOpen(null);
                        for (int i = 0; i < dbConnections.Count; i++)
                        {
                            ConnectionEntry entry = dbConnections[i];
                            if (!entry.IsLocked && !entry.IsDoomed)
                            {
                                entry.IsLocked = true;
                                connection = entry.Connection;
                                // Inside a transaction the chosen connection is opened now, gets
                                // the provider transaction and is pinned, so every later locker
                                // joins the same transaction.
                                if (inTransaction)
                                {
                                    if (isOpen && connection.State == ConnectionState.Closed)
                                        OpenConnection(connection);
                                    transaction = AquireTransaction(connection);
                                    singleConnection = entry;
                                }
                                else
                                {
                                    // Outside a transaction it is pinned in single modes only. A
                                    // closed connection is marked to be opened after the lock is
                                    // released, so a slow network open does not block other
                                    // threads.
                                    if (connectionLockingMode != ConnectionLockingMode.MultipleConnections)
                                        singleConnection = entry;
                                    if (isOpen && connection.State == ConnectionState.Closed)
                                        toOpen = true;
                                }
                                break;
                            }
                        }
                        // No free entry: a new one is created, already locked, with a per-database
                        // connection string. It is opened now only in transaction or single modes;
                        // if the logical connection is closed, it is returned unopened.
                        if (connection == null)
                        {
                            connection = CreateIDbConnection();
                            AssignConnectionStringToIDbConnection(connection, CreateConnectionStringForDatabase(database, connectionString));
                            ConnectionEntry entry = new ConnectionEntry(connection, true);
                            if (isOpen)
                            {
                                if (inTransaction || connectionLockingMode != ConnectionLockingMode.MultipleConnections)
                                {
                                    OpenConnection(connection);
                                    if (inTransaction)
                                        transaction = AquireTransaction(connection);
                                    singleConnection = entry;
                                }
                                else
                                    toOpen = true;
                                SubscribeConnectionError(connection);
                            }
                            dbConnections.Add(entry);
                        }
                    }
                }
                if (toOpen)
                    OpenConnection(connection);
                if (connection != null)
                    OnIDbConnectionLocked(connection, database);

            }
            catch (Exception ex)
            {
                // InvalidOperationException is wrapped as MessageException to be reported as a
                // plain message.
                if (ex is InvalidOperationException) exception = new MessageException(ex.Message, ex);
                else exception = ex;
            }
            // Any failure closes the whole logical connection, reports the error unless the shell
            // is unloading, and throws OperationCanceledException, so callers never receive a
            // half-set-up connection.
            if (exception != null)
            {
                InternalClose(false);
                if (!ServiceManager.IsUnloading)
                    ServiceManager.HandleExceptionThreadSafe(this, exception);
                throw new OperationCanceledException();
            }
            return connection;
        }

        protected virtual string CreateConnectionStringForDatabase(string database, string connectionString)
        {
            // The base class ignores database and reuses the shared string; the database switch is
            // then done by OnIDbConnectionLocked.
            return connectionString;
        }

        protected virtual IDbTransaction AquireTransaction(IDbConnectionExtension connection)
        {
            // The result is kept in transaction and reused by Commit, Rollback and EndTransaction.
            return connection.BeginTransaction();
        }

        /// <summary>
        /// Called by EndTransaction just before the stored transaction is forgotten, after it was
        /// committed, rolled back or dropped.
        /// </summary>
        protected virtual void LeaveTransaction(IDbTransaction oldTransaction)
        {
        }

        protected void ClearConnections()
        {
            // Clears the list and unpins, so the next lock builds a new connection.
            ClearConnectionList(dbConnections);
            singleConnection = null;
        }

        protected virtual void ClearConnectionList(List<ConnectionEntry> connections)
        {
            // Error handlers are removed, so a closed connection no longer reaches
            // IDbConnection_Error.
            for (int i = 0; i < connections.Count; i++)
            {
                connections[i].Connection.Close();
                UnsubscribeConnectionError(connections[i].Connection);
            }
            connections.Clear();
        }

        protected void SubscribeConnectionError(IDbConnectionExtension connection)
        {
            connection.Error += IDbConnection_Error;
        }

        protected void UnsubscribeConnectionError(IDbConnectionExtension connection)
        {
            connection.Error -= IDbConnection_Error;
        }

        protected IDbConnectionExtension NonexclusiveConnection
        {
            // Returns a connection without locking it. An empty list gets a new, unopened,
            // unlocked entry; otherwise the first open connection is returned, or the first entry
            // if none is open.
            get
            {
                if (dbConnections.Count == 0)
                {
                    IDbConnectionExtension conn = CreateIDbConnection();
                    AssignConnectionStringToIDbConnection(conn, connectionString);
                    dbConnections.Add(new ConnectionEntry(conn, false));
                    return conn;
                }
                foreach (ConnectionEntry entry in dbConnections)
                    if (entry.Connection.State == ConnectionState.Open)
                        return entry.Connection;
                return dbConnections[0].Connection;
            }
        }

        public void RemoveIDbConnection(IDbConnection connection)
        {
            // Removes the first matching entry without closing it or removing its error handler.
            lock (syncRoot)
            {
                for (int i = 0; i < dbConnections.Count; i++)
                {
                    if (dbConnections[i].Connection == connection)
                    {
                        dbConnections.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        public void UnlockIDbConnection(IDbConnection connection)
        {
            // By default a commit is assumed and the session is not restored.
            UnlockIDbConnection(connection, true, false);
        }

        public void UnlockIDbConnection(IDbConnection connection, bool doCommit)
        {
            UnlockIDbConnection(connection, doCommit, false);
        }

        public void UnlockIDbConnection(IDbConnection connection, bool doCommit, bool restoreSession)
        {
            // A null connection is ignored.
            if (connection == null)
                return;
            lock (syncRoot)
            {
                ConnectionEntry entry = null;
                try
                {
                    // While a connection is pinned, the released entry is the pinned one whatever
                    // connection is passed. A closed pinned connection just drops the transaction;
                    // otherwise a deferred commit or rollback runs now that the connection is
                    // free.
                    if (singleConnection != null)
                    {
                        entry = singleConnection;
                        if (singleConnection.Connection.State == ConnectionState.Closed)
                            EndTransaction();
                        else if (commitRequested)
                            DoCommit();
                        else if (rollbackRequested)
                            DoRollback();
                        // Exclusive mode unpins after every use so the next locker takes a free
                        // entry. Shared mode stays pinned, and multiple mode is unpinned by
                        // EndTransaction.
                        if (connectionLockingMode == ConnectionLockingMode.SingleExclusiveConnection && singleConnection != null)
                            singleConnection = null;
                    }
                    else
                    {
                        // An empty list means Close already dropped every entry, so a connection
                        // returned afterwards is closed here.
                        if (dbConnections.Count == 0 && connection.State != ConnectionState.Closed)
                            connection.Close();
                        else
                            for (int i = 0; i < dbConnections.Count; ++i)
                                if (dbConnections[i].Connection == connection)
                                {
                                    entry = dbConnections[i];
                                    break;
                                }
                    }
                    if (entry != null)
                        OnIDbConnectionUnlocking(connection, doCommit, restoreSession);
                }
                finally
                {
                    // IsLocked is cleared even if the commit or the database restore throws, so
                    // the entry cannot stay locked forever.
                    if (entry != null)
                        entry.IsLocked = false;
                }
            }
        }
        #endregion

        public virtual void Ping()
        {
        }

        public IDbCommandExtension CloneCommand(IDbCommandExtension command)
        {
            // Clones through ICloneable and then tracks the clone, so it follows later
            // ExecutionTimeout changes.
            return TuneCommand((IDbCommandExtension)((ICloneable)command).Clone());
        }

        protected virtual IDbCommandExtension TuneCommand(IDbCommandExtension command)
        {
            lock (syncRoot)
            {
                // Parameter checking is switched on, dead references are pruned before the new one
                // is added, and the current timeout is applied.
                command.ParameterCheck = true;
                if (commands == null)
                    commands = new List<WeakReference>();
                else
                    UpdateCommandList();
                commands.Add(new WeakReference(command));
                command.CommandTimeout = ExecutionTimeout;
            }
            return command;
        }

        #region Transactions

        public void BeginTransaction()
        {
            lock (syncRoot)
            {
                // Only the flag is set here. LockIDbConnection begins the provider transaction
                // when it takes a free or new entry.
                if (!isOpen)
                    throw new InvalidOperationException("Cannot start transaction on closed connection.");
                inTransaction = true;
            }
        }

        public void Commit()
        {
            lock (syncRoot)
            {
                // While the pinned connection is in use the commit is only requested and runs at
                // unlock; otherwise it runs now.
                if (inTransaction && singleConnection != null && singleConnection.IsLocked)
                {
                    commitRequested = true;
                }
                else
                {
                    DoCommit();
                }
            }
        }

        private void DoCommit()
        {
            try
            {
                // With no provider transaction started yet there is nothing to commit, but
                // EndTransaction still resets the flags, even if the commit throws.
                if (transaction != null)
                {
                    transaction.Commit();
                }
            }
            finally
            {
                EndTransaction();
            }
        }

        public void Rollback()
        {
            lock (syncRoot)
            {
                // A rollback is deferred while the pinned connection is locked, the same way
                // Commit is.
                if (inTransaction && singleConnection != null && singleConnection.IsLocked)
                {
                    this.rollbackRequested = true;
                }
                else
                {
                    DoRollback();
                }
            }
        }

        /// <summary>
        /// Opens connection to server or database and performs additional operations
        /// </summary>
        /// <param name="connection">IDbConnectionExtension to open.</param>
        private void OpenConnection(IDbConnectionExtension connection)
        {
            // Locking the connection object pairs with CloseConnections, so open plus session
            // setup is not interleaved with a close.
            lock (connection)
            {
                connection.Open();
                InitializeSession(connection);
            }
        }

        private void DoRollback()
        {
            try
            {
                // Rollback is skipped on a closed connection; the flags are reset in every case.
                if (transaction != null && transaction.Connection.State == ConnectionState.Open)
                {
                    transaction.Rollback();
                }
            }
            finally
            {
                EndTransaction();
            }
        }

        /// <summary>
        /// Ends the transaction
        /// </summary>
        protected void EndTransaction()
        {
            // Nothing is committed or rolled back here; the transaction is only forgotten. In
            // multiple-connections mode pinning exists only for a transaction, so it ends here
            // too. Calling it outside a transaction does nothing.
            if (inTransaction)
            {
                if (transaction != null)
                {
                    LeaveTransaction(transaction);
                    transaction = null;
                }
                if (connectionLockingMode == ConnectionLockingMode.MultipleConnections)
                    singleConnection = null;
                inTransaction = false;
                commitRequested = false;
                rollbackRequested = false;
            }
        }

        #endregion

        public virtual bool IsFatalError(Exception e)
        {
            // The base class treats no exception as fatal; the abstract overload taking connection
            // error arguments is the one the error handler uses.
            return false;
        }

        public virtual void CopyTo(IDataConnectionSupport target)
        {
            // Timeout and locking mode are copied as they are. Database is set through its setter,
            // so it may raise the target's OnDatabaseChanged. The schema type is written to the
            // field, which skips the setter's checks and its hierarchy reset.
            DataConnectionSupport target_ = (DataConnectionSupport)target;
            target_.executionTimeout = this.executionTimeout;
            target_.Database = Database;
            target_.schemaType = schemaType;
            target_.ConnectionLockingMode = this.ConnectionLockingMode;

            // A target with a DataConnection takes the string only as its display string and this
            // connection's category, so this object's DataConnection must then be non-null.
            // Otherwise the setter applies the string, closing the target first if it is open.
            if (target_.DataConnection != null)
            {
                target_.DataConnection.DisplayConnectionString = ConnectionString;
                target_.DataConnection.UpdateCategory(DataConnection.CategoryId);
            }
            else
                target_.ConnectionString = ConnectionString;
        }

        protected virtual DbObjectManager CreateObjectManager()
        {
            // Each manager gets the shared structure lock, so replacement managers synchronise on
            // the same object.
            return new DbObjectManager(this, structureSyncRoot);
        }

        #region IDbConnection handling events

        private void HandleConnectionError(object sender, DbConnectionErrorEventArgs e)
        {
            // The failing connection is taken from the sender, which is either a connection or a
            // command, and closed. If that close fails with DbException, the connection is removed
            // from the list instead.
            IDbConnection connection = sender as IDbConnection;
            if (connection == null)
            {
                IDbCommand cmd = sender as IDbCommand;
                if (cmd != null)
                    connection = cmd.Connection;
            }
            if (connection != null)
                try
                {
                    connection.Close();
                }
                catch (DbException)
                {
                    RemoveIDbConnection(connection);
                }

            bool closeConnection = true;
            lock (syncRoot)
            {
                // The whole connection is left open if it is already closed or closing, or if some
                // locked connection is still open, so work on other connections is not cut off.
                if (!isOpen || isClosing)
                    closeConnection = false;
                else
                {
                    for (int i = 0; i < dbConnections.Count; ++i)
                    {
                        if (dbConnections[i].IsLocked && dbConnections[i].Connection.State == ConnectionState.Open)
                        {
                            closeConnection = false;
                            break;
                        }
                    }
                }
            }

            if (closeConnection)
            {
                try
                {
                    InternalClose(false);
                }
                finally
                {
                    // The message is written to the General output pane even when the close
                    // throws.
                    ServiceManager.Output.OutputString("General", String.Format(CultureInfo.CurrentCulture,
                        ProviderSR.ConnectionClosedOnError,
                            DataConnection == null ? string.Empty : "'" + DataConnection.Name + "' ", e.Message), false);
                }
            }
        }

        private void IDbConnection_Error(object sender, DbConnectionErrorEventArgs e)
        {
            // Only fatal errors are acted on. They are handled on the SyncInvoke thread, and
            // posted with BeginInvoke so the provider thread that raised the error does not wait.
            if (IsFatalError(e))
            {
                if (ServiceManager.SyncInvoke.InvokeRequired)
                    ServiceManager.SyncInvoke.BeginInvoke((MethodInvoker)(() => HandleConnectionError(sender, e)), null);
                else
                    HandleConnectionError(sender, e);
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Raised by InternalClose before any connection closes; StateChange follows after a
        /// completed open or close.
        /// </summary>
        public event EventHandler Closing;

        public event EventHandler StateChange;

        public event EventHandler<AsyncCompletedEventArgs> OpenAsyncCompleted;

        public event EventHandler<OpeningErrorEventArgs> OpeningError;

        #endregion

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Forwards to the subclass.
        /// </summary>
        void IContainerObject.InsertChild(int index, object child)
        {
            DoInsertChild(index, child);
        }

        [Browsable(false)]
        public bool HasDataObject
        {
            get { return true; }
        }

        public virtual IDataObject CreateDataObject()
        {
            return null;
        }

        #region Schema support (Code Completion, Object Description)

        /// <summary>
        /// Throws in the base class, so it must be overridden before code completion or object
        /// description can use it.
        /// </summary>
        public virtual string[] GetSchemaInfoGroups(IOptionGroup optionGroup)
        {
            throw new NotImplementedException();
        }

        public virtual IDataReader GetSchemaInfo(string groupName, SchemaType? schemaType, object[] criteria,
            string schemaCriteria, IDbCommandExtension command, IAsyncOperation asyncOperation)
        {
            throw new NotImplementedException();
        }

        public virtual void CreateSchemaObjects(IDataReader reader, string groupName, IList list, bool forceRefresh,
            IAsyncOperation asyncOperation, bool cacheObjects, ITextCache textCache)
        {
            throw new NotImplementedException();
        }

        #endregion
        protected virtual bool CanReexecute(string statement)
        {
            // The base class allows no command to be re-executed, so a failover triggered by a
            // command never retries here.
            return false;
        }
        protected void connection_Failover(object sender, ConnectionLostEventArgs e)
        {
            // No retry is the default. Only a network loss qualifies, and a DbException caused by
            // a timeout is excluded.
            e.RetryMode = RetryMode.NotSet;
            if (e.Cause != ConnectionLostCause.NetworkConnectionLost)
                return;
            if (e.Exception is DbException && e.Exception.InnerException is TimeoutException)
                return;
            lock (syncRoot)
            {
                // Nothing is retried while the connection is closing or closed.
                if (isClosing || !IsOpen)
                    return;
                DbCommand cmd = sender as DbCommand;
                DbConnection conn = sender as DbConnection;
                if (conn == null)
                {
                    if (cmd != null)
                        conn = cmd.Connection;
                    else
                        return;
                }
                if (cmd != null && !CanReexecute(cmd.CommandText))
                    return;
                // Only the first attempt retries; for example attempt 1 gives RetryConnection and
                // attempt 2 gives NotSet. The StateChange handler is added for the retry and
                // removed once retries stop.
                if (e.AttemptNumber > 1)
                {
                    e.RetryMode = RetryMode.NotSet;
                    conn.StateChange -= FailoverConnection_StateChange;
                }
                else
                {
                    e.RetryMode = RetryMode.RetryConnection;
                    conn.StateChange += FailoverConnection_StateChange;
                }
            }
        }

        private void FailoverConnection_StateChange(object sender, StateChangeEventArgs e)
        {
            // Once the connection is open again, it gets the same session setup as any newly
            // opened connection. The handler then removes itself, so it runs once per reconnect.
            if (e.CurrentState == ConnectionState.Open)
            {
                IDbConnectionExtension conn = (IDbConnectionExtension)sender;
                InitializeSession(conn);
                ((DbConnection)sender).StateChange -= FailoverConnection_StateChange;
            }
        }
    }
}
