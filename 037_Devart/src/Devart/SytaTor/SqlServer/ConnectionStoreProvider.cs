/*
 * Collects SQL Server names into named groups as a background operation and reports every change
 * through ServersCollectionChanged. DoWork first removes the "Network" and "Imported" groups,
 * raising removal events. It then loads the imported list from SsmsServersGetter and enumerates
 * network servers through the OLE DB enumerator, adding each new name one at a time. The loaded
 * event fires and IsLoading drops back to false after the work finishes, even if it fails or is
 * cancelled.
 */
namespace Devart.SytaTor.SqlServer
{
    using System;
    using System.Collections.Generic;
    using System.Data.OleDb;

    using Devart.SytaTor;

    /// <summary>
    /// Retrieves the available SQL servers.
    /// </summary>
    class ConnectionStoreProvider : Devart.Shell.Common.AsyncOperation.AsyncOperation, INetworkServersRetriever
    {
        public ConnectionStoreProvider()
            : base(null, false)
        {
            // Initialization for storeServers that contains all available servers by groups.
            storeServers = new Dictionary<string, IList<string>>();
        }

        #region Properties

        public IDictionary<string, IList<string>> Servers
        {
            get { return storeServers; }
        }

        Guid providerId;

        public Guid ProviderId
        {
            get { return providerId; }
            set { providerId = value; }
        }

        bool isLoading;

        public bool IsLoading
        {
            get { return isLoading; }
        }
    
        #endregion Properties

        /// <summary>
        /// Maps a group name to its server names; DoWork fills only "Imported" and "Network".
        /// </summary>
        Dictionary<string, IList<string>> storeServers;
		#region IConnectionStore Members

		event ServersListChanged serversListChanged;
		
		public event ServersListChanged ServersCollectionChanged
		{
			add	{ serversListChanged += value; }
			remove	{ serversListChanged -= value; }
		}

		event EventHandler serversListLoaded;
		
		public event EventHandler ServersCollectionLoaded
		{
			add	{ serversListLoaded += value; }
			remove	{ serversListLoaded -= value; }
		}

		protected override void DoWork()
		{
			isLoading = true;
			try
			{
			// Groups are cleared before reloading, so listeners receive removals before any
			// additions from the new run.
			ClearServerGroup("Network");
			ClearServerGroup("Imported");

			List<string> importedServers = SsmsServersGetter.GetServers();
			if(importedServers != null && importedServers.Count > 0)
			{
				storeServers.Add("Imported", importedServers);
				OnServersCollectionChanged("Imported", importedServers, null);
			}

			RetrieveServers();
			}
			finally
			{
				OnServersCollectionLoaded();
				isLoading = false ;
			}
		}

		private void ClearServerGroup(string groupName)
		{
			if (storeServers != null)
			{
				if (storeServers.ContainsKey(groupName))
				{
					// The removal event carries the old list and is raised while the group still
					// exists in the dictionary.
					OnServersCollectionChanged(groupName,null,storeServers[groupName]);
					storeServers.Remove(groupName);
				}
			}
		}

		private void RetrieveServers()
		{
			// Each row's first column is taken as the server name.
			using (OleDbDataReader reader = OleDbEnumerator.GetEnumerator(
				Type.GetTypeFromProgID("SQLOLEDB Enumerator")))
			{
				while(reader.Read())
				{
                    // Cancellation is checked once per row, so servers already added stay in the
                    // "Network" group.
                    if (CancelRequested)
                    {
                        return;
                    }

                    object[] values = new object[reader.FieldCount];
					reader.GetValues(values);
					if (!storeServers.ContainsKey("Network"))
						storeServers.Add("Network", new List<string>());
					// Duplicate names from the enumerator are skipped, and each new name raises
					// its own change event.
					if(!storeServers["Network"].Contains((string)values[0]))
					{
						storeServers["Network"].Add((string)values[0]);
						OnServersCollectionChanged("Network",
							new List<string>() { (string)values[0] },
							null);
					}
				}
			}
		}

		#endregion


		private void OnServersCollectionChanged(string group, IList<string> newServers, IList<string> removedServers)
		{
            if (serversListChanged != null)
			{
				serversListChanged(this, new ServersCollectionChangedEventArgs(group, newServers, removedServers));
			}
		}

		private void OnServersCollectionLoaded()
		{
             if (serversListLoaded != null)
			{
				serversListLoaded(this, EventArgs.Empty);
			}
		}
	
	}
}
