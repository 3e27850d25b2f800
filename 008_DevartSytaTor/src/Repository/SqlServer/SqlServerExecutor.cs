/*
 * Runs execution items over a SQL Server connection, reconnecting to the item's database when it
 * differs from the current one and the context's root server model has no name. In every other
 * case the base class prepares the connection.
 */
#region Using Directives

using Devart.Data.SqlServer;

#endregion

namespace Devart.SytaTor.Repository.SqlServer
{
	internal class SqlServerExecutor : Describe.ServerExecutor
	{
		public SqlServerExecutor(IDataConnectionSupport connectionSupport)
			: base(connectionSupport)
		{ }

		public SqlServerExecutor(IDataConnectionSupport connectionSupport, IErrorHandler errorTarget)
			: base(connectionSupport, errorTarget, false)
		{ }

		protected override bool PrepareConnectionForItem(ExecutionItem item)
		{
			if (item.Database != connection.Database &&
				string.IsNullOrEmpty(item.Context.GetRootModel(DbObjectType.Server).Name))
			{
				SqlConnectionStringBuilder builder
					= new SqlConnectionStringBuilder(connection.ConnectionString);
				builder.InitialCatalog = item.Database;
				// The rebuilt connection string gets the password from the connection object
				// together with the item's database as its initial catalog.
				builder.Password = ((SqlConnection)connection).Password;

				// The connection is closed before the new string is applied and is then reopened,
				// so that the item runs in its database; true reports that preparation succeeded.
				if (connection.State != System.Data.ConnectionState.Closed)
					connection.Close();
				connection.ConnectionString = builder.ToString();
				connection.Open();
				return true;
			}

			return base.PrepareConnectionForItem(item);
		}

	}
}
