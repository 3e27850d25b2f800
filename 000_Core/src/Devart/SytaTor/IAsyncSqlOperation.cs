using System;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// An operation that runs SQL on a connection (a provider's "SqlExecutor"): the SQL, the document
  /// it reports for and where its errors go.
  /// </summary>
  public interface IAsyncSqlOperation
  {
    string Sql { get; set; }

    /// <summary>Whether the SQL is run statement by statement, as fragments of a script.</summary>
    bool IsFragmentaryExecute { get; set; }

    IDataConnectionSupport ConnectionSupport { get; set; }

    IErrorProvider ErrorProvider { get; set; }

    string Moniker { get; set; }

    bool NavigateToError { get; set; }

    /// <summary>Raised when a run ends, done, failed or canceled.</summary>
    event EventHandler<AsyncOperationEventArgs> Completed;
  }
}
