/*
 * Wraps one PostgreSQL-protocol session behind a PgSqlConnection and drives its ProtocolHandler
 * with small internal SQL commands. The constructor runs Connect, which calls OpenServerConnection
 * and reads version(). From that string it detects Redshift, Denodo or Vertica, probes
 * integer_datetimes, bytea_output and the geometry/geography type OIDs, and sets datestyle and
 * client encoding. The accessors cache and expose these results. Open may reconnect first, then
 * reapplies search_path and the application name. The transaction methods issue BEGIN, PREPARE
 * TRANSACTION, COMMIT [PREPARED] and ROLLBACK [PREPARED] through SendCommand; they share
 * preparedTransactionGuid and preparedTransactionCommitted, and each statement is wrapped in
 * monitor tracing.
 */
using System;
using System.Net;
using System.Text;
using System.Data;
using System.Data.Common;
using Devart.Common;
using Devart.Common.Devart.Data.PostgreSql94180;

namespace Devart.Data.PostgreSql
{
	internal sealed partial class PostgreSqlConnection : Devart.Common.DbConnectionImpl
	{
		/// <summary>
		/// Full text returned by SELECT version(). NormalizedVersion and the
		/// Redshift/Denodo/Vertica checks are all derived from it.
		/// </summary>
		private string serverVersion;
		/// <summary>
		/// True when the server reports integer_datetimes as on. It is forced true on Redshift and
		/// Vertica, and set false when the probe fails.
		/// </summary>
		private bool integerDatetimes;
		/// <summary>
		/// True when bytea_output is hex. It is probed only on servers at 09.00 or later that are
		/// not Vertica, so otherwise it keeps its default false.
		/// </summary>
		private bool byteaHexOutput;
		/// <summary>
		/// Set to -1 when the geometry type is missing or the probe fails. It stays at the default
		/// 0 when the probe is skipped for Redshift, Denodo or Vertica.
		/// </summary>
		private int geometryOid;
		private int geographyOid;
		/// <summary>
		/// Built lazily by the TypeCache getter through ResetPool.
		/// </summary>
		private LargeObjectApi typeCache;
		private ProtocolHandler serverConnection;
		/// <summary>
		/// Set once Commit or Abort has run its statement successfully. After that, Abort returns
		/// early and RollbackPending skips its ROLLBACK.
		/// </summary>
		private bool preparedTransactionCommitted;
		private bool isRedshift;
		private bool isDenodo;
		private bool isVertica;

		/// <summary>
		/// The whole setup runs in the constructor. If any step of Connect throws, the handler is
		/// asked to terminate, any error from that is swallowed, and the original exception is
		/// rethrown.
		/// </summary>
		public PostgreSqlConnection(PgSqlConnectionOptions connectionOptions, PgSqlConnection connection)
		{
			this.connectionOptions = connectionOptions;
			SetOwner(connection);
			try
			{
				Connect();
			}
			catch
			{
				try
				{
					ServerConnection.Terminate();
				}
				catch
				{
				}

				throw;
			}
		}

		/// <summary>
		/// Errors from Terminate are swallowed. The finally block still resets the packet stream,
		/// including when disposing is false or Terminate threw.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
					Terminate();
			}
			catch
			{
			}
			finally
			{
				if (Session != null)
					Session.Reset();
			}
		}

		/// <summary>
		/// Handler failures are rethrown as PgSqlException, so the AfterEvent trace is skipped in
		/// that case.
		/// </summary>
		internal void Terminate()
		{ 
			MonitorTrace.Trace(MonitorTracePoint.BeforeEvent, Owner);

			if (!IsTerminated)
			{
				try
				{
					ServerConnection.Terminate();
				}
				catch (Exception e)
				{
					throw new PgSqlException("Terminate Connection error.", e);
				}
			}

			MonitorTrace.Trace(MonitorTracePoint.AfterEvent, Owner);
		}

		/// <summary>
		/// Returns false without touching the server when there is no handler. When the message
		/// check fails, it also calls UseContext before returning false. The flag passed to
		/// ProcessMessages is true only for protocol 3.0.
		/// </summary>
		public bool TryValidate()
		{
			if (ServerConnection != null)
			{
				if (ServerConnection.ProcessMessages(ProtocolLevel == ProtocolVersion.Ver30))
					return true;
				UseContext();
				return false;
			}
			else
				return false;
		}

		/// <summary>
		/// Same check as TryValidate, but without the null guard and without calling UseContext on
		/// failure.
		/// </summary>
		public bool Validate()
		{
			return ServerConnection.ProcessMessages(ProtocolLevel == ProtocolVersion.Ver30);
		}

		/// <summary>
		/// Stores the first column of the single row. Monitor events are traced only when a proxy
		/// exists, which keeps GetMonitoringProxy from throwing here.
		/// </summary>
		private void GetServerVersion()
		{
			using (PgSqlResultReader cmd = new PgSqlResultReader(ServerConnection, "SELECT version()", true, true))
			{
				if (Proxy != null)
					MonitorTrace.Trace(MonitorTracePoint.BeforeEvent, new PgSqlCommand(cmd.CommandText(), GetMonitoringProxy()), cmd.CommandText(), -1);

				PgSqlDataReader dr = new PgSqlDataReader(this, cmd);
				dr.Initialize();

				if (Proxy != null)
					MonitorTrace.Trace(MonitorTracePoint.AfterEvent, new PgSqlCommand(cmd.CommandText(), GetMonitoringProxy()), cmd.CommandText(), -1);
				// An empty result is reported as a connection-failure PgSqlException that carries
				// the query text.
				if (!dr.Read())
				{
					throw new PgSqlException(	ErrorCodes.ConnectionFailure, ExceptionMessages.GetString("08006"), ExceptionMessages.GetString("CONNECTION FAILURE"), string.Empty, string.Empty,
												0, string.Empty, string.Empty, 0, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
												string.Empty, string.Empty, string.Empty, "SELECT version()");
				}
				serverVersion = dr.GetString(0);
			}
			
		}

		// Run once per connection.
		private void CheckBytesFormat()
		{
			// Any failure here is caught, traced and leaves byteaHexOutput false, including the
			// exception thrown below for an empty result. A server without this setting therefore
			// does not stop the connect.
			try 
			{
				using (PgSqlResultReader cmd = new PgSqlResultReader(ServerConnection, "show bytea_output", true, true))
				{
					if (Proxy != null)
						MonitorTrace.Trace(MonitorTracePoint.BeforeEvent, new PgSqlCommand(cmd.CommandText(), GetMonitoringProxy()), cmd.CommandText(), -1);

					PgSqlDataReader dr = new PgSqlDataReader(this, cmd);
					dr.Initialize();

					if (Proxy != null)
						MonitorTrace.Trace(MonitorTracePoint.AfterEvent, new PgSqlCommand(cmd.CommandText(), GetMonitoringProxy()), cmd.CommandText(), -1);
					if (!dr.Read())
						throw new PgSqlException(	ErrorCodes.ConnectionFailure, ExceptionMessages.GetString("08006"), ExceptionMessages.GetString("CONNECTION FAILURE"), string.Empty, string.Empty, 0,
													string.Empty, string.Empty, 0, "Connect", string.Empty, string.Empty, string.Empty, string.Empty,
													string.Empty, string.Empty, string.Empty, "show bytea_output");
					// The value is trimmed and lowercased before comparing, so " HEX " also counts
					// as hex, while "escape" gives false.
					this.byteaHexOutput = dr.GetString(0).Trim().ToLower() == "hex";
				}
			}
			catch (Exception ex)
			{
				this.byteaHexOutput = false;
				MonitorTrace.TraceException(ex, this);
			}
		}

		// Run once per connection.
		private void CheckIntegerdatetimes()
		{
			// Failures are caught, traced and leave integerDatetimes false rather than aborting
			// Connect.
			try 
			{
				using (PgSqlResultReader cmd = new PgSqlResultReader(ServerConnection, "show integer_datetimes", true, true))
				{
					if (Proxy != null)
						MonitorTrace.Trace(MonitorTracePoint.BeforeEvent, new PgSqlCommand(cmd.CommandText(), GetMonitoringProxy()), cmd.CommandText(), -1);

					PgSqlDataReader dr = new PgSqlDataReader(this, cmd);
					dr.Initialize();

					if (Proxy != null)
						MonitorTrace.Trace(MonitorTracePoint.AfterEvent, new PgSqlCommand(cmd.CommandText(), GetMonitoringProxy()), cmd.CommandText(), -1);
					if (!dr.Read())
						throw new PgSqlException(	ErrorCodes.ConnectionFailure, ExceptionMessages.GetString("08006"), ExceptionMessages.GetString("CONNECTION FAILURE"), string.Empty, string.Empty, 0,
													string.Empty, string.Empty, 0, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
													string.Empty, string.Empty, string.Empty, "show integer_datetimes");
					// "on" after trimming and lowercasing gives true; "off" or any other value
					// gives false.
					this.integerDatetimes = dr.GetString(0).Trim().ToLower() == "on";
				}
			}
			catch (Exception ex)
			{
				this.integerDatetimes = false;
				MonitorTrace.TraceException(ex, this);
			}
		}

        // Run once per connection.
        private void CheckSpatialExtension()
        {
            //geometry, geography

            int oid = -1;
            // -1 is the fallback that marks a type as unavailable.
            int geography_oid = -1;
            try
            {
                // One row yields both OIDs: geometry from the outer query and geography from the
                // scalar subquery. With no geometry type the outer query returns no rows, so both
                // fields become -1 even if geography exists.
                using (PgSqlResultReader cmd = new PgSqlResultReader(ServerConnection, "SELECT oid, (SELECT oid FROM pg_type WHERE typname like 'geography') as dd  FROM pg_type WHERE typname like 'geometry'", true, true))
                {
                    if (Proxy != null)
                        MonitorTrace.Trace(MonitorTracePoint.BeforeEvent, new PgSqlCommand(cmd.CommandText(), GetMonitoringProxy()), cmd.CommandText(), -1);

                    PgSqlDataReader dr = new PgSqlDataReader(this, cmd);
                    dr.Initialize();

                    if (Proxy != null)
                        MonitorTrace.Trace(MonitorTracePoint.AfterEvent, new PgSqlCommand(cmd.CommandText(), GetMonitoringProxy()), cmd.CommandText(), -1);

                    if (!dr.Read())
                        this.geometryOid = this.geographyOid = oid;
                    else
                    {
                        // A NULL column, such as geography missing while geometry exists, maps to
                        // -1.
                        this.geometryOid = !dr.IsDBNull(0) ? dr.GetInt32(0) : oid;
                        this.geographyOid = !dr.IsDBNull(1) ? dr.GetInt32(1) : geography_oid;
                    }
                }
            }
            catch (Exception ex)
            {
                this.geometryOid = this.geographyOid = oid;
                MonitorTrace.TraceException(ex, this);
            }
		}

        /// <summary>
        /// Builds the SSH settings from the connection options. It returns null when IsDefault() is
        /// false and returns the built object otherwise.
        /// </summary>
        private ClientCertificateOptions GetTunnel()
        {
            ClientCertificateOptions tunnel = new ClientCertificateOptions(Options.SshHost(), Options.SshPort(), Options.SshUser(), Options.SshPassword(),
                Options.SshCipherList(), Options.SshPrivateKey(), Options.SshPassphrase(), Options.SshAuthenticationType(), Options.SshHostKey(), Options.SshStrictHostKeyChecking());
            if (!tunnel.IsDefault())
                return null;
            return tunnel;
        }

        private ClientInfo GetSslOptions()
        {
            return new ClientInfo(Options.SslCipherList(), Options.SslCaCert(), Options.SslCert(), Options.SslKey(), Options.SslMode(), Options.SslTlsProtocol());
        }

        /// <summary>
        /// Returns null unless the proxy settings produce an initialized ProtocolLog.
        /// </summary>
        private ProtocolLog GetProxy()
        {
            ProtocolLog proxy = new ProtocolLog(Options.ProxyHost(), Options.ProxyPort(), Options.ProxyUser(), Options.ProxyPassword());
            if (!proxy.IsInitialized)
                return null;
            return proxy;
        }

		/// <summary>
		/// Skipped when the Schema option is empty. Otherwise it sends SET search_path through
		/// SendCommand, which traces any failure and rethrows it.
		/// </summary>
		private void SetDefaultSchema()
		{         
			if (Options.Schema() != string.Empty)
			{
				using (PgSqlResultReader cmd = new PgSqlResultReader(ServerConnection, "SET search_path TO " + Options.Schema + ";", true, true))
					SendCommand(cmd);
			}
		}

		/// <summary>
		/// Runs only for a non-empty ApplicationName on servers whose normalized version is 09.00
		/// or later. Single quotes are doubled, so app's is sent as 'app''s'.
		/// </summary>
		private void SetApplicationName()
		{
			if (!ConnectionStringHelper.IsEmpty(Options.ApplicationName()) && NormalizedVersion.CompareTo("09.00") >= 0)
			{
				using (PgSqlResultReader cmd = new PgSqlResultReader(ServerConnection, "SET APPLICATION_NAME='" + Options.ApplicationName().Replace("'", "''") + "';", true, true))
					SendCommand(cmd);
			}
		}

		private void SendCommand(PgSqlResultReader cmd)
        {
			SendCommand(cmd, true);
		}

		/// <summary>
		/// Monitor events go to the proxy when one exists and to the owner connection otherwise.
		/// Any execution failure is traced against this connection and rethrown to the caller.
		/// </summary>
		private void SendCommand(PgSqlResultReader cmd, bool monitorTracing)
		{
            try
            {
                if (Proxy != null)
                    MonitorTrace.Trace(MonitorTracePoint.BeforeEvent, new PgSqlCommand(cmd.CommandText(), GetAdvancedProxy(monitorTracing)), cmd.CommandText(), -1);
                else
                    MonitorTrace.Trace(MonitorTracePoint.BeforeEvent, new PgSqlCommand(cmd.CommandText(), Owner as PgSqlConnection), cmd.CommandText(), -1);

                cmd.Execute();
                
				if (Proxy != null)
					MonitorTrace.Trace(MonitorTracePoint.AfterEvent, new PgSqlCommand(cmd.CommandText(), GetAdvancedProxy(monitorTracing)), cmd.CommandText(), -1);
                else
                    MonitorTrace.Trace(MonitorTracePoint.AfterEvent, new PgSqlCommand(cmd.CommandText(), Owner as PgSqlConnection), cmd.CommandText(), -1);
            }
            catch (Exception ex)
            {
				MonitorTrace.TraceException(ex, this);
                throw;
            }
        }

		// FE->BE
		internal void ApplySessionSettings()
		{
			PacketStream stream = Session;

			// datestyle=ISO is always sent. The encoding command is appended after " ; " so both
			// settings travel in one command.
			string cmd = "SET datestyle=ISO";

			string setClientEncCommand = null;
			Encoding newEnc;
            if (Options.Unicode())
			{
				// NormalizedVersion is compared as a string against zero-padded forms. Servers at
				// 08.01 or later get 'UTF8', and older ones get 'UNICODE'.
				if (NormalizedVersion.CompareTo("08.01") >= 0)
					setClientEncCommand = "SET client_encoding='UTF8'";
				else
					setClientEncCommand = "SET client_encoding='UNICODE'";

				newEnc = Encoding.UTF8;
			}
			else if (Options.CharacterSet() != string.Empty)
			{
				// The configured character set is sent with its quotes doubled. The local encoding
				// becomes UTF8 only for the names UTF8 or UNICODE, in any case; otherwise
				// EncodingHelper.DefaultEncoding is used.
				setClientEncCommand = string.Format("SET client_encoding='{0}'", Options.CharacterSet().Replace("'", "''"));

                if (Options.CharacterSet().ToUpper() == "UTF8" || Options.CharacterSet().ToUpper() == "UNICODE")
					newEnc = Encoding.UTF8;
				else
					newEnc = EncodingHelper.DefaultEncoding;
			}
			else
                newEnc = EncodingHelper.DefaultEncoding;

			if (setClientEncCommand != null)
				cmd = cmd + " ; " + setClientEncCommand;

			using (PgSqlResultReader command = new PgSqlResultReader(ServerConnection, cmd, true, true))
			{
				SendCommand(command);
			}
			

			// The stream encoding changes only after the SET commands succeed. If SendCommand
			// throws, the previous encoding stays.
			stream.SetEncoding(newEnc);
		}

		/// <summary>
		/// Passes its arguments through unchanged to ServerConnection.ReadRows and returns that
		/// result.
		/// </summary>
		internal int SendPacket(int processID, byte[][] secrets, int[] secretsLen, int[] resultsLen, byte[] results, int pos)
		{
			return ServerConnection.ReadRows(processID, secrets, secretsLen, resultsLen, results, pos);
		}

		/// <summary>
		/// At least one argument is required. args[0] is passed as the id, and each remaining
		/// argument becomes a 4-byte big-endian array; on a little-endian host, 1 becomes 00 00 00
		/// 01. The 4-byte result is read back as big-endian.
		/// </summary>
		internal int SendIntegers(params int[] args)
		{
			byte[][] secrets = new byte[args.Length - 1][];
			for (int i = 1; i < args.Length; i++)
				secrets[i-1] = System.BitConverter.GetBytes(IPAddress.NetworkToHostOrder(args[i]));

			byte[] results = new byte[4];

			SendPacket(args[0], secrets, null, null, results, 0);
			return IPAddress.HostToNetworkOrder(System.BitConverter.ToInt32(results, 0));
		}

		/// <summary>
		/// Replaces the type cache with a new one bound to this connection.
		/// </summary>
		private void ResetPool()
		{
			typeCache = new LargeObjectApi(this);	
		}

		/// <summary>
		/// Does nothing without a handler; otherwise it sends a cancel request.
		/// </summary>
		public void ResetConnection()
		{
			if (ServerConnection == null)
				return;
	
			ServerConnection.SendCancelRequest();
		}

		private PgSqlConnection GetMonitoringProxy()
		{
			return GetAdvancedProxy(true);
		}

		/// <summary>
		/// Returns the proxy cast to PgSqlConnection. It throws InvalidOperationException only when
		/// there is no proxy, no transaction and throwException is true, so in other cases it can
		/// return null.
		/// </summary>
		private PgSqlConnection GetAdvancedProxy(bool throwException)
		{
			PgSqlConnection proxy = (PgSqlConnection)Proxy;
			if (proxy == null && Transaction == null && throwException)
				throw new InvalidOperationException(ExceptionMessages.GetString("InternalConnectionWithoutProxy"));
			return proxy;
		}
		
		protected override bool PoolingEnabled
		{
			get
			{
				return Options.Enlist();
			}
		}

		/// <summary>
		/// When IsTerminated is true, the proxy becomes the owner and Connect runs again before
		/// base.Open. search_path and the application name are reapplied on every Open.
		/// </summary>
		protected override void Open()
		{
			if (IsTerminated)
			{
				SetOwner(Proxy as PgSqlConnection);
				Connect();
			}
			base.Open();

			SetDefaultSchema();
			SetApplicationName();
			Options.ToMaskedString(true);
		}

		/// <summary>
		/// The version must be read first, because the product checks, the probes and every
		/// NormalizedVersion comparison below depend on serverVersion. The product checks are
		/// exclusive: Denodo is tested only when the server is not Redshift, and Vertica only when
		/// it is neither.
		/// </summary>
		private void Connect()
		{
			OpenServerConnection();
			GetServerVersion();

			isRedshift = !String.IsNullOrEmpty(this.serverVersion) && (this.serverVersion.IndexOf("Redshift", System.StringComparison.InvariantCultureIgnoreCase) != -1);
			if (!isRedshift)
				isDenodo = !String.IsNullOrEmpty(this.serverVersion) && (this.serverVersion.IndexOf("Denodo", System.StringComparison.InvariantCultureIgnoreCase) != -1);
			if (!isRedshift && !isDenodo)
				isVertica = !String.IsNullOrEmpty(this.serverVersion) && (this.serverVersion.IndexOf("Vertica Analytic", System.StringComparison.InvariantCultureIgnoreCase) != -1);

			// On protocol 2.0 servers that are not Redshift or Vertica, no probe runs and
			// integerDatetimes keeps its current value.
			if (isRedshift || isVertica)
				// some internal initialization commands may be unsuported in Redshift. Set var to bypassing
				integerDatetimes = true;
			else if (ProtocolLevel != ProtocolVersion.Ver20)
			{
				CheckIntegerdatetimes();
			}

			// bytea_output is read only on 9.0 or later and never on Vertica.
			if (NormalizedVersion.CompareTo("09.00") >= 0 && !isVertica)
				CheckBytesFormat();
			
			ApplySessionSettings();

			// The spatial OID probe runs only when none of the three products was detected.
			if (!isRedshift && !isDenodo && !isVertica)
				CheckSpatialExtension();
		}

		/// <summary>
		/// GetAdvancedProxy(true) throws when there is neither a proxy nor a transaction.
		/// </summary>
		public override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			return new PgTransaction(
				GetAdvancedProxy(true), 
				isolationLevel);
		}

		// Release a connection to pool
		protected override void RollbackPending()
		{
			// Sends a ROLLBACK for an enlisted transaction that has not yet been committed or
			// aborted. Its errors are swallowed so that base.RollbackPending still runs.
			if (Transaction != null && !preparedTransactionCommitted)
			{
				try
				{
					// rollback leaked transaction
					using (PgSqlResultReader command = new PgSqlResultReader(ServerConnection, "ROLLBACK", true, true))
					{
						SendCommand(command);
					}
				}
				catch
				{
				}
			}
			base.RollbackPending();
		}

		protected override void ClearState()
		{
		}

		protected override void OnNotification(object obj)
		{
		}

		/// <summary>
		/// Notices go to the proxy's OnInfoMessage and are dropped when there is no proxy.
		/// </summary>
		public void SetNoticeHandler(Notice notice)
		{
			PgSqlConnection proxy = (PgSqlConnection)Proxy;
			if (proxy != null)
				proxy.OnInfoMessage(notice);
		}

		/// <summary>
		/// Passes the notification to the proxy and drops it when there is no proxy.
		/// </summary>
		public void SetSessionInfo(int processId, string notice_proc_name, string errorCode)
		{
			PgSqlConnection proxy = (PgSqlConnection)Proxy;
			if (proxy != null)
				proxy.OnNotification(processId, notice_proc_name, errorCode);
		}

		/// <summary>
		/// Only a PgSqlException that PgSqlUtils.IsFatalError accepts is handled. In that case
		/// UseContext runs, then this class's Rollback2 if a transaction exists or the base
		/// Rollback2 if not, and the method returns true. Anything else returns false with no side
		/// effects.
		/// </summary>
		internal bool HandleFatalError(Exception ex)
		{
			PgSqlException pgEx = ex as PgSqlException;
			if (pgEx != null && PgSqlUtils.IsFatalError(pgEx))
			{
				UseContext();
				if (this.Transaction != null)
					Rollback2();
				else
					base.Rollback2();
				return true;
			}
			return false;
		}	
	
		/// <summary>
		/// Disabled when the TransactionScopeLocal option is on.
		/// </summary>
		public override bool CanUseTransactions
		{
			get
			{
				return !Options.TransactionScopeLocal();
			}
		}
		
		/// <summary>
		/// Maps the isolation level to a BEGIN clause. ReadCommitted gives "BEGIN TRANSACTION
		/// ISOLATION LEVEL READ COMMITTED", Snapshot is sent as SERIALIZABLE, and Unspecified sends
		/// a plain BEGIN. Any other level throws ArgumentException before anything is sent.
		/// </summary>
		public override void EnlistTransaction(Guid transactionId, System.Transactions.IsolationLevel isolationLevel)
		{
			CheckContext(Proxy);

			string begin_query = "BEGIN";

			switch (isolationLevel)
			{
				case System.Transactions.IsolationLevel.ReadCommitted:
					begin_query = begin_query + " TRANSACTION ISOLATION LEVEL READ COMMITTED"; 
					break;

				case System.Transactions.IsolationLevel.Serializable:
				case System.Transactions.IsolationLevel.Snapshot:
					begin_query = begin_query + " TRANSACTION ISOLATION LEVEL SERIALIZABLE"; 
					break;

				case System.Transactions.IsolationLevel.RepeatableRead :
					begin_query = begin_query + " TRANSACTION ISOLATION LEVEL REPEATABLE READ"; 
					break;

				case System.Transactions.IsolationLevel.ReadUncommitted :
					begin_query = begin_query + " TRANSACTION ISOLATION LEVEL READ UNCOMMITTED";
					break; 
		
				case System.Transactions.IsolationLevel.Unspecified :
					break; 
		
				default:
					throw new ArgumentException(string.Format("Transaction isolation level {0} not supported.", isolationLevel.ToString()));
			}

			using (PgSqlResultReader command = new PgSqlResultReader(ServerConnection, begin_query, true, true))
				SendCommand(command);
			// After BEGIN succeeds, both fields are reset so the commit and abort paths start
			// fresh for the new transaction.
			preparedTransactionGuid = System.Guid.Empty;
			preparedTransactionCommitted = false;
		}

		public override void PrepareTransaction()
		{
			// The GUID names the prepared transaction that COMMIT PREPARED or ROLLBACK PREPARED
			// uses later. It is stored before the PREPARE is sent, so it stays set even if that
			// command fails.
			preparedTransactionGuid = Guid.NewGuid();
			CoreConnection proxy = (CoreConnection)Proxy;
			if (proxy == null)
			{
				using (PgSqlResultReader command = new PgSqlResultReader(ServerConnection, string.Format("PREPARE TRANSACTION '{0}'", preparedTransactionGuid), true, true))
					SendCommand(command, false);
				return;
			}

			// With a proxy, the statement runs under the provider's read lock, and failures are
			// reported through the provider's TraceError before being rethrown.
			using (proxy.Provider.GetReadLock())
			{
				try
				{
					using (PgSqlResultReader command = new PgSqlResultReader(ServerConnection, string.Format("PREPARE TRANSACTION '{0}'", preparedTransactionGuid), true, true))
						SendCommand(command);
					return;
				}
				catch (Exception ex)
				{
					proxy.Provider.TraceError(proxy, ErrorLevel.ExecuteError, ErrorSource.Internal, ex);
					throw;
				}
			}
		}

		/// <summary>
		/// Does nothing without a proxy. With a transaction, it locks this object, swaps the
		/// proxy's inner connection to the closed placeholder and clears threadTransaction.
		/// Otherwise it rolls back the proxy's active transaction when a local transaction also
		/// exists, then calls the base method.
		/// </summary>
		public override void Rollback2()
		{
			CoreConnection proxy = (CoreConnection)Proxy;
			if (proxy == null)
				return;

			if (Transaction != null)
			{
				lock (this)
				{
					DoDistributedUseContext(true);
					proxy.SetInnerConnection((Devart.Common.DbConnectionImpl)ClosedConnectionImpl.Instance, true);
					ConnectionStringHelper.Exchange(ref threadTransaction, null);
				}
			}
			else
			{
				PgSqlConnection connection = (PgSqlConnection)(object)proxy;
				if (connection.ActiveTransaction != null && LocalTransaction != null)
					connection.ActiveTransaction.Rollback();
				base.Rollback2();
			}
		}

		/// <summary>
		/// Uses COMMIT PREPARED with the stored GUID when PrepareTransaction has run since the last
		/// EnlistTransaction, and a plain COMMIT otherwise. The committed flag is set only after
		/// the statement succeeds, so after a failed commit Abort can still roll back.
		/// </summary>
		public override void Commit()
		{
			CoreConnection proxy = (CoreConnection)Proxy;
			if (proxy == null)
			{
				if (preparedTransactionGuid != System.Guid.Empty)
				{
					using (PgSqlResultReader command = new PgSqlResultReader(ServerConnection, string.Format("COMMIT PREPARED '{0}'", preparedTransactionGuid), true, true))
						SendCommand(command, false);
				}
				else
				{
					using (PgSqlResultReader command = new PgSqlResultReader(ServerConnection, "COMMIT", true, true))
						SendCommand(command, false);
				}
				preparedTransactionCommitted = true;
				return;
			}

			using (proxy.Provider.GetReadLock())
			{
				try
				{
					if (preparedTransactionGuid != System.Guid.Empty)
					{
						using (PgSqlResultReader command = new PgSqlResultReader(ServerConnection, string.Format("COMMIT PREPARED '{0}'", preparedTransactionGuid), true, true))
							SendCommand(command);
					}
					else
					{
						using (PgSqlResultReader command = new PgSqlResultReader(ServerConnection, "COMMIT", true, true))
							SendCommand(command);
					}
					preparedTransactionCommitted = true;
					return;
				}
				catch (Exception ex)
				{
					proxy.Provider.TraceError(proxy, ErrorLevel.ExecuteError, ErrorSource.Internal, ex);
					throw;
				}
			}
		}

        /// <summary>
        /// Returns immediately after a completed commit or abort. It uses the same proxy and
        /// no-proxy split as Commit, sending ROLLBACK PREPARED or ROLLBACK. Success sets the flag,
        /// so a second Abort does nothing.
        /// </summary>
        public override void Abort()
        {
            if (preparedTransactionCommitted)
                return;
            CoreConnection proxy = (CoreConnection)Proxy;
            if (proxy == null)
            {
                if (preparedTransactionGuid != System.Guid.Empty)
                {
                    using (PgSqlResultReader command = new PgSqlResultReader(ServerConnection, string.Format("ROLLBACK PREPARED '{0}'", preparedTransactionGuid), true, true))
                        SendCommand(command, false);
                }
                else
                {
                    using (PgSqlResultReader command = new PgSqlResultReader(ServerConnection, "ROLLBACK", true, true))
                        SendCommand(command, false);
                }
                preparedTransactionCommitted = true;
                return;
            }

            using (proxy.Provider.GetReadLock())
            {
                try
                {
                    if (preparedTransactionGuid != System.Guid.Empty)
                    {
                        using (PgSqlResultReader command = new PgSqlResultReader(ServerConnection, string.Format("ROLLBACK PREPARED '{0}'", preparedTransactionGuid), true, true))
                            SendCommand(command);
                    }
                    else
                    {
                        using (PgSqlResultReader command = new PgSqlResultReader(ServerConnection, "ROLLBACK", true, true))
                            SendCommand(command);
                    }
                    preparedTransactionCommitted = true;
                    return;
                }
                catch (Exception ex)
                {
                    proxy.Provider.TraceError(proxy, ErrorLevel.ExecuteError, ErrorSource.Internal, ex);
                    throw;
                }
            }
        }

		#region Accessors
		public ProtocolHandler ServerConnection
		{
			get
			{
				return serverConnection;
			}
		}

		/// <summary>
		/// True while the protocol is idle or inside a transaction. It is false when there is no
		/// handler and for any other protocol state.
		/// </summary>
		public bool IsReady
		{
			get
			{
				if (serverConnection != null)
				{
					if (serverConnection.State != ProtocolState.Idle)
						return serverConnection.State == ProtocolState.InTransaction;
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Reading this with no handler dereferences null and throws NullReferenceException.
		/// </summary>
		public ProtocolVersion ProtocolLevel
		{
			get
			{
				return ServerConnection.Version;
			}
		}

		/// <summary>
		/// Returns Session.IsConnected() when a stream exists and true when there is none.
		/// </summary>
		private bool IsTerminated
		{
			get
			{
				if (Session != null)
					return Session.IsConnected();
				return true;
			}
		}

		public PacketStream Session
		{
			get
			{
				if (ServerConnection == null)
					return null;
				return ServerConnection.Stream;
			}
		}

		public override string ServerVersion
		{
			get
			{
				return serverVersion;
			}
		}

		/// <summary>
		/// Reports UTF8 whenever the stream uses Encoding.UTF8, as ApplySessionSettings may set it.
		/// Otherwise it returns the configured CharacterSet, which can be empty.
		/// </summary>
		public string ClientEncoding
		{
			get 
			{
				if (Session != null && Session.GetEncoding() == Encoding.UTF8)
					return "UTF8";
				else
                    return Options.CharacterSet();
			}
		}

		internal bool IntegerDatetimes
		{
			get
			{
				return integerDatetimes;
			}
		}

		internal bool ByteaHexOutput
		{
			get
			{
				return byteaHexOutput;
			}
		}

		internal int GeometryOid
		{
			get
			{
				return geometryOid;
			}
		}

		internal int GeographyOid
		{
			get
			{
				return geographyOid;
			}
		}

		/// <summary>
		/// Creates the cache through ResetPool on first use.
		/// </summary>
		internal LargeObjectApi TypeCache
		{
			get
			{
                if (typeCache == null)
                    ResetPool();
				return typeCache;
			}
		}

		/// <summary>
		/// Recomputed from serverVersion on every read and used for all the zero-padded version
		/// comparisons in this class.
		/// </summary>
		public override string NormalizedVersion
		{
			get
			{
				return PgSqlUtils.NormalizeServerVersion(this.serverVersion);
			}
		}

		public override System.Data.ConnectionState State
		{
			get
			{
				return System.Data.ConnectionState.Open;
			}
		}

		public string Host
		{
			get
			{
				return Options.Database();
			}
		}

		public bool IsRedshift
		{
			get
			{
				return isRedshift;
			}
		}

		public bool IsVertica
		{
			get
			{
				return isVertica;
			}
		}

		/// <summary>
		/// Casts the options object stored by the constructor.
		/// </summary>
		public PgSqlConnectionOptions Options
		{
			get
			{
				return (PgSqlConnectionOptions)connectionOptions;
			}
		}
		#endregion Accessors		
	}

}
