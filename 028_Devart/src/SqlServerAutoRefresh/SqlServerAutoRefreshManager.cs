/*
 * Auto-refresh manager registered under "ZalbeLiaSqlServer". It accepts a connection only when the
 * base check passes and the server version number is at least 9000000.
 */
using System.Runtime.CompilerServices;
using Devart.SytaTor.ZalbeLia;


namespace SqlServerAutoRefresh
{
  internal class SqlServerAutoRefreshManager : AutoRefreshManager
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public SqlServerAutoRefreshManager() : base("ZalbeLiaSqlServer")
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool CheckConnection(Devart.SytaTor.IDataConnectionSupport s)
    {
      return base.CheckConnection(s) && s.ServerInformation.ServerVersionNumber >= 9000000;
    }
  }
}
