/*
 * Runs execution items on a SQL Server connection and moves the connection to each item's database
 * when needed. The switch happens only when the item's database differs from the connection's and
 * the root server model in the item's context has an empty name. The connection string is then
 * rebuilt with the new InitialCatalog, and the connection is closed if needed and reopened. In
 * every other case the base preparation runs.
 */
using System.Data;
using Devart.Data.SqlServer;
using Devart.SytaTor;
using Devart.SytaTor.Repository;
using Devart.SytaTor.Repository.Describe;

namespace Devart.SytaTor.Repository.SqlServer.Resolvers
{
  internal class SqlServerExecutor : ServerExecutor
  {
    public SqlServerExecutor(IDataConnectionSupport c)
      : base(c)
    {
    }

    public SqlServerExecutor(IDataConnectionSupport c, IErrorHandler d)
      : base(c, d, false)
    {
    }

        protected override bool PrepareConnectionForItem(ExecutionItem item)
        {
            if (item.Database != connection.Database && string.IsNullOrEmpty(item.Context.GetRootModel(DbObjectType.Server).Name))
            {
                var connectionStringBuilder = new SqlConnectionStringBuilder(connection.ConnectionString);
                connectionStringBuilder.InitialCatalog = item.Database;
                // The rebuilt string takes its password from the connection object, not from the
                // parsed connection string.
                connectionStringBuilder.Password = ((SqlConnection)connection).Password;
                
                // The connection is closed before its ConnectionString is replaced, then opened
                // again with the new database.
                if (connection.State != ConnectionState.Closed)
                {
                    connection.Close();
                }

                connection.ConnectionString = connectionStringBuilder.ToString();

                connection.Open();

                // Returns without calling the base preparation.
                return true;
            }

            return base.PrepareConnectionForItem(item);
        }
    }
}
