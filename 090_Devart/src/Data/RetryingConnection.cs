/*
 * Base class for connections to a remote data service: it opens and closes a session and runs work
 * under a retry policy for transient faults. Subclasses provide the service-specific parts:
 * resetting and closing the link, creating the command, and deciding which exceptions mean a lost
 * connection and how errors are wrapped. ExecuteWithRetry separates two kinds of failure. A lost
 * connection is reset once and the work runs again; a retryable network error is retried after a
 * growing, jittered delay, up to a maximum count. Everything else is wrapped by WrapException and
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Devart.Common;
using Devart.Data.Expressions;

namespace Devart.Data
{
  #region RetryingConnection class

  /// <summary>
  /// The RetryingConnection provides a base access to data from an information source.
  /// This class is abstract class and should not be instantiated directly.
  /// </summary>
  internal abstract class RetryingConnection : ConnectionBase, IDisposable
  {
    #region Fields
    /// <summary>
    /// recreateLock and canRecreate together control the reset of a lost connection inside
    /// ExecuteWithRetry.
    /// </summary>
    private readonly object recreateLock = new object();
    private bool canRecreate = true;
    private string database;
    /// <summary>
    /// A 32-digit hex GUID (format "N") made per instance and passed to the session.
    /// </summary>
    private string uniqueId;
    private ConnectionOptions connectionOptions;
    private SessionHandle session;
    private IColumnCollection currentCommand;
    private int commandTimeout = 60;
    /// <summary>
    /// 7 is only the initial value; the constructor replaces it with MaxRetryCount from the
    /// connection options.
    /// </summary>
    private int maxRetries = 7;

    protected abstract void ResetConnection();
    protected abstract void CloseSession();
    protected abstract IColumnCollection CreateCommand(INameMapper args);
    protected abstract int GetServerVersion(ConnectionOptions connectionOptions);
    protected abstract bool IsConnectionLost(Exception ex);
    protected abstract DbException WrapException(Exception ex);

    /// <summary>
    /// Static, so one instance is shared by every connection of every subclass.
    /// </summary>
    protected static IColumnCollection defaultFactory = new FakeCoreMetadata();
    #endregion

    internal RetryingConnection(ConnectionOptions connectionOptions, string instanceName)
    {
      if (String.IsNullOrEmpty(instanceName))
        throw new ArgumentNullException(instanceName);

      // The unique id is created before anything else and is kept for the life of this object,
      // including across reopen.
      uniqueId = Guid.NewGuid().ToString("N");
      this.database = instanceName;
      this.connectionOptions = connectionOptions;
      this.maxRetries = connectionOptions.MaxRetryCount;
    }

    #region Properties
    protected ConnectionOptions Settings => connectionOptions;

    public Command CurrentCommand => currentCommand;
    public Command DefaultFactory => defaultFactory;
    public SessionHandle Session => session;

    public virtual int CommandTimeout
    {
      get 
      { 
        return commandTimeout; 
      }
      set
      { 
        commandTimeout = value; 
      }
    }
    public virtual int MaxRetries
    {
      get 
      { 
        return maxRetries; 
      }
      set 
      {
        maxRetries = value;
      }
    }
    
    public bool IsReady => connectionOptions.CanAllowCancel();
    #endregion

    #region Methods
    public void Open()
    {
      try
      {
        // The connection is reset first, then the core connection, command and session are built
        // in that order, so the session is created only after the command.
        ExecuteWithRetry<int>(false, Recreate);
        INameMapper args = MakeCoreConnection(connectionOptions.CoreConnectionKind);
        currentCommand = CreateCommand(args);
        session = new SessionConnection(connectionOptions.SessionOptions, database, uniqueId);
      }
      catch (Exception ex)
      {
        // On any failure, the partly opened state is torn down before the wrapped exception is
        // thrown, so a later Open starts from no session and no command.
        CloseSession();
        if (session != null)
        {
          session.Dispose();
          session = null;
        }
        currentCommand = null;
        throw WrapException(ex);
      }
    }

    /// <summary>
    /// Safe to call repeatedly: once session is null, only CloseSession runs again. Dispose calls
    /// this as well.
    /// </summary>
    public void Close()
    {
      CloseSession();
      if (session != null)
      {
        session.Dispose();
        session = null;
        currentCommand = null;
      }
    }

    public virtual IDataReaderCore BuildStatement(SqlNode node, bool queryMultiple = false)
    {
      // Custom nodes are dispatched by their Tag string (null if the tag is not a string);
      // information-schema nodes become a SelectBuilder over their inner union or select; every
      // other type, stored procedures included, throws NotSupportedException.
      switch (node.Type)
      {
        case SqlNodeType.Custom:
          SqlCustomStatement customSt = (SqlCustomStatement)node;
          string customType = customSt.Tag as string;
          return BuildCustomStatement(customSt, customType);
        case SqlNodeType.InformationSchema:
          SqlInformationSchemaStatement infoSchemaSt = (SqlInformationSchemaStatement)node;
          if (infoSchemaSt.Statement.Type == SqlNodeType.Union)
            return new SelectBuilder<ConnectionBase>(this, (SqlUnion)infoSchemaSt.Statement);
          else
            return new SelectBuilder<ConnectionBase>(this, (SqlSelect)infoSchemaSt.Statement);
        case SqlNodeType.StoredProcedure:
        default:
          throw new NotSupportedException(string.Format("Statement type '{0}' is not supported.", node.Type));
      }
    }

    protected virtual IDataReaderCore BuildCustomStatement(SqlCustomStatement node, string type)
    {
      // Only the "local" type is handled, by the session's immediate reader; this needs Open to
      // have created the session.
      if (type != "local")
        throw new NotSupportedException(string.Format("Unknown type of custom operation: '{0}'.", type));
      else
        return Session.CreateImmediateReader(node, null);
    }

    public void Dispose()
    {
      Close();
    }

    #region transient-fault handling functions

    protected virtual bool IsRetryableError(Exception ex)
    {
      // Walks the chain of inner exceptions, but the first WebException with no response or an
      // HTTP response decides the result; it is not passed over.
      while (ex != null)
      {
        WebException webException = (ex as WebException);
        // With an HTTP response, only status 502, 503 or 504 can be retried; any other status, 500
        // included, returns false at once.
        if (webException != null && (webException.Response == null || webException.Response is HttpWebResponse))
        {
          if (webException.Response != null)
          {
            switch ((int)((HttpWebResponse)webException.Response).StatusCode)
            {
              case 502:
              case 503:
              case 504:
                return true;
              default:
                return false;
            }
          }
          // With no response, the transport status decides: name resolution, connect, send,
          // pipeline, cancel, closed, keep-alive, timeout and unknown errors can be retried.
          switch (webException.Status)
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
        else if (ex.Message.Equals("The request was aborted: Could not create SSL/TLS secure channel."))
        {
          // A failed TLS handshake is recognised only by this exact message text, so a localized
          // or reworded message is not retried.
          return true;
        }

        // Any other exception defers to its inner exception, and the chain ending means no retry.
        ex = ex.InnerException;
      }
      return false;
    }

    /// <summary>
    /// Default hooks: no options to report, and applying options always reports failure. Subclasses
    /// override them.
    /// </summary>
    protected virtual bool TryApplyOptions(Dictionary<string, string> options)
    {
      return false;
    }

    protected virtual Dictionary<string, string> GetOptions()
    {
      return null;
    }

    protected TResult ExecuteWithRetry<TResult>(Func<TResult> func)
    {
      return ExecuteWithRetry<TResult>(true, func);
    }

    protected virtual int BaseRetryDelay => 300;

    protected TResult ExecuteWithRetry<TResult>(bool recreate, Func<TResult> func)
    {
      return ExecuteWithRetry(true, MaxRetries, func);
    }

    protected TResult ExecuteWithRetry<TResult>(bool recreate, int maxRetryCount, Func<TResult> func)
    {
      int retryCount = 0;
      // The cap is in milliseconds: 300,000 ms, or five minutes, per wait.
      int maxInterval = 300 * 1000;

      while (true)
      {
        TResult result;

        try
        {
          return result = func();
        }
        catch (Exception ex)
        {
          // A lost connection does not count against retryCount: the connection is reset under the
          // lock and the work runs again right away. recreate is then set false, so a second loss
          // in the same call is wrapped and thrown.
          if (IsConnectionLost(ex))
          {
            if (!recreate)
              throw WrapException(ex);
            lock (recreateLock)
            {
              if (canRecreate)
              {
                canRecreate = false;
                recreate = false;
                ResetConnection();
                canRecreate = true;
                continue;
              }
              else
                throw WrapException(ex);
            }
          }
          else if (IsRetryableError(ex) && retryCount < maxRetryCount)
          {
            // The delay is exponential backoff plus jitter: with the default base of 300, pass 0
            // waits 300 + 0..299 ms, pass 3 waits 2400 + 0..299 ms, and from pass 10 (1024 × 300 =
            // 307,200) the wait is held at 300,000 ms. The jitter modulus is never above 1000.
            int interval = (1 << retryCount) * BaseRetryDelay
                         + Math.Abs(Environment.TickCount % (BaseRetryDelay < 1000 ? BaseRetryDelay : 1000));
            if (interval > maxInterval)
              interval = maxInterval;
            // The lower clamp keeps every wait at least one base delay.
            if (interval < BaseRetryDelay)
              interval = BaseRetryDelay;
            System.Threading.Thread.Sleep(interval);
            retryCount++;
          }
          else
            throw WrapException(ex);
        }
      }
    }

    /// <summary>
    /// Determines connection core kind to use
    /// </summary>
    private static INameMapper MakeCoreConnection(string coreConnection)
    {
      // Only an http or https URI gives an HttpCoreConnection; an empty setting or any other
      // scheme gives null, and a string that is not a valid URI throws in the Uri constructor.
      if (!String.IsNullOrEmpty(coreConnection))
      {
        Uri uri = new Uri(coreConnection);
        if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
          return new HttpCoreConnection(coreConnection);
      }
      return null;
    }

    protected Stream ToStream(string str)
    {
      MemoryStream memStream = new MemoryStream();
      UTF8Encoding encoding = new UTF8Encoding();
      byte[] bytes = encoding.GetBytes(str);
      memStream.Write(bytes, 0, bytes.Length);
      // The position is rewound so the caller reads the UTF-8 bytes from the start.
      memStream.Position = 0;
      return memStream;
    }

    /// <summary>
    /// Adapts ResetConnection to the Func&lt;int&gt; that ExecuteWithRetry expects; the returned 1
    /// is not otherwise used.
    /// </summary>
    int Recreate()
    {
      ResetConnection();
      return 1;
    }

    #endregion
    #endregion
  }
  #endregion RetryingConnection class
}
