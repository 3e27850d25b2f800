/*
 * Provides the SQLite provider's connection plumbing to ProviderFactoryBase. It parses connection
 * strings into SQLiteConnectionOptions, derives pool settings from them, creates
 * InternalConnection objects and metadata providers, and hands out the public DbProviderFactory
 * and monitor singletons. The constructor is private, so the static Instance field holds the only
 * object.
 */
using System.Data.Common;
using Devart.Common;

namespace Devart.Data.SQLite
{
	/// <summary>
	/// Creates SQLite connection options, connections, metadata providers and pooling information.
	/// </summary>
	internal class SQLiteProviderFactory2 : Devart.Common.ProviderFactoryBase
	{
		private const int DEFAULT_PORT = 30;

        private SQLiteProviderFactory2()
        {
        }

		/// <summary>
		/// The options argument is ignored, and a new options object is always parsed from the
		/// connection string.
		/// </summary>
		protected override ConnectionStringOptions CreateOptions(string connectionString, ConnectionStringOptions options)
		{
			return new SQLiteConnectionOptions(connectionString);
		}

		protected override ConnectionPoolInfo CreateConnectionInfo(ConnectionStringOptions options)
		{
			// Assumes the options were produced by CreateOptions, since any other options type
			// throws InvalidCastException here.
			SQLiteConnectionOptions sqliteOptions = (SQLiteConnectionOptions)options;
			// With pooling off this returns null; otherwise the minimum and maximum size, timeout
			// and lifetime come from the connection string, and the three literal flags are the
			// same for every SQLite pool.
			return sqliteOptions.GetPooling() ? new ConnectionPoolInfo(false,
				sqliteOptions.GetMinPoolSize(),
				sqliteOptions.GetMaxPoolSize(),
				sqliteOptions.GetConnectionTimeout(),
				sqliteOptions.GetConnectionLifetime(),
				false,
				true) : null;
		}

        public override DbProviderFactory GetProviderFactory()
        {
			return SQLiteProviderFactory.Instance;
		}

		protected override SchemaProviderBase CreateCommand(SchemaRequest request)
		{
			// The metadata provider is built from the request's connection and restriction values.
			return new SQLiteMetaDataProvider(request.GetConnection(), request.GetRestrictions());
		}

		protected override SchemaRequest CreateConnection(ConnectionStringOptions options, object owner, ConnectionContext context)
		{
			// The owner and context arguments are not used, so the connection is built from the
			// options alone.
			InternalConnection connection = new InternalConnection((SQLiteConnectionOptions)options);
			return connection;
		}

		internal override MonitorBase GetMetaData()
		{
			// Every call returns the same monitor singleton.
			return SQLiteMonitor.Instance;
		}

		/// <summary>
		/// Use this static field to get the only instance of the SQLiteProviderFactory2 class.
		/// </summary>
		public static SQLiteProviderFactory2 Instance = new SQLiteProviderFactory2();
	}
}
