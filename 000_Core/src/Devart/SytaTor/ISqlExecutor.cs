using System;
using System.Data;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// Runs a document's SQL on its connection: where it reports and navigates to errors, the page of rows it fetches,
  /// the database it runs in, and the events of its statements and of the data it shows.
  /// </summary>
  public interface ISqlExecutor : IAsyncSqlOperation, IAsyncOperation
  {
    int PageLength { get; set; }

    int PageOffset { get; set; }

    string Database { get; set; }

    IDataParameterCollection Parameters { get; }

    /// <summary>Whether the run first checks the statements' parameters (and asks for their values).</summary>
    bool ParameterCheck { get; set; }

    void Start(bool inCurrentThread);

    event EventHandler<AsyncOperationEventArgs> Done;

    event EventHandler<AsyncExceptionEventArgs> Failed;

    event EventHandler<AsyncOperationEventArgs> Canceled;

    event EventHandler BeforeShowData;

    event EventHandler<ShowDataEventArgs> ShowData;

    event EventHandler<SchemaTableAcquiredEventArgs> SchemaTableAcquired;

    event EventHandler DatabaseListChanged;

    event EventHandler DatabaseChanged;

    event EventHandler<StatementExecutingEventArgs> StatementExecuting;

    event EventHandler<StatementExecutingEventArgs> StatementExecutingSync;
  }
}
