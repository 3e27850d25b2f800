using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Devart.Shell
{
  /// <summary>
  /// The error list: the errors of all documents and operations, and the tool window that shows them.
  /// </summary>
  [Guid("BB69920E-CD47-460F-86DC-2EB36BE624E9")]
  public interface IErrorListService
  {
    event EventHandler<ErrorListEventArgs> ErrorsAdded;

    event EventHandler<ErrorListEventArgs> ErrorsChanged;

    event EventHandler<ErrorListEventArgs> ErrorsRemoved;

    IError this[int index] { get; }

    int Count { get; }

    /// <summary>The lock to hold while reading Count and the indexer together.</summary>
    object SyncRoot { get; }

    IWindow Window { get; }

    void Add(IError error);

    void Add(IList<IError> errors);

    void Clear();

    /// <summary>Calls the predicate for each error; those it answers true for are reported as changed.</summary>
    void ForEach(Predicate<IError> action);

    void RemoveError(IError error);

    void RemoveErrors(Predicate<IError> criteria);

    void RemoveErrors(string moniker);

    void RemoveErrors(IErrorProvider errorProvider);

    void SelectError(IError error);

    void SortErrors(Comparison<IError> comparison);
  }
}
