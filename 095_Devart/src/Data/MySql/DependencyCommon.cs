/*
 * Watches the tables behind registered MySqlCommand objects and reports when their data changes. A
 * static list holds every live DependencyMonitor. StartConnection or StartConnectionString hands a
 * connection to each monitor; the monitor reads the schema of each of its commands on that
 * connection and records one WatchedTable per base table. A Timer then calls Check on a fixed
 * period, which runs the check handler on every watched table and raises the ChangedHandler when a
 * checksum differs. ReleaseTableFromAll drops watched tables by connection string and removes
 * monitors left with none.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Threading;
using Devart.Common;
using Devart.Data.MySql.Devart.Data.MySql98838;

namespace Devart.Data.MySql
{

  #region DependencyMonitor

  /// <summary>
  /// Represents a dependency between a query, its resulting dataset, and notifications from the data source that signal when the values of data in that dataset change.
  /// </summary>
  internal class DependencyMonitor : IDisposable
  {
    /// <summary>
    /// Holds the monitors themselves, not connections. RegisterCommand, the static Start and
    /// Release methods and Dispose all lock its SyncRoot.
    /// </summary>
    private static IList _connections = new ArrayList();

    /// <summary>
    /// Set by Check when any table reports a change and never reset in this class.
    /// </summary>
    private bool _hasChanges = false;
    private Timer _timer;
    /// <summary>
    /// WatchedTable entries. Its SyncRoot guards Init, Check and TryStopCore, each of which only
    /// tries the lock and does not wait for it.
    /// </summary>
    private ArrayList _subscribers = new ArrayList();
    /// <summary>
    /// Connection strings whose release could not take the _subscribers lock; Check drains this
    /// queue at the end of a pass.
    /// </summary>
    private ArrayList _tableQueue = new ArrayList();

    /// <summary>
    /// Timer period in milliseconds; a value of 0 means AddCommand starts no timer.
    /// </summary>
    private int _checkTimeout = 30000;

    private IList _commands = new ArrayList();

    private CheckHandler _onCheck;
    private ChangedHandler _onNotification;

    private const string CHECKSUM = "checksum";
    private const string CHECKSUM_TIMESTAMP = "timestamp fields checksum";

    // A watched table maintains all the information we need to track calling of change notifications. 
    private class WatchedTable
    {
      // A watched table can only be associated with one command. 
      public readonly MySqlCommand Command;
      public readonly MySqlConnection Connection;
      public readonly DataTable SchemaTable;
      public readonly string TableName;
      public string LastChecksum;
      public MySqlCommand CheckCommand;
      /// <summary>
      /// Despite its name, this holds the check mode name that DefaultOnCheck sets (CHECKSUM or
      /// CHECKSUM_TIMESTAMP), not a hash.
      /// </summary>
      public string CurrentChecksum;
      /// <summary>
      /// Makes the first Check pass only record a baseline checksum, so a table is not reported as
      /// changed when it is first seen.
      /// </summary>
      public bool skipInitial = true;

      public WatchedTable(MySqlCommand command, MySqlConnection connection, DataTable schemaTable, string tableName)
      {
        Command = command;
        Connection = connection;
        SchemaTable = schemaTable;
        TableName = tableName;
        LastChecksum = null;
      }
    }

    /// <summary>
    /// Registers this instance in the list of active monitors.
    /// </summary>
    public DependencyMonitor()
    {
      lock (_connections.SyncRoot)
      {
        _connections.Add(this);
      }

      _onCheck = new CheckHandler(this.DefaultOnCheck);
    }

    public DependencyMonitor(MySqlCommand command, int timeout)
      : this()
    {
      _commands.Add(command);
      _checkTimeout = timeout;
      _onCheck = new CheckHandler(this.DefaultOnCheck);
    }

    /// <summary>
    /// Add a command and map this monitor with it.
    /// </summary>
    /// <param name="command"></param>
    public void RegisterCommand(MySqlCommand command)
    {
      // The other monitors are scanned under _connections.SyncRoot.
      lock (_connections.SyncRoot)
      {
        // The scan also covers this monitor, so registering the same command twice on one monitor
        // throws as well.
        foreach (var o in _connections)
        {
          var di = (DependencyMonitor)o;
          foreach (MySqlCommand c in di._commands)
          {
            if (c == command)
            {
              throw new InvalidOperationException("This command object is already associated with another dependency object.");
            }
          }
        }

        _commands.Add(command);
      }
    }

    /// <summary>
    /// The connection is opened lazily, so none is created when there are no monitors. The same
    /// open connection is then shared by every monitor's watched tables.
    /// </summary>
    public static void StartConnectionString(string connectionString)
    {
      MySqlConnection connection = null;

      lock (_connections.SyncRoot)
      {
        foreach (DependencyMonitor di in _connections)
        {
          if (connection == null)
          {
            connection = new MySqlConnection(connectionString);
            connection.Open();
          }

          di.AddCommand(connection);
        }
      }
    }

    /// <summary>
    /// A closed connection is opened before the first AddCommand call; with no monitors, it stays
    /// as it was.
    /// </summary>
    public static void StartConnection(MySqlConnection connection)
    {
      if (connection == null)
        throw new ArgumentNullException("conneciton");

      lock (_connections.SyncRoot)
      {
        foreach (DependencyMonitor di in _connections)
        {
          if (connection.State != ConnectionState.Open)
            connection.Open();
          di.AddCommand(connection);
        }
      }
    }

    public static void ReleaseTableFromAll(string connectionString)
    {
      lock (_connections.SyncRoot)
      {
        // Iterates backwards because TryStopCore can remove the current monitor from _connections.
        for (var i = _connections.Count - 1; i >= 0; i--)
        {
          ((DependencyMonitor)_connections[i]).TryStopCore(connectionString);
        }
      }
    }

    /// <summary>
    /// If Check or Init holds the _subscribers lock, the release is queued rather than waited for.
    /// This avoids blocking while the caller holds _connections, which Check also takes.
    /// </summary>
    private void TryStopCore(string connectionString)
    {
      if (Monitor.TryEnter(_subscribers.SyncRoot))
      {
        try
        {
          for (var i = 0; i < _subscribers.Count; i++)
          {
            var subscriber = (WatchedTable)_subscribers[i];
            // The given string's own password is kept, because String.Empty leaves the builder
            // unchanged. The subscriber side uses the password stored on its connection.
            if (Compare(subscriber.Connection.ConnectionString, subscriber.Connection.GetPassword(), connectionString, String.Empty))
            {
              // Decrementing i rechecks the element that moves into the freed slot.
              _subscribers.RemoveAt(i--);
            }
          }

          // This also runs when no subscriber matched, so a monitor with an empty list removes
          // itself either way.
          if (_subscribers.Count == 0)
          {
            _connections.Remove(this);
            if (_timer != null)
            {
              _timer.Dispose();
              _timer = null;
            }
          }
        }
        finally
        {
          Monitor.Exit(_subscribers.SyncRoot);
        }
      }
      else
      {
        _tableQueue.Add(connectionString);
      }
    }

    public void Dispose()
    {
      lock (_connections.SyncRoot)
      {
        _connections.Remove(this);

        if (_timer != null)
        {
          _timer.Dispose();
          _timer = null;
        }
      }
    }

    /// <summary>
    /// Throws if this monitor has no commands; inside StartConnection(String) that exception ends
    /// the loop over the remaining monitors.
    /// </summary>
    private void AddCommand(MySqlConnection connection)
    {
      if (connection == null)
      {
        throw new ArgumentNullException("connection");
      }

      if (_commands.Count == 0)
      {
        throw new ArgumentException("Commands not specified.");
      }

      var active = new ArrayList();

      foreach (MySqlCommand command in _commands)
      {
        if (Compare(command.GetConnection().ConnectionString, command.GetConnection().GetPassword(), connection.ConnectionString, connection.GetPassword()))
        {
          active.Add(command);
        }
      }

      // Init removes commands whose schema read failed from active, so the count checked next
      // covers only commands that were read.
      Init(active, connection);

      if (active.Count > 0 && _timer == null && _checkTimeout != 0)
      {
        // A due time of 0 runs the first Check at once; that pass only records baselines because
        // of skipInitial.
        _timer = new Timer(Check, null, 0, _checkTimeout);
      }
    }

    /// <summary>
    /// Timer callback. TryEnter skips a tick while the previous pass, Init or TryStopCore still
    /// holds the list.
    /// </summary>
    private void Check(object state)
    {
      if (Monitor.TryEnter(_subscribers.SyncRoot))
      {
        try
        {
          for (var i = 0; i < _subscribers.Count; i++)
          {
            var subscriber = (WatchedTable)_subscribers[i];
            var name = subscriber.CurrentChecksum;
            var hash = subscriber.LastChecksum;
            var checkCommand = subscriber.CheckCommand;

            bool changed;
            if (_onCheck != null)
            {
              // The context carries the table's state into the handler; the handler's edits to
              // LastChecksum, CheckMode and CheckCommand are copied back, so a check command built
              // once is reused on later ticks.
              var cea = new ChangeCheckContext(subscriber.Command, subscriber.Connection, subscriber.SchemaTable, subscriber.TableName, subscriber.LastChecksum, name, checkCommand);

              changed = _onCheck(this, cea);

              hash = cea.LastChecksum;
              name = cea.CheckMode;
              checkCommand = cea.CheckCommand;
            }
            else changed = false;

            // Update the watched table state.
            subscriber.CurrentChecksum = name;
            subscriber.LastChecksum = hash;
            subscriber.CheckCommand = checkCommand;

            if (subscriber.skipInitial)
            {
              subscriber.skipInitial = false;
              changed = false;
            }

            // Notify subscriber.
            if (changed)
            {
              subscriber.LastChecksum = hash;
              // The handler has already stored the new checksum in the context, so this repeats
              // the value assigned a few lines above.
              _hasChanges = true;
              // A change found while no ChangedHandler is attached notifies no one.
              var onNotification = _onNotification;
              if (onNotification != null)
                onNotification(this, new ChangeNotificationArgs(subscriber.Command, subscriber.TableName, name));
            }
          }

          // Process queued releases.
          if (_tableQueue.Count > 0)
          {
            // Takes _connections while still holding _subscribers. Monitor locks are reentrant, so
            // the nested TryStopCore gets the _subscribers lock on this thread and removes entries
            // immediately.
            lock (_connections.SyncRoot)
            {
              for (var i = 0; i < _tableQueue.Count; i++)
              {
                TryStopCore(_tableQueue[i].ToString());
              }
              _tableQueue.Clear();
            }
          }
        }
        finally
        {
          Monitor.Exit(_subscribers.SyncRoot);
        }
      }
    }

    /// <summary>
    /// The commands list is changed in place: entries whose schema query throws are removed, and
    /// the caller sees that. If the lock is busy, nothing is subscribed on this call.
    /// </summary>
    private void Init(ArrayList commands, MySqlConnection connection)
    {
      if (Monitor.TryEnter(_subscribers.SyncRoot))
      {
        try
        {
          var backlog = new ArrayList();
          var dic = new Hashtable();
          var cnstate = new Hashtable();

          // Save & open connections.
          foreach (MySqlCommand command in commands)
          {
            // The Hashtable records each distinct connection's original state once, so connections
            // that were closed can be closed again afterwards.
            if (cnstate[command.GetConnection()] == null)
            {
              cnstate[command.GetConnection()] = command.GetConnection().State;
              if (command.GetConnection().State == ConnectionState.Closed)
                command.GetConnection().Open();
            }
          }

          // Read schema tables.
          for (var i = 0; i < commands.Count; i++)
          {
            try
            {
              var metaResult = new Hashtable();
              // SchemaOnly returns column metadata without rows. Each result set's schema table
              // maps back to the command that produced it.
              using (MySqlDataReader reader = ((MySqlCommand)commands[i]).ExecuteReaderBehavior(CommandBehavior.SchemaOnly))
              {
                if (reader.FieldCount > 0)
                {
                  do
                  {
                    DataTable sc = reader.GetSchemaTable();
                    metaResult.Add(sc, commands[i]);
                  } while (reader.NextResult());
                }
              }

              foreach (DictionaryEntry de in metaResult)
              {
                dic.Add(de.Key, de.Value);
              }
            }
            catch
            {
              // Any failure drops the command, and i steps back so the next command is not
              // skipped.
              commands.RemoveAt(i--);
            }
          }

          foreach (MySqlConnection key in cnstate.Keys)
          {
            if ((ConnectionState)cnstate[key] == ConnectionState.Closed)
            {
              key.Close();
            }
          }

          // Schema tables.
          foreach (DataTable schemaTable in dic.Keys)
          {
            foreach (DataRow dr in schemaTable.Rows)
            {
              var schemaName = dr[SchemaTableColumn.BaseSchemaName].ToString();
              var tableName = dr[SchemaTableColumn.BaseTableName].ToString();

              // Rows without a base schema or table, such as computed columns, are ignored.
              if (schemaName.Length != 0 && tableName.Length != 0)
              {
                var fullName = CollationHelper.GetFullQuotedName(schemaName) + "." + CollationHelper.GetFullQuotedName(tableName);
                // The backlog removes duplicates only within this call; a table already subscribed
                // by an earlier Init is added again.
                if (backlog.IndexOf(fullName) == -1)
                {
                  backlog.Add(fullName);
                  // The WatchedTable uses the connection passed to Init, not the command's own
                  // connection, so checks run on the shared one.
                  _subscribers.Add(new WatchedTable((MySqlCommand)dic[schemaTable], connection, schemaTable, fullName));
                }
              }
            }
          }
        }
        finally
        {
          Monitor.Exit(_subscribers.SyncRoot);
        }
      }
    }

    /// <summary>
    /// A non-empty explicit password overrides the one in the string. For example, "Host=a;User=u"
    /// with password "p" equals "User=u;Host=a;Password=p", since EquivalentTo ignores key order.
    /// </summary>
    private static bool Compare(string connStr1, string password1, string connStr2, string password2)
    {
      var b1 = new MySqlConnectionStringBuilder(connStr1);
      if (!SqlStringHelper.IsEmpty(password1))
        b1.Password = password1;

      var b2 = new MySqlConnectionStringBuilder(connStr2);
      if (!SqlStringHelper.IsEmpty(password2))
        b2.Password = password2;

      return b1.EquivalentTo(b2);
    }

    // If the table has a TIMESTAMP column, the first one is checked with
    // select md5(group_concat(md5(<column>))); otherwise CHECKSUM TABLE is used.
    private bool DefaultOnCheck(object sender, ChangeCheckContext e)
    {
      // The check command is built only on a table's first check and then reused through the
      // context.
      if (e.CheckCommand == null)
      {
        // Find a TIMESTAMP column of the watched table to build the check command.
        foreach (DataRow schemaRow in e.SchemaTable.Rows)
        {
          var schemaName = schemaRow[SchemaTableColumn.BaseSchemaName].ToString();
          var tableName = schemaRow[SchemaTableColumn.BaseTableName].ToString();
          var columnName = schemaRow[SchemaTableColumn.BaseColumnName].ToString();

          if (schemaName.Length != 0 && tableName.Length != 0)
          {
            var fullName = CollationHelper.GetFullQuotedName(schemaName) + "." + CollationHelper.GetFullQuotedName(tableName);
            if (e.TableName == fullName)
            {
              if ((int)schemaRow[SchemaTableColumn.ProviderType] == 15) // MySqlDbType.Timestamp
              {
                e.CheckMode = CHECKSUM_TIMESTAMP;
                e.CheckCommand = new MySqlCommand(String.Format("select md5(group_concat(md5({0}))) from {1}", CollationHelper.GetFullQuotedName(columnName), e.TableName), e.Connection);
                break;
              }
            }
          }
        }

        // without a TIMESTAMP column, CHECKSUM TABLE is used
        if (e.CheckCommand == null)
        {
          // Servers below 40100 on this scale cannot use the checksum fallback, and the exception
          // ends the current Check pass.
          if (CollationHelper.GetServerVersion(e.Connection.GetBaseServerVersion()) < 40100)
          {
            throw new NotImplementedException("Cannot track dependency using checksum on MySQL Server " + CollationHelper.GetServerVersion(e.Connection.GetBaseServerVersion()));
          }

          e.CheckMode = CHECKSUM;
          e.CheckCommand = new MySqlCommand("checksum table " + e.TableName, e.Connection);
        }
      }

      {
        // Compute the current checksum
        string hash = null;
        using (IDataReader reader = e.CheckCommand.ExecuteReaderDefault())
        {
          if (reader.Read())
          {
            // Get hash
            if (GetFieldIndex(e.CheckMode) < 0)
            {
              var buf = new StringBuilder();
              for (var i = 0; i < reader.FieldCount; i++)
              {
                buf.Append(reader.IsDBNull(i) ? null : reader.GetString(i));
              }
              hash = buf.ToString();
            }
            else
            {
              hash = reader.IsDBNull(GetFieldIndex(e.CheckMode)) ? null : reader.GetString(GetFieldIndex(e.CheckMode));
            }

            // Changed.
            if (hash != e.LastChecksum)
            {
              // Example: LastChecksum null and a hash of "abc" returns true and stores "abc"; a
              // next read of "abc" returns false. A query with no rows returns false and leaves
              // the stored value unchanged.
              e.LastChecksum = hash;
              return true;
            }
          }
        }

        return false;
      }
    }

    /// <summary>
    /// CHECKSUM TABLE returns the table name in column 0 and the checksum in column 1; the md5
    /// query returns a single column. The name is normalised by a helper before matching.
    /// </summary>
    private static int GetFieldIndex(string name)
    {
      switch (SqlStringHelper.GetUniversalIdentifier(name))
      {
        case CHECKSUM:
          return 1;
        case CHECKSUM_TIMESTAMP:
          return 0;
      }

      return -1;
    }

    #region Properties

    public int CheckTimeout
    {
      get { return _checkTimeout; }
      set
      {
        // The constructor still accepts 0, which disables the timer; the property does not.
        if (value <= 0)
          throw new ArgumentException("CheckTimeout property must be greater than 0.");

        _checkTimeout = value;
      }
    }

    public bool HasChanged
    {
      get { return _hasChanges; }
    }

    public void SetCheckHandler(CheckHandler value)
    {
      // Delegate equality compares target and method, so a handler equal to the default counts as
      // unassigned and may be replaced.
      if (_onCheck != null && _onCheck != new CheckHandler(this.DefaultOnCheck))
        throw new ArgumentException("Only one check handler can be assigned.");

      if (value == null)
        throw new ArgumentNullException("value");

      _onCheck = value;
    }

    public void ClearCheckHandler(CheckHandler value)
    {
      // Only the handler currently set is cleared, and the default is restored rather than leaving
      // null.
      if (_onCheck == value)
        _onCheck = new CheckHandler(this.DefaultOnCheck);
    }

    public void AddChanged(ChangedHandler value)
    {
      ChangedHandler handler;
      ChangedHandler assumed;

      handler = _onNotification;
      // Lock-free update: if another thread swapped _onNotification between the read and
      // CompareExchange, the combine is retried on the newer value.
      do
      {
        assumed = handler;
        ChangedHandler handler2 = (ChangedHandler)Delegate.Combine(assumed, value);
        handler = Interlocked.CompareExchange<ChangedHandler>(ref _onNotification, handler2, assumed);
      } while (handler != assumed);
    }

    public void RemoveChanged(ChangedHandler value)
    {
      ChangedHandler handler;
      ChangedHandler assumed;

      handler = _onNotification;
      do
      {
        assumed = handler;
        ChangedHandler handler2 = (ChangedHandler)Delegate.Remove(assumed, value);
        handler = Interlocked.CompareExchange<ChangedHandler>(ref _onNotification, handler2, assumed);
      } while (handler != assumed);
    }

    #endregion
  }

  #endregion

  #region ChangeCheckContext

  /// <summary>
  /// Passes one watched table's state to a CheckHandler. Check copies the mutable properties back
  /// into the WatchedTable after the call.
  /// </summary>
  internal class ChangeCheckContext
  {
    private readonly MySqlCommand _command;
    private readonly MySqlConnection _connection;
    private readonly DataTable _tableSchema;
    private readonly string _tableName;
    private string _currentHash;
    private string _field;
    private MySqlCommand _checkCommand;

    internal ChangeCheckContext(MySqlCommand command, MySqlConnection connection, DataTable tableSchema, string tableName, string currentHash, string field, MySqlCommand checkCommand)
    {
      _command = command;
      _connection = connection;
      _tableSchema = tableSchema;
      _tableName = tableName;
      _currentHash = currentHash;
      _field = field;
      _checkCommand = checkCommand;
    }

    public MySqlCommand Command
    {
      get { return _command; }
    }
    public MySqlConnection Connection
    {
      get { return _connection; }
    }
    public DataTable SchemaTable
    {
      get { return _tableSchema; }
    }
    public string TableName
    {
      get { return _tableName; }
    }
    public string LastChecksum
    {
      get { return _currentHash; }
      set { _currentHash = value; }
    }
    public string CheckMode
    {
      get { return this._field; }
      set { this._field = value; }
    }

    public MySqlCommand CheckCommand
    {
      get { return _checkCommand; }
      set { _checkCommand = value; }
    }
  }

  #endregion

  #region ChangeNotificationArgs

  internal class ChangeNotificationArgs : EventArgs
  {
    private string _table;
    private MySqlCommand _command;
    private string _field;

    internal ChangeNotificationArgs(MySqlCommand command, string table, string field)
    {
      this._table = table;
      this._command = command;
      this._field = field;
    }

    public MySqlCommand Command
    {
      get { return this._command; }
    }
    public string TableName
    {
      get { return this._table; }
    }
    /// <summary>
    /// Returns the third constructor argument, which Check passes as the check mode name rather
    /// than a hash value.
    /// </summary>
    public string Checksum
    {
      get { return this._field; }
    }
  }
  #endregion
}
