/*
 * Holds one database-to-repository link: connection string and name, provider id, database,
 * repository info, workflow type and a random id set on construction. GetConnection resolves a
 * connection support object on first use and caches it. UpdateConnection replaces the connection
 * data and drops that cache, so the next call resolves again. Reading Provider may call
 * GetConnection when no provider id is stored.
 */
using System;
using System.Globalization;
using Devart.SytaTor.SourceControl;
using Devart.SytaTor.VersionControl;
using Devart.Shell;

namespace Devart.SytaTor.SourceControl
{
	internal class DatabaseToVersionControlLink : IDatabaseToVersionControlLink, IAboutInfo
	{
		#region Instance Initialization

		public DatabaseToVersionControlLink()
		{
			Id = Guid.NewGuid();
			WorkflowType = DatabaseDevelopmentModelType.SourceCodeFirst;
		}

		#endregion

		#region Methods
		
		public void UpdateConnection(string newConnectionString, string newConnectionName, Guid provider)
		{
			ConnectionString = newConnectionString;
			ConnectionName = newConnectionName;
			_provider = provider;
			_connection = null;
		}

		public IDataConnectionSupport GetConnection()
		{
			Guard.ArgumentNotNullOrEmpty(ConnectionString, "ConnectionString");

			// Prefers a clone of an open data connection that is on the same server as
			// ConnectionString. The first match wins, and the clone is tied back to that
			// connection.
			if (_connection == null)
			{
				IDataConnectionService service = ServiceManager.GetService<IDataConnectionService>();
				foreach (IDataConnection connection in service)
				{
					if (SytaTorUtils.IsSameServer(ConnectionString, connection.ConnectionSupport))
					{
						_connection = (IDataConnectionSupport)((ICloneable)connection.ConnectionSupport).Clone();
						_connection.DataConnection = connection;
						break;
					}
				}
			}

			// With no match, the stored provider creates a fresh connection support object from
			// the connection string alone; its DataConnection is not assigned here.
			if (_connection == null)
			{
				IDatabaseProviderService providerService = ServiceManager.GetService<IDatabaseProviderService>();
				IDatabaseProvider provider = providerService[_provider];
				_connection = (IDataConnectionSupport)provider.CreateObject("DataConnectionSupport");
				_connection.ConnectionString = ConnectionString;
			}
			return _connection;
		}

		#endregion

		/// <summary>
		/// Connection string of the database connection.
		/// </summary>
		/// <value>The connection string.</value>
		public string ConnectionString { get; private set; }

		/// <summary>
		/// Name of data connection
		/// </summary>
		/// <value>The connection name.</value>
		public string ConnectionName { get; private set; }

		public Guid Provider
		{
			get
			{
				// The provider is resolved only when both connection string and name are present;
				// otherwise the stored value, possibly Guid.Empty, is returned.
				if (_provider == Guid.Empty && !string.IsNullOrEmpty(ConnectionString) && !string.IsNullOrEmpty(ConnectionName))
				{
					_provider = GetConnection().Provider;
				}
				return _provider;
			}
		}

		/// <summary>
		/// Database name.
		/// </summary>
		/// <value>The database.</value>
		public string Database { get; set; }

		public IRepositoryInfo RepositoryInfo { get; set; }

		/// <summary>
		/// Type of the database model.
		/// </summary>
		/// <value>The type of the database development model type.</value>
		public DatabaseDevelopmentModelType WorkflowType { get; set; }

		/// <summary>
		/// Folder, used for synchronization.
		/// </summary>
		/// <value>The synchronization folder.</value>
		public string SourceFolderPath
		{
			get { return RepositoryInfo.LocalFolder; }
		}

		#region Implementation of IAboutInfo

		public string GetAboutInfo()
		{
			// Uses the field rather than Provider, so building this text never triggers a
			// connection lookup.
			return string.Format(CultureInfo.InvariantCulture, "Connection name: '{0}', Database: '{1}', WorkflowType: '{2}', Provider: '{3}', ID: '{4}'", ConnectionName, Database, WorkflowType, _provider, Id);
		}

		#endregion

		#region Fields

		public Guid Id { get; set; }
		private Guid _provider;
		private IDataConnectionSupport _connection;

		#endregion
	}
}
