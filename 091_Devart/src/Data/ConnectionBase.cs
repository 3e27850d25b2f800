/*
 * Provides the shared connection lifecycle and retry machinery that concrete providers build on.
 * Connect runs the provider's ResetState through the retry loop, then builds a metadata executor
 * from the configured metadata server and opens a file-backed local session. If any of these steps
 * fails, all three are rolled back and the provider's translated exception is thrown. Provider
 * calls go through Execute or ExecuteWithRetry. These allow one state reset for errors the
 * provider flags with ShouldRetry, and jittered exponential backoff for transient network errors.
 * CreateStatement turns custom and information-schema nodes into commands.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Devart.Data
{
  internal abstract class ConnectionBase : Connection, IDisposable
  {
    /// <summary>
    /// Throws for a null or empty provider name. Each instance gets a fresh 32-hex-digit session id
    /// ("N" format) that names its local session. The retry count from the options replaces the
    /// field's default of 7.
    /// </summary>
    internal ConnectionBase(ConnectionOptions options, string providerName)
    {
      if (string.IsNullOrEmpty(providerName)) throw new ArgumentNullException("providerName");
      this.syncRoot = new object();
      this.canReset = true;
      this.providerName = providerName;
      this.sessionId = Guid.NewGuid().ToString("N");
      this.options = options;
      this.maxRetries = options.GetFailoverRetries();
    }

    protected ConnectionOptions ConnectionInfo
    {
      get { return options; }
    }

    public MetadataSource Executor
    {
      get { return executor; }
    }

    public MetadataSource DefaultExecutor
    {
      get { return ConnectionBase.SharedExecutor; }
    }

    public LocalSession Session
    {
      get { return session; }
    }

    public virtual int CommandTimeout
    {
      get { return this.commandTimeout; }
      set { this.commandTimeout = value; }
    }

    public virtual int MaxRetries
    {
      get { return this.maxRetries; }
      set { this.maxRetries = value; }
    }

    public bool CanConnect
    {
      get { return options.GetUtcDates(); }
    }

    public void Connect()
    {
      try
      {
        // allowReset is false here because InitializeState is itself the reset. An exception that
        // ShouldRetry flags is translated and thrown instead of triggering another reset, while
        // transient errors still back off and retry.
        this.ExecuteWithRetry<int>(false, this.InitializeState);
        // Null when no metadata server is set or its scheme is not http or https. A malformed URL
        // throws UriFormatException, which the catch below translates.
        Devart.Data.ConnectionInfo connectionInfo = ConnectionBase.ParseMetadataServer(options.GetMetadataServer());
        executor = this.CreateExecutor(connectionInfo);
        session = new FileLocalSession(options.GetCacheFolder(), providerName, sessionId);
      }
      catch (Exception ex)
      {
        // Undoes partial setup so a failed Connect leaves neither a session nor an executor
        // behind.
        this.ResetConnection();
        if (session != null)
        {
          session.Dispose();
          session = null;
        }
        executor = null;
        throw this.TranslateException(ex);
      }
    }

    public void Disconnect()
    {
      // The executor is cleared only inside the session check; after a successful Connect both are
      // set together.
      this.ResetConnection();
      if (session != null)
      {
        session.Dispose();
        session = null;
        executor = null;
      }
    }

    public virtual Command CreateStatement(Devart.Data.Expressions.SqlNode statement, bool schemaOnly = false)
    {
      // Only Custom and InformationSchema nodes are handled; every other type falls through to the
      // NotSupportedException below.
      switch (statement.Type)
      {
        case Devart.Data.Expressions.SqlNodeType.Custom:
          Devart.Data.Expressions.SqlCustomStatement customStatement = (Devart.Data.Expressions.SqlCustomStatement)statement;
          // A tag that is not a string becomes null, which CreateCustomStatement rejects as
          // unknown.
          string tag = customStatement.Tag as string;
          return this.CreateCustomStatement(customStatement, tag);

        case Devart.Data.Expressions.SqlNodeType.InformationSchema:
          Devart.Data.Expressions.SqlInformationSchemaStatement infStatement = (Devart.Data.Expressions.SqlInformationSchemaStatement)statement;
          // The inner statement is either a UNION or a plain SELECT; the cast in the second branch
          // throws if it is neither.
          if (infStatement.Statement.Type == Devart.Data.Expressions.SqlNodeType.Union) return new InformationSchemaCommand<Connection>((Connection)this, (Devart.Data.Expressions.SqlUnion)infStatement.Statement);
          return new InformationSchemaCommand<Connection>((Connection)this, (Devart.Data.Expressions.SqlSelect)infStatement.Statement);
      }

      throw new NotSupportedException(string.Format("Statement type '{0}' is not supported.", (object)statement.Type));
    }

    protected abstract void ResetState();
    protected abstract void ResetConnection();
    protected abstract MetadataSource CreateExecutor(Devart.Data.ConnectionInfo connectionInfo);
    protected abstract int GetConnectionHash(ConnectionOptions options);
    protected abstract bool ShouldRetry(Exception exception);
    protected abstract DbException TranslateException(Exception exception);
    public void Dispose() { this.Disconnect(); }

    protected virtual Command CreateCustomStatement(Devart.Data.Expressions.SqlCustomStatement statement, string tag)
    {
      // Only the "local" tag is recognised here. Those commands run against Session, which exists
      // only after a successful Connect.
      if (tag == "local") return this.Session.CreateLocalCommand(statement, null);
      throw new NotSupportedException(string.Format("Unknown type of custom operation: '{0}'.", (object)tag));
    }
    /// <summary>
    /// Creates the one DefaultMetadataSource that DefaultExecutor returns for every instance.
    /// </summary>
    static ConnectionBase() { ConnectionBase.SharedExecutor = new DefaultMetadataSource(); }

    protected virtual bool IsTransientError(Exception exception)
    {
      // Walks the exception and its inner exceptions, returning true at the first one judged
      // transient.
      while (exception != null)
      {
        WebException we = exception as WebException;
        if (null != we)
        {
          // No response means the request never got an HTTP answer. Only the listed network
          // statuses count as transient, and any other status ends the walk with false without
          // checking inner exceptions.
          if (we.Response == null)
          {
            switch (we.Status)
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
            }

            return false;
          }

          // With an HTTP response, only 502, 503 and 504 count; any other status returns false at
          // once. A WebException whose response is not HTTP falls through to the message check and
          // then to its inner exception.
          HttpWebResponse response = we.Response as HttpWebResponse;
          if (response != null)
          {
            switch ((int)response.StatusCode)
            {
              case 502:
              case 503:
              case 504:
                return true;
            }

            return false;
          }
        }

        // Matches the exact framework message for a failed TLS handshake, which is treated as
        // transient.
        if (exception.Message.Equals("The request was aborted: Could not create SSL/TLS secure channel.")) return true;
        exception = exception.InnerException;
      }

      return false;
    }

    protected virtual bool IsRetryableResponse(Dictionary<string, string> headers) { return false; }
    protected virtual Dictionary<string, string> GetRequestHeaders() { return null; }

    protected T Execute<T>(Func<T> action)
    {
      // Provider calls allow one state reset per call, unlike Connect.
      return this.ExecuteWithRetry<T>(true, action);
    }

    protected virtual int RetryBaseDelay
    {
      // Base delay in milliseconds for the backoff in ExecuteWithRetryLimit.
      get { return 300; }
    }

    protected T ExecuteWithRetry<T>(bool allowReset, Func<T> action)
    {
      return this.ExecuteWithRetryLimit<T>(allowReset, this.MaxRetries, action);
    }

    /// <summary>
    /// maxAttempts counts retries after the first try, so a transient error allows up to
    /// maxAttempts + 1 invocations. A retry after a state reset does not use up an attempt.
    /// </summary>
    protected T ExecuteWithRetryLimit<T>(bool allowReset, int maxAttempts, Func<T> action)
    {
      int attempt = 0;
      int maxDelay = 300000;
      while (true)
      {
        try
        {
          T result = action.Invoke();
          return result;
        }
        catch (Exception ex)
        {
          // ShouldRetry marks errors the provider recovers from by resetting state. Each call gets
          // at most one reset, because allowReset is then cleared, after which the action runs
          // again.
          if (this.ShouldRetry(ex))
          {
            if (allowReset)
            {
              // The lock serialises resets across threads, and canReset is false only while
              // ResetState runs. The lock is re-entrant, so a nested call from ResetState on the
              // same thread finds canReset false and throws instead of resetting recursively.
              lock (syncRoot)
              {
                if (canReset)
                {
                  canReset = false;
                  allowReset = false;
                  try
                  {
                    this.ResetState();
                  }
                  finally
                  {
                    canReset = true;
                  }
                  continue;
                }
              }
            }

            // With no reset allowed or available, the error is translated and thrown without a
            // transient-error check.
            throw this.TranslateException(ex);
          }

          if (this.IsTransientError(ex) && attempt < maxAttempts)
          {
            // Exponential backoff plus jitter from the tick count modulo min(base, 1000), with
            // Math.Abs covering a negative tick count. With the default base of 300, attempt 0
            // waits 300 to 599 ms and attempt 3 waits 2400 to 2699 ms. From attempt 10 (1024 × 300
            // = 307200) the wait is capped at 300000 ms.
            int delayMs = (1 << attempt) * this.RetryBaseDelay + Math.Abs(Environment.TickCount % (this.RetryBaseDelay < 1000 ? this.RetryBaseDelay : 1000));
            if (delayMs > maxDelay) delayMs = maxDelay;
            // Keeps the wait at no less than one base delay.
            if (delayMs < this.RetryBaseDelay) delayMs = this.RetryBaseDelay;
            Thread.Sleep(delayMs);
            attempt++;
            continue;
          }

          throw this.TranslateException(ex);
        }
      }
    }

    private static Devart.Data.ConnectionInfo ParseMetadataServer(string url)
    {
      if (!string.IsNullOrEmpty(url))
      {
        Uri uri = new Uri(url);
        // Only http and https URLs yield connection info; any other scheme returns null, the same
        // as an empty setting.
        if (uri.Scheme == "http" || uri.Scheme == "https") return new HttpConnectionInfo(url);
      }

      return null;
    }

    /// <summary>
    /// Encodes the text as UTF-8 without a byte-order mark into a new memory stream and rewinds it
    /// to the start, ready to read as a request body. The caller disposes it.
    /// </summary>
    protected Stream ToStream(string text)
    {
      MemoryStream result = new MemoryStream();
      Encoding encoding = Encoding.UTF8;
      byte[] buffer = encoding.GetBytes(text);
      result.Write(buffer, 0, buffer.Length);
      result.Position = 0L;
      return result;
    }

    /// <summary>
    /// Adapts ResetState to the Func&lt;T&gt; shape ExecuteWithRetry needs; the return value is not
    /// used.
    /// </summary>
    private int InitializeState()
    {
      this.ResetState();
      return 1;
    }

    private readonly object syncRoot;
    /// <summary>
    /// True except while a reset is running; guarded by syncRoot.
    /// </summary>
    private bool canReset;
    private string providerName;
    private string sessionId;
    private ConnectionOptions options;
    private LocalSession session;
    private MetadataSource executor;
    private int commandTimeout = 60;
    private int maxRetries = 7;

    protected static MetadataSource SharedExecutor;
  }
}
