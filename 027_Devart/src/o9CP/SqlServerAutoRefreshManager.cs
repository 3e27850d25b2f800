/*
 * Allows auto-refresh only for connections that the base manager accepts and whose server version
 * number is at least 9000000.
 */
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;

namespace o9CP
{
	internal class SqlServerAutoRefreshManager : AutoRefreshManager
    {
		public SqlServerAutoRefreshManager() : base("ZalbeLiaSqlServer")
        {
        }

		protected override bool CheckConnection(IDataConnectionSupport connection)
		{
			return base.CheckConnection(connection) && (connection.ServerInformation.ServerVersionNumber >= 9000000);
		}
	}

}
