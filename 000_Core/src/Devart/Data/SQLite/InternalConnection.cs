using System;
using System.Data;
using System.IO;
using Devart.Common;

namespace Devart.Data.SQLite
{
  /// <summary>
  /// The opened native side of an SQLiteConnection: the provider factory makes one for each open
  /// (SQLiteProviderFactory2.CreateConnection). It opens the database file named by the options
  /// through 080's SqliteConnectionHandle and hands that handle to the commands, readers,
  /// statements and functions (GetEngine, GetSession, GetNativeApi, GetConnectionHandle, GetApi,
  /// GetHandle and j are the callers' names for it), answers the options the value converters read
  /// (GUIDs as blobs), and keeps the last error that a command reported on it.
  /// </summary>
  internal class InternalConnection : SchemaRequest
  {
    private const string ProviderInvariantName = "Devart.Data.SQLite";
    private const string MemoryDataSource = ":memory:";

    private readonly SQLiteConnectionOptions options;
    private readonly SqliteConnectionHandle session;
    private Exception lastError;
    private object distributedTransaction;

    public InternalConnection(SQLiteConnectionOptions options) : base(options)
    {
      this.options = options;
      string fileName = options.GetDataSource() ?? string.Empty;
      if (options.GetFailIfMissing() && !IsMemory(fileName) && !File.Exists(fileName))
        throw new ColumnDefinition(string.Format("The database file '{0}' does not exist.", fileName));
      session = new SqliteConnectionHandle(options.GetUtf16(), options.GetDateTimeFormat());
      session.Open(fileName, options.GetEncryption(), options.GetPassword(), options.GetReadOnly());
      try
      {
        if (options.GetEncryption() != EncryptionMode.None && !string.IsNullOrEmpty(options.GetPassword()))
          session.ToUtf8Bytes(options.GetPassword());
        if (options.GetBusyTimeout() > 0)
          session.SetBusyTimeout(options.GetBusyTimeout());
        if (options.GetEnableLoadExtension())
          session.EnableLoadExtension();
      }
      catch
      {
        session.Close();
        throw;
      }
    }

    private static bool IsMemory(string fileName)
    {
      return fileName.Length == 0 || string.Equals(fileName, MemoryDataSource, StringComparison.OrdinalIgnoreCase)
        || fileName.StartsWith("file:", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>The provider name the metadata provider is made for.</summary>
    public override string GetConnection()
    {
      return ProviderInvariantName;
    }

    /// <summary>The engine's version (ServerVersion, the metadata provider's version).</summary>
    public override string GetRestrictions()
    {
      return SqliteConnectionHandle.LibraryVersion();
    }

    public override ConnectionState State
    {
      get { return session.IsClosed() ? ConnectionState.Closed : ConnectionState.Open; }
    }

    public override void Close()
    {
      session.Close();
    }

    public SQLiteConnectionOptions GetSQLiteOptions()
    {
      return options;
    }

    /// <summary>The native engine while the connection is open, else null.</summary>
    public SqliteConnectionHandle GetEngine()
    {
      return session.IsClosed() ? null : session;
    }

    public SqliteConnectionHandle GetSession()
    {
      return session;
    }

    public SqliteConnectionHandle GetNativeApi()
    {
      return session;
    }

    public SqliteConnectionHandle GetConnectionHandle()
    {
      return session;
    }

    public SqliteConnectionHandle GetApi()
    {
      return session;
    }

    public SqliteConnectionHandle GetHandle()
    {
      return session;
    }

    public SqliteConnectionHandle j()
    {
      return session;
    }

    /// <summary>GUIDs are stored and read as 16-byte blobs (the BinaryGUID option).</summary>
    public bool GetBinaryGuid()
    {
      return options.GetBinaryGuid();
    }

    public bool GuidAsBlob()
    {
      return options.GetBinaryGuid();
    }

    public bool h()
    {
      return options.GetBinaryGuid();
    }

    /// <summary>The reader tries a GUID column's blob form first when GUIDs are stored as blobs.</summary>
    public bool AutoDetectGuid()
    {
      return options.GetBinaryGuid();
    }

    /// <summary>The engine version as "major.minor.build" with two, two and four digits ("03.39.0004").</summary>
    public string GetNormalizedServerVersion()
    {
      string[] parts = (SqliteConnectionHandle.LibraryVersion() ?? string.Empty).Split('.');
      int[] numbers = new int[3];
      for (int i = 0; i < numbers.Length && i < parts.Length; i++)
        int.TryParse(parts[i], out numbers[i]);
      return string.Format("{0:00}.{1:00}.{2:0000}", numbers[0], numbers[1], numbers[2]);
    }

    /// <summary>The normalized engine version (callers compare it with "03.06").</summary>
    public string LibraryVersion()
    {
      return GetNormalizedServerVersion();
    }

    public string GetDatabaseFileName()
    {
      return options.GetDataSource();
    }

    /// <summary>Re-keys the open database (sqlite3_rekey).</summary>
    public void ChangePassword(string newPassword)
    {
      session.ChangeKey(newPassword);
    }

    /// <summary>SQLCipher re-keys through the same sqlite3_rekey entry point.</summary>
    public void ChangePasswordSQLCipher(string newPassword)
    {
      session.ChangeKey(newPassword);
    }

    /// <summary>The local transaction of the owning connection.</summary>
    public SqliteTransaction GetTransaction()
    {
      SQLiteConnection owner = GetOwner() as SQLiteConnection;
      return owner == null ? null : owner.GetActiveTransaction();
    }

    /// <summary>The distributed transaction this connection is enlisted in (null: none).</summary>
    public object GetDistributedTransaction()
    {
      return distributedTransaction;
    }

    public void SetDistributedTransaction(object transaction)
    {
      distributedTransaction = transaction;
    }

    /// <summary>
    /// A reader made on this connection without an owning SQLiteConnection is closed: its
    /// statement was finalized by the reader itself, so only the connection's error state is left
    /// to clear.
    /// </summary>
    public void CloseTable()
    {
      lastError = null;
    }

    /// <summary>The last error a command, reader or transaction reported on this connection.</summary>
    public Exception GetLastError()
    {
      return lastError;
    }

    public void OnError(Exception exception)
    {
      lastError = exception;
    }

    public void HandleError(Exception exception)
    {
      OnError(exception);
    }

    public void NotifyException(Exception exception)
    {
      OnError(exception);
    }

    public void SetException(Exception exception)
    {
      OnError(exception);
    }

    public void SignalExceptionOccurred(Exception exception)
    {
      OnError(exception);
    }
  }
}
