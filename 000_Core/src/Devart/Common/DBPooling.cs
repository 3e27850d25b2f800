using System;
using System.Collections.Generic;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>
  /// Keeps track of the commands running on a connection and the data readers open on it, so that
  /// closing the connection closes its readers first and a command knows when it has ended.
  /// </summary>
  internal abstract class DBPooling : DbConnectionBase
  {
    private readonly List<DbCommand> activeCommands = new List<DbCommand>();
    private readonly List<WeakReference> readers = new List<WeakReference>();

    public void BeginCommand(DbCommand command)
    {
      lock (activeCommands)
      {
        activeCommands.Add(command);
      }
    }

    public void EndCommand(DbCommand command)
    {
      lock (activeCommands)
      {
        activeCommands.Remove(command);
      }
    }

    public bool IsExecuting()
    {
      lock (activeCommands)
      {
        return activeCommands.Count > 0;
      }
    }

    public void AttachReader(DbDataReader reader)
    {
      lock (readers)
      {
        readers.Add(new WeakReference(reader));
      }
    }

    public void RemoveDataReader(DbDataReader reader)
    {
      lock (readers)
      {
        readers.RemoveAll(r => !r.IsAlive || r.Target == reader);
      }
    }

    /// <summary>Closes the readers still open on this connection.</summary>
    protected void CloseReaders()
    {
      WeakReference[] open;
      lock (readers)
      {
        open = readers.ToArray();
        readers.Clear();
      }
      foreach (WeakReference reference in open)
      {
        DbDataReader reader = reference.Target as DbDataReader;
        if (reader != null && !reader.IsClosed)
          reader.Close();
      }
    }
  }
}
