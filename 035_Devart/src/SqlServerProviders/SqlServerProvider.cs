/*
 * Defines the SQL Server database provider by passing two module identifiers and the name "SQL
 * Server" to the DatabaseProvider base constructor.
 */
using Devart.SytaTor.Data;
using Devart.Shell;
using Devart.Shell.Data.Sql.Code.DbFiles;
using Devart.SytaTor;

namespace SqlServerProviders
{
	internal class SqlServerProvider : DatabaseProvider
	{
		public SqlServerProvider() : base(
			ModuleGuids.ModuleIds.ModuleIdDataProvider,
			ModuleGuids.ModuleIds.ModuleIdSqlAddinProvider,
			"SQL Server")
		{ }
	}
}
