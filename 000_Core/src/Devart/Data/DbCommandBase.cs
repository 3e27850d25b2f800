using System;

namespace Devart.Data
{
  /// <summary>
  /// Base of the cached-data readers (ChainedCommand, OperationBatch, ProviderCommandBase,
  /// SqliteTempDatabase's command, TempTableReaderBase's readers): a derived class reads its rows
  /// in Read; reading all results, skipping and reading one row go through Read, and disposing
  /// releases the derived class's resources once.
  /// </summary>
  internal abstract class DbCommandBase : IDataReaderCore
  {
    private bool disposed;
    private IDataRecordReader openReader;

    /// <summary>Runs the command with parameters and returns its rows.</summary>
    public abstract IDataRecordReader Read(IParameterCollection parameters = null, FetchMode fetchMode = FetchMode.Buffered);

    /// <summary>The command's one result; closing it disposes the rows.</summary>
    public virtual IResultSet<IDataRecordReader> ReadAll(IParameterCollection parameters = null, FetchMode fetchMode = FetchMode.Buffered)
    {
      return new SingleResult(Read(parameters, fetchMode));
    }

    /// <summary>Runs the command and discards its rows.</summary>
    public virtual void Skip(IParameterCollection parameters = null, FetchMode fetchMode = FetchMode.Buffered)
    {
      IDataRecordReader reader = Read(parameters, fetchMode);
      if (reader != null)
      {
        reader.Dispose();
      }
    }

    /// <summary>Runs the command for one row with read-only parameters.</summary>
    public virtual IDataRecordReader ReadRow(IReadOnlyParameterCollection parameters)
    {
      return Read(parameters, FetchMode.Buffered);
    }

    /// <summary>
    /// Hands a reader that still holds the command's resources (its connection, its statement)
    /// to the caller, and keeps it as the command's open reader until it closes: disposing the
    /// command first closes a reader that is still open.
    /// </summary>
    protected IDataRecordReader Await(IDataRecordReader reader)
    {
      if (reader != null)
      {
        openReader = reader;
        reader.Closed += OnOpenReaderClosed;
      }
      return reader;
    }

    private void OnOpenReaderClosed(object sender, EventArgs e)
    {
      IDataRecordReader reader = (IDataRecordReader)sender;
      reader.Closed -= OnOpenReaderClosed;
      if (openReader == reader)
        openReader = null;
    }

    /// <summary>Releases what the command holds; disposing is false from the finalizer.</summary>
    protected virtual void ReleaseResources(bool disposing)
    {
    }

    public void Dispose()
    {
      if (!disposed)
      {
        disposed = true;
        if (openReader != null)
          openReader.Dispose();
        ReleaseResources(true);
        GC.SuppressFinalize(this);
      }
    }

    private sealed class SingleResult : IResultSet<IDataRecordReader>
    {
      private IDataRecordReader current;

      public SingleResult(IDataRecordReader current)
      {
        this.current = current;
      }

      public IDataRecordReader Current
      {
        get { return current; }
      }

      public void Close()
      {
        if (current != null)
        {
          current.Dispose();
          current = null;
        }
      }
    }
  }
}
