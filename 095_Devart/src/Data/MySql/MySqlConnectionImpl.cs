/*
 * Wraps one physical MySQL session for a connection and drives it through its life: the
 * constructor hands the option values to Initialize and then copies per-session flags into the
 * session. The read-only properties report server, database, user and charset details, falling
 * back to empty strings or 0 once the session is gone. Transactions are handled by sending plain
 * statements, each ending in a '\0' character and encoded with the session's encoding, through
 * SendCommand followed by ReadResult. EnlistTransaction fills xaTransactionId and xaStarted, which
 * PrepareTransaction, CommitTransaction and RollbackTransaction then use to end the XA branch
 * before preparing, committing or rolling back.
 */
using System;
namespace Devart.Data.MySql
{
    using System.Data;
    using global::Devart.Common;
    using global::Devart.Data.MySql.Devart.Data.MySql98838;
    using System.Data.Common;

    /// <summary>
    /// Implements a physical database-specific connection for the MySql data provider.
    /// </summary>
    internal partial class MySqlConnectionImpl : InternalConnection
    {
        /// <summary>
        /// The physical session. CloseSession sets it to null, after which most getters return ""
        /// or 0 and ValidateSession throws.
        /// </summary>
        MySqlConnectionBase session;
        /// <summary>
        /// Set by EnlistTransaction and quoted into every XA statement; when the transaction is not
        /// XA it holds a plain GUID string that no statement uses.
        /// </summary>
        string xaTransactionId;
        /// <summary>
        /// True from a successful XA BEGIN until the next Xa_end, which clears it before sending,
        /// so XA END is sent at most once per branch.
        /// </summary>
        bool xaStarted;

        public MySqlConnectionImpl(MySqlOptions options, MySqlConnection connection)
        {
            // The options are stored before Initialize and Configure run.
            connectionOptions = options;

            // Every connection parameter comes from the same options object passed in.
            Initialize(connection, options.GetUserId(), options.GetPassword(), options.GetHost(), options.GetDatabase(), options.GetPort(), options.GetConnectionTimeout(), options.GetProtocol(), options.GetCompress(), options.GetEmbedded());
            // Configure reads Session directly, so it has to run after Initialize.
            Configure();
        }

        protected override void DisposeManaged(bool disposing)
        {
            // The session is closed only on managed disposal; a finalizer-style call with
            // disposing false leaves it alone.
            if (disposing)
            {
                CloseSession();
            }
        }

        /// <summary>
        /// Closes the connection to the DB.
        /// </summary>
        public void CloseSession()
        {
            // The before and after trace events bracket the close and are raised only when a
            // monitor object is attached.
            if (MonitorObject != null)
                CollectionFactory.TraceEvent(MonitorTracePoint.BeforeEvent, MonitorObject);

            if (session != null)
            {
                // Any error from Close is swallowed, and the finally block nulls the session
                // anyway, so the object always ends up closed: IsConnectionAlive then returns
                // false and ValidateSession throws.
                try
                {
                    session.Close();
                }
                catch {}
                finally
                {
                    session = null;
                }
            }

            if (MonitorObject != null)
                CollectionFactory.TraceEvent(MonitorTracePoint.AfterEvent, MonitorObject);
        }

        public void TransferSession(MySqlConnectionImpl other)
        {
            // The other connection is marked detached before its server process is killed through
            // this connection's session, and abandoned afterwards; this session must be open, or
            // the call throws NullReferenceException.
            other.Session.SetStatus(RowStatus.Detached);
            session.KillProcess(other.Session.GetSessionId());
            other.Session.Abandon();
            // Blocks the calling thread for 1000 ms before returning.
            System.Threading.Thread.Sleep(1000);
        }

        public void SendSessionId(int sessionId)
        {
            // Kills the given server process id through this session, then blocks for 1000 ms.
            session.KillProcess(sessionId);
            System.Threading.Thread.Sleep(1000);
        }

        public void ValidateSession()
        {
            // A closed session is reported as a MySqlException with code 2013.
            if (session == null)
                throw new MySqlException(2013);

            int errorCode = 0;
            string errorText = String.Empty;
            if (errorCode > 0)
                throw new MySqlException(errorCode, errorText);
        }

        /// <summary>
        /// Changes the current database for an open connection.
        /// </summary>
        /// <param name="databaseName">The name of the database to use instead of the current database.</param>
        public override void ChangeDatabase(string databaseName)
        {
            // Does nothing when the session is closed or when SqlStringHelper.IsEmpty treats the
            // name as empty.
            if (session != null && !SqlStringHelper.IsEmpty(databaseName))
                session.SelectDatabase(databaseName);
        }

        /// <summary>
        /// Whether the connection is still alive
        /// </summary>
        public bool IsConnectionAlive()
        {
            try
            {
                // Any exception thrown by the ping or by SetBroken turns into false rather than
                // escaping.
                return session != null && CheckSessionAlive();
            }
            catch { return false; }
        }

        /// <summary>
        /// Whether the connection is still alive
        /// </summary>
        public bool CheckSessionAlive()
        {
            if (session != null)
            {
                // A failed ping marks the connection broken before false is returned; a null
                // session returns false without marking anything.
                if (session.Ping())
                    return true;
                SetBroken();
                return false;
            }
            return false;
        }

        private MySqlConnection GetConnectionProxy()
        {
            // A null owner is allowed only while a transaction is current; in that case null is
            // returned to the caller.
            MySqlConnection connection = (MySqlConnection)GetOwner();
            if (connection == null && GetCurrentTransaction() == null)
            {
                throw new InvalidOperationException(ErrorMessages.GetString("InternalConnectionWithoutProxy"));
            }

            return connection;
        }

        /// <summary>
        /// Checks that connection has the same database as its proxy has.
        /// </summary>
        protected override void SyncDatabase()
        {
            // Change Database on connection.
            if (Session != null)
                if (ConnectionOptions.GetDatabase() != Session.GetDatabase())
                    ChangeDatabase(ConnectionOptions.GetDatabase());

            // The base check runs after any database switch has been made.
            base.SyncDatabase();
        }

        public override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            // Throws InvalidOperationException through GetConnectionProxy when there is no owner
            // and no current transaction.
            return new LocalTransaction(GetConnectionProxy(), isolationLevel);
        }

        protected override void FlushSession()
        {
            if (session != null)
                session.Flush();
        }

        protected override void OnSessionEvent(object value)
        {
        }

        protected override void ApplyConnectionSettings(DbConnectionOptions value)
        {
            MySqlOptions options = (MySqlOptions)value;
            // Database names are compared case-insensitively using the current culture; any
            // difference asks for a reset.
            if (String.Compare(options.GetDatabase(), SelectedDatabase, StringComparison.CurrentCultureIgnoreCase) != 0)
            {
                RequireReset();
            }
            // A charset of "auto", in any letter case, skips the charset check entirely.
            if (options.GetCharset().ToLower() != "auto")
            {
                // Example: options charset "utf8" with Unicode on and session charset "utf8mb4"
                // satisfies the first clause, since the names differ and the session is neither
                // utf8 nor utf8mb3, so a reset is required. Options "latin1" with Unicode on
                // against session "utf8" needs no reset. Options "latin1" with Unicode on against
                // session "latin1" triggers the second clause. The utf8 name checks are
                // case-sensitive.
                if (String.Compare(options.GetCharset(), CharacterSet, StringComparison.CurrentCultureIgnoreCase) != 0 && (!options.GetUnicode() || CharacterSet != "utf8" && CharacterSet != "utf8mb3") ||
                    String.Compare(options.GetCharset(), CharacterSet, StringComparison.CurrentCultureIgnoreCase) == 0 && options.GetUnicode() && CharacterSet != "utf8" && CharacterSet != "utf8mb3")
                {
                    RequireReset();
                }
            }
        }

        SshOptions GetSshOptions()
        {
            // SSH settings are built only for the Ssh protocol; otherwise null is returned.
            if (ConnectionOptions.GetProtocol() == MySqlProtocol.Ssh)
            {
                return new SshOptions(ConnectionOptions.GetSshHost(), ConnectionOptions.GetSshPort(), ConnectionOptions.GetSshUser(), ConnectionOptions.GetSshPassword(), ConnectionOptions.GetSshAuthenticationType(), ConnectionOptions.GetSshPrivateKey(), ConnectionOptions.GetSshHostKey(), ConnectionOptions.GetSshPassphrase(), ConnectionOptions.GetSshCipherList(), ConnectionOptions.GetSshHmacList());
            }
            return null;
        }

        SslSettings GetSslSettings()
        {
            // SSL settings apply both to direct SSL and to the HttpSsl tunnel.
            if (ConnectionOptions.GetProtocol() == MySqlProtocol.Ssl || ConnectionOptions.GetProtocol() == MySqlProtocol.HttpSsl)
            {
                return new SslSettings(ConnectionOptions.GetSslCACert(), ConnectionOptions.GetSslCert(), ConnectionOptions.GetSslKey(), ConnectionOptions.GetSslCipherList(), ConnectionOptions.GetSslTlsProtocol());
            }
            return null;
        }

        LoginInfo GetProxyInfo()
        {
            // Proxy login is used only when a proxy host is set.
            if (!SqlStringHelper.IsEmpty(ConnectionOptions.GetProxyHost()))
                return new LoginInfo(ConnectionOptions.GetProxyHost(), ConnectionOptions.GetProxyPort(), ConnectionOptions.GetProxyUser(), ConnectionOptions.GetProxyPassword());
            return null;
        }

        HttpOptions GetHttpOptions()
        {
            // Built only for plain Http with a non-empty URL; HttpSsl never gets HttpOptions, only
            // tunnel options.
            if (ConnectionOptions.GetProtocol() == MySqlProtocol.Http &&
                !string.IsNullOrEmpty(ConnectionOptions.GetHttpUrl()))
                return new HttpOptions(ConnectionOptions.GetHttpUrl(), ConnectionOptions.GetHttpUserName(), ConnectionOptions.GetHttpPassword(), ConnectionOptions.GetHttpProxyHost(), ConnectionOptions.GetHttpProxyPort(), ConnectionOptions.GetHttpProxyUser(), ConnectionOptions.GetHttpProxyPassword(), ConnectionOptions.GetHttpProxyDomain(), ConnectionOptions.GetHttpCompression(), ConnectionOptions.GetHttpTimeout());
            return null;
        }

        HttpTunnelOptions GetHttpTunnelOptions()
        {
            if ((ConnectionOptions.GetProtocol() == MySqlProtocol.Http || ConnectionOptions.GetProtocol() == MySqlProtocol.HttpSsl) &&
                !string.IsNullOrEmpty(ConnectionOptions.GetHttpUrl()))
            {
                // Any compression level above 0 turns on zlib in the tunnel; 0 or less turns it
                // off.
                bool zlibCompression = ConnectionOptions.GetHttpCompression() > 0;
                return new HttpTunnelOptions(ConnectionOptions.GetHttpUrl(), ConnectionOptions.GetHttpUserName(), ConnectionOptions.GetHttpPassword(), zlibCompression, ConnectionOptions.GetHttpTimeout());
            }
            return null;
        }

        protected MySqlOptions ConnectionOptions
        {
            // Cast on every access; throws InvalidCastException if the stored options are not
            // MySqlOptions.
            get { return (MySqlOptions)GetConnectionOptions(); }
        }

        /// <summary>
        /// Designates the physical connection to MySQL server.
        /// </summary>
        public MySqlConnectionBase Session
        {
            get { return session; }
        }

        public override string ServerVersion
        {
            get
            {
                // Raw version text from the server; ServerVersionString returns the same text
                // passed through CollationHelper.Unmask.
                if (session != null)
                    return session.GetServerVersion();
                else
                    return "";
            }
        }

        public override string ServerVersionString
        {
            get
            {
                if (session != null)
                    return CollationHelper.Unmask(session.GetServerVersion());
                else
                    return "";
            }
        }

        /// <summary>
        /// Returns extended server version information in integer format.
        /// </summary>
        public int ServerVersionNumber
        {
            get
            {
                // The parsed numeric version, or 0 when there is no session. CharacterSet also
                // depends on it.
                if (session != null)
                    return CollationHelper.ParseVersion(session.GetServerVersion());
                return 0;
            }
        }

        public string ConnectionDatabase
        {
            get
            {
                // Raw database info from the session; ConnectionDatabaseString is its unmasked
                // form.
                if (session != null)
                    return session.GetDatabaseInfo();
                else
                    return "";
            }
        }

        public string ConnectionDatabaseString
        {
            get
            {
                if (session != null)
                    return CollationHelper.Unmask(session.GetDatabaseInfo());
                else
                    return "";
            }
        }

        /// <summary>
        /// Gets the name of the current database or the database to be used after a connection is opened.
        /// </summary>
        public string SelectedDatabase
        {
            get
            {
                // Reads the session's current database, which ChangeDatabase and SyncDatabase
                // update.
                if (Session != null)
                    return Session.GetDatabase();
                return string.Empty;
            }
        }

        public string CharacterSet
        {
            get
            {
                // The charset name comes from the session's numeric charset id mapped for this
                // server version, so the same id can give different names on different servers.
                if (Session != null)
                    return CharsetMap.GetCharsetNameForServer(Session.GetCharsetId(), ServerVersionNumber);
                return string.Empty;
            }
        }

        public string ServerUserName
        {
            get
            {
                if (session != null)
                    return session.GetUserName();
                else
                    return "";
            }
        }

        public string ServerAddress
        {
            get
            {
                if (session != null)
                    return session.GetHostInfo();
                else
                    return "";
            }
        }

        /// <summary>
        /// Gets the current state of the connection.
        /// </summary>
        public override ConnectionState State
        {
            // Always reports Open, even after CloseSession has nulled the session.
            get { return ConnectionState.Open; }
        }

        internal void HandleSessionError(Exception exception)
        {
            MySqlException mySqlException = exception as MySqlException;
            // Only a MySqlException that ErrorClassifier rates as fatal marks the connection
            // broken; other exceptions are ignored here.
            if (mySqlException != null && ErrorClassifier.IsFatal(mySqlException))
                SetBroken();
        }

        void Configure()
        {
            // Copies three per-session flags from the options into the session.
            Session.SetAllowUserVariables(ConnectionOptions.GetAllowUserVariables());
            Session.SetIgnorePrepare(ConnectionOptions.GetIgnorePrepare());
            Session.SetFoundRows(ConnectionOptions.GetFoundRows());
        }

        protected override bool UsesSecureConnection
        {
            get { return ConnectionOptions.GetSecureConnection(); }
        }

        /// <summary>
        /// Starts a database transaction.
        /// </summary>
        public override void EnlistTransaction(Guid distributedId, System.Transactions.IsolationLevel isolationLevel)
        {
            // The owner is validated before anything is traced or sent.
            ValidateOwner(GetOwner());

            try
            {
                CollectionFactory.TraceTransaction(MonitorTracePoint.BeforeEvent, (IDbConnection)GetConnection());

                string query = "";
                byte[] bytes;

                // Unspecified sends no SET statement. Snapshot and Chaos reach the default branch
                // and throw NotSupportedException before any command is sent.
                if (isolationLevel != System.Transactions.IsolationLevel.Unspecified)
                {
                    switch (isolationLevel)
                    {
                        case System.Transactions.IsolationLevel.ReadCommitted:
                            query = "READ COMMITTED";
                            break;

                        case System.Transactions.IsolationLevel.ReadUncommitted:
                            query = "READ UNCOMMITTED";
                            break;

                        case System.Transactions.IsolationLevel.RepeatableRead:
                            query = "REPEATABLE READ";
                            break;

                        case System.Transactions.IsolationLevel.Serializable:
                            query = "SERIALIZABLE";
                            break;

                        default:
                            throw new NotSupportedException(
                                String.Format(
                                ErrorMessages.GetString("TransactionIsolationLevelNotSupported"), isolationLevel.ToString()));
                    }

                    // The '\0' terminator is part of the string, so it is included in the encoded
                    // bytes and in the length passed to SendCommand.
                    query = "SET SESSION TRANSACTION ISOLATION LEVEL " + query + '\0';

                    bytes = Session.GetEncoding().GetBytes(query);
                    Session.SendCommand(bytes, bytes.Length, false, null);
                    // Each result is read before the next command is sent, keeping requests and
                    // replies in step.
                    Session.ReadResult(false);
                }

                // XA mode depends on the inherited distributedTransactionId field; the
                // distributedId argument is only used to build the identifier.
                bool isXA = distributedTransactionId != Guid.Empty;

                Guid transactionId = Guid.NewGuid();
                // Example: a 36-character distributedId, a comma, and the second half of a new
                // 36-character GUID (Substring(18), which starts at its third dash) give a
                // 55-character identifier.
                if (isXA)
                    xaTransactionId =
                        distributedId.ToString() + "," +
                        transactionId.ToString().Substring(transactionId.ToString().Length / 2);
                else
                    xaTransactionId = transactionId.ToString();

                // XA mode opens a named branch with XA BEGIN; otherwise a plain BEGIN starts a
                // local transaction.
                if (isXA)
                    query = String.Format("XA BEGIN '{0}'" + '\0', xaTransactionId);
                else
                    query = "BEGIN" + '\0';

                bytes = Session.GetEncoding().GetBytes(query);
                Session.SendCommand(bytes, bytes.Length, false, null);
                Session.ReadResult(false);

                // Set only after BEGIN has succeeded, so a failed begin leaves xaStarted as it
                // was.
                xaStarted = isXA;

                CollectionFactory.TraceTransaction(MonitorTracePoint.AfterEvent, (IDbConnection)GetConnection());
            }
            catch (Exception ex)
            {
                // Errors are traced and rethrown unchanged; no rollback is attempted here.
                CollectionFactory.TraceError(ex, GetConnection());
                throw;
            }
        }

        public override void PrepareTransaction()
        {
            // When an XA branch is still open, it is ended before XA PREPARE is sent.
            LoaderHost owner = (LoaderHost)GetOwner();
            if (xaStarted)
                Xa_end();

            if (owner == null)
            {
                // Without an owner, the prepare runs without a lock and its exceptions propagate
                // without tracing.
                Xa_prepare();
                return;
            }

            // With an owner, the prepare runs under the owner's notifier lock, and any failure is
            // also raised on the notifier before being rethrown.
            using (owner.GetNotifier().Lock())
            {
                try
                {
                    Xa_prepare();
                    return;
                }
                catch (Exception ex)
                {
                    owner.GetNotifier().RaiseError(owner, ErrorSource.Transaction, ErrorSeverity.Error, ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Commits the database transaction.
        /// </summary>
        public override void CommitTransaction()
        {
            LoaderHost owner = (LoaderHost)GetOwner();

            // isXA comes from the field, not from xaStarted, so after PrepareTransaction has
            // already cleared xaStarted an XA COMMIT is still sent.
            bool isXA = distributedTransactionId != Guid.Empty;
            // Ends the branch only when PrepareTransaction has not done so already.
            if (xaStarted)
                Xa_end();

            if (owner == null)
            {
                try
                {
                    // Trace events are raised around the commit; on failure only the error trace
                    // is emitted before rethrowing.
                    CollectionFactory.TraceTransaction(MonitorTracePoint.BeforeEvent, (DbConnection)(LoaderHost)GetConnection());
                    Commit_execute(isXA);
                    CollectionFactory.TraceTransaction(MonitorTracePoint.AfterEvent, (DbConnection)(LoaderHost)GetConnection());
                }
                catch (Exception ex)
                {
                    CollectionFactory.TraceError(ex, GetConnection());
                    throw;
                }
            }
            else
            {
                // With an owner, the commit runs under its notifier lock, and errors are both
                // traced and raised on the notifier.
                using (owner.GetNotifier().Lock())
                {
                    try
                    {
                        CollectionFactory.TraceTransaction(MonitorTracePoint.BeforeEvent, (DbConnection)owner);
                        Commit_execute(isXA);
                        CollectionFactory.TraceTransaction(MonitorTracePoint.AfterEvent, (DbConnection)owner);
                    }
                    catch (Exception ex)
                    {
                        CollectionFactory.TraceError(ex, GetConnection());
                        owner.GetNotifier().RaiseError(owner, ErrorSource.Transaction, ErrorSeverity.Error, ex);
                        throw;
                    }
                }
            }
        }

        public override void RollbackTransaction()
        {
            LoaderHost owner = (LoaderHost)GetOwner();
            bool isXA = distributedTransactionId != Guid.Empty;

            if (xaStarted)
            {
                try
                {
                    // An error code of 1614 from XA END is ignored so the rollback can go ahead;
                    // any other error aborts the rollback.
                    Xa_end();
                }
                catch (MySqlException ex)
                {
                    if (ex.GetErrorCode() != 1614)
                        throw;
                }
            }

            if (owner == null)
            {
                try
                {
                    CollectionFactory.TraceEvent(MonitorTracePoint.BeforeEvent, (DbConnection)(LoaderHost)GetConnection());
                    Rollback_execute(isXA);
                    CollectionFactory.TraceEvent(MonitorTracePoint.AfterEvent, (DbConnection)(LoaderHost)GetConnection());
                }
                catch (Exception ex)
                {
                    CollectionFactory.TraceError(ex, GetConnection());
                    throw;
                }
            }
            else
            {
                // Mirrors CommitTransaction, including tracing and notifier error reporting under
                // the owner's lock.
                using (owner.GetNotifier().Lock())
                {
                    try
                    {
                        CollectionFactory.TraceEvent(MonitorTracePoint.BeforeEvent, (DbConnection)owner);
                        Rollback_execute(isXA);
                        CollectionFactory.TraceEvent(MonitorTracePoint.AfterEvent, (DbConnection)owner);
                    }
                    catch (Exception ex)
                    {
                        CollectionFactory.TraceError(ex, owner);
                        owner.GetNotifier().RaiseError(owner, ErrorSource.Transaction, ErrorSeverity.Error, ex);
                        throw;
                    }
                }
            }
        }

        public override bool IsCloseRequired
        {
            // A close is required only when pooling is disabled.
            get { return !ConnectionOptions.GetPooling(); }
        }

        void Xa_end()
        {
            // Cleared before the statement is sent, so a failing XA END is not retried by a later
            // commit or rollback.
            xaStarted = false;

            // The identifier is placed inside single quotes as it stands.
            string query = String.Format("XA END '{0}'" + '\0', xaTransactionId);
            byte[] bytes = Session.GetEncoding().GetBytes(query);
            Session.SendCommand(bytes, bytes.Length, false, null);
            Session.ReadResult(false);
        }

        void Xa_prepare()
        {
            // Unlike Xa_end, this does not touch xaStarted.
            string query = String.Format("XA PREPARE '{0}'" + '\0', xaTransactionId);
            byte[] bytes = Session.GetEncoding().GetBytes(query);
            Session.SendCommand(bytes, bytes.Length, false, null);
            Session.ReadResult(false);
        }

        void Commit_execute(bool isXA)
        {
            // Uses the stored identifier in XA mode and a plain COMMIT otherwise.
            string query = isXA ? String.Format("XA COMMIT '{0}'" + '\0', xaTransactionId) : "COMMIT" + '\0';
            byte[] bytes = Session.GetEncoding().GetBytes(query);
            Session.SendCommand(bytes, bytes.Length, false, null);
            Session.ReadResult(false);
        }

        void Rollback_execute(bool isXA)
        {
            // Uses the stored identifier in XA mode and a plain ROLLBACK otherwise.
            string query = isXA ? String.Format("XA ROLLBACK '{0}'" + '\0', xaTransactionId) : "ROLLBACK" + '\0';
            byte[] bytes = Session.GetEncoding().GetBytes(query);
            Session.SendCommand(bytes, bytes.Length, false, null);
            Session.ReadResult(false);
        }

        public override void AbortTransaction()
        {
            LoaderHost owner = (LoaderHost)GetOwner();

            // With no owner there is nothing to abort.
            if (owner == null)
                return;

            // While a transaction is current, nothing is sent to the server: the connection is
            // marked for pending close, the owner is switched to the shared closed inner
            // connection, and the enlistment is cleared.
            if (GetCurrentTransaction() != null)
            {
                SetPendingClose(true);
                owner.SetInternalConnection(ClosedInnerConnection.Instance, true);
                base.SetEnlistedTransaction(null);
                return;
            }

            MySqlConnection myConnection = (MySqlConnection)owner;
            // Otherwise the owner's active local transaction is rolled back, provided a proxy
            // exists, before the base abort runs.
            if (myConnection.activeTransaction != null && GetProxy() != null)
                myConnection.activeTransaction.Rollback();
            base.AbortTransaction();
        }
    }
}
