/*
 * Wraps an IBM DB2Connection on behalf of an owning DB2Connection. It turns DB2Exception into
 * Db2BulkException at each client call, traces through the active Db2Monitor, and relays client
 * info messages and state changes to the owner. The public constructor builds the client
 * connection string from the settings and opens the connection at once. Transactions run either as
 * a local DB2 transaction held in Transaction or, for an ambient System.Transactions scope, as a
 * volatile enlistment whose Commit and Rollback callbacks finish that local transaction. When the
 * owner lets go during a scope, pendingClose defers Close until the enlistment ends; info messages
 * with no owner wait in pendingInfos until FlushPendingEvents.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.EnterpriseServices;
using System.Threading;
using System.Transactions;
using IBM.Data.DB2;
using Devart.Common;

namespace Devart.Data.DB2
{
	internal class Db2ProxyConnection : global::Devart.Common.SchemaRequest, System.Transactions.IEnlistmentNotification
	{
		#region Constructors

		/// <summary>
		/// realConnection_StateChange is stored in conStateChanged here, and
		/// AttachStateChangeHandler attaches that same delegate, so DetachStateChangeHandler can
		/// later remove exactly it.
		/// </summary>
		private Db2ProxyConnection(global::Devart.Common.ConnectionStringOptions options, object owner) : base(options)
		{
			realConnection = new IBM.Data.DB2.DB2Connection();

			realConnection.InfoMessage += new DB2InfoMessageEventHandler(this.realConnection_InfoMessage);
			Transaction = null;
			conStateChanged += new StateChangeEventHandler(realConnection_StateChange);
			this.AttachStateChangeHandler();
		}

		public Db2ProxyConnection(global::Devart.Common.ConnectionStringOptions options)
			: this(options, null)
		{
			try
			{
				Db2ConnectionSettings settings = (Db2ConnectionSettings)options;
				this.connectionSettings = settings;
				connectionString = options.ToString();
				Db2ConnectionSettings cs = ClientSettings(settings);

				// An empty result here stops construction with a Db2BulkException before the
				// client connection string is set.
				if (string.IsNullOrEmpty(cs.c()))
					throw new Db2BulkException("The Database parameter must be specified.");

				try
				{
					// The client rejecting the string is reported as a new ArgumentException with
					// a hint prefixed and the original kept as inner exception.
					realConnection.ConnectionString = cs.ToString();
				}
				catch (ArgumentException ex)
				{
					throw new ArgumentException("Please check if the specified connection string is correct. " + ex.Message, ex);
				}
				// Opening happens inside the constructor, so a proxy that is built successfully is
				// already open; a DB2Exception from any step above leaves wrapped.
				this.OpenInnerConnection();
			}
			catch (DB2Exception innerException)
			{
				throw Db2BulkException.Wrap(innerException);
			}
		}
		#endregion

		#region Methods
		
		/// <summary>
		/// When a scope is enlisted, the owner is detached and the close waits for EndEnlistment;
		/// otherwise the owner's current transaction is rolled back, but only when this proxy also
		/// holds a local transaction.
		/// </summary>
		public void ReleaseTransaction()
		{
			CRConnection owned = (CRConnection)this.GetOwner();
			if (owned == null)
				return;
			if (this.GetEnlistedTransaction() != null)
			{
				// The owner closes inside a scope: the proxy stays with the scope and closes when it ends.
				pendingClose = true;
				this.SetOwner(null);
			}
			else
			{
				DB2Connection cn = (DB2Connection)owned;
				if (cn.CurrentTransaction() != null && this.GetLocalTransaction() != null)
					cn.CurrentTransaction().Rollback();
			}
		}

		protected void CloseConnection(bool removeFromPool)
		{
			if (Db2Monitor.GetActiveMonitor() != null)
				Db2Monitor.TraceInternalConnection(MonitorTracePoint.BeforeEvent, this);

			try
			{
				try
				{
					// Each pending command has c() called on it; any failure is swallowed so that
					// closing carries on.
					foreach (ScriptRunnerBase localCommand in GetPendingCommands())
					{
						localCommand.c();
					}
				}
				catch 
				{}
			
				this.DetachStateChangeHandler();

				// removeFromPool chooses Dispose over Close; Close passes false.
				if (removeFromPool)
					realConnection.Dispose();
				else
					realConnection.Close();

				// The local transaction is disposed and cleared only after the client connection
				// has shut.
				if (Transaction != null)
					Transaction.Dispose();

				Transaction = null;

			}
			catch (DB2Exception ex)
			{
				throw Db2BulkException.Wrap(ex);
			}

			// These run outside the try, so a wrapped DB2 error from closing skips both
			// ReleaseTransaction and the after-event trace.
			ReleaseTransaction();
			if (Db2Monitor.GetActiveMonitor() != null)
				Db2Monitor.TraceInternalConnection(MonitorTracePoint.AfterEvent, this);
		}

		public void ChangeDatabase2(string database)
		{
			try
			{
				realConnection.ChangeDatabase(database);
				// A case-insensitive compare catches a switch the client did not apply; asking for
				// "sample" while Database reports "SAMPLE" passes.
				if (string.Compare(realConnection.Database, database, true) != 0)
					throw new Db2BulkException("Switching database failed.");
			}
			catch (DB2Exception ex)
			{
				throw Db2BulkException.Wrap(ex);
			}
		}

		public DbTransaction BeginDbTransaction(System.Data.IsolationLevel il)
		{
			try
			{
				return realConnection.BeginTransaction(il);
			}
			catch (DB2Exception ex)
			{
				throw Db2BulkException.Wrap(ex);
			}
		}

		public void EnlistDistributedTransaction(ITransaction transaction)
		{
			try
			{
				realConnection.EnlistDistributedTransaction(transaction);
			}
			catch (IBM.Data.DB2.DB2Exception ex)
			{
				throw Db2BulkException.Wrap(ex);
			}
		}

		public void EnlistTransaction2(System.Transactions.Transaction transaction)
		{
			// When gv() is false the client enlists by itself; when true, the proxy takes part
			// through EnlistAmbientTransaction.
			if (!GetSettings().gv())
			{
				try
				{
					realConnection.EnlistTransaction(transaction);
				}
				catch (DB2Exception ex)
				{
					throw Db2BulkException.Wrap(ex);
				}
			}
			else
				this.EnlistAmbientTransaction(transaction);
		}

		public void EnlistTransactionScope(Guid txId, System.Transactions.IsolationLevel il)
		{
			this.CheckNoLocalTransaction(this.GetOwner());

			try
			{
				// Unspecified stays Unspecified; Snapshot, Chaos or any other unlisted level
				// throws ArgumentException, which is not a DB2Exception and so leaves unwrapped.
				System.Data.IsolationLevel level = System.Data.IsolationLevel.Unspecified;
				if (il != System.Transactions.IsolationLevel.Unspecified)
					switch (il)
					{
						case System.Transactions.IsolationLevel.ReadCommitted:
							level = System.Data.IsolationLevel.ReadCommitted;
							break;
						case System.Transactions.IsolationLevel.Serializable:
							level = System.Data.IsolationLevel.Serializable;
							break;
						case System.Transactions.IsolationLevel.RepeatableRead:
							level = System.Data.IsolationLevel.RepeatableRead;
							break;
						case System.Transactions.IsolationLevel.ReadUncommitted:
							level = System.Data.IsolationLevel.ReadUncommitted;
							break;
						default:
							throw new ArgumentException(string.Format("Transaction isolation level {0} not supported.", il.ToString()));
					}

				// A local DB2 transaction stands in for the scope, and distributedTransactionId is cleared once it has
				// started.
				Transaction = realConnection.BeginTransaction(level);
				distributedTransactionId = Guid.Empty;
			}
			catch (DB2Exception ex)
			{
				throw Db2BulkException.Wrap(ex);
			}
		}

		/// <summary>
		/// Commits and clears the local transaction when one exists; otherwise sends a COMMIT
		/// statement, but only while there is no owner.
		/// </summary>
		public void CommitTransaction()
		{
			try
			{
				if (Transaction != null)
				{
					Transaction.Commit();
					Transaction = null;
				}
				else
				{
					CRConnection owned = (CRConnection)this.GetOwner();
					if (owned == null)
						ExecuteNonQuery("COMMIT TRANSACTION;");
				}
			}
			catch (DB2Exception ex)
			{
				throw Db2BulkException.Wrap(ex);
			}
		}

		/// <summary>
		/// Mirrors CommitTransaction: rolls back the local transaction, or sends ROLLBACK only when
		/// there is no owner.
		/// </summary>
		public void RollbackTransaction()
		{
			try
			{
				if (Transaction != null)
				{
					Transaction.Rollback();
					Transaction = null;
				}
				else
				{
					CRConnection owned = (CRConnection)this.GetOwner();
					if (owned == null)
						ExecuteNonQuery("ROLLBACK TRANSACTION;");
				}
			}
			catch (DB2Exception ex)
			{
				throw Db2BulkException.Wrap(ex);
			}
		}

		private void ExecuteNonQuery(string sql)
		{
			ExecuteNonQuery(sql, CommandType.Text);
		}

		/// <summary>
		/// Trace events use a Db2Command bound to the owner connection (null with no owner), while
		/// the statement itself runs on realConnection; on failure the error is wrapped if it is a
		/// DB2Exception, traced, and rethrown, with a bare throw keeping the original stack when
		/// Wrap returned it unchanged.
		/// </summary>
		private void ExecuteNonQuery(string sql, CommandType commandType)
		{
			try
			{
				Db2Monitor.TraceCommandEvent(global::Devart.Common.MonitorTracePoint.BeforeEvent, new Db2Command(sql, this.GetOwner() != null ? GetOwnerConnection() : null), sql, -1);

				using (DB2Command cmd = new DB2Command(sql, realConnection))
				{
					cmd.CommandType = commandType;
					cmd.ExecuteNonQuery();
				}
				Db2Monitor.TraceCommandEvent(global::Devart.Common.MonitorTracePoint.AfterEvent, new Db2Command(sql, this.GetOwner() != null ? GetOwnerConnection() : null), sql, -1);
			}
			catch (Exception ex)
			{
				Exception e = Db2BulkException.Wrap(ex);
				Db2Monitor.TraceError(e, this);
				if (e != ex)
					throw e;
				else
					throw;
			}
		}

		protected void DisposeConnection()
		{
			// The IBM connection is disposed here only when connectionSettings.gu() is true. Errors from Dispose
			// are ignored.
			if (connectionSettings.gu())	
				try
				{
					realConnection.Dispose();
				}
				catch {}
		}

		protected void ResetState()
		{
		}

		protected void OnHandleReleased(object owner)
		{
		}

		/// <summary>
		/// The owner is fetched first so that a failure to open can be raised on it and its
		/// completed transaction released before the error is traced.
		/// </summary>
		protected void OpenConnection()
		{
			DB2Connection cnn = null;
			if (this.GetOwner() != null)
				cnn = GetOwnerConnection();
			if (GetConnectionState() == ConnectionState.Closed)
			{
				try
				{
					this.OpenInnerConnection();
				}
				catch (Exception ex)
				{
					if (cnn != null)
					{
						cnn.RaiseErrorEvent(ex);
						cnn.ReleaseCompletedTransaction();
					}
					Db2Monitor.TraceError(ex, this);
				}
			}
			else
			if (realConnection.State == ConnectionState.Closed)
				realConnection.Open();
			
			// Runs on every call, also when the connection was already open.
			this.ApplyCurrentSchema();
			
		}

		/// <summary>The System.Transactions scope this connection takes part in (null when none).</summary>
		private System.Transactions.Transaction GetEnlistedTransaction()
		{
			return enlistedTransaction;
		}

		/// <summary>The local DB2 transaction that stands in for the scope.</summary>
		private IBM.Data.DB2.DB2Transaction GetLocalTransaction()
		{
			return Transaction;
		}

		/// <summary>Takes part in the ambient transaction (as MySql's InternalConnection.Enlist): a local DB2 transaction follows its outcome.</summary>
		private void EnlistAmbientTransaction(System.Transactions.Transaction transaction)
		{
			// A null transaction or an existing enlistment makes this return at once, so a second
			// enlist call is ignored.
			if (transaction == null || enlistedTransaction != null)
				return;
			distributedTransactionId = transaction.TransactionInformation.DistributedIdentifier;
			// The local transaction starts before the volatile enlistment, so Prepare has nothing
			// to do and the later Commit or Rollback callback finishes it.
			EnlistTransactionScope(distributedTransactionId, transaction.IsolationLevel);
			enlistedTransaction = transaction;
			transaction.EnlistVolatile(this, System.Transactions.EnlistmentOptions.None);
		}

		/// <summary>A scope cannot start while the owner has a local transaction open.</summary>
		private void CheckNoLocalTransaction(object owner)
		{
			DB2Connection cn = owner as DB2Connection;
			if (cn != null && cn.CurrentTransaction() != null)
				throw new InvalidOperationException("Connection already has a local transaction; it cannot enlist in a transaction scope.");
		}

		/// <summary>
		/// Votes prepared immediately; the actual work is done in the Commit callback.
		/// </summary>
		void System.Transactions.IEnlistmentNotification.Prepare(System.Transactions.PreparingEnlistment preparingEnlistment)
		{
			preparingEnlistment.Prepared();
		}

		void System.Transactions.IEnlistmentNotification.Commit(System.Transactions.Enlistment enlistment)
		{
			// The finally block ends the enlistment and calls Done even when committing throws, so
			// the scope is released and a deferred close still happens.
			try { CommitTransaction(); }
			finally { EndEnlistment(); enlistment.Done(); }
		}

		void System.Transactions.IEnlistmentNotification.Rollback(System.Transactions.Enlistment enlistment)
		{
			try { RollbackTransaction(); }
			finally { EndEnlistment(); enlistment.Done(); }
		}

		/// <summary>
		/// No outcome is applied to the local transaction when the result is in doubt; the
		/// enlistment is only ended.
		/// </summary>
		void System.Transactions.IEnlistmentNotification.InDoubt(System.Transactions.Enlistment enlistment)
		{
			EndEnlistment();
			enlistment.Done();
		}

		/// <summary>
		/// Clears the scope, then performs any Close that ReleaseTransaction deferred, resetting
		/// the flag before closing.
		/// </summary>
		private void EndEnlistment()
		{
			enlistedTransaction = null;
			if (pendingClose)
			{
				pendingClose = false;
				Close();
			}
		}

		/// <summary>
		/// Hands the owner's current settings (a database switched by ChangeDatabase among them) to the client again, so
		/// that its connection reopens with them (Reopen calls it before Close/Open). An open client connection keeps its
		/// string until it is closed.
		/// </summary>
		internal void UpdateConnectionString()
		{
			connectionString = this.GetOptions().ToString();
			if (realConnection.State == ConnectionState.Closed)
				realConnection.ConnectionString = ClientSettings(GetSettings()).ToString();
		}

		/// <summary>A copy of the settings without the provider's own keys (pool, enlisting, validation, command timeout): what the client is given.</summary>
		private static Db2ConnectionSettings ClientSettings(Db2ConnectionSettings settings)
		{
			Db2ConnectionSettings cs = new Db2ConnectionSettings(settings);
			cs.c("Min Pool Size");
			cs.c("Max Pool Size");
			// When gv() is true, EnlistTransaction2 enlists through this proxy, so Enlist is set
			// to false to keep the client from enlisting too; it is also set to false when gu() is
			// false.
			if (!cs.gu() || cs.gv())
				cs.a("Enlist", "false");
			cs.c("Transaction Scope Local");
			if (cs.gw())
				cs.c("Validate Connection");
			cs.c("Default Command Timeout");
			return cs;
		}

		private void ReadServerVersion()
		{
			nativeVersion = realConnection.ServerVersion;
		}

		private void ApplyCurrentSchema()
		{
			if (!string.IsNullOrEmpty(this.GetSettings().GetCurrentSchema()))
			{
				// Both statements go in one batch with the same name; a schema of MYSCHEMA yields
				// "SET CURRENT SCHEMA = MYSCHEMA; SET CURRENT PATH = MYSCHEMA".
				this.ExecuteNonQuery(string.Format("SET CURRENT SCHEMA = {0}; SET CURRENT PATH = {0}", this.GetSettings().GetCurrentSchema()));
			}
		}

		private void OpenInnerConnection()
		{
			try
			{
				// The server version is read only after a successful open, so nativeVersion keeps
				// its initial value until then.
				realConnection.Open();
				this.ReadServerVersion();
			}
			catch (Exception ex)
			{
				// The error is wrapped, raised on the owner with its completed transaction
				// released, then rethrown.
				Exception e = Db2BulkException.Wrap(ex);
				if (this.GetOwner() != null)
				{
					((DB2Connection)this.GetOwner()).RaiseErrorEvent(e);
					((DB2Connection)this.GetOwner()).ReleaseCompletedTransaction();
				}
				if (e != ex)
					throw e;
				else
					throw;
			}
		}

		public override string GetConnection()
		{
			return "IBM.Data.DB2";
		}

		public override string GetRestrictions()
		{
			return GetServerVersion();
		}

		public override ConnectionState State
		{
			get { return GetConnectionState(); }
		}

		public override void Close()
		{
			CloseConnection(false);
		}

		internal void FlushPendingEvents()
		{
			DB2Connection cnn = GetOwnerConnection();
			// Replays the queued info messages on the owner in the order they arrived, then
			// empties the queue.
			foreach (Db2InfoMessageEventArgs pi in pendingInfos)
			{
				cnn.RaiseInfoMessage(cnn, pi);
			}
			pendingInfos.Clear();
		}

		private void realConnection_InfoMessage(object sender, DB2InfoMessageEventArgs e)
		{
			// Copies each client error into a Db2RowError and raises them all on the owner as one
			// event; with no owner, the event is queued for FlushPendingEvents.
			DB2ErrorList info = new DB2ErrorList();
			Db2RowError rec;
			foreach (DB2Error err in e.Errors)
			{
				rec = new Db2RowError(err.Message, err.SQLState, err.RowNumber, err.NativeError);
				info.Add(rec);
			}
			Db2InfoMessageEventArgs inf = new Db2InfoMessageEventArgs(info, "Devart obleZa for DB2");
			object comm = this.GetOwner();
			if (comm != null)
			{
				DB2Connection cnn = (DB2Connection)comm;
				cnn.RaiseInfoMessage((object)cnn, inf);
			}
			else
				pendingInfos.Add(inf);
		}

		private void realConnection_StateChange(object sender, StateChangeEventArgs e)
		{
			try
			{
				// A client connection reaching Closed closes the owner too; failures are wrapped,
				// traced, raised on the owner and rethrown.
				if (e.CurrentState == ConnectionState.Closed && this.GetOwner() != null)
					this.GetOwnerConnection().Close();
			}
			catch (Exception ex)
			{
				Exception e1 = Db2BulkException.Wrap(ex);
				Db2Monitor.TraceError(e1, this);
				this.GetOwnerConnection().RaiseErrorEvent(e1);
				this.GetOwnerConnection().ReleaseCompletedTransaction();
				if (e1 != ex)
					throw e1;
				else
					throw;
			}
		}

		private void AttachStateChangeHandler()
		{
			if (conStateChanged == null)
				conStateChanged = new StateChangeEventHandler(realConnection_StateChange);
			realConnection.StateChange += conStateChanged;
		}

		private void DetachStateChangeHandler()
		{
			if (conStateChanged != null)
				realConnection.StateChange -= conStateChanged;
		}

		private DB2Connection GetOwnerConnection()
		{
			DB2Connection cnn = (DB2Connection)this.GetOwner();
			// Throws only when both z() and GetEnlistedTransaction() return null. With GetEnlistedTransaction() set it may return null.
			if (cnn == null && this.GetEnlistedTransaction() == null)
				throw new InvalidOperationException(ResourceMessages.GetString("InternalConnectionWithoutProxy"));
			return cnn;
		}
		#endregion

		#region Properties

		protected bool IsEnlistable()
		{
			return false;
		}
		
		public string GetServerVersion()
		{
			return nativeVersion;
		}

		public string GetNormalizedServerVersion()
		{
			return DB2Utils.NormalizeVersion(nativeVersion);
		}

		public ConnectionState GetConnectionState()
		{
			return realConnection.State;
		}

		public string GetDatabaseName()
		{
			return realConnection.Database;
		}

		internal IBM.Data.DB2.DB2Connection GetNativeConnection()
		{
			return realConnection;
		}

		internal ArrayList GetPendingCommands()
		{
			return localCommands;
		}

		protected Db2ConnectionSettings GetSettings()
		{
			return (Db2ConnectionSettings)this.GetOptions();
		}
		#endregion

		#region Data

		/// <summary>
		/// Set by EnlistTransactionScope and cleared by commit, rollback or close;
		/// BeginDbTransaction does not store its result here.
		/// </summary>
		internal IBM.Data.DB2.DB2Transaction Transaction;
		private System.Transactions.Transaction enlistedTransaction;
		/// <summary>
		/// Set when the owner lets go inside a scope; EndEnlistment then closes the proxy.
		/// </summary>
		private bool pendingClose;
		private Db2ConnectionSettings connectionSettings;
		private Guid distributedTransactionId;
		private IBM.Data.DB2.DB2Connection realConnection;
		private string connectionString;
		private string nativeVersion = "";
		/// <summary>
		/// Commands that CloseConnection calls c() on before closing.
		/// </summary>
		private ArrayList localCommands = new ArrayList();
		private StateChangeEventHandler conStateChanged = null;
		/// <summary>
		/// Info messages raised while no owner is attached, held until FlushPendingEvents.
		/// </summary>
		private System.Collections.ArrayList pendingInfos = new ArrayList();
		#endregion
	}
}
