/*
 * Before executing an item that targets a database other than the connection's current one, it
 * reconnects directly when the context's server root model has an empty name. It does this by
 * rebuilding the connection string with the item's database as Initial Catalog. In every other
 * case the base class prepares the connection.
 */
using System.Runtime.CompilerServices;
using Devart.Data.SqlServer;
using Devart.SytaTor.Repository;
using Devart.SytaTor.Repository.Describe;

namespace Devart.SytaTor.Repository.SqlServer
{
  internal class SqlServerExecutor : ServerExecutor
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public SqlServerExecutor(IDataConnectionSupport connectionSupport)
      : base(connectionSupport)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public SqlServerExecutor(IDataConnectionSupport connectionSupport, IErrorHandler errorHandler)
      : base(connectionSupport, errorHandler, false)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool PrepareConnectionForItem(ExecutionItem item)
    {
      if (item.Database != connection.Database)
      {
        if (string.IsNullOrEmpty(item.Context.GetRootModel(DbObjectType.Server).Name))
        {
          SqlConnectionStringBuilder stringBuilder = new SqlConnectionStringBuilder(connection.ConnectionString);
          stringBuilder.InitialCatalog = item.Database;
          // The password is read from the live SqlConnection and written into the builder, so the
          // rebuilt connection string carries it.
          stringBuilder.Password = ((SqlConnection) connection).Password;
          // The connection string is replaced only while the connection is closed, and the
          // connection is then reopened.
          if (connection.State != System.Data.ConnectionState.Closed)
          {
            connection.Close();
          }
          connection.ConnectionString = stringBuilder.ToString();
          connection.Open();

          // Returning here skips the base preparation.
          return true;
        }
      }

      return base.PrepareConnectionForItem(item);
    }
  }
}
