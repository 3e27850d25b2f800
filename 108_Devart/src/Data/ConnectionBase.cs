/*
 * Provides the shared lifecycle for a schema connection. Open logs in through the retry loop,
 * builds an optional URL schema source and a data reader from it, then creates the session object.
 * Close and Dispose log out and drop that session. Subclasses supply login, logout, reader
 * creation, error tests and exception conversion. ExecuteWithRetry wraps an operation so that an
 * unauthorized error triggers one re-login under a shared lock, retryable network errors sleep
 * with growing delays, and anything else is converted and thrown.
 */
namespace Devart.Data {
  using System;
  using System.Collections.Generic;
  using System.Data.Common;
  using System.Net;
  using Devart.Data.Expressions;
  
  using Devart.Common;

  internal abstract class ConnectionBase : ISchemaConnection, IDisposable {
    #region Fields

    private readonly object initConnectionLock;
    private bool _needInitConnection;
    private readonly string _providerName;
    private readonly string _internalSessionId;
    private ConnectionOptions _options;
    private DBAccess _DBAccess;
    private CommandOptions _reader;
    /// <summary>
    /// Shared by every instance; it is set once by the static constructor and returned by
    /// GetDefaultFactory.
    /// </summary>
    protected static CommandOptions defaultFactory;
    #endregion

    protected abstract void Login();
    protected abstract void Logout();
    protected abstract CommandOptions CreateDataReader(SchemaSource source);
    protected abstract int ComputeConnectionHash(ConnectionOptions connection);
    protected abstract bool IsUnauthorized(Exception ex);
    protected abstract DbException ConvertException(Exception ex);

    static ConnectionBase() {
      defaultFactory = new DefaultCommandOptions();
    }

    /// <summary>
    /// Returned by GetCommandTimeout; it is 60 unless SetCommandTimeout changes it.
    /// </summary>
    private int _retryTimeout = 60;
    /// <summary>
    /// Starts at 7, but the constructor replaces it with options.Retries(). It caps the
    /// sleep-and-retry attempts for network errors.
    /// </summary>
    private int _retriesLimit = 7;

    internal ConnectionBase(ConnectionOptions options, string providerName) {
      if (string.IsNullOrEmpty(providerName))
        throw new ArgumentNullException(providerName);
      this.initConnectionLock = new object();
      this._needInitConnection = true;
      this._providerName = providerName;
      // Holds 32 hex digits without dashes ("N" format). It is unique per instance and is handed
      // to the session object created in Open.
      this._internalSessionId = Guid.NewGuid().ToString("N");
      this._options = options;
      this._retriesLimit = options.Retries();
    }

    protected ConnectionOptions GetOptions() {
      return this._options;
    }

    public CommandOptions GetReader() {
      return this._reader;
    }

    public CommandOptions GetDefaultFactory() {
      return defaultFactory;
    }

    public DBAccess GetSession() {
      return this._DBAccess;
    }

    public virtual int GetCommandTimeout() {
      return this._retryTimeout;
    }

    public virtual void SetCommandTimeout(int value) {
      this._retryTimeout = value;
    }

    public virtual int GetMaxRetries() {
      return this._retriesLimit;
    }

    public virtual void SetMaxRetries(int value) {
      this._retriesLimit = value;
    }

    public bool IsEnabled() {
      return _options.DesignMode();
    }

    public void Open() {
      try {
        // needInit is false here, so an unauthorized error during the first login is thrown
        // instead of being answered with another login.
        ExecuteWithRetry<int>(false, DoLogin);

        // The source is null unless the options name an http or https URI, and CreateDataReader
        // receives that null.
        SchemaSource source = CreateSchemaSource(_options.MetaSchemaType());
        this._reader = CreateDataReader(source);
        this._DBAccess = new DBAccessImpl(_options.CacheMode(), _providerName, _internalSessionId);
      }
      catch (Exception ex) {
        // Any failure in login, reader or session setup is rolled back: the partial session is
        // disposed and the reader cleared before the converted exception is thrown.
        Logout();
        if (_DBAccess != null) {
          _DBAccess.Dispose();
          _DBAccess = null;
        }
        _reader = null;
        throw ConvertException(ex);
      }
    }

    /// <summary>
    /// Logout runs on every call, even when nothing is open. The reader is only cleared together
    /// with an existing session.
    /// </summary>
    public void Close() {
      Logout();
      if (this._DBAccess != null) {
        this._DBAccess.Dispose();
        this._DBAccess = null;
        this._reader = null;
      }
    }

    public virtual DataCommand CreateStatement(SqlNode node, bool nested = false) {
      switch (node.Type) {
        case SqlNodeType.Custom:
          SqlCustomStatement customNode = (SqlCustomStatement)node;
          string tag = customNode.Tag as string;
          return CreateCustomStatement(customNode, tag);
        case SqlNodeType.InformationSchema:
          SqlInformationSchemaStatement infoSchemaNode = (SqlInformationSchemaStatement)node;
          // The wrapped statement must be a union or a select; any other node type fails on the
          // cast with InvalidCastException.
          if (infoSchemaNode.Statement.Type == SqlNodeType.Union)
            return new NativeTableStatement<ISchemaConnection>(this, (SqlUnion)infoSchemaNode.Statement);
          else
            return new NativeTableStatement<ISchemaConnection>(this, (SqlSelect)infoSchemaNode.Statement);
        case SqlNodeType.StoredProcedure:
        default:
          throw new NotSupportedException(string.Format("Statement type '{0}' is not supported.", node.Type));
      }
    }

    protected virtual DataCommand CreateCustomStatement(SqlCustomStatement customNode, string tag) {
      // Only the tag "local" is handled. A null or non-string tag also ends in
      // NotSupportedException.
      if (tag == "local")
        return GetSession().CreateCustomAccess(customNode, null);
      else
        throw new NotSupportedException(string.Format("Unknown type of custom operation: '{0}'.", tag));
    }

    public void Dispose() {
      Close();
    }

    protected virtual bool IsRetryable(Exception ex) {
      // Walks the exception and each inner exception. The first WebException that carries an HTTP
      // response decides the outcome on its own.
      for (Exception connErr = ex; connErr != null; connErr = connErr.InnerException)
      {
        WebException webErr = connErr as WebException;

        if (webErr != null)
        {
          if (webErr.Response != null)
          {
            if (webErr.Response is HttpWebResponse)
            {
              // Only 502, 503 and 504 (bad gateway, service unavailable, gateway timeout) count.
              // Any other status, for example 404, stops the walk with false.
              int errCode = (int)((HttpWebResponse)webErr.Response).StatusCode;
              switch (errCode) {
                case 502:
                case 503:
                case 504:
                  return true;
              }
              return false;
            }
          }
          else {
            // With no response at all, transport failures such as name resolution, connect or
            // timeout errors are retryable. Every other status ends the walk with false.
            switch (webErr.Status)
            {
              case WebExceptionStatus.NameResolutionFailure:
              case WebExceptionStatus.ConnectFailure:
              case WebExceptionStatus.SendFailure:
              case WebExceptionStatus.PipelineFailure:
              case WebExceptionStatus.RequestCanceled:
              case WebExceptionStatus.ConnectionClosed:
              case WebExceptionStatus.KeepAliveFailure:
              case WebExceptionStatus.Timeout:
              case WebExceptionStatus.UnknownError:
                return true;
              default:
                return false;
            }
          }
        }
        // Matched by exact text, so this test depends on the runtime's English message.
        if (connErr.Message.Equals("The request was aborted: Could not create SSL/TLS secure channel."))
          return true;
      }
      return false;
    }

    protected virtual bool IsRetryableHeaders(Dictionary<string, string> formElements) {
      return false;
    }

    protected virtual Dictionary<string, string> GetDefaultHeaders() {
      return null;
    }

    protected T ExecuteWithRetry<T>(Func<T> operation) {
      return ExecuteWithRetry<T>(true, operation);
    }

    protected virtual int GetRetryDelayBase() {
      return 300;
    }

    protected T ExecuteWithRetry<T>(bool needInit, Func<T> operation) {
      // needInit decides whether a 401 triggers a re-login.
      return ExecuteWithRetryAttempts<T>(needInit, GetMaxRetries(), operation);
    }

    protected T ExecuteWithRetryAttempts<T>(bool check, int retryLimit, Func<T> operation) {
      int retryCount = 0;
      // Upper bound on a single sleep, in milliseconds (five minutes).
      int currentRetryLimit = 300000;
      while (true) {
        try {
          return operation();
        }
        catch (Exception ex) {
          // Allows at most one re-login per call: check is cleared before Login runs. A second
          // unauthorized error, or one that arrives with check false, skips the retry and reaches
          // the throw below.
          if (IsUnauthorized(ex)) {
            if (check) {
              // _needInitConnection keeps concurrent callers from logging in at the same time. The
              // flag is set again whether Login returns or throws.
              lock (this.initConnectionLock) {
                if (this._needInitConnection) {
                  this._needInitConnection = false;
                  check = false;
                  try {
                    Login();
                  }
                  finally {
                    this._needInitConnection = true;
                  }
                  continue;
                }
              }
            }
          }
          else if (IsRetryable(ex) && retryCount < retryLimit) {
            // Adds jitter to an exponential backoff: the base delay is doubled per attempt, plus
            // TickCount modulo min(base, 1000). With a base of 300, attempt 0 waits 300 to 599 ms
            // and attempt 3 waits 2400 to 2699 ms.
            int timeout = (1 << retryCount) * GetRetryDelayBase() + Math.Abs(Environment.TickCount % (GetRetryDelayBase() < 1000 ? GetRetryDelayBase() : 1000));
            if (timeout > currentRetryLimit)
              timeout = currentRetryLimit;
            if (timeout < GetRetryDelayBase())
              timeout = GetRetryDelayBase();
            System.Threading.Thread.Sleep(timeout);
            ++retryCount;
            continue;
          }
          // Reached for non-retryable errors, exhausted retries and unauthorized errors that got
          // no re-login.
          throw ConvertException(ex);
        }
      }
    }

    private static SchemaSource CreateSchemaSource(string metaSchemaType) {
      if (!string.IsNullOrEmpty(metaSchemaType)) {
        // Throws UriFormatException for a value that is not an absolute URI. Schemes other than
        // http and https yield null.
        Uri uri = new Uri(metaSchemaType);
        if (uri.Scheme == "http" || uri.Scheme == "https")
          return new UrlSchemaSource(metaSchemaType);
      }
      return null;
    }

    protected System.IO.Stream CreateBodyStream(String input) {
      System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();

      // Write data into the internal stream
      System.Text.Encoding encoding = System.Text.Encoding.UTF8;
      byte[] buf = encoding.GetBytes(input);
      memoryStream.Write(buf, 0, buf.Length);
      // Rewound so that a reader starts at the first byte. The caller owns the stream and disposes
      // it.
      memoryStream.Position = 0;

      return memoryStream;
    }

    /// <summary>
    /// Adapts Login to the Func&lt;T&gt; shape that ExecuteWithRetry needs; the returned 1 is
    /// ignored.
    /// </summary>
    private int DoLogin() {
      Login();
      return 1;
    }
  }
}
