using System;
using System.Data;
using Devart.Data.MySql;

namespace Devart.SytaTor.Common.MySql
{
  /// <summary>
  /// The MySQL provider's SQL executor, as the MySQL profiler resolves it from the provider's
  /// container: it runs a statement on a connection it is given, tells when a result table is
  /// opened and when the statement's reader is closed, and is disposed after the run.
  /// </summary>
  public interface IMySqlExecutor : ISqlExecutor, IDisposable
  {
    /// <summary>The connection to run on instead of one of its own.</summary>
    IDbConnection ExternalConnection { get; set; }

    event EventHandler<DataTableOpenedEventArgs> AfterDataTableOpened;

    event MySqlDataReaderClosedEventHandler ReaderClosed;
  }
}
