/*
 * Watches PostgreSQL tables for changes through notification channels. Each registered command is
 * first run in schema-only mode to learn which base tables it reads, and a listener then
 * subscribes to one channel per table, named table_changed_ followed by schema.table. Starting
 * needs at least one command, each on its own open connection, plus a connection that is cloned
 * and opened to carry the listener. A notification for a listened table sets the changed flag and
 * raises the change event asynchronously with the command that read it, while listener errors go
 * to the error event. Handler lists are updated with compare-and-swap loops instead of locks.
 */
using System;
using System.Text;
using System.Threading;
using System.Collections;
using System.Data;

using Devart.Common;

namespace Devart.Data.PostgreSql
{
  internal class PgSqlDependency : IDisposable
	{
		#region Fields

    /// <summary>
    /// Set by the first matching notification and never cleared, not even by Stop.
    /// </summary>
    private bool _bChanged;
    /// <summary>
    /// Clone of the caller's connection, owned here: opened in StartOnConnection and closed in End.
    /// </summary>
    private PgSqlConnection _connectionMain;
		private PgSqlAlerter _feedback;
		private int _checkListenerTimeout = 30 * 1000;
    private object _data = new object();
		/// <summary>
		/// A command added twice is executed twice in Init; its schema tables are separate objects,
		/// so the keys do not clash.
		/// </summary>
		private IList _cmdList = new ArrayList();
		/// <summary>
		/// Maps each schema table, one per result set, to the command that produced it.
		/// </summary>
		private Hashtable _tables = new Hashtable();
		/// <summary>
		/// Maps schema.table to the first command found reading it; later commands reading the same
		/// table do not replace that entry.
		/// </summary>
		private Hashtable _listenedTables = new Hashtable();

		private PgSqlTableChangedEventHandler _onChange;

		private PgSqlErrorEventHandler _onListenError;

		#endregion

		#region Constructors

		public PgSqlDependency()
		{
		}

    [Obsolete("The argument checkTimeout is not used any more.")]
    public PgSqlDependency(PgSqlCommand command, int checkTimeout)
		{
			if (command == null)
				throw new ArgumentNullException("command");
			_cmdList.Add(command);
			if (checkTimeout <= 0)
				throw new ArgumentException("The checkTimeout parameter should be greater than zero.");
      _checkListenerTimeout = checkTimeout;
		}
		#endregion

		#region Methods

		public void AddCommand(PgSqlCommand command)
		{
			if (command == null)
				throw new ArgumentNullException("command");
			_cmdList.Add(command);
		}

		/// <summary>
		/// The temporary connection only serves as the template for the clone made in
		/// StartOnConnection, so listening runs on the clone; the temporary connection is closed
		/// even if starting throws.
		/// </summary>
		public void StartWithConnectionString(string connectionString)
		{
			if (connectionString == null)
				throw new ArgumentNullException("connectionString");
			PgSqlConnection conn = new PgSqlConnection(connectionString);
			conn.Open();
			try
			{
				StartOnConnection(conn);
			}
			finally
			{
				conn.Close();
			}
		}

		public void StartOnConnection(PgSqlConnection connection)
		{
			if (connection == null)
				throw new ArgumentNullException("connection");
			if (_cmdList.Count == 0)
				throw new InvalidOperationException("Commands not specified.");
			_connectionMain = (PgSqlConnection)connection.Clone();
      _connectionMain.SetIsolationLevel(connection.GetIsolationLevel());
			foreach (PgSqlCommand cmd in _cmdList)
			{
        // Every command connection must already be open because Init executes the commands; a
        // throw here leaves the clone assigned but not yet opened.
        if (cmd.Connection == null)
          throw new ArgumentNullException("One of the used command objects has no connection");
        if (cmd.Connection.State != ConnectionState.Open)
					throw new InvalidOperationException("All connections must be opened.");
			}
			_connectionMain.Open();
			Init();
		}

    public void Stop()
    {
      End();
    }

		public void Dispose()
		{
			this.Stop();
		}

		#endregion

		#region Private Methods

		private void Init()
		{
			// Returns without listening if the clone is not open, leaving _feedback null so that
			// End does nothing.
			if (_connectionMain.State != System.Data.ConnectionState.Open)
				return;

			// Schema tables are gathered when none are stored; Stop clears them for the next start.
			if (_tables.Count == 0)
			{
				foreach (PgSqlCommand cmd in _cmdList)
				{
					if (cmd != null && cmd.Connection != null && cmd.Connection.State == ConnectionState.Open)
					{
						// SchemaOnly yields column metadata without rows, and NextResult steps
						// through each result set of a batch.
						using (PgSqlDataReader reader = cmd.ExecuteDataReader(CommandBehavior.SchemaOnly))
						{
							// If the first result has no columns, the command contributes no
							// tables, even when later results would.
							if (reader.FieldCount > 0)
							{
								do
								{
									_tables.Add(reader.GetSchemaTable(), cmd);
								}
								while (reader.NextResult());
							}
						}
					}
				}
			}

			StringBuilder sb = new StringBuilder();
			// Get full tables names
			foreach (DataTable dt in _tables.Keys)
			{
				foreach (DataRow dr in dt.Rows)
				{
					string schemaName = dr[System.Data.Common.SchemaTableColumn.BaseSchemaName].ToString();
					string tableName = dr[System.Data.Common.SchemaTableColumn.BaseTableName].ToString();

          // Rows lacking either base name cannot be traced to a single table and are skipped.
          if (schemaName.Length != 0 && tableName.Length != 0)
          {
            string fullName = schemaName + "." + tableName;
            if (!_listenedTables.ContainsKey(fullName))
            {
              _listenedTables.Add(fullName, (PgSqlCommand)_tables[dt]);
              // For tables public.orders and public.items, the list becomes
              // table_changed_public.orders,table_changed_public.items once the trailing comma is
              // trimmed below.
              sb.Append("table_changed_" + fullName + ",");
            }
          }
				}
			}
			// The error and notification handlers are attached before Start, so the first events
			// already reach them.
			_feedback = new PgSqlAlerter(_connectionMain, sb.ToString().TrimEnd(new char[] { ',' }));
			_feedback.Error += new PoolScope(OnNotificationError);
			_feedback.Notification += new PoolOwner(OnNotificationMessage);
			_feedback.Start();
		}

		/// <summary>
		/// With no error subscribers, e.Handled keeps whatever value the alerter gave it.
		/// </summary>
		void OnNotificationError(object sender, ExceptionEventArgs e)
		{
			if (_onListenError != null)
			{
				PgSqlErrorEventArgs args = new PgSqlErrorEventArgs(e.Exception);
				// Handlers run synchronously, so IsHandled is read after they can call
				// SetHandled.
				_onListenError(this, args);
				e.Handled = args.IsHandled();
			}
		}

		void OnNotificationMessage(object sender, NotificationEventArgs2 e)
		{
			string channel = e.ChannelName;
			if (channel != null && channel.IndexOf("table_changed_") != -1)
			{
        // Takes everything after the first table_changed_ marker: the channel
        // table_changed_public.orders gives public.orders, which must match a key stored by Init.
        string fullName = channel.Substring(channel.IndexOf("table_changed_") + "table_changed_".Length, channel.Length - channel.IndexOf("table_changed_") - "table_changed_".Length);
        if (_listenedTables.ContainsKey(fullName))
        {
          _bChanged = true;
          if (_onChange != null)
          {
            // BeginInvoke runs the handlers asynchronously, so the listener does not wait for
            // them; the notification payload becomes the event's info.
            _onChange.BeginInvoke(this, new PgSqlTableChangedEventArgs(fullName, (PgSqlCommand)_listenedTables[fullName], e.Payload), null, null);
          }
        }
			}
		}

		private void End()
		{
			if (_feedback != null)
			{
				// Stops listening and closes the main connection clone. Calling again is
				// harmless since the alerter is cleared.
				_feedback.Unlisten();
				_feedback = null;
				_connectionMain.Close();
				_tables.Clear();
				_listenedTables.Clear();
			}
		}

		#endregion

		#region Properties

		/// <summary>
		///   Indicates whether object is changed.
		/// </summary>
    public bool HasChanged()
		{
      return _bChanged;
		}

		public int GetCheckTimeout()
		{
      return _checkListenerTimeout;
		}

		public void SetCheckTimeout(int value)
		{
			if (value <= 0)
				throw new ArgumentException("The CheckTimeout property should be greater than zero.");
      _checkListenerTimeout = value;
		}

		#endregion

		#region Events

		/// <summary>
		/// Lock-free add: CompareExchange is retried until no other thread has replaced _onChange
		/// between the read and the swap, so concurrent subscriptions are not lost.
		/// </summary>
		public void AddTableChangedHandler(PgSqlTableChangedEventHandler value)
		{
			PgSqlTableChangedEventHandler handler1 = _onChange;
			PgSqlTableChangedEventHandler comparand;
			do
			{
				comparand = handler1;
				handler1 = System.Threading.Interlocked.CompareExchange(ref _onChange, (PgSqlTableChangedEventHandler)Delegate.Combine(comparand, value), comparand);

			} while (handler1 != comparand);
		}

		/// <summary>
		/// Same retry loop as the add; removing a handler that is not subscribed leaves the list
		/// unchanged.
		/// </summary>
		public void RemoveTableChangedHandler(PgSqlTableChangedEventHandler value)
		{
			PgSqlTableChangedEventHandler handler1 = _onChange;
			PgSqlTableChangedEventHandler comparand;
			do
			{
				comparand = handler1;
				handler1 = System.Threading.Interlocked.CompareExchange(ref _onChange, (PgSqlTableChangedEventHandler)Delegate.Remove(comparand, value), comparand);

			} while (handler1 != comparand);
		}

		/// <summary>
		/// Same compare-and-swap pattern, applied to the error handlers.
		/// </summary>
		public void AddErrorHandler(PgSqlErrorEventHandler value)
		{
			PgSqlErrorEventHandler handler1 = _onListenError;
			PgSqlErrorEventHandler comparand;
			do
			{
				comparand = handler1;
				handler1 = System.Threading.Interlocked.CompareExchange(ref _onListenError, (PgSqlErrorEventHandler)Delegate.Combine(comparand, value), comparand);

			} while (handler1 != comparand);
		}

		public void RemoveErrorHandler(PgSqlErrorEventHandler value)
		{
			PgSqlErrorEventHandler handler1 = _onListenError;
			PgSqlErrorEventHandler comparand;
			do
			{
				comparand = handler1;
				handler1 = System.Threading.Interlocked.CompareExchange(ref _onListenError, (PgSqlErrorEventHandler)Delegate.Remove(comparand, value), comparand);

			} while (handler1 != comparand);
		}

		#endregion
	}

	/// <summary>
	/// Provides data for the error notification of <see cref="Devart.Data.PostgreSql.PgSqlDependency"/>.
	/// </summary>
	internal class PgSqlErrorEventArgs : EventArgs
	{
		#region Fields

		private readonly Exception _exception;
		private bool _handled;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Handled starts false, and an error handler must call SetHandled(true) for
		/// OnNotificationError to report the error as handled.
		/// </summary>
		internal PgSqlErrorEventArgs(Exception exception)
		{
			_exception = exception;
			_handled = false;
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Exception that occurred during listening changing of data in database tables.
		/// </summary>
		public Exception GetException()
		{
			return _exception;
		}

		public bool IsHandled()
		{
			return _handled;
		}

		public void SetHandled(bool value)
		{
			_handled = value;
		}

		#endregion Properties
	}

	/// <summary>
	/// Provides data for the table changed notification of <see cref="Devart.Data.PostgreSql.PgSqlDependency"/>.
	/// </summary>
	internal class PgSqlTableChangedEventArgs : EventArgs
	{
		#region Fields

		private string _fullTableName;
		private PgSqlCommand _command;
		private string _info;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Info holds the notification payload, and command is the one Init recorded for this
		/// table.
		/// </summary>
		internal PgSqlTableChangedEventArgs(string fullTableName, PgSqlCommand command, string info)
		{
			_fullTableName = fullTableName;
			_command = command;
			_info = info;
		}

		#endregion Constructors

		#region Properties

		public string GetTableName()
		{
			return _fullTableName;
		}

		public string GetInfo()
		{
			return _info;
		}

		public PgSqlCommand GetCommand()
		{
			return _command;
		}

		#endregion Properties
	}
}
