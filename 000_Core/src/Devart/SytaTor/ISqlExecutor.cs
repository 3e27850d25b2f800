using System;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// Runs a document's SQL on its connection: where it reports and navigates to errors, the page of rows it fetches,
  /// the database it runs in, and the events of its statements and of the data it shows.
  /// </summary>
  public interface ISqlExecutor : IAsyncSqlOperation, IAsyncOperation
  {
    IDataConnectionSupport ConnectionSupport { get; set; }

    IErrorProvider ErrorProvider { get; set; }

    string Moniker { get; set; }

    bool NavigateToError { get; set; }

    int PageLength { get; set; }

    int PageOffset { get; set; }

    string Database { get; set; }

    bool CancelRequested { get; }

    event EventHandler<AsyncOperationEventArgs> Done;

    event EventHandler BeforeShowData;

    event EventHandler<ShowDataEventArgs> ShowData;

    event EventHandler<StatementExecutingEventArgs> StatementExecuting;

    event EventHandler<StatementExecutingEventArgs> StatementExecutingSync;
  }
}
