using Devart.Common;
using Devart.SytaTor.Connectivity;
using Devart.SytaTor.Data;

namespace Devart.Data.MySql
{
  /// <summary>
  /// The MySQL connection as the studio's commands take it (the query profiler's CancelableCommand
  /// reads its command's connection as <see cref="IDbConnectionExtension"/>); the failover flag is
  /// kept, the error and lost-connection events are the studio's to raise.
  /// </summary>
  internal partial class MySqlConnection : IDbConnectionExtension
  {
    public bool LocalFailover { get; set; }

#pragma warning disable 67
    public event DbConnectionErrorEventHandler Error;

    public event ConnectionLostEventHandler ConnectionLost;
#pragma warning restore 67
  }
}
