/*
 * Wraps one SQLite transaction on a connection. The constructor issues BEGIN at once and registers
 * the instance as the connection's active transaction. Commit and Rollback delegate to the
 * connection, clear the active flag and dispose, so an instance ends after either call. Disposing
 * while still active on an open connection rolls back, and disposing detaches the instance from
 * its connection.
 */
using Devart.Common;
using System;
using System.Data;

namespace Devart.Data.SQLite
{
  internal class SqliteTransaction : DbTransactionBase
  {
    private SQLiteConnection connection;
    private bool isActive;
    private SqliteLogLevel mode;

    internal SqliteTransaction(SQLiteConnection connection)
      : this(connection, SqliteLogLevel.Off)
    {
    }

    internal SqliteTransaction(SQLiteConnection connection, SqliteLogLevel mode)
    {
      this.connection = connection;
      this.mode = mode;
      using (SQLiteCommand command = new SQLiteCommand((string) null, connection))
      {
        string beginMode = "";
        // The log-level value picks the BEGIN mode: Off gives DEFERRED, Error IMMEDIATE and
        // Warning EXCLUSIVE, while any other value leaves it empty so plain BEGIN runs.
        switch (mode)
        {
          case SqliteLogLevel.Off:
            beginMode = "DEFERRED";
            break;
          case SqliteLogLevel.Error:
            beginMode = "IMMEDIATE";
            break;
          case SqliteLogLevel.Warning:
            beginMode = "EXCLUSIVE";
            break;
        }
        command.CommandText = "BEGIN " + beginMode;
        command.ExecuteNonQuery();
      }
      // Set only after BEGIN succeeds; if ExecuteNonQuery throws, the connection never records
      // this transaction.
      this.isActive = true;
      connection.SetActiveTransaction(this);
    }

    protected override void Dispose(bool disposing)
    {
      // Later calls return early, so a using block's Dispose after Commit does nothing.
      if (!disposing || this.disposed)
        return;
      if (this.GetConnection() != null)
      {
        this.GetConnection().SetActiveTransaction((SqliteTransaction) null);
        // Rolls back only if neither Commit nor Rollback ran and the connection is still open.
        if (this.isActive && this.GetConnection().State == ConnectionState.Open)
        {
          this.TraceStart(TraceLevel.Info, (System.Data.Common.DbConnection) this.connection);
          this.GetConnection().Rollback();
          this.TraceEnd(TraceLevel.Info, (System.Data.Common.DbConnection) this.connection);
        }
      }
      this.disposed = true;
      this.connection = (SQLiteConnection) null;
    }

    public override void Commit()
    {
      this.CheckNotDisposed();
      ConnectionHelper.CheckOpen((IDbConnection) this.connection);
      this.TraceStart(TraceLevel.Warning, (System.Data.Common.DbConnection) this.connection);
      this.connection.Commit();
      this.TraceEnd(TraceLevel.Warning, (System.Data.Common.DbConnection) this.connection);
      // Cleared before Dispose so that Dispose does not roll back the work just committed.
      this.isActive = false;
      this.Dispose(true);
    }

    public override void Rollback()
    {
      this.CheckNotDisposed();
      ConnectionHelper.CheckOpen((IDbConnection) this.connection);
      this.TraceStart(TraceLevel.Info, (System.Data.Common.DbConnection) this.connection);
      this.connection.Rollback();
      this.TraceEnd(TraceLevel.Info, (System.Data.Common.DbConnection) this.connection);
      this.isActive = false;
      this.Dispose(true);
    }

    protected override System.Data.Common.DbConnection DbConnection
    {
      get
      {
        return (System.Data.Common.DbConnection) this.connection;
      }
    }

    public override IsolationLevel IsolationLevel
    {
      get
      {
        // Always reported as Serializable, whatever BEGIN mode was used.
        return IsolationLevel.Serializable;
      }
    }

    public SQLiteConnection GetConnection()
    {
      return this.connection;
    }
  }
}
