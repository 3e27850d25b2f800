/*
 * Registers the SQL Server database provider under its shell provider ID, module ID and display
 * name.
 */
using Devart.SytaTor.DbObjects.SqlServer;

namespace Devart.SytaTor.SqlServer
{
	internal class SqlDatabaseProvider : DatabaseProvider
	{
		public SqlDatabaseProvider()
			: base (Devart.Shell.Constants.SqlProviderId,
			Devart.Shell.Constants.ModuleIdSqlProvider,
			"SQL Server")
		{ }
	}
}
