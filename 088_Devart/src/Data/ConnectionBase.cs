namespace Devart.Data
{
	/// <summary>
	/// A base class that holds a connection together with its session and context.
	/// </summary>
	internal abstract class ConnectionBase<TConnection> : CommandExecutor
		where TConnection : IConnection
	{
		private TConnection FConnection;
		private ConnectionSession FCommand;
		private ISessionHandle FConfigurationOptions;

		// Methods

		/// <summary>
		/// Initializes a new instance of the ConnectionBase class.
		/// </summary>
		/// <param name="connection">The connection this instance works with.</param>
		/// <param name="command">A session to use; when omitted, one is obtained from the connection.</param>
		internal ConnectionBase(TConnection connection, ConnectionSession command = null)
		{
			// A null connection fails on the calls below.
			this.FConnection = connection;
			if (command == null)
				this.FCommand = connection.CreateStatementCommand();
			else
				this.FCommand = command;
			// The context is always obtained from the connection, even when a session was
			// supplied, so a supplied session does not determine which context is used.
			this.FConfigurationOptions = connection.GetConfigurationOptions();
		}

		protected override void ReleaseResources(bool disposing)
		{
			// When disposing is false nothing is cleared, since the fields hold only managed
			// references.
			if (disposing)
			{
				this.FCommand = null;
				this.FConfigurationOptions = null;
				// Only references are dropped here; the session and connection are not disposed,
				// so their owner must release them.
				this.FConnection = default(TConnection);
			}
		}
		// Properties

		/// <summary>
		/// Gets a reference to the current connection.
		/// </summary>
		internal TConnection Source => this.FConnection;

		/// <summary>
		/// Gets the session used by this instance.
		/// </summary>
		internal ConnectionSession Options => this.FCommand;

		/// <summary>
		/// Gets the context obtained from the connection.
		/// </summary>
		internal ISessionHandle Context => this.FConfigurationOptions;
	}
}
