/*
 * Runs several commands as one batch. Read executes each command in order through Skip and then
 * returns ReaderRow(0). ReadAll defers to the base class when readers are to be closed; otherwise
 * it gathers each command's result set into a BatchResult, which closes them together.
 */
namespace Devart.Data
{
  using System;

  internal sealed class OperationBatch : DbCommandBase
  {
    bool _closeReaders;
    IDataReaderCore[] _shimCommands;

    internal OperationBatch(bool closeReaders, params IDataReaderCore[] shimCommands)
    {
      // A batch needs at least one command.
      if (shimCommands.Length == 0)
        throw new ArgumentException("operations");
      _closeReaders = closeReaders;
      _shimCommands = shimCommands;
    }

    public override IDataRecordReader Read(IParameterCollection parameters, FetchMode fetchMode)
    {
      foreach (var operation in _shimCommands)
        operation.Skip(parameters, fetchMode);
      return new ReaderRow(0);
    }

    public override IResultSet<IDataRecordReader> ReadAll(IParameterCollection parameters, FetchMode fetchMode)
    {
      if (_closeReaders)
        return base.ReadAll(parameters, fetchMode);

      IResultSet<IDataRecordReader>[] readers = new IResultSet<IDataRecordReader>[_shimCommands.Length];
      for (int i = 0; i < readers.Length; i++)
        readers[i] = _shimCommands[i].ReadAll(parameters, fetchMode);

      return new BatchResult<IDataRecordReader>(readers, new ReaderRow(0));
    }

    protected override void ReleaseResources(bool disposing)
    {
      if (disposing && _shimCommands != null)
      {
        foreach (var s in _shimCommands)
          s.Dispose();
        _shimCommands = null;
      }
    }

    private sealed class BatchResult<T> : IResultSet<T>
    {
      IResultSet<IDataRecordReader>[] _results;
      T _result;
      Exception _error;

      public BatchResult(IResultSet<IDataRecordReader>[] results, T result)
      {
        _result = result;
        _results = results;
      }

      public T Current
      {
        get
        {
          // Reading Current first closes every inner result, so a failure among them surfaces
          // before the fixed result is handed out.
          Close();
          return _result;
        }
      }

      public void Close()
      {
        // Every result is closed before the first failure is rethrown; once an error is stored,
        // later calls rethrow it at once without closing anything again.
        if (_error != null)
          throw _error;
        for (int i = 0; i < _results.Length; i++)
        {
          try
          {
            _results[i].Close();
          }
          catch (Exception ex)
          {
            if (_error == null)
              _error = ex;
          }
        }
        if (_error != null)
          throw _error;
      }
    }
  }
}
