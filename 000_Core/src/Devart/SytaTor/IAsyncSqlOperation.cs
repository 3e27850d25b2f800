using System;
using System.Drawing;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// A background operation that runs SQL on a connection: the text it runs (whole, or a fragment of it),
  /// where it reports errors, and the run itself (in a thread of its own or through Invoke, synchronously).
  /// </summary>
  public interface IAsyncSqlOperation : IAsyncOperation
  {
    /// <summary>The operation's name (the document's), which its output and status show.</summary>
    new string Name { get; set; }

    IDataConnectionSupport ConnectionSupport { get; set; }

    IErrorProvider ErrorProvider { get; set; }

    string Moniker { get; set; }

    bool NavigateToError { get; set; }

    string Sql { get; set; }

    bool IsFragmentaryExecute { get; set; }

    ISqlStatement FragmentSqlStatement { get; set; }

    string FragmentText { get; set; }

    Rectangle FragmentRange { get; set; }

    void Invoke();

    event EventHandler<AsyncOperationEventArgs> Completed;
  }
}
