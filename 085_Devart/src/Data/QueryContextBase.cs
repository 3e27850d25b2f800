/*
 * Base for query objects that hold a connection together with its ConnectionInfo and
 * CommandFactory, all read once at construction. When no settings are passed, the connection's own
 * Info is used. Disposing clears all three references, so the accessors return null afterwards.
 */
namespace Devart.Data
{
	internal abstract class QueryContextBase<TConnection> : SoapResult
		where TConnection : IConnection
	{
		private TConnection connection;
		private ConnectionInfo settings;
		private CommandFactory commandFactory;

		internal QueryContextBase(TConnection connection, ConnectionInfo settings = null)
		{
			this.settings = settings == null ? connection.Info : settings;
			this.commandFactory = connection.CommandFactory;
			this.connection = connection;
		}

		internal TConnection ExactTargetQueryFactory
		{
			get { return connection; }
		}

		internal ConnectionInfo GetSettings
		{
			get { return settings; }
		}

		internal CommandFactory GetCommandFactory
		{
			get { return commandFactory; }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				settings = null;
				commandFactory = null;
				connection = default(TConnection);
			}
		}
	}
}
