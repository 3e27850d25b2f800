/*
 * Rewrites a SQL Server connection string for command-line use, clearing the application name and
 * switching the catalog when a database name is given.
 */
using Devart.Data.SqlServer;

namespace Devart.SytaTor.SqlServer
{
	class SqlConnectableCommandLineHelper : ConnectableCommandLineHelper
	{
		#region Overrides

		public override string AdaptConnectionString(string connectionString, string databaseName, bool includeTypePassword)
		{
			SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);

			builder.ApplicationName = string.Empty;

			if (!string.IsNullOrEmpty(databaseName))
			{
				builder.InitialCatalog = databaseName;
			}

			// Only SQL logins get the placeholder password, because integrated security sends
			// none.
			if (includeTypePassword && !builder.IntegratedSecurity)
			{
				builder.Password = "<type_password_here>";
			}

			return builder.ToString();
		}

		#endregion
	}
}
