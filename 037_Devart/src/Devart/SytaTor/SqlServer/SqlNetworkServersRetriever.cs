/*
 * Runs as an asynchronous operation that rebuilds a dictionary of SQL Server names grouped under
 * the "Imported" and "Network" keys. DoWork first drops both groups, then adds the names returned
 * by SsmsServersGetter, then reads the OLE DB SQL Server enumerator row by row, and finally raises
 * the loaded event. Each added or removed group or name is announced through a change event as it
 * happens. A cancelled run stops reading rows but still raises the loaded event, and IsLoading is
 * true only while DoWork runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Data.OleDb;
using Devart.Shell.Common.AsyncOperation;
using AsyncOperation = Devart.Shell.Common.AsyncOperation.AsyncOperation;

namespace Devart.SytaTor.SqlServer
{
	internal class SqlNetworkServersRetriever : AsyncOperation, INetworkServersRetriever
	{
		#region Constructor
		public SqlNetworkServersRetriever()
			: base(null)
		{
			servers = new Dictionary<string, IList<string>>();
		}
		#endregion

		#region Data
		private Dictionary<string, IList<string>> servers;
		#endregion

		#region Properties
		public IDictionary<string, IList<string>> Servers
		{
			get { return servers; }
		}
		#endregion

		public Guid ProviderId { get; set; }

		private bool isLoading;
		public bool IsLoading
		{
			get { return isLoading; }
		}

		public event ServersListChanged ServersCollectionChanged;
		public event EventHandler ServersCollectionLoaded;

		#region Methods

		protected override void DoWork()
		{
            isLoading = true;
            try
            {
			// Both groups are dropped before they are refilled, because Dictionary.Add at the
			// later steps would throw if the key were still present.
			RemoveServersGroup("Network");
            RemoveServersGroup("Imported");

			List<string> importedServerNames = SsmsServersGetter.GetServers();
			// A null or empty result leaves no "Imported" key at all, and no event is raised for
			// it.
			if (importedServerNames != null && importedServerNames.Count > 0)
			{
                servers.Add("Imported", importedServerNames);
                OnServersCollectionChanged("Imported", importedServerNames, null);
			}

			UpdateNetworkServers();
			OnServersCollectionLoaded();
            }
            finally
            {
            // The loading flag is cleared when DoWork ends, whether or not an exception is
            // thrown.
            isLoading = false;
            }
		}

        private void RemoveServersGroup(string groupName)
        {
            if (servers != null && servers.ContainsKey(groupName))
            {
                // The event fires before the removal, with the group's whole list passed as the
                // removed names, so handlers still see the group in Servers.
                OnServersCollectionChanged(groupName, null, servers[groupName]);
                servers.Remove(groupName);
            }
        }

		private void UpdateNetworkServers()
		{
			using (OleDbDataReader serversList = OleDbEnumerator.GetEnumerator(Type.GetTypeFromProgID("SQLOLEDB Enumerator")))
			{
				// Cancellation is checked before each row is handled, so a cancelled run keeps the
				// names already added.
				while (serversList.Read())
				{
					if (CancelRequested) { return; }
					object[] values = new object[serversList.FieldCount];
					serversList.GetValues(values);

					// The "Network" group is created on the first row, so an enumerator that
					// returns no rows leaves the key absent.
					if (!servers.ContainsKey("Network"))
						servers.Add("Network", new List<string>());

					// The first column is taken as the server name. A name that is already in the
					// group is skipped, so a server reported twice raises only one event with a
					// one-item added list.
					if (!servers["Network"].Contains((string)values[0]))
					{
						servers["Network"].Add((string)values[0]);
						OnServersCollectionChanged("Network", new List<string>() { (string)values[0] }, null);
					}
				}
			}
		}

		private void OnServersCollectionChanged(string serverGroupName, IList<string> addedServers, IList<string> removedServers)
		{
			if (ServersCollectionChanged != null)
			{
				ServersCollectionChanged(this, new ServersCollectionChangedEventArgs(serverGroupName, addedServers, removedServers));
			}
		}

		private void OnServersCollectionLoaded()
		{
			if (ServersCollectionLoaded != null)
			{
				ServersCollectionLoaded(this, EventArgs.Empty);
			}
		}
		#endregion
	}
}
