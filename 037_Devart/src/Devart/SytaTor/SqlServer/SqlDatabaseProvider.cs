using Devart.SytaTor.DbObjects.SqlServer;

namespace Devart.SytaTor.SqlServer
{
	/// <summary>
	/// Registers the SQL Server provider under the shared provider and module IDs.
	/// </summary>
	internal class SqlDatabaseProvider : DatabaseProvider
	{
		public SqlDatabaseProvider()
			: base (Devart.SytaTor.Constants.SqlProviderId,
			Devart.SytaTor.Constants.ModuleIdSqlProvider,
			"SQL Server")
		{ }
	}
}
