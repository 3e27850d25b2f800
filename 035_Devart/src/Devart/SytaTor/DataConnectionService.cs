/*
 * Keeps the list of data connections, shows it as the root level of the explorer tree, and
 * persists it under the current user's registry. Connections arrive from the registry at
 * construction, from the create, prompt and duplicate methods, or move by drag and drop, and the
 * CollectionBase hooks turn list changes into ConnectionAdded/Removed and NodeAdded/NodeDeleted
 * events unless batchInserting is set. SaveConnections merges the live list with the registry
 * copy, wipes the provider folders and rewrites them. A connection's children are refreshed by its
 * nested hierarchy, with the refreshing flag held between BeginRefresh and EndRefresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

using Microsoft.Win32;

using Devart.Shell;
using Devart.Shell.Utils;

using Devart.SytaTor.SourceControl;
using Devart.SytaTor.Utils;

namespace Devart.SytaTor
{
    /// <summary>
    /// Collection of DataConnection items that is also the root hierarchy of the explorer: its
    /// children are the connections themselves, it accepts dropped connections to reorder them, and
    /// it reports a fixed set of permission properties.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
    public class DataConnectionService : CollectionBase, IDataConnectionService, IService, IHierarchy, IHierarchyDropTarget, IPropertyProvider
    {
        /// <summary>
        /// Set only while Unload runs and reset in its finally block; internal so other types in
        /// the assembly can check whether the service is shutting down.
        /// </summary>
        internal bool isUnloading;
        /// <summary>
        /// While true, OnInsertComplete and OnRemoveComplete return at once, so InsertAfter can
        /// move an existing connection by removing and reinserting it without raising add or remove
        /// events.
        /// </summary>
        private bool batchInserting;
        /// <summary>
        /// Cached by the HierarchyWindow getter the first time it resolves the explorer's window.
        /// </summary>
        private IHierarchyWindow hierarchyWindow;
        /// <summary>
        /// Nested hierarchy of the connection being refreshed; StartRefresh subscribes to its
        /// events and refreshHierarchy_Refreshed unsubscribes and clears it.
        /// </summary>
        private IHierarchy refreshHierarchy;
        /// <summary>
        /// Maps a provider Guid to its display name, which is used as the registry subkey under
        /// both Connections and Categories. Stays null when no provider is registered, and then
        /// loading and saving do nothing.
        /// </summary>
        private Dictionary<Guid, string> providerToRegistryFolder;
        /// <summary>
        /// Set by StopRefresh and cleared by BeginRefresh; its value is passed in every AsyncError
        /// raised by OnAsyncError.
        /// </summary>
        private bool breakRefresh;
        private bool refreshing;
        /// <summary>
        /// When false, InitializeConnectionStorage and SaveConnections return without touching the
        /// registry; StartRefresh(null) turns it off for the duration of Clear.
        /// </summary>
        private bool useConnectionStorage;
        /// <summary>
        /// Subscription returned by DoWhenServiceCreated in the constructor, disposed first thing
        /// in Unload.
        /// </summary>
        private IDisposable pendingProviderExports;
        /// <summary>
        /// Non-null only while Remove runs; LoadConnections drops registry entries with these ids
        /// so a connection being deleted is not merged back in by the save that follows.
        /// </summary>
        private IList<Guid> removingConnectionIds;

        public event ConnectionEventHandler ConnectionAdded;
        /// <summary>
        /// Handlers of ConnectionModifying and ConnectionRemoving can veto: setting Cancel makes
        /// ModifyConnection or Remove throw OperationCanceledException before anything changes.
        /// </summary>
        public event EventHandler<ConnectionCancelEventArgs> ConnectionModifying;
        public event ConnectionEventHandler ConnectionModified;
        public event EventHandler<ConnectionsCancelEventArgs> ConnectionRemoving;
        public event ConnectionEventHandler ConnectionRemoved;
        public event EventHandler<ConnectionRenamedEventArgs> ConnectionRenamed;

        /// <summary>
        /// The parameterless form enables registry storage.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataConnectionService()
            : this(true)
        { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataConnectionService(bool useConnectionStorage)
        {
            // Must be set before InitializeConnectionStorage, which reads it.
            this.useConnectionStorage = useConnectionStorage;

            // Context-menu providers for the service and for single connections are registered
            // only in the normal GUI mode.
            if (ServiceManager.UIShell.GUIMode == GUIMode.Normal)
            {
                ServiceManager.CommandBars.RegisterPopupProvider(typeof(DataConnectionService), new ConnectionServicePopupProvider());
                ServiceManager.CommandBars.RegisterPopupProvider(typeof(DataConnection), new DataConnectionPopupProvider());
            }

            // On module unload, FinishPendingTransactions asks about every open transaction;
            // choosing Cancel throws OperationCanceledException out of this handler.
            ServiceManager.Shell.ModulesUnloading += Shell_ModulesUnloading;

            // The provider map is built first because InitializeConnectionStorage skips loading
            // when the map is null.
            InitializeProviderRegistryFolders();
            InitializeConnectionStorage();

            // Once IDataConnectionService exists, resolves ISourceControlService if it is
            // registered; the returned instance is discarded, so only the effect of resolving it
            // matters.
            pendingProviderExports = ServiceManager.DoWhenServiceCreated<IDataConnectionService>(
                dcs =>
                {
                    if (ServiceManager.Container.IsRegistered<ISourceControlService>())
                    {
                        ServiceManager.Container.Resolve<ISourceControlService>();
                    }
                }, null);
        }

        [SuppressMessage("Microsoft.Design", "CA1043:UseIntegralOrStringArgumentForIndexers")]
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        public IDataConnection this[int index]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (IDataConnection)List[index]; }
        }

        public ImageList Images
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ServiceManager.Images.Images; }
        }

        /// <summary>
        /// Under this key each provider has a subkey named by its display name, holding one
        /// numbered subkey per connection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string ConnectionsKeyPath()
        {
            return RootKeyPath() + @"\Connections";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string CategoriesKeyPath()
        {
            return RootKeyPath() + @"\Categories";
        }

        /// <summary>
        /// Fixed base path; every caller opens it under Registry.CurrentUser.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string RootKeyPath()
        {
            return @"Software\Devart\sytaTor Common Settings";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDataConnection FindConnection(Guid provider, string connectionString, string name)
        {
            return FindConnection(provider, connectionString, name, Guid.Empty, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDataConnection FindConnection(Guid provider, string connectionString, string name, Guid category)
        {
            return FindConnection(provider, connectionString, name, category, false);
        }

        /// <summary>
        /// Returns null when a name is given but no connection in the list carries exactly that
        /// name, even if a connection matched by connection string. With an empty name, the match
        /// from GetMatchedConnection is returned as is. Example: looking for "A" where only "B" has
        /// an equivalent login gives null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDataConnection FindConnection(Guid provider, string connectionString, string name, Guid category, bool exactleMatchConnectionString)
        {
            bool nameMatched;
            IDataConnection result = GetMatchedConnection(provider, connectionString, name, category, exactleMatchConnectionString, out nameMatched);
            return string.IsNullOrEmpty(name) || nameMatched ? result : null;
        }

        /// <summary>
        /// With find set, any match from GetMatchedConnection is returned, whatever its name.
        /// Otherwise, or when nothing matched, a new connection is built through the provider's
        /// "DataConnectionSupport" factory object and appended. The given name is applied only if
        /// no existing connection already has it; otherwise the support's own name stays. With find
        /// set, nameMatched can be true even when nothing was returned, because a same-named
        /// connection that failed the other checks still sets it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDataConnection CreateConnection(Guid provider, string connectionString, string name, bool find, bool openEditor = false)
        {
            IDataConnection foundConnection = null;
            bool nameMatched = false;
            if (find)
            {
                foundConnection = GetMatchedConnection(provider, connectionString, name, Guid.Empty, false, out nameMatched);
                if (foundConnection != null)
                {
                    return foundConnection;
                }
            }
            else
            {
                // Check for connection with same name
                IDataConnectionService dcService = ServiceManager.GetService<IDataConnectionService>();
                // Ordinal comparison, so names differing only in case count as different.
                for (int ind = 0; ind < dcService.Count; ind++)
                    if (string.Equals(name, dcService[ind].Name, StringComparison.Ordinal))
                    {
                        nameMatched = true;
                        break;
                    }
            }

            IDatabaseProviderService dbProviderService = ServiceManager.GetService<IDatabaseProviderService>();
            IDatabaseProvider dbProvider = dbProviderService[provider];
            // The provider is looked up by Guid and must act as an IFactory producing an
            // IDataConnectionSupport.
            IDataConnectionSupport dcSupport = (IDataConnectionSupport)((IFactory)dbProvider).CreateObject("DataConnectionSupport");
            dcSupport.ConnectionString = connectionString;
            // AddConnection appends to the list, so OnInsertComplete raises ConnectionAdded and
            // NodeAdded before the name below is assigned.
            foundConnection = AddConnection(dcSupport);
            
            if (!string.IsNullOrEmpty(name) && !nameMatched)
            {
                foundConnection.Name = name;
            }

            if (openEditor)
            {
                // The editor opens with the stored password cleared; ShowInExplorer then selects
                // the connection and saves the list.
                foundConnection.SecurityInfo["Password"] = string.Empty;
                InternalModifyConnection(ref foundConnection, ServiceManager.MainWindow);
                ShowInExplorer(foundConnection, true);
            }

            // The output line is written only when an output service is registered.
            if (ServiceManager.IsServiceRegistered<IOutputService>())
                ServiceManager.Output.OutputString("General", string.Format(CultureInfo.CurrentCulture, CommonServicesSR.ConnectionAdded, foundConnection.Name), false);

            return foundConnection;
        }

        /// <summary>
        /// Wraps the support in a DataConnection attached to this hierarchy and appends it, firing
        /// the insert events; nothing is written to the registry here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDataConnection AddConnection(IDataConnectionSupport connectionSupport)
        {
            DataConnection newConnection = new DataConnection(this, connectionSupport);
            newConnection.ParentHierarchy = this;
            List.Add(newConnection);
            return newConnection;
        }

        /// <summary>
        /// Clones the connection and names the copy from the original's name plus "_copy", made
        /// unique by MakeUniqueName. When the original's name was generated automatically, the
        /// provider's default name is used as the base instead. Example: "Prod" gives "Prod_copy",
        /// or a unique variant if that is taken. The copy goes right after the original and the
        /// list is saved.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDataConnection DuplicateConnection(IDataConnection connection)
        {
            if (connection == null)
                throw new ArgumentException("connection cannot be null");

            DataConnection newConnection = (DataConnection)((ICloneable)connection).Clone();

            string newName = connection.Name;

            bool isAutoGenerated = connection.ConnectionSupport.IsNameAutoGenerated(connection.Name);
            if (isAutoGenerated)
                newName = newConnection.ConnectionSupport.GetDefaultName();

            newConnection.Name = SytaTorUtils.MakeUniqueName(null, newName + "_copy");
            
            // The clone is not in the list yet, so InsertAfter leaves batchInserting false and the
            // usual add events fire.
            InsertAfter(connection, newConnection);
            
            SaveConnections();

            return newConnection;
        }

        /// <summary>
        /// For each connection with an open transaction, asks Yes/No/Cancel: the first button
        /// commits, the second rolls back, and any other answer throws OperationCanceledException.
        /// Connections handled before a cancel keep their commit or rollback.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FinishPendingTransactions()
        {
            foreach (DataConnection connection in this)
            {
                if (connection.InTransaction)
                {
                    int result = ServiceManager.Messages.ShowCustomMessage(null, string.Format(DbStringsRes.DataConnectionSupport_CommitOnClose, connection.Name), Application.SafeTopLevelCaptionFormat, new[] { GlossaryRes.YesButton, GlossaryRes.NoButton, GlossaryRes.CancelButton }, 0, 2, MessageBoxIcon.Question);
                    
                    if (result == 0)
                        connection.ConnectionSupport.Commit();
                    else if (result == 1)
                        connection.ConnectionSupport.Rollback();
                    else
                        throw new OperationCanceledException();
                }
            }
        }

        /// <summary>
        /// Shows a message and returns null when no database provider exists. Otherwise the editor
        /// form builds the connection for the target provider; a null result adds nothing. A new
        /// connection is attached, appended (firing insert events), selected and optionally
        /// expanded in the explorer, saved, and logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDataConnection PromptAndAddConnection(Guid targetProvider, bool expand)
        {
            IDatabaseProviderService dbProviderService = ServiceManager.GetService<IDatabaseProviderService>();
            if (!(dbProviderService.Count > 0))
            {
                ServiceManager.Messages.ShowMessage(null, CommonServicesSR.IdeDataConnectionService_NoProviders, CommonServicesSR.ExplorerCaption);
                return null;
            }

            IDataConnection newConnection = InternalCreateConnection(targetProvider);
            if (newConnection != null)
            {
                ((DataConnection)newConnection).ParentHierarchy = this;
                List.Add(newConnection);

                ShowInExplorer(newConnection, expand);

                ServiceManager.Output.OutputString("General", string.Format(CultureInfo.CurrentCulture, CommonServicesSR.ConnectionAdded, newConnection.Name), false);
            }

            return newConnection;
        }

        /// <summary>
        /// Snapshots name, open state, connection string, password, category, schema type and
        /// encoding, then lets the editor change the connection in place or hand back a different
        /// object through the ref parameter. A veto from ConnectionModifying throws before the
        /// editor opens. When the editor returns false nothing else happens.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void ModifyConnection(IDataConnection connection, IWin32Window owner)
        {
            if (ConnectionModifying != null)
            {
                ConnectionCancelEventArgs e = new ConnectionCancelEventArgs(connection);
                ConnectionModifying(this, e);
                if (e.Cancel)
                {
                    throw new OperationCanceledException();
                }
            }

            IDataConnection newConnection = connection;
            string oldDCName = connection.Name;
            bool wasOpen = connection.IsOpen;
            string oldConnectionString = connection.ConnectionSupport.ConnectionString;
            string oldPassword = connection.SecurityInfo["Password"];
            Guid oldCategoryId = connection.CategoryId;
            SchemaType oldSchemaType = connection.ConnectionSupport.SchemaType;
            Encoding oldEncoding = (Encoding)connection.ConnectionSupport.GetProperty("Encoding");

            if (InternalModifyConnection(ref newConnection, owner))
            {
                // When the new settings are not login-equivalent to the old connection string,
                // documents bound to this connection that may not switch connections are closed
                // without prompting.
                bool needSmartRefresh = !newConnection.ConnectionSupport.LoginEquivalentTo(oldConnectionString); 
                if (needSmartRefresh)
                {
                    ArrayList dcBoundDocuments = new ArrayList();
                    foreach (IDocument doc in ServiceManager.Documents)
                    {
                        IConnectable connectable = doc as IConnectable;
                        if (connectable != null && connectable.ConnectionSupport == connection.ConnectionSupport
                            && !connectable.AllowChangeConnection)
                        {
                            dcBoundDocuments.Add(connectable);
                        }
                    }
                    if (dcBoundDocuments.Count > 0)
                    {
                        IDocument[] documents = new IDocument[dcBoundDocuments.Count];
                        dcBoundDocuments.CopyTo(documents);
                        ServiceManager.Documents.CloseDocuments(documents, SaveOptions.Silently);
                    }
                }
                
                // If the editor returned another object, the user must confirm deletion of the old
                // node, or the method returns without saving. The original DataConnection then
                // takes over the new support, so the object already in the list and the tree stays
                // the same.
                if (newConnection != connection)
                {
                    if (!connection.ConfirmDeleteNode())
                        return;

                    ((DataConnection)connection).AssignConnectionSupport(newConnection.ConnectionSupport);
                }

                // A schema type, encoding or password change also forces a rebuild; the encoding
                // is compared as object references.
                needSmartRefresh = needSmartRefresh || newConnection.ConnectionSupport.SchemaType != oldSchemaType
                                    || newConnection.ConnectionSupport.GetProperty("Encoding") != oldEncoding
                                    || newConnection.SecurityInfo["Password"] != oldPassword;

                if (needSmartRefresh)
                {
                    if (wasOpen)
                    {
                        // Set before SmartRefresh reconnects a connection that was open.
                        connection.SuppressConnectForm = true;
                    }
                    SmartRefresh(connection, wasOpen, connection.IsExpanded);
                    UpdateNodeStatus(connection);
                }
                else
                {
                    if (wasOpen)
                    {
                        // Without a rebuild, an open connection is reopened asynchronously and its
                        // node redrawn only if the category changed; a closed one is always
                        // redrawn.
                        connection.ConnectionSupport.OpenAsync();
                        if (oldCategoryId != newConnection.CategoryId)
                            UpdateNodeStatus(connection);
                    }
                    else
                    {
                        UpdateNodeStatus(connection);
                    }
                }

                ((DataConnection)connection).SetModified();
                // The modified mark is set before saving, and ConnectionModified fires only after
                // the save and the output line.
                SaveConnections();

                if (oldDCName != connection.Name)
                {
                    ServiceManager.Output.OutputString("General", string.Format(CommonServicesSR.ConnectionModifiedRename, oldDCName, connection.Name), false);
                }
                else
                {
                    ServiceManager.Output.OutputString("General", string.Format(CommonServicesSR.ConnectionModified, oldDCName), false);
                }
                OnModified(connection);
            }
        }

        /// <summary>
        /// Lazy iterator over the live list; changing the list while a caller is still enumerating
        /// it throws InvalidOperationException.
        /// </summary>
        public IEnumerable<IDataConnection> GetConnections() { foreach (IDataConnection connection in this) yield return connection; }

        /// <summary>
        /// Null gives an empty list. A connectable that may switch connections gets every
        /// connection of its provider, or all of them when its provider is Guid.Empty; one that may
        /// not gets only the connection its support belongs to, if any.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<IDataConnection> GetConnectionList(IConnectable connectable)
        {
            List<IDataConnection> connectionsList = new List<IDataConnection>(16);
            
            if (connectable != null)
            {
                if (connectable.AllowChangeConnection)
                {
                    foreach (IDataConnection connection in this)
                        if (connectable.Provider == Guid.Empty || connectable.Provider == connection.Provider)
                            connectionsList.Add(connection);
                }
                else
                {
                    IDataConnectionSupport dataConnectionSupport = connectable.ConnectionSupport;
                    if (dataConnectionSupport != null)
                        connectionsList.Add(dataConnectionSupport.DataConnection);
                }
            }

            return connectionsList;
        }

        /// <summary>
        /// Restores the expanded flag and clears the connection's cached children; the refresh
        /// restarts only if the connection was open or expanded. If starting it throws, the node is
        /// collapsed and redrawn before the exception is rethrown. DoEvents lets queued UI messages
        /// run right after the refresh starts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SmartRefresh(IDataConnection connection, bool wasOpen, bool wasExpanded)
        {
            connection.IsExpanded = wasExpanded;
            connection.NestedHierarchy.ClearHierarchy();

            if (wasOpen || wasExpanded)
            {
                try
                {
                    StartRefresh(connection);
                    Application.DoEvents();
                }
                catch (Exception)
                {
                    connection.IsExpanded = false;
                    UpdateNodeStatus(connection);
                    throw;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveConnection(IDataConnection connection)
        {
            // Goes through the private Remove, so ConnectionRemoving can veto and the registry is
            // saved; a connection of another type throws InvalidCastException.
            Remove((DataConnection)connection);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDataConnection ManageConnections(Guid providerId, IDataConnection currentConnection, IWin32Window owner)
        {
            return ShowConnectionManager(providerId, currentConnection, false, owner);
        }

        /// <summary>
        /// Cancel gives null; any other dialog result returns the form's selected connection, which
        /// may itself be null. The owner falls back to the shell's dialog owner.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2200:RethrowToPreserveStackDetails")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal IDataConnection ShowConnectionManager(Guid providerId, IDataConnection currentConnection, bool selectFromList, IWin32Window owner)
        {
            using (ConnectionManagerForm cmForm = new ConnectionManagerForm(providerId, currentConnection, selectFromList))
            {
                DialogResult result = cmForm.ShowDialog(owner ?? ServiceManager.Windows.DialogOwner);
                if (result == DialogResult.Cancel)
                {
                    return null;
                }
                else
                {
                    IDataConnection selectedConnection = cmForm.SelectedConnection;

                    return selectedConnection;
                }
            }
        }

        /// <summary>
        /// The current connection wins when its provider matches or no provider is requested;
        /// otherwise the first connection in list order with that provider is returned. With
        /// Guid.Empty that is simply the first connection, and null when none match.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDataConnection GetDefaultConnection(Guid providerId)
        {
            IDataConnection dcCurrent = SytaTorUtils.GetCurrentConnection(false);
            if (dcCurrent != null)
            {
                if (dcCurrent.Provider == providerId || providerId == Guid.Empty)
                {
                    return dcCurrent;
                }
            }

            IDataConnectionService dcService = ServiceManager.GetService<IDataConnectionService>();
            for (int i = 0; i < dcService.Count; i++)
            {
                if (this[i].Provider == providerId || providerId == Guid.Empty)
                {
                    return this[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Removal runs between BeginRefresh and EndRefresh, so IsRefreshing is true meanwhile and
        /// Refreshed fires even if the removal is vetoed or throws. Every node must be a
        /// DataConnection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected internal virtual void DeleteNodes(IList<INode> nodes)
        {
            BeginRefresh(null);
            try
            {
                DataConnection[] arr = new DataConnection[nodes.Count];
                for (int i = 0; i < nodes.Count; i++)
                {
                    arr[i] = (DataConnection)nodes[i];
                }
                this.Remove(arr);
            }
            finally
            {
                EndRefresh();
            }
        }

        /// <summary>
        /// Same attachment as AddConnection for an object that already exists; the insert events
        /// fire.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AttachConnection(DataConnection connection)
        {
            connection.ParentHierarchy = this;
            List.Add(connection);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RaiseConnectionRenamed(IDataConnection connection, string oldName)
        {
            if (ConnectionRenamed != null)
                ConnectionRenamed(this, new ConnectionRenamedEventArgs(connection, oldName));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnModified(IDataConnection ct)
        {
            if (ConnectionModified != null)
                ConnectionModified(this, ct);
        }

        /// <summary>
        /// Selects the node and, unless the active connectable will connect on activation anyway,
        /// sets SuppressConnectForm, optionally expands it and redraws it. Saves the list, then
        /// activates the explorer window unless a standalone window is open.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowInExplorer(IDataConnection connection, bool expand)
        {
            HierarchyWindow.SelectNode(connection, true);
            IConnectable connectable = SytaTorUtils.GetConnectable(false);
            bool connectsOnActivate = connectable != null && connectable.ConnectionSupport == connection.ConnectionSupport
                && !connection.IsOpen && connectable.ConnectOnActivate;
            if (!connectsOnActivate)
            {
                connection.SuppressConnectForm = true;
                if (expand)
                    HierarchyWindow.ExpandNode(connection);
                UpdateNodeStatus(connection);
            }

            SaveConnections();

            foreach (IWindow window in ServiceManager.Windows)
            {
                if (window is IStandaloneWindow)
                    return;
            }
            ServiceManager.Container.Resolve<IExplorerService>().Window.Activate();
        }

        /// <summary>
        /// The map stays null when the provider service is missing or empty; two providers with the
        /// same display name would share one registry folder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeProviderRegistryFolders()
        {
            IDatabaseProviderService dbProviderService = ServiceManager.GetService<IDatabaseProviderService>();
            if (dbProviderService != null && dbProviderService.Count > 0)
            {
                providerToRegistryFolder = new Dictionary<Guid, string>(dbProviderService.Count);
                for (int i = 0; i < dbProviderService.Count; i++)
                {
                    IDatabaseProvider dbProvider = dbProviderService[i];
                    providerToRegistryFolder[dbProvider.Guid] = dbProvider.DisplayName;
                }
            }
        }

        /// <summary>
        /// Places connToInsert directly after connection. A connection not in the list, including
        /// null, puts it at index 0. Example with [A,B,C,D]: moving D after A removes D and inserts
        /// at 1, giving [A,D,B,C]; moving A after C inserts at 2 after removal, giving [B,C,A,D].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InsertAfter(IDataConnection connection, IDataConnection connToInsert)
        {
            int ctIndex = List.IndexOf(connection);
            int connToInsertIndex = List.IndexOf(connToInsert);
            
            // Only a connection already in the list counts as a move and has its events muted; a
            // new one is announced normally.
            batchInserting = connToInsertIndex > -1;
            try
            {
                int ctIndex2 = List.IndexOf(connection);

                // If the item sits before the target, removing it shifts the target back by one,
                // so the target's old index is already the slot after it and no increment is
                // needed.
                if (ctIndex == -1 || connToInsertIndex == -1 || connToInsertIndex > ctIndex)
                    ctIndex2++;

                if (connToInsertIndex > -1)
                    List.Remove(connToInsert);

                if (ctIndex2 < List.Count)
                    List.Insert(ctIndex2, connToInsert);
                else
                    List.Add(connToInsert);
            }
            finally
            {
                // Reset in finally so a failed insert cannot leave later changes silent.
                batchInserting = false;
            }
        }

        /// <summary>
        /// Saves first, then closes each connection; a failing close is only traced so the others
        /// still close. A support is disposed only if it was ever created.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Unload()
        {
            isUnloading = true;
            try
            {
                ObjectExtensions.TryDispose(pendingProviderExports);

                SaveConnections();
                foreach (DataConnection connection in List)
                {
                    try
                    {
                        connection.Close();
                    }
                    catch (Exception ex)
                    {
                        Tracer.WriteException(ex);
                    }

                    if (connection.IsConnectionSupportCreated)
                        connection.ConnectionSupport.Dispose();
                }
            }
            finally
            {
                isUnloading = false;
            }
        }

        /// <summary>
        /// Prefers the current connection when it passes the provider, connection-string and
        /// category filters. The loop remembers the first approved connection and stops at the
        /// first one whose name equals the given name: it returns the current connection if there
        /// is one, otherwise that connection if approved. A named but unapproved one sets
        /// exactMatch and scanning continues. Example: current "X" approved and "Y" requested
        /// returns X with exactMatch true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IDataConnection GetMatchedConnection(Guid provider, string connectionString, string name, Guid category, bool exactleMatchConnectionString, out bool exactMatch)
        {
            exactMatch = false;

            IDataConnection current = SytaTorUtils.GetCurrentConnection(false);
            if (current != null)
            {
                if ((provider != Guid.Empty && current.Provider != provider) || !ApproveConnection(current.ConnectionSupport, connectionString, exactleMatchConnectionString))
                {
                    current = null;
                }
                else if (category != Guid.Empty && category != current.CategoryId)
                {
                    current = null;
                }
            }

            IDataConnection approvedConnection = null;

            foreach (IDataConnection cn in this)
            {
                // The surviving current connection skips the provider and string test here, but
                // the category test below still applies.
                bool approved = current == cn || ((provider == Guid.Empty || cn.Provider == provider) && ApproveConnection(cn.ConnectionSupport, connectionString, exactleMatchConnectionString));
                if (category != Guid.Empty)
                {
                    approved &= category == cn.CategoryId;
                }

                if (approvedConnection == null)
                {
                    if (approved) 
                        approvedConnection = cn;
                }

                if (!exactMatch && cn.Name == name)
                {
                    exactMatch = true;
                    if (current != null)
                        return current;
                    else if (approved)
                        return cn;
                }
            }

            return current ?? approvedConnection;
        }

        /// <summary>
        /// Exact mode needs an ordinal match of the full connection string; otherwise the
        /// provider's support decides login equivalence.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ApproveConnection(IDataConnectionSupport connectionSupport, string connectionString, bool exactleMatchConnectionString)
        {
            return exactleMatchConnectionString
                ? string.Equals(connectionSupport.ConnectionString, connectionString, StringComparison.Ordinal)
                : connectionSupport.LoginEquivalentTo(connectionString);
        }

        /// <summary>
        /// Appends every stored connection straight to the list, so each one passes through
        /// OnInsertComplete.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeConnectionStorage()
        {
            if (!useConnectionStorage)
                return;

            if (providerToRegistryFolder != null)
            {
                List<DataConnection> connections = LoadConnectionsFromProvider(false);

                foreach (DataConnection c in connections)
                    List.Add(c);
            }
        }

        /// <summary>
        /// Opens the Connections key read-only and returns an empty list when it does not exist.
        /// For each known provider folder, optionally imports that provider's categories, then
        /// reads its connections. A failure in one provider folder is traced and the next provider
        /// is still read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<DataConnection> LoadConnectionsFromProvider(bool skipCategories)
        {
            List<DataConnection> connections = new List<DataConnection>();

            RegistryKey regMainKey = null;
            try
            {
                regMainKey = Registry.CurrentUser.OpenSubKey(DataConnectionService.ConnectionsKeyPath(), false);
                if (regMainKey == null)
                    return connections;
            }
            catch (Exception ex)
            {
                Tracer.WriteException(ex);
            }

            try
            {
                RegistryKey regProviderKey = null;
                
                foreach (Guid guid in this.providerToRegistryFolder.Keys)
                {
                    try
                    {
                        regProviderKey = regMainKey.OpenSubKey(this.providerToRegistryFolder[guid], false);
                        if (regProviderKey != null)
                        {
                            if (!skipCategories)
                            {
                                ImportProviderConnectionCategories(guid);
                            }

                            LoadConnectionsHlpr(regProviderKey, connections);
                        }
                    }
                    catch (Exception ex)
                    {
                        Tracer.WriteException(ex);
                    }
                    finally
                    {
                        if (regProviderKey != null)
                            regProviderKey.Close();
                    }
                }

                return connections;

            }
            finally
            {
                regMainKey.Close();
            }

        }

        /// <summary>
        /// Builds one DataConnection per subkey and appends it to the list; a key that cannot be
        /// opened or read is traced and skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadConnectionsHlpr(RegistryKey regProviderKey, List<DataConnection> list)
        {
            string[] cnNames = null;
            try
            {
                cnNames = regProviderKey.GetSubKeyNames();
            }
            catch (Exception ex)
            {
                Tracer.WriteException(ex);
            }

            if (cnNames != null && cnNames.Length > 0)
            {
                // The subkeys are the decimal indexes written by SaveConnectionsHlpr, and this
                // sort with StringToIntComparer sets the order of the restored list.
                Array.Sort(cnNames, new StringToIntComparer());

                for (int i = 0; i < cnNames.Length; i++)
                {
                    RegistryKey regKeyConnection = null;

                    try
                    {
                        // Opened writable because missing ModifyDate and Id values are written
                        // back below.
                        regKeyConnection = regProviderKey.OpenSubKey(cnNames[i], true);
                    }
                    catch (Exception ex)
                    {
                        Tracer.WriteException(ex);
                    }

                    if (regKeyConnection == null)
                        continue;

                    try
                    {
                        DataConnection connection = new DataConnection(this, regKeyConnection);
                        connection.ParentHierarchy = this;

                        list.Add(connection);

                        // Backfills values older entries may lack; the Id is stored in "B" format,
                        // inside braces.
                        if (regKeyConnection.GetValue("ModifyDate") == null)
                            regKeyConnection.SetValue("ModifyDate", connection.ModifyDate.ToString());
                        if (regKeyConnection.GetValue("Id") == null)
                            regKeyConnection.SetValue("Id", connection.Id.ToString("B"));
                    }
                    catch (Exception ex)
                    {
                        Tracer.WriteException(ex);
                    }
                    finally
                    {
                        regKeyConnection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Builds the list to save by merging the live list with what the registry holds now,
        /// matched by Id; the in-memory list itself is not changed. Entries only in the registry
        /// are appended, except those being removed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<DataConnection> LoadConnections()
        {
            Dictionary<Guid, DataConnection> connectionsFromProvider = new Dictionary<Guid, DataConnection>();
            List<DataConnection> connectionsFromProviderList = LoadConnectionsFromProvider(true);
            foreach (DataConnection c in connectionsFromProviderList)
            {
                connectionsFromProvider[c.Id] = c;
            }


            List<DataConnection> loadedConnections = new List<DataConnection>(this.Count);

            foreach (DataConnection dcLocal in List)
            {
                // Connections shared with another collection are kept without comparison.
                if (dcLocal.WasSharedBetweenCollections())
                {
                    loadedConnections.Add(dcLocal);
                    continue;
                }

                DataConnection dcExternal;
                if (connectionsFromProvider.TryGetValue(dcLocal.Id, out dcExternal))
                {
                    // The local copy wins unless the registry copy is newer and not dated in the
                    // future. Example: local 10:00, registry 10:05, now 10:10 keeps the registry
                    // copy; a registry date after now keeps the local one.
                    loadedConnections.Add(dcExternal.ModifyDate > DateTime.Now || DateTime.Compare(dcLocal.ModifyDate, dcExternal.ModifyDate) >= 0 ? dcLocal : dcExternal);
                    connectionsFromProvider.Remove(dcLocal.Id);
                    continue;
                }

                // A local connection with no registry entry is kept only when it is marked new;
                // otherwise it is left out of the saved set.
                if (dcLocal.IsNew)
                {
                    loadedConnections.Add(dcLocal);
                }
            }

            if(removingConnectionIds != null)
            {
                for(int i = 0; i < removingConnectionIds.Count; i++)
                {
                    connectionsFromProvider.Remove(removingConnectionIds[i]);
                }
            }

            loadedConnections.AddRange(connectionsFromProvider.Values);

            return loadedConnections;
        }

        /// <summary>
        /// Merges with the registry via LoadConnections, groups the result by provider, deletes
        /// every connection subkey in every known provider folder, rewrites all category data, and
        /// then writes each provider's connections as numbered subkeys. The delete runs before the
        /// writes, so each provider folder ends with exactly the merged list. IO and security
        /// errors are traced, not thrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveConnections()
        {
            if (!useConnectionStorage)
                return;

            if (providerToRegistryFolder == null)
            {
                return;
            }

            // CreateSubKey opens the key or creates it if missing.
            RegistryKey cnMainKey = Registry.CurrentUser.CreateSubKey(DataConnectionService.ConnectionsKeyPath());
            if (cnMainKey == null)
                return;
            try
            {
                try
                {
                    List<DataConnection> connections = LoadConnections();
                    Dictionary<Guid, List<IDataConnection>> providerToConnectionListMap = new Dictionary<Guid, List<IDataConnection>>();

                    foreach (IDataConnection connection in connections)
                    {
                        List<IDataConnection> list;
                        if (!providerToConnectionListMap.TryGetValue(connection.Provider, out list))
                            providerToConnectionListMap[connection.Provider] = list = new List<IDataConnection>();

                        list.Add(connection);
                    }

                    foreach (string keyName in this.providerToRegistryFolder.Values)
                    {
                        using (RegistryKey providerKey = cnMainKey.CreateSubKey(keyName))
                        {
                            DeleteRegistryKeyTree(providerKey);
                        }
                    }

                    foreach (Guid providerId in this.providerToRegistryFolder.Keys)
                    {
                        ExportProviderConnectionCategories(providerId);
                    }

                    foreach (Guid providerId in providerToConnectionListMap.Keys)
                    {
                        using (RegistryKey providerKey = cnMainKey.CreateSubKey(this.providerToRegistryFolder[providerId]))
                        {
                            SaveConnectionsHlpr(providerKey, providerToConnectionListMap[providerId]);
                        }
                    }
                }
                catch (IOException ex)
                {
                    Tracer.WriteException(ex);
                }
                catch (System.Security.SecurityException ex)
                {
                    Tracer.WriteException(ex);
                }
            }
            finally
            {
                cnMainKey.Close();
            }
        }

        /// <summary>
        /// Deletes each child subtree of the key but keeps the key itself; the first
        /// ArgumentException or IOException is traced and stops the loop, leaving the remaining
        /// children in place.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteRegistryKeyTree(RegistryKey parentKey)
        {
           foreach (string keyName in parentKey.GetSubKeyNames())
           {
              try
              {
                 parentKey.DeleteSubKeyTree(keyName);
              }
              catch (ArgumentException ex)
              {
                 Tracer.WriteException(ex);
                 break;
              }
              catch (IOException ex)
              {
                 Tracer.WriteException(ex);
                 break;
              }
           }
        }

        /// <summary>
        /// Writes connections under keys "0", "1", "2"… in enumeration order, each through a
        /// RegistryStorage over its own subkey; the numbering restarts at zero for each provider.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveConnectionsHlpr(RegistryKey parentKey, ICollection connections)
        {
            try
            {
                int cnNumber = 0;
                foreach (IDataConnection cn in connections)
                {
                    using (RegistryKey cnKey = parentKey.CreateSubKey((cnNumber++).ToString()))
                    {
                        cn.SaveOptions(new RegistryStorage(cnKey));
                    }
                }
            }
            catch (IOException ex)
            {
                Tracer.WriteException(ex);
            }
            catch (System.Security.SecurityException ex)
            {
                Tracer.WriteException(ex);
            }
        }

        /// <summary>
        /// Works only when the provider's container registers an ICategoryProvider that is also
        /// IStorableObject. Clears that provider's folder under Categories, then lets the category
        /// provider save itself from the Categories root.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExportProviderConnectionCategories(Guid providerId)
        {
            if (!ServiceManager.GetContainer(providerId).IsRegistered<ICategoryProvider>())
                return;

            IStorableObject cp = ServiceManager.GetContainer(providerId).Resolve<ICategoryProvider>() as IStorableObject;
            if (cp != null)
            {
                using (RegistryKey catRoot = Registry.CurrentUser.CreateSubKey(DataConnectionService.CategoriesKeyPath()))
                {
                    using (RegistryKey catParent = catRoot.CreateSubKey(this.providerToRegistryFolder[providerId]))
                    {
                        DeleteRegistryKeyTree(catParent);
                    }
                    cp.Save(new RegistryStorage(catRoot), true);
                }
            }
        }

        /// <summary>
        /// Same preconditions as the export; CreateSubKey makes sure the Categories root exists
        /// before the category provider loads from it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ImportProviderConnectionCategories(Guid providerId)
        {
            if (!ServiceManager.GetContainer(providerId).IsRegistered<ICategoryProvider>())
                return;

            IStorableObject cp = ServiceManager.GetContainer(providerId).Resolve<ICategoryProvider>() as IStorableObject;
            if (cp != null)
            {
                using (RegistryKey catRoot = Registry.CurrentUser.CreateSubKey(DataConnectionService.CategoriesKeyPath()))
                    cp.Load(new RegistryStorage(catRoot));
            }
        }

        /// <summary>
        /// A fresh editor form is made for each call and disposed in finally, even when the editor
        /// throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected IDataConnection InternalCreateConnection(Guid targetProvider)
        {
            IDataConnection newConnection = null;
            IDataConnectionEditorForm editor = null;
            try
            {
                editor = CreateEditorFormInstance();

                if (editor != null)
                    newConnection = editor.CreateConnection(targetProvider, ServiceManager.Windows.DialogOwner ?? ServiceManager.MainWindow);
            }
            finally
            {
                if (editor != null)
                {
                    ((Form)editor).Dispose();
                    editor = null;
                }
            }
            return newConnection;
        }

        /// <summary>
        /// Returns the editor's verdict; the ref parameter may come back as a different connection
        /// object, which ModifyConnection handles.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool InternalModifyConnection(ref IDataConnection connection, IWin32Window owner)
        {
            bool result = false;
            IDataConnectionEditorForm editor = null;
            try
            {
                editor = CreateEditorFormInstance();

                if (editor != null)
                    result = editor.ModifyConnection(ref connection, owner);
            }
            finally
            {
                if (editor != null)
                {
                    ((Form)editor).Dispose();
                    editor = null;
                }
            }
            return result;
        }

        /// <summary>
        /// With no providers, shows a warning and throws OperationCanceledException, which reaches
        /// the callers of the create and modify paths.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected IDataConnectionEditorForm CreateEditorFormInstance()
        {
            IDatabaseProviderService dbProviderService = ServiceManager.GetService<IDatabaseProviderService>();
            if (!(dbProviderService.Count > 0))
            {
                ServiceManager.Messages.ShowWarning(null, CommonServicesSR.IdeDataConnectionService_NoProviders);
                throw new OperationCanceledException();
            }
            return new ConnectionEditor.ConnectionEditorForm();
        }

        #region Collection

        /// <summary>
        /// Raises ConnectionAdded, handing handler exceptions to HandleException without stopping.
        /// NodeAdded is raised only for connections whose provider is registered, with the nearest
        /// preceding connection of a registered provider as previous sibling. Example: [A known, B
        /// unknown] and C inserted at 2 gives A. A NodeAdded failure is rethrown, and
        /// CollectionBase then takes the item back out of the list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnInsertComplete(int index, object value)
        {
            if (batchInserting)
                return;

            IDataConnection connection = (IDataConnection)value;
            if (ConnectionAdded != null)
            {
                try
                {
                    ConnectionAdded(this, connection);
                }
                catch (Exception ex)
                {
                    ServiceManager.HandleException(this, ex);
                }
            }
            IDatabaseProviderService dbpService = ServiceManager.GetService<IDatabaseProviderService>();
            if (dbpService == null)
                return;
            if (dbpService[connection.Provider] != null)
            {
                INode parentNode = null;
                if (index > 0)
                {
                    for (int i = index - 1; i >= 0 && parentNode == null; i--)
                    {
                        parentNode = (INode)List[i];
                        if (dbpService[(((IDataConnection)parentNode)).Provider] == null)
                            parentNode = null;
                    }
                }
                try
                {
                    OnNodeAdded(null, parentNode, connection);
                }
                catch (Exception ex)
                {
                    ServiceManager.HandleException(this, ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Routes Clear through Remove so each connection gets the veto check, disposal, output
        /// line and save; by the time base.OnClear runs the list is already empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnClear()
        {
            DataConnection[] cts = new DataConnection[List.Count];
            List.CopyTo(cts, 0);
            Remove(cts);
            base.OnClear();
        }

        /// <summary>
        /// NodeDeleted fires before ConnectionRemoved, and exceptions from ConnectionRemoved
        /// handlers go to HandleException instead of the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnRemoveComplete(int index, object value)
        {
            if (batchInserting)
                return;

            OnNodeDeleted((INode)value);

            if (ConnectionRemoved != null)
            {
                try
                {
                    ConnectionRemoved(this, (IDataConnection)value);
                }
                catch (Exception ex)
                {
                    ServiceManager.HandleException(this, ex);
                }
            }
        }

        #endregion

        /// <summary>
        /// Collects the ids of the given connections that are really in the list, lets
        /// ConnectionRemoving veto the whole set, then removes and disposes each one. One removal
        /// saves immediately; several are saved once at the end. Example: removing [A,B] skips the
        /// per-item save and saves once after the loop.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Remove(params DataConnection[] connections)
        {
            removingConnectionIds = new List<Guid>(connections.Length);
            for(int i = 0; i < connections.Length; i++)
            {
                DataConnection conn = connections[i];
                if (List.Contains(conn))
                {
                    removingConnectionIds.Add(conn.Id);
                }
            }

            try
            {
                // A veto throws here, before any connection has been removed; the finally block
                // still resets the ids.
                OnConnectionRemoving(connections);

                for (int i = 0; i < connections.Length; i++)
                {
                    DataConnection connection = connections[i];

                    if (connection != null && removingConnectionIds.Contains(connection.Id))
                    {
                        bool saveOptions = removingConnectionIds.Count == 1;


                        List.Remove(connection);
                        if (connection.IsConnectionSupportCreated)
                            connection.ConnectionSupport.Dispose();

                        // Saved only after the List.Remove above, so the merge in LoadConnections
                        // neither finds the connection locally nor takes it back from the
                        // registry.
                        if (saveOptions)
                            SaveConnections();

                        ServiceManager.Output.OutputString("General", string.Format(CommonServicesSR.ConnectionRemoved, connection.Name), false);
                    }
                }

                if (removingConnectionIds.Count > 1)
                    SaveConnections();
            }
            finally
            {
                removingConnectionIds = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Shell_ModulesUnloading()
        {
            FinishPendingTransactions();
        }

        /// <summary>
        /// Resolved lazily from the explorer service except in console mode, where it stays null
        /// unless set.
        /// </summary>
        public IHierarchyWindow HierarchyWindow
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (hierarchyWindow == null)
                    if (ServiceManager.UIShell.GUIMode != GUIMode.Console)
                        hierarchyWindow = ServiceManager.Container.Resolve<IExplorerService>().HierarchyWindow;
                return hierarchyWindow;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.hierarchyWindow = value; }
        }

        /// <summary>
        /// The root has a single level: whatever the parent, the children are this collection
        /// itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList GetChildren(INode parentNode)
        {
            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList GetChildrenRecursive(INode parentNode)
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public INode GetChild(INode parentNode, int childIndex)
        {
            return this[childIndex];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetChildCount(INode parentNode)
        {
            return this.Count;
        }

        public bool IsRefreshing 
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.refreshing; }
        }

        /// <summary>
        /// For a connection node, pings it if it is open and starts its nested hierarchy's refresh;
        /// EndRefresh is left to refreshHierarchy_Refreshed when that refresh ends. If starting
        /// throws, the node is redrawn, EndRefresh runs at once, and the exception is rethrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StartRefresh(INode node)
        {
            // A null node means reloading the whole list from storage. The current list is saved
            // first, and the clearing itself does not write to storage.
            if (node == null)
            {
                SaveConnections();
                // The previous storage flag is restored in finally, so a vetoed Clear cannot leave
                // saving switched off.
                bool storage = useConnectionStorage;
                useConnectionStorage = false;
                try
                {
                    Clear();
                }
                finally
                {
                    useConnectionStorage = storage;
                }
                // Reloads from the registry; if Clear threw, this line is not reached.
                InitializeConnectionStorage();
                return;
            }
            BeginRefresh(node);
            bool endRefresh = false;
            try
            {
                DataConnection connection = (DataConnection)node;
                if (connection.IsOpen)
                {
                    connection.ConnectionSupport.Ping();
                }

                refreshHierarchy = node.NestedHierarchy;
                refreshHierarchy.Refreshed += refreshHierarchy_Refreshed;
                refreshHierarchy.AsyncError += refreshHierarchy_AsyncError;
                refreshHierarchy.StartRefresh(null);
            }
            catch (Exception)
            {
                endRefresh = true;
                UpdateNodeStatus(node);
                throw;
            }
            finally
            {
                if (endRefresh)
                    EndRefresh();
            }
        }

        /// <summary>
        /// Sets breakRefresh, stops any nested refresh in progress, and raises Refreshed even if
        /// nothing was refreshing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StopRefresh()
        {
            breakRefresh = true;
            if (refreshHierarchy != null)
            {
                refreshHierarchy.StopRefresh();
            }
            EndRefresh();
        }

        /// <summary>
        /// Nothing to clear: the children are the connections themselves, not a cached copy.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearHierarchy()
        {
        }

        /// <summary>
        /// Non-connection nodes are not removed from the list, but node.OnDelete(true) runs for
        /// every node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteNode(INode node)
        {
            DataConnection con = node as DataConnection;
            if (con != null)
                RemoveConnection(con);
            node.OnDelete(true);
        }

        /// <summary>
        /// Returns true only when the instance is a connection and deletion went ahead; with
        /// confirm set, the connection's own confirmation must agree.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DeleteObject(object instance, bool confirm)
        {
            IDataConnection dc = instance as IDataConnection;
            if (dc != null)
                if (!confirm || dc.ConfirmDeleteNode())
                {
                    this.DeleteNode(dc);
                    return true;
                }
            return false;
        }

        /// <summary>
        /// The tree redraws a node only through NodeChanged; raised only when someone subscribes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateNodeStatus(INode node)
        {
            if (NodeChanged != null)
            {
                NodeEventArgs e = new NodeEventArgs(this, node);
                NodeChanged(this, e);
            }
        }

        /// <summary>
        /// Searches only the top level for a connection whose Text equals the path exactly,
        /// expanding it when asked and not yet expanded; exactPath and forceExpand do not affect
        /// the result. Returns null when no connection matches.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public INode ExpandPath(string path, bool expand, bool exactPath, bool forceExpand)
        {
            foreach (IDataConnection connection in this)
            {
                if (connection.Text == path)
                {
                    if (expand && (!connection.IsExpanded))
                    {
                        connection.IsExpanded = true;
                        UpdateNodeStatus(connection);
                    }
                    return connection;
                }
            }
            return null;
        }

        #region Events

        public event EventHandler<NodeAddedEventArgs> NodeMoved;
        public event EventHandler<NodeAddedEventArgs> NodeAdded;
        public event EventHandler<NodeEventArgs> NodeChanged;
        public event EventHandler<NodeEventArgs> NodeChildrenInvalidated;
        public event EventHandler<NodeEventArgs> NodeDeleted;
        public event EventHandler<HierarchyAsyncErrorEventArgs> AsyncError;
        public event EventHandler<NodeEventArgs> NodeChildrenRemoved;
        public event EventHandler<NodeEventArgs> RefreshStarted;
        public event EventHandler Refreshed;
        public event EventHandler Canceled;

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnNodeMoved(INode parentNode, INode prevChild, INode childNode)
        {
            if (NodeMoved != null)
            {
                NodeAddedEventArgs e = new NodeAddedEventArgs(this, parentNode, prevChild, childNode);
                NodeMoved(this, e);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnNodeAdded(INode parentNode, INode prevChild, INode childNode)
        {
            if (NodeAdded != null)
            {
                NodeAddedEventArgs e = new NodeAddedEventArgs(this, parentNode, prevChild, childNode);
                NodeAdded(this, e);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnNodeChildrenInvalidated(INode node)
        {
            if (NodeChildrenInvalidated != null)
            {
                NodeEventArgs e = new NodeEventArgs(this, node);
                NodeChildrenInvalidated(this, e);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnNodeDeleted(INode node)
        {
            if (NodeDeleted != null)
            {
                NodeEventArgs e = new NodeEventArgs(this, node);
                NodeDeleted(this, e);
            }
        }

        /// <summary>
        /// The current breakRefresh value tells handlers whether the refresh was stopped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnAsyncError(Exception ex)
        {
            if (AsyncError != null)
                AsyncError(this, new HierarchyAsyncErrorEventArgs(null, ex, false, breakRefresh, null));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnNodeChildrenRemoved(INode node)
        {
            if (NodeChildrenRemoved != null)
            {
                NodeEventArgs e = new NodeEventArgs(this, node);
                NodeChildrenRemoved(this, e);
            }
        }

        /// <summary>
        /// Marks a refresh in progress and clears any earlier stop request before RefreshStarted is
        /// raised.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BeginRefresh(INode node)
        {
            refreshing = true;
            breakRefresh = false;
            if (RefreshStarted != null)
            {
                RefreshStarted(this, new NodeEventArgs(this, node));
            }
        }

        /// <summary>
        /// Clears the flag before Refreshed fires, so handlers already see IsRefreshing as false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EndRefresh()
        {
            refreshing = false;
            if (Refreshed != null)
            {
                Refreshed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Handlers see the full array given to Remove, including entries that are not in the list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnConnectionRemoving(IList<IDataConnection> connections)
        {
            if (ConnectionRemoving != null)
            {
                ConnectionsCancelEventArgs e = new ConnectionsCancelEventArgs(connections);
                ConnectionRemoving(this, e);
                if (e.Cancel)
                {
                    throw new OperationCanceledException();
                }
            }
        }

        /// <summary>
        /// Unsubscribes both handlers before ending, so a later refresh started on that node
        /// directly does not call back here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void refreshHierarchy_Refreshed(object sender, EventArgs e)
        {
            if (refreshHierarchy != null)
            {
                refreshHierarchy.Refreshed -= refreshHierarchy_Refreshed;
                refreshHierarchy.AsyncError -= refreshHierarchy_AsyncError;
                refreshHierarchy = null;
            }
            EndRefresh();
        }

        /// <summary>
        /// Collapses and redraws the explorer's current connection, not necessarily the node that
        /// failed, then ends the refresh the same way a successful one does.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void refreshHierarchy_AsyncError(object sender, HierarchyAsyncErrorEventArgs e)
        {
            if (ServiceManager.Container.IsRegistered<IExplorerService>())
            {
                IDataConnection dc = ServiceManager.Container.Resolve<IExplorerService>().CurrentConnection;
                if (dc != null)
                {
                    dc.IsExpanded = false;
                    UpdateNodeStatus(dc);
                }
            }
            refreshHierarchy_Refreshed(sender, EventArgs.Empty);
        }

        #region Drag and Drop

        /// <summary>
        /// Takes the connection from each dragged data object and sorts the connections by their
        /// current list index, so the drop keeps their relative order. Example: items dragged from
        /// indexes 4 and 1 come back as [1, 4].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IDataConnection[] GetDraggedConnections(IDataObject data)
        {
            IList<IDataObject> dataList = (IList<IDataObject>)data.GetData("CF_DATA_OBJECTS");
            
            int[] connectionsIndexes = new int[dataList.Count];
            IDataConnection[] connections = new IDataConnection[dataList.Count];
            for (int i = 0; i < dataList.Count; i++)
            {
                connections[i] = (IDataConnection)dataList[i].GetData("CF_META_DATA_CONNECTION");
                connectionsIndexes[i] = List.IndexOf(connections[i]);
            }
            Array.Sort<int, IDataConnection>(connectionsIndexes, connections);
            return connections;
        }

        /// <summary>
        /// Offers Move when every item of a multi-object drag carries a connection, or a single
        /// connection is dragged; anything else gives None. The return value is always 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int DragEnter(System.Windows.Forms.IDataObject dataObject, int keyState, INode node, out System.Windows.Forms.DragDropEffects effect)
        {
            effect = DragDropEffects.None;

            if (dataObject.GetDataPresent("CF_DATA_OBJECTS"))
            {
                IList<IDataObject> data = (IList<IDataObject>)dataObject.GetData("CF_DATA_OBJECTS");
                foreach (IDataObject dobj in data)
                {
                    if (!dobj.GetDataPresent("CF_META_DATA_CONNECTION"))
                        return 0;
                }
                effect = DragDropEffects.Move;
            }
            else if (dataObject.GetDataPresent("CF_META_DATA_CONNECTION"))
            {
                effect = DragDropEffects.Move;
            }

            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int DragLeave()
        {
            return 0;
        }

        /// <summary>
        /// Same test as DragEnter, but only while the pointer is over a connection node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int DragOver(System.Windows.Forms.IDataObject dataObject, int keyState, INode node, out System.Windows.Forms.DragDropEffects effect)
        {
            effect = DragDropEffects.None;

            if (node != null && node is IDataConnection)
            {
                if (dataObject.GetDataPresent("CF_DATA_OBJECTS"))
                {
                    IList<IDataObject> data = (IList<IDataObject>)dataObject.GetData("CF_DATA_OBJECTS");
                    foreach (IDataObject dobj in data)
                    {
                        if (!dobj.GetDataPresent("CF_META_DATA_CONNECTION"))
                            return 0;
                    }
                    effect = DragDropEffects.Move;
                }
                else if (dataObject.GetDataPresent("CF_META_DATA_CONNECTION"))
                {
                    effect = DragDropEffects.Move;
                }
            }
            return 0;
        }

        /// <summary>
        /// The dragged nodes array is not used; the drop is handled with no parent node.
        /// </summary>
        int IHierarchyDropTarget.Drop(IDataObject dataObject, int keyState, INode[] nodes, INode targetNode, out DragDropEffects effect) { return Drop(dataObject, keyState, null, targetNode, out effect); }

        /// <summary>
        /// Handles a drop on a connection or on empty space, where a null target puts the items at
        /// the top. Dragged connections are inserted after the target in reverse order so they end
        /// up in their original order. Example: target T with [A,B] gives T,B then T,A,B. Each move
        /// raises NodeMoved with the target node as previous sibling.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Drop(System.Windows.Forms.IDataObject dataObject, int keyState, INode parentNode, INode node, out System.Windows.Forms.DragDropEffects effect)
        {
            effect = DragDropEffects.None;

            IDataConnection dcTarget = node as IDataConnection;
            if (node == null || dcTarget != null)
            {
                if (dataObject.GetDataPresent("CF_DATA_OBJECTS"))
                {
                    IDataConnection[] connections = GetDraggedConnections(dataObject);

                    for (int i = connections.Length - 1; i >= 0; i--)
                    {
                        InsertAfter(dcTarget, connections[i]);
                        OnNodeMoved(parentNode, node, connections[i]);
                    }

                    effect = DragDropEffects.Move;
                }
                else
                {
                    IDataConnection connection = (IDataConnection)dataObject.GetData("CF_META_DATA_CONNECTION");
                    InsertAfter(dcTarget, connection);
                    OnNodeMoved(parentNode, node, connection);
                    effect = DragDropEffects.Move;
                }
            }

            return 0;
        }

        #endregion Drag and Drop

#region IPropertyProvider Members

        private const string AllowRenameProp = "AllowRename";
        private const string AllowDeleteProp = "AllowDelete";
        private const string AllowRefreshProp = "AllowRefresh";
        private const string AllowPropertiesProp = "AllowProperties";

        /// <summary>
        /// Exact, case-sensitive match against the four permission names.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsPropertySupported(string propertyName)
        {
            return propertyName == AllowRenameProp || propertyName == AllowDeleteProp
                || propertyName == AllowRefreshProp || propertyName == AllowPropertiesProp;
        }

        /// <summary>
        /// Every supported permission is granted; any other name gives null. SetProperty below
        /// accepts nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object GetProperty(string propertyName)
        {
            switch (propertyName)
            {
                case AllowRenameProp:
                case AllowDeleteProp:
                case AllowRefreshProp:
                case AllowPropertiesProp:
                    return true;
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetProperty(string propertyName, object value)
        { }

        #endregion

        #region Commands Setup

        /// <summary>
        /// Registers the command definitions that SetupUI and RegisterCommandHandlers refer to by
        /// name and category.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetupUICommands()
        {
            ICommandService commandService = ServiceManager.Commands;
            commandService.AddCommand("BeginTransaction", "SytaTor", "Document", CommonServicesSR.BeginTransCmdText, CommonServicesSR.BeginTransCmdToolTip, 1010, CommandBehaviour.AlwaysEnabled | CommandBehaviour.Check);
            commandService.AddCommand("Commit", "SytaTor", "Document", CommonServicesSR.CommitTransCmdText, CommonServicesSR.CommitTransCmdToolTip, 1011, CommandBehaviour.AlwaysEnabled | CommandBehaviour.Check);
            commandService.AddCommand("Rollback", "SytaTor", "Document", CommonServicesSR.RollbackTransCmdText, CommonServicesSR.RollbackTransCmdToolTip, 1012, CommandBehaviour.AlwaysEnabled | CommandBehaviour.Check);
            commandService.AddCommand("ConnectionList", "SytaTor", null, CommonServicesSR.DocumentsService_Connection, CommonServicesSR.DocumentsService_DocumentConnection, -1, CommandBehaviour.AlwaysEnabled | CommandBehaviour.Combo);
            commandService.AddCommand("NewConnectionNew", "SytaTor", null, CommonServicesSR.NewConnectionNewCmdText, CommonServicesSR.NewConnectionCmdToolTip, 1009, CommandBehaviour.Standard);
            commandService.AddCommand("DuplicateConnection", "SytaTor", "Database", CommonServicesSR.DataConnection_Duplicate, CommonServicesSR.DataConnection_Duplicate, -1, CommandBehaviour.Standard);
            commandService.AddCommand("ModifyConnection", "SytaTor", "Database", CommonServicesSR.DataConnection_Modify, CommonServicesSR.DataConnection_Modify, -1, CommandBehaviour.Standard);
            commandService.AddCommand("OpenConnection", "SytaTor", "Database", CommonServicesSR.DataConnection_Open, CommonServicesSR.DataConnection_OpenTooltip, 1203, CommandBehaviour.AlwaysEnabled | CommandBehaviour.ShowText | CommandBehaviour.MRU);
            commandService.AddCommand("CloseConnection", "SytaTor", "Database", CommonServicesSR.DataConnection_Close, CommonServicesSR.DataConnection_CloseTooltip, 1204, CommandBehaviour.AlwaysEnabled);
            commandService.AddCommand("GroupConnectionObjects", "SytaTor", "Database", CommonServicesSR.GroupObjects, CommonServicesSR.GroupObjects, -1, CommandBehaviour.Check);
            commandService.AddCommand("PinDocument", "Document", "Document", CommonServicesSR.FreezeView, null, 52, CommandBehaviour.AlwaysEnabled | CommandBehaviour.Check | CommandBehaviour.ShowText);
        }

        /// <summary>
        /// Commands are registered first so the toolbar controls below can refer to them. Builds
        /// the "Connection" toolbar with the connection combo, open/close and the three transaction
        /// buttons, and puts the pin command on both that toolbar and the document window popup.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetupUI()
        {
            ICommandService commandService = ServiceManager.Commands;
            ICommandBarService commandBars = ServiceManager.CommandBars;

            SetupUICommands();

            int connectionToolBarPos = 110;
            bool connectionToolBarVisibility = true;

            commandBars.AddCommandBar(CommandBarType.Toolbar, "Connection", CommonServicesSR.Connection, null, connectionToolBarPos, connectionToolBarVisibility, null, null, Guid.Empty);
            commandBars.AddBarComboBox(CommandBarControlType.ComboBox, "ConnectionList", "SytaTor", "Connection", 510, 150, true);
            commandBars.AddBarControl(CommandBarControlType.Button, "OpenConnection", "SytaTor", "Connection", 520, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "CloseConnection", "SytaTor", "Connection", 530, null);

            commandBars.AddBarControl(CommandBarControlType.Button, "BeginTransaction", "SytaTor", "Connection", 1510, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "Commit", "SytaTor", "Connection", 1520, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "Rollback", "SytaTor", "Connection", 1530, null);

            commandBars.AddBarControl(CommandBarControlType.Button, "PinDocument", "Document", "Connection", 1010, null);

            commandBars.AddBarControl(CommandBarControlType.Button, "PinDocument", "Document", "PopupDocumentWindow", 610, null);
        }

        /// <summary>
        /// Binds the pin and transaction commands to the static invoke/update pairs below; the
        /// connection combo registers its own handlers.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterCommandHandlers(ICommandTarget commandTarget)
        {
            commandTarget.RegisterCommandHandlers("PinDocument", "Document", FreezeView_Invoke, FreezeView_Update);
            commandTarget.RegisterCommandHandlers("BeginTransaction", "SytaTor", BeginTransaction_Invoke, BeginTransaction_Update);
            commandTarget.RegisterCommandHandlers("Commit", "SytaTor", CommitTransaction_Invoke, CommitTransaction_Update);
            commandTarget.RegisterCommandHandlers("Rollback", "SytaTor", RollbackTransaction_Invoke, RollbackTransaction_Update);

            DataConnectionComboBox.RegisterCommandHandlers(commandTarget);
        }

        /// <summary>
        /// Toggles the pin state of the active object document and keeps the command's check mark
        /// in step; other documents are ignored.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void FreezeView_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            IDbObjectDocument pinnedDocument = ServiceManager.Documents.ActiveDocument as IDbObjectDocument;
            if (pinnedDocument != null)
            {
                command.Checked = pinnedDocument.IsPinned = !pinnedDocument.IsPinned;
            }
        }

        /// <summary>
        /// Hidden and disabled unless the active document is an object document; the text flips
        /// between freeze and unfreeze with the pin state.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void FreezeView_Update(ICommand command, ref CommandStatus status, object instance)
        {
            IDbObjectDocument pinnedDocument = ServiceManager.Documents.ActiveDocument as IDbObjectDocument;
            command.Enabled = (pinnedDocument != null);
            if (pinnedDocument != null)
            {
                command.Visible = true;
                command.Checked = pinnedDocument.IsPinned;
                command.Text = pinnedDocument.IsPinned ? CommonServicesSR.UnfreezeView : CommonServicesSR.FreezeView;
            }
            else
            {
                command.Enabled = command.Visible = false;
            }
        }

        /// <summary>
        /// When a connectable window is active, its own connection is used, or null if it has none,
        /// with no fallback. The explorer's current connection is used only when no connectable
        /// window exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IDataConnection GetTargetConnection()
        {
            IConnectable connectableWindow = SytaTorUtils.GetConnectable(true);
            if (connectableWindow != null)
            {
                if (connectableWindow.ConnectionSupport != null)
                {
                    return connectableWindow.ConnectionSupport.DataConnection;
                }
                return null;
            }
            return SytaTorUtils.GetCurrentConnection(false);
        }

        /// <summary>
        /// Starts a transaction only on a target not already in one; failures go to HandleException
        /// instead of the command system.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BeginTransaction_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            IDataConnection target = GetTargetConnection();
            if (target != null && !target.InTransaction)
            {
                try
                {
                    target.ConnectionSupport.BeginTransaction();
                    ServiceManager.Output.OutputString("General", string.Format(CommonServicesSR.BeginTrans, target.Name), true);
                }
                catch (Exception ex)
                {
                    ServiceManager.HandleException(null, ex);
                }
            }
        }

        /// <summary>
        /// Visible whenever there is a target; enabled only when it is open and not already in a
        /// transaction.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BeginTransaction_Update(ICommand command, ref CommandStatus status, object instance)
        {
            IDataConnection target = GetTargetConnection();
            command.Enabled = (target != null && target.IsOpen && !target.InTransaction);
            command.Visible = ((target != null) ? true : false);
        }

        /// <summary>
        /// Commits only when the target is in a transaction; failures are reported, not thrown.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CommitTransaction_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            IDataConnection target = GetTargetConnection();
            if (target != null && target.InTransaction)
            {
                try
                {
                    target.ConnectionSupport.Commit();
                    ServiceManager.Output.OutputString("General", string.Format(CommonServicesSR.CommitTrans, target.Name), true);
                }
                catch (Exception ex)
                {
                    ServiceManager.HandleException(null, ex);
                }
            }
        }

        /// <summary>
        /// Enabled only during a transaction, visible whenever a target exists.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CommitTransaction_Update(ICommand command, ref CommandStatus status, object instance)
        {
            IDataConnection target = GetTargetConnection();
            command.Enabled = (target != null && target.InTransaction);
            command.Visible = ((target != null) ? true : false);
        }

        /// <summary>
        /// Rolls back only when the target is in a transaction; failures are reported, not thrown.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RollbackTransaction_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            IDataConnection target = GetTargetConnection();
            if (target != null && target.InTransaction)
            {
                try
                {
                    target.ConnectionSupport.Rollback();
                    ServiceManager.Output.OutputString("General", string.Format(CommonServicesSR.RollbackTrans, target.Name), true);
                }
                catch (Exception ex)
                {
                    ServiceManager.HandleException(null, ex);
                }
            }
        }

        /// <summary>
        /// Same enable and visibility rules as the commit command.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RollbackTransaction_Update(ICommand command, ref CommandStatus status, object instance)
        {
            IDataConnection target = GetTargetConnection();
            command.Enabled = (target != null && target.InTransaction);
            command.Visible = ((target != null) ? true : false);
        }

        #endregion
    }
}
