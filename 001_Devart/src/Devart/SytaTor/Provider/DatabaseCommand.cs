/*
 * Exposes an IDbCommandExtension as an IDatabaseCommand bound to an IDatabaseConnection,
 * forwarding each property and call to the inner command. The paged ExecuteReader goes to
 * ExecutePageReader, and Prepare is virtual so that derived commands can extend it.
 */
using Devart.SytaTor.Connectivity;
using Devart.SytaTor.Data;
using System.Data;

namespace Devart.SytaTor.Provider
{
	public class DatabaseCommand : IDatabaseCommand
	{
		private IDatabaseConnection dbConnection;
		private readonly IDbCommandExtension dbCommand;

		public DatabaseCommand(IDatabaseConnection connection, IDbCommandExtension innerCommand)
		{
			this.Connection = connection;
			this.dbCommand = innerCommand;
			// This goes through the property to the inner command, so the inner command's
			// ParameterCheck is on right after construction, whatever it was before.
			this.ParameterCheck = true;
		}

		public string CommandText { get => this.InnerCommand.CommandText; set => this.InnerCommand.CommandText = value; }
		public int CommandTimeout { get => this.InnerCommand.CommandTimeout; set => this.InnerCommand.CommandTimeout = value; }
		public CommandType CommandType { get => this.InnerCommand.CommandType; set => this.InnerCommand.CommandType = value; }
		public IDatabaseConnection Connection { get => this.dbConnection; private set => this.dbConnection = value; }
		public bool ParameterCheck { get => this.InnerCommand.ParameterCheck; set => this.InnerCommand.ParameterCheck = value; }

		protected internal IDbCommandExtension InnerCommand { get => this.dbCommand; }

		public void Cancel()
		{
			this.InnerCommand.Cancel();
		}

		public void CreateParameters()
		{
			this.InnerCommand.CreateParameters();
		}

		public void Dispose()
		{
			// Only the inner command is disposed; the Connection is kept and left open or closed
			// as it was.
			this.InnerCommand.Dispose();
		}

		public int ExecuteNonQuery()
		{
			return this.InnerCommand.ExecuteNonQuery();
		}

		public IDataReader ExecuteReader(CommandBehavior behavior, int startRecord, int maxRecords)
		{
			// startRecord and maxRecords are passed through unchanged, so any paging rules belong
			// to the inner command.
			return this.InnerCommand.ExecutePageReader(behavior, startRecord, maxRecords);
		}

		public IDataReader ExecuteReader()
		{
			return this.InnerCommand.ExecuteReader();
		}

		public IDataReader ExecuteReader(CommandBehavior behavior)
		{
			return this.InnerCommand.ExecuteReader(behavior);
		}

		public object ExecuteScalar()
		{
			return this.InnerCommand.ExecuteScalar();
		}

		public virtual void Prepare()
		{
			this.InnerCommand.Prepare();
		}
	}
}
