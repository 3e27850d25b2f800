using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading;

using Devart.Common;
using Devart.Common.Devart.Data.SQLite1141465;

namespace Devart.Data.SQLite
{
  /// <summary>
  /// <para>Represents a connection to a SQLite database. </para>
  /// </summary>
  [
    TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design"),
    Designer("Devart.Data.SQLite.Design.SQLiteConnectionDesigner, Devart.Data.SQLite.Design"),
    ToolboxItem(true),
    DesignerSerializer(
      "Devart.Data.SQLite.Design.SQLiteConnectionSerializer, Devart.Data.SQLite.Design",
      "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design"),
    DesignTimeVisible(true)
  ]
  [LocalizedDescription("SQLiteConnection_Description")]
  internal class SQLiteConnection : CRConnection, IDbConnection, IDisposable, ICloneable
  {
    static private readonly object EventConnectionFailed = new object();

    private const int SQLITE_BUSY = 5;
    private const int SQLITE_LOCKED = 6;
    private const int SQLITE_DONE = 101;

    /// <summary>
    /// Enables SQLite shared cache.
    /// </summary>
    static public void EnableSharedCache()
    {
      int nRetCode = SQLiteNative.sqlite3_enable_shared_cache(1);
      if (nRetCode > 0)
        throw new ColumnDefinition(nRetCode, "A error occurred on the current command.");
    }

    /// <summary>
    /// Disables SQLite shared cache.
    /// </summary>
    static public void DisableSharedCache()
    {
      int nRetCode = SQLiteNative.sqlite3_enable_shared_cache(0);
      if (nRetCode > 0)
        throw new ColumnDefinition(nRetCode, "A error occurred on the current command.");
    }

    public static void ResetSharedCache()
    {
      SetSharedCacheMode(false);
    }

    public static void SetSharedCacheMode(bool enabled)
    {
      SQLiteProviderFactory2.Instance.SetSharedCache(enabled);
    }

    public static void ShareConnection(SQLiteConnection connection)
    {
      SQLiteProviderFactory2.Instance.ShareConnection(connection);
    }

    private SqliteTransaction activeTransaction;
    internal Dictionary<string, SQLiteCallbackContext> registeredFunctions;

    /// <summary>
    /// Initializes a new instance of the <c>SQLiteConnection</c> class.
    /// </summary>
    public SQLiteConnection() : base(SQLiteProviderFactory2.Instance)
    {
      registeredFunctions = new Dictionary<string, SQLiteCallbackContext>(StringComparer.InvariantCultureIgnoreCase);
      SQLiteNative.EnsureLoaded();
    }

    internal SQLiteConnection(SQLiteConnection connection) : base(connection)
    {
      registeredFunctions = new Dictionary<string, SQLiteCallbackContext>(StringComparer.InvariantCultureIgnoreCase);
    }

    /// <summary>
    /// <para>Initializes a new instance of the <c>SQLiteConnection</c> class with a database connection string.</para>
    /// </summary>
    /// <param name="connectionString">
    /// A <b>String</b> that contains connection settings.</param>
    public SQLiteConnection(string connectionString) : this()
    {
      ConnectionString = connectionString;
    }

    internal InternalConnection GetNativeConnection()
    {
      lock (this)
      {
        InternalConnection result = GetInternalConnection() as InternalConnection;
        if (result == null)
          throw new System.InvalidOperationException(ErrorMessages.GetString("ConnMustOpen"));
        return result;
      }
    }

    /// <summary>
    /// <para>Establishes a database connection with the property settings specified by the connection string. </para>
    /// </summary>
    public override void Open()
    {
      // Calling Open on an already open connection does nothing, so the default functions are not
      // registered twice.
      if (State != ConnectionState.Open)
      {
        try
        {
          base.Open();
          // Default functions are registered after base.Open, because RegisterFunction throws
          // unless the state is Open.
          RegisterDefaultFunctions();
        }
        catch (ColumnDefinition ex)
        {
          // Error handlers are notified before the exception is rethrown to the caller. Only
          // ColumnDefinition failures reach them.
          RaiseError(this, ex);
          throw;
        }
      }
    }

    //==============================================
    #region TransactionsSupport

    /// <summary>
    /// Begins a database transaction with the serializable isolation level.
    /// </summary>
    /// <returns>An object representing the new transaction.</returns>
    public SqliteTransaction BeginTransaction()
    {
      return BeginTransactionWithIsolation(IsolationLevel.Serializable);
    }

    /// <summary>
    /// Begins a database transaction with the specified isolation level.
    /// </summary>
    /// <param name="iso"><para>One of the <c><see cref="IsolationLevel"/></c> values.</para></param>
    /// <returns><para>An object representing the new transaction.</para></returns>
    public SqliteTransaction BeginTransactionWithIsolation(IsolationLevel iso)
    {
      // Serializable maps to one transaction mode. Every other isolation level maps to the other
      // mode.
      return BeginTransactionWithMode(iso == IsolationLevel.Serializable ? SqliteLogLevel.Error : SqliteLogLevel.Off);
    }

    /// <summary>
    /// Begins a database transaction with the specified transaction mode.
    /// </summary>
    /// <returns>An object representing the new transaction.</returns>
    public SqliteTransaction BeginTransactionWithMode(SqliteLogLevel mode)
    {
      base.OnBeforeTransaction(TraceLevel.Error);
      var transaction = new SqliteTransaction(this, mode);
      base.OnAfterTransaction(TraceLevel.Error);
      transaction.SetTraceHandler(new TraceEventHandler(base.OnTrace));
      // The closed handler lets the connection learn when the transaction ends.
      transaction.SetConnectionHandler(new ConnectionEventHandler(OnTransactionClosed));
      return transaction;
    }

    /// <summary>
    /// Method commits the current transaction.
    /// </summary>
    public void Commit()
    {
      ConnectionHelper.CheckOpen(this);

      SQLiteMonitor.TraceConnectionState(MonitorTracePoint.BeforeEvent, this);

      using (SQLiteCommand sql = new SQLiteCommand("COMMIT", this))
      {
        try
        {
          sql.ExecuteNonQuery();
          // The active transaction is cleared only after COMMIT succeeds. If COMMIT fails, the
          // transaction is still reported as active.
          SetActiveTransaction(null);
        }
        catch (Exception ex)
        {
          // The native connection is looked up again here. If the connection is no longer open,
          // GetNativeConnection throws InvalidOperationException, and that replaces the original
          // error.
          SQLiteMonitor.TraceException(ex, GetNativeConnection());
          InternalConnection eng = GetNativeConnection();
          var se = ex as ColumnDefinition;
          eng.OnError(ex);
          if (se != null)
              RaiseError(this, se);
          throw;
        }
      }
      SQLiteMonitor.TraceConnectionState(MonitorTracePoint.AfterEvent, this);
    }

    /// <summary>
    /// Method rolls back the current transaction.
    /// </summary>
    public void Rollback()
    {
      ConnectionHelper.CheckOpen(this);

      SQLiteMonitor.TraceConnection(MonitorTracePoint.BeforeEvent, this);

      using (SQLiteCommand sql = new SQLiteCommand("ROLLBACK", this))
      {
        try
        {
          sql.ExecuteNonQuery();
          SetActiveTransaction(null);
        }
        catch (Exception ex)
        {
          SQLiteMonitor.TraceException(ex, GetNativeConnection());
          InternalConnection eng = GetNativeConnection();
          var se = ex as ColumnDefinition;
          eng.OnError(ex);
          if (se != null)
              RaiseError(this, se);
          throw;
        }
      }
      SQLiteMonitor.TraceConnection(MonitorTracePoint.AfterEvent, this);
    }

    #endregion

    //==============================================
    #region UDFSupport

    /// <summary>
    /// Checks whether a function with the given name and number of arguments is registered in the connection.
    /// </summary>
    /// <param name="aName">Name of the function</param>
    /// <param name="nArg">Number of arguments of the function</param>
    /// <returns>Boolean which represents presence of the function</returns>
    public bool IsFunctionRegistered(string aName, int nArg = 0)
    {
      // This uses the same key format as RegisterFunction. The default argument count of 0 only
      // matches functions registered with no arguments.
      string funcName = aName + " : " + nArg.ToString();
      return registeredFunctions.ContainsKey(funcName);
    }

    public bool IsFunctionRegistered(SqliteFunction aFunction)
    {
      return IsFunctionRegistered(aFunction.GetName(), aFunction.GetArgumentCount());
    }

    public void CreateFunction(SqliteFunction aFunction)
    {
      RegisterFunction(aFunction, false);
    }

    private void RegisterFunction(SqliteFunction aFunction)
    {
      RegisterFunction(aFunction, true);
    }

    /// <summary>
    /// This runs on every Open, because native function registrations belong to the open connection
    /// and do not survive Close.
    /// </summary>
    private void RegisterDefaultFunctions()
    {
        RegisterFunction(new VarianceAggregate());
        RegisterFunction(new PopulationVarianceAggregate());
        RegisterFunction(new SampleStdDevAggregate());
        RegisterFunction(new PopulationStdDevAggregate());
        RegisterFunction(new FloorFunction());
        RegisterFunction(new CeilingFunction());
        RegisterFunction(new PowerFunction());
        RegisterFunction(new TruncateFunction());
        RegisterFunction(new SqrtFunction());
        RegisterFunction(new CosFunction());
        RegisterFunction(new SinFunction());
        RegisterFunction(new AcosFunction());
        RegisterFunction(new AsinFunction());
        RegisterFunction(new AtanFunction());
        RegisterFunction(new Atan2Function());
        RegisterFunction(new CotFunction());
        RegisterFunction(new DegreesFunction());
        RegisterFunction(new PiFunction());
        RegisterFunction(new ExpFunction());
        RegisterFunction(new LogFunction());
        RegisterFunction(new LogWithBaseFunction());
        RegisterFunction(new Log10Function());
        RegisterFunction(new RadiansFunction());
        RegisterFunction(new SignFunction());
        RegisterFunction(new TanFunction());
        RegisterFunction(new ContainsFunction());
        RegisterFunction(new IndexOfFunction());
        RegisterFunction(new IndexOfStartFunction());
        RegisterFunction(new EndsWithFunction());
        RegisterFunction(new StartsWithFunction());
        RegisterFunction(new ReverseFunction());
        RegisterFunction(new ToLowerFunction());
        RegisterFunction(new ToUpperFunction());
        RegisterFunction(new MillisecondFunction());
        RegisterFunction(new AddNanosecondsFunction());
        RegisterFunction(new AddMicrosecondsFunction());
        RegisterFunction(new AddMillisecondsFunction());
        RegisterFunction(new AddSecondsFunction());
        RegisterFunction(new AddMinutesFunction());
        RegisterFunction(new AddHoursFunction());
        RegisterFunction(new AddDaysFunction());
        RegisterFunction(new AddMonthsFunction());
        RegisterFunction(new AddYearsFunction());
        RegisterFunction(new CreateDateTimeFunction());
        RegisterFunction(new CreateDateTimeOffsetFunction());
        RegisterFunction(new CreateTimeFunction());
        RegisterFunction(new CurrentDateTimeOffsetFunction());
        RegisterFunction(new DateTimeIntervalFunction());
        RegisterFunction(new DiffDaysFunction());
        RegisterFunction(new DiffMonthsFunction());
        RegisterFunction(new DiffYearsFunction());
        RegisterFunction(new GetTotalOffsetMinutesFunction());
        RegisterFunction(new TruncateFunction2());
        RegisterFunction(new BitwiseAndFunction());
        RegisterFunction(new BitwiseOrFunction());
        RegisterFunction(new BitwiseXorFunction());
        RegisterFunction(new BitwiseNotFunction());
        RegisterFunction(new NewGuidFunction());
    }

    /// <summary>
    /// All registration paths end here. Default functions pass true for isDeterministic, and
    /// functions added through CreateFunction pass false.
    /// </summary>
    private void RegisterFunction(SqliteFunction aFunction, bool isDeterministic)
    {
      // Registration needs an open connection, because the native engine only exists while the
      // connection is open.
      bool bFirst = State == ConnectionState.Open;
      if (!bFirst)
        throw new System.InvalidOperationException("Database should be opened before registering a function.");
      
      InternalConnection sqlite = GetNativeConnection();
      // When the open connection has no native engine, registration is skipped silently and
      // nothing is recorded in registeredFunctions.
      bFirst = sqlite.GetEngine() == null;
      if (bFirst)
        return;

      // The callback context is kept in registeredFunctions for as long as the function stays
      // registered. It holds the delegates handed to the native engine.
      SQLiteCallbackContext funcImpl = new SQLiteCallbackContext(this, aFunction, isDeterministic);
      
      // Scalar functions get only a per-row callback. Aggregates get step and final callbacks.
      // Collations are registered by name only, without an argument count.
      if (aFunction is ScalarFunction)
        sqlite.GetEngine().RegisterFunction(aFunction.GetName(), aFunction.GetArgumentCount(), funcImpl.RowCallback, null, null);
      else if (aFunction is SQLiteFunctionBase)
          sqlite.GetEngine().RegisterFunction(aFunction.GetName(), aFunction.GetArgumentCount(), null, funcImpl.StepCallback, funcImpl.FinalCallback);
      else if (aFunction is CollationFunction)
          sqlite.GetEngine().RegisterFunction(aFunction.GetName(), funcImpl.ValueCallback, funcImpl.AggregateCallback);
      // The key is the name, a spaced colon and the argument count, e.g. "POWER : 2". Lookups
      // ignore case, so "power : 2" matches the same entry.
      string lFunc = aFunction.GetName() + " : " + aFunction.GetArgumentCount().ToString();
      // Registering the same name and argument count again replaces the stored context rather than
      // throwing on a duplicate key.
      bFirst = registeredFunctions.ContainsKey(lFunc);
      if (bFirst)
        registeredFunctions.Remove(lFunc);
      registeredFunctions.Add(lFunc, funcImpl);
    }

    /// <summary>
    /// Registers a progress handler that is called after each virtual machine instruction.
    /// </summary>
    public void SetProgressHandler(NativeFinalizer progress)
    {
      SetProgressHandler(progress, 1);
    }

    /// <summary>
    /// Registers a progress handler and sets the number of virtual machine instructions between calls.
    /// </summary>
    /// <param name="progress">The progress handler.</param>
    /// <param name="operations">The number of opcodes between calls to the handler.</param>
    public void SetProgressHandler(NativeFinalizer progress, int operations)
    {
      // A null handler with one operation is used by ClearProgressHandler to remove the handler.
      bool bFirst = State == ConnectionState.Open;
      if (!bFirst)
        throw new System.InvalidOperationException("Database should be opened before registering a progress handler.");
      InternalConnection sqlite = GetNativeConnection();
      bFirst = sqlite.GetEngine() == null;
      if (!bFirst)
        sqlite.GetEngine().RegisterProgress(progress, operations);
    }

    public void ClearProgressHandler()
    {
      SetProgressHandler(null, 1);
    }

    /// <summary>
    /// Removes a registered function using the name and number of arguments of the function.
    /// </summary>
    /// <param name="aName">The name of the function.</param>
    /// <param name="aArg">The number of arguments of the function.</param>
    public void DropFunction(string aName, int aArg)
    {
      UnregisterFunction(aName, aArg, false);
    }

    /// <summary>
    /// Removes a registered collation function using its name.
    /// </summary>
    /// <param name="aName">The name of the function.</param>
    public void DropAggregate(string aName)
    {
      UnregisterFunction(aName, -1, true);
    }

    /// <summary>
    /// Removes a registered function.
    /// </summary>
    /// <param name="aFunction">The function which should be removed.</param>
    public void UnregisterFunction(SqliteFunction aFunction)
    {
      // Collations are dropped by name alone. Other functions are dropped by name and argument
      // count.
      if (aFunction is CollationFunction)
        DropAggregate(aFunction.GetName());
      else
        DropFunction(aFunction.GetName(), aFunction.GetArgumentCount());
    }

    /// <summary>
    /// Enables an extension.
    /// </summary>
    /// <param name="path">The extension path.</param>
    public void LoadExtension(string path)
    {
      LoadExtension(path, null);
    }

    /// <summary>
    /// Enables an extension.
    /// </summary>
    /// <param name="path">The extension path.</param>
    /// <param name="extentionProcName">The name of the extension entrypoint.</param>
    public void LoadExtension(string path, string extentionProcName)
    {
      bool bFirst = State == ConnectionState.Open;
      if (!bFirst)
        throw new System.InvalidOperationException("Database should be opened before loading a extension.");

      InternalConnection sqlite = GetNativeConnection();
      if (sqlite != null)
      {
        sqlite.GetEngine().LoadExtension(path, extentionProcName);
      }
    }

    /// <summary>
    /// AllArgs is used for collations. It clears the function by name alone, and its bookkeeping
    /// key uses the argument count -1, e.g. "NAME : -1".
    /// </summary>
    internal void UnregisterFunction(string aName, int aArg, bool AllArgs)
    {
      bool bFirst = State == ConnectionState.Open;
      if (!bFirst)
        throw new System.InvalidOperationException("Database should be opened before registering a function.");

      InternalConnection sqlite = GetNativeConnection();
      bFirst = sqlite.GetEngine() == null;
      if (bFirst)
        return;

      if (AllArgs)
        sqlite.GetEngine().RegisterFunction(aName, null, null);
      else
        sqlite.GetEngine().RegisterFunction(aName, aArg, null, null, null);

      // The key must be built exactly as in RegisterFunction, otherwise the stored context is
      // never removed. Removing a name that was never registered is a no-op.
      string lKey = aName + " : " + aArg.ToString();
      bFirst = registeredFunctions.ContainsKey(lKey);
      if (bFirst)
        registeredFunctions.Remove(lKey);
    }

    #endregion
    #region EncryptionSupport
    /// <summary>
    /// Allows you to change the password of an encrypted database.
    /// </summary>
    /// <param name="newPassword">A new password for the database.</param>
    public void ChangePassword(string newPassword)
    {
      var ext = GetExtendedOptions() as SQLiteConnectionOptions;
      if (ext == null)
        return;
      // Only these three encryption modes can rekey. Any other mode throws before the open-state
      // check is made.
      if (ext.GetEncryption() != EncryptionMode.SEE && ext.GetEncryption() != EncryptionMode.SQLiteCrypt
        && ext.GetEncryption() != EncryptionMode.SQLCipher)
        throw new System.NotSupportedException("Password changing is supported only for SEE-encrypted, SQLCipher-encrypted or SQLiteCrypt-encrypted databases.");
      if (State != ConnectionState.Open)
        throw new System.InvalidOperationException("Database must be opened before changing the password.");

      InternalConnection sqlite = GetNativeConnection();
      if (sqlite != null)
      {
        if (ext.GetEncryption() == EncryptionMode.SEE)
          sqlite.GetEngine().ChangePassword(newPassword);
        else if (ext.GetEncryption() == EncryptionMode.SQLiteCrypt)
          sqlite.ChangePassword(newPassword);
        else if (ext.GetEncryption() == EncryptionMode.SQLCipher)
          sqlite.ChangePasswordSQLCipher(newPassword);
        // The new password is written back into the connection string, so that a later reopen uses
        // the new key.
        SetConnectionStringProperty("Password", newPassword);
      }
    }

      /// <summary>
    /// Exports the connection's database to an encrypted file, the name and the key of which are specified by the parameters.
    /// </summary>
    /// <param name="fileName">A name of the destination encrypted database file.</param>
    /// <param name="key">The destination database encryption key.</param>
    public void ExportEncrypted(string fileName, string key)
    {
      var extendedOptions = GetExtendedOptions() as SQLiteConnectionOptions;

      if (extendedOptions == null)
          return;

      if (extendedOptions.GetEncryption() != EncryptionMode.SQLCipher) 
          throw new System.NotSupportedException("Only the SQLCipher extension supports this operation.");
      // The export refuses to overwrite an existing file. ATTACH creates the target file.
      if (System.IO.File.Exists(fileName))
          throw new System.InvalidOperationException(string.Format("File '{0}' already exists.", fileName));
      if (State != ConnectionState.Open)
          throw new System.InvalidOperationException("Database must be opened before exporting it.");

      using (var command = CreateSQLiteCommand())
      {
        // The file name and key are embedded as SQL literals. Their single quotes are doubled, e.g.
        // O'Neil becomes O''Neil.
        command.CommandText = string.Format("ATTACH DATABASE '{0}' AS encrypted KEY '{1}'", EscapeLiteral(fileName), EscapeLiteral(key));
        command.ExecuteNonQuery();
        try
        {
          // sqlcipher_export copies the main database into the attached encrypted one. It must run
          // between ATTACH and DETACH.
          command.CommandText = "SELECT sqlcipher_export('encrypted')";
          command.ExecuteNonQuery();
        }
        finally
        {
          command.CommandText = "DETACH DATABASE encrypted";
          command.ExecuteNonQuery();
        }
      }
    }

    private static string EscapeLiteral(string value)
    {
      // A null value is passed through unchanged, and string.Format renders it as empty text.
      return value == null ? null : value.Replace("'", "''");
    }
    #endregion

    System.Data.IDbCommand System.Data.IDbConnection.CreateCommand()
    {
      return CreateDbCommand();
    }

    /// <summary>
    /// <para>Creates and returns a command object associated with the connection.</para>
    /// </summary>
    /// <returns>
    /// <para>A command object.</para>
    /// </returns>
    public SQLiteCommand CreateSQLiteCommand()
    {
      return (SQLiteCommand) CreateDbCommand();
    }

    protected override System.Data.Common.DbCommand CreateDbCommand()
    {
      SQLiteCommand result = (SQLiteCommand)base.CreateDbCommand();
      var extendedOptions = GetExtendedOptions() as SQLiteConnectionOptions;
      if (extendedOptions != null)
      {
        // Every command created here starts with the default timeout from the connection string,
        // not the command's own default.
        result.CommandTimeout = extendedOptions.GetDefaultCommandTimeout();
      }
      return result;
    }

    public object Clone()
    {
      return new SQLiteConnection(this);
    }

    //==============================================
    #region SetConnectionStringProperty
    private void SetConnectionStringProperty(string propName, object propValue)
    {
      var builder = new SQLiteConnectionStringBuilder(ConnectionString);
      builder[propName] = propValue;
      ConnectionString = builder.ConnectionString;
    }
    #endregion
    
    #region DataSource
    /// <summary>
    /// Gets the current database file name.
    /// </summary>
    public string GetDataSource()
    {
      return GetDataSourceCore();
    }

    /// <summary>
    /// Sets the database file name, reopening an open connection.
    /// </summary>
    public void SetDataSource(string value)
    {
      SetDataSourceCore(value);
    }

    protected override string GetDataSourceCore()
    {
      // While the connection is open, the file name comes from the native connection. Otherwise it
      // comes from the connection string, or is empty when there are no options.
      InternalConnection sqlite = GetInternalConnection() as InternalConnection;
      if (sqlite != null)
        return sqlite.GetDatabaseFileName();
      else
      {
        var extendedOptions = GetExtendedOptions() as SQLiteConnectionOptions;
        return extendedOptions == null ? "" : extendedOptions.GetDataSource();
      }
    }

    protected override void SetDataSourceCore(string value)
    {
      if (GetDataSource() != value)
      {
        // An open connection is closed, repointed and reopened. Reopening also registers the
        // default functions again on the new file.
        if (State == ConnectionState.Open)
        {
          Close();
          SetConnectionStringProperty("Data Source", value);
          Open();
        }
        else
          SetConnectionStringProperty("Data Source", value);
      }
    }
    #endregion

    #region Database
    /// <summary>
    /// <para>Gets the default database name in SQLite connection.</para>
    /// </summary>
    public override string Database
    {
      // SQLite always names the primary database "main". The backup overloads pass this as both
      // database names.
      get { return "main"; }
    }
    #endregion

    #region UTF16
    /// <summary>
    /// Indicates whether natively supported UTF-16 encoding format is used.
    /// </summary>
    public bool GetUtf16()
    {
      SQLiteConnectionOptions extendedOptions = GetExtendedOptions() as SQLiteConnectionOptions;
      if (extendedOptions == null)
        return false;
      return extendedOptions.GetUtf16();
    }

    public void SetUtf16(bool value)
    {
      if (GetUtf16() != value)
      {
        ConnectionState cs = State;
        // Changing the encoding leaves the connection closed. It is not reopened automatically.
        if (cs != ConnectionState.Closed)
          this.Close();

        SetConnectionStringProperty("UTF16", value);
      }
    }
    #endregion

    #region ConnectionTimeout
    public new int ConnectionTimeout
    {
      get { return base.ConnectionTimeout; }
    }

    public void SetConnectionTimeout(int value)
    {
      if (ConnectionTimeout != value)
        SetConnectionStringProperty("Connection Timeout", value);
    }

    protected override int GetDefaultConnectionTimeout()
    {
      SQLiteConnectionOptions extendedOptions = GetExtendedOptions() as SQLiteConnectionOptions;
      // Without parsed options the timeout falls back to 15 seconds.
      if (extendedOptions == null)
        return 15;
      return extendedOptions.GetConnectionTimeout();
    }
    #endregion
    
    #region ServerVersion
    public string GetServerVersion()
    {
      return base.ServerVersion;
    }
    #endregion

    #region ConnectionString
    public override string ConnectionString
    {
      get { return base.ConnectionString; }
      set { base.ConnectionString = value; }
    }
    #endregion

    #region State
    public new ConnectionState State
    {
      get { return base.State; }
    }

    public void SetState(ConnectionState state)
    {
      base.ChangeState(state);
    }
    #endregion

    //==============================================

    /// <summary>
    /// Adds a handler that is called when this connection fails.
    /// </summary>
    public void AddErrorHandler(SqliteStatementHandler value)
    {
      Events.AddHandler(EventConnectionFailed, value);
    }

    /// <summary>
    /// Removes a handler that is called when this connection fails.
    /// </summary>
    public void RemoveErrorHandler(SqliteStatementHandler value)
    {
      Events.RemoveHandler(EventConnectionFailed, value);
    }

    public override void ChangeDatabase(string databaseName)
    {
      throw new NotSupportedException();
    }

    internal bool IsExtensionLoaded()
    {
      SQLiteConnectionOptions extendedOptions = GetExtendedOptions() as SQLiteConnectionOptions;
      if (extendedOptions == null)
        return false;
      return extendedOptions.GetBinaryGuid();
    }

    internal SqliteTransaction GetActiveTransaction()
    {
      return activeTransaction;
    }

    internal void SetActiveTransaction(SqliteTransaction transaction)
    {
      activeTransaction = transaction;
    }

    #region SQLiteConnectionProviderFactory
    /// <summary>
    /// Gets the factory object that corresponds to the provider.
    /// </summary>
    protected override DbProviderFactory DbProviderFactory
    {
      get { return SQLiteProviderFactory.Instance; }
    }
    #endregion

    #region StaticMethods
    #region CreateDatabaseFile
    /// <summary>
    /// Creates new SQLite database file.
    /// </summary>
    /// <param name="databaseFileName">Database file name to be created.</param>
    public static void CreateDatabaseFile(string databaseFileName)
    {
      // File.Create makes an empty file, or truncates an existing one to zero length. The stream
      // is closed at once so SQLite can open the file.
      var fs = File.Create(databaseFileName);
      fs.Close();
    }
    #endregion

    /// <summary>
    /// <para>Copies the database to the destination connection without a timeout.</para>
    /// </summary>
    /// <param name="destination">The destination connection.</param>
    public void BackupTo(SQLiteConnection destination)
    {
      Backup(destination, Database, destination.Database, 0);
    }

    /// <summary>
    /// <para>Copies the database to the destination connection.</para>
    /// </summary>
    /// <param name="destination">The destination connection.</param>
    /// <param name="timeout">The timeout in seconds.</param>
    public void BackupTo(SQLiteConnection destination, int timeout)
    {
      Backup(destination, Database, destination.Database, timeout);
    }

    /// <summary>
    /// <para>Copies a database by means of the SQLite backup API.</para>
    /// </summary>
    /// <remarks>
    /// <para>Wait time before retrying a locked or busy step is 100 milliseconds.</para>
    /// </remarks>
    /// <param name="destination">The destination connection.</param>
    /// <param name="destDb">The first database name passed to the backup engine.</param>
    /// <param name="srcDb">The second database name passed to the backup engine.</param>
    /// <param name="timeout">Number of seconds after which the backup stops retrying; zero or less waits without limit.</param>
    public void Backup(SQLiteConnection destination, string destDb, string srcDb, int timeout)
    {
      // A negative page count asks the backup engine to copy every remaining page in one step. The
      // loop below only exits early when this value is zero, so with -1 it runs until the engine
      // reports done or the timeout throws.
      int nPausePerStep = -1;
      // This is the pause between retries while the source or destination is busy or locked. For
      // example, with a timeout of 30 seconds there are at most about 300 pauses before the
      // timeout fires.
      int nWaitMs = 100;
      // The checks run in this order: source state, destination null, destination state, then the
      // two names. That way each failure reports the first missing precondition. The destination
      // is null-checked before its State is read.
      bool bFirst = State == ConnectionState.Open;
      if (!bFirst)
        throw new System.InvalidOperationException("Source database should be opened.");

      bFirst = destination == null;
      if (bFirst)
        throw new System.ArgumentNullException("destination");

      bFirst = destination.State == ConnectionState.Open;
      if (!bFirst)
        throw new System.InvalidOperationException("Destination database should be opened.");

      bFirst = destDb == null;
      if (bFirst)
        throw new System.ArgumentNullException("destinationName");

      bFirst = srcDb == null;
      if (bFirst)
        throw new System.ArgumentNullException("sourceName");

      InternalConnection sqlite = GetNativeConnection();
      // Without a native engine there is nothing to copy. The call returns quietly instead of
      // throwing.
      bFirst = sqlite.GetEngine() == null;
      if (bFirst)
        return;

      StatementHandle sqlBackup = null;
      // The start tick is stored unsigned, and elapsed time is computed as an unsigned difference.
      // This keeps the elapsed value correct when Environment.TickCount wraps from int.MaxValue to
      // a negative number, which happens after about 24.9 days of uptime.
      uint t0 = (uint)Environment.TickCount;

      try
      {
        // The backup handle is created inside the try block, so the finally block releases it even
        // if a step or the timeout throws.
        sqlBackup = sqlite.GetEngine().CreateBackup(destination, destDb, srcDb);

        while (true)
        {
          int rc = sqlite.GetEngine().StepBackup(sqlBackup, nPausePerStep);
          // SQLITE_DONE means every page has been copied. No other return code ends the loop by
          // itself.
          if (rc == SQLITE_DONE)
            break;

          // Busy and locked codes are treated as retryable. Any other non-done code falls through
          // and the step is simply repeated.
          if (rc == SQLITE_LOCKED || rc == SQLITE_BUSY)
          {
            if (nWaitMs > 0)
            {
              // The timeout is in seconds and compared against milliseconds. For example, a
              // timeout of 10 allows 10000 ms. A timeout of zero or less never expires, so a
              // database that stays locked keeps the loop retrying.
              if (timeout > 0 && (uint)(Environment.TickCount - (int)t0) > timeout * 1000)
              {
                throw new ColumnDefinition(rc, "Backup timeout expired.");
              }

              Thread.Sleep(nWaitMs);
            }
          }

          // This is only reached with a page count of zero, where a single step is taken and the
          // loop stops.
          if (nPausePerStep == 0)
            break;
        }
      }
      finally
      {
        // The handle is released only if creation succeeded. When CreateBackup throws, sqlBackup
        // is still null.
        if (sqlBackup != null)
          sqlBackup.ReleaseHandle();
      }
    }
    #endregion

    internal void RaiseError(object sender, ColumnDefinition e)
    {
      // The handler delegate is read once, so handlers added or removed during the call do not
      // affect this raise.
      SqliteStatementHandler handler = (SqliteStatementHandler)Events[EventConnectionFailed];
      if (handler != null)
        handler(sender, new ExceptionEventArgs(e));
    }
    
    //==============================================
    protected internal override bool HasTransaction()
    {
      // This reflects only what SetActiveTransaction last stored.
      return activeTransaction != null;
    }

    //==============================================
    #region EncryptionSettings
    public string GetEncryptionKey()
    {
      return GetKey();
    }

    public void SetEncryptionKey(string value)
    {
      SetKey(value);
    }

    public object GetEncryptionMode()
    {
      return GetEncryption();
    }

    public void SetEncryptionMode(object value)
    {
      base.SetEncryption(value);
    }
    #endregion
  }
}
