/*
 * Enables auto-refresh only for connections that the base check accepts and whose server version
 * number is at least 9000000.
 */
using Devart.SytaTor;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  internal class SqlAutoRefreshManager : AutoRefreshManager
  {
    public SqlAutoRefreshManager() : base("ZalbeLiaSqlServer")
    {
    }
    
    protected override bool CheckConnection(IDataConnectionSupport connectionSupport)
    {
      return base.CheckConnection(connectionSupport) && (connectionSupport.ServerInformation.ServerVersionNumber >= 9000000); // SQL Server 2005
    }
  }
}
