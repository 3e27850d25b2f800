/*
 * Base for connections that run service calls through a retry loop. Open resets the connection
 * with transient-error retries only, creates the REST metadata service and reader, then creates
 * the session; any failure tears these down and rethrows a converted DbException. Execute and
 * ExecuteWithRetry run a call, rebuild the connection once for exceptions the subclass marks
 * retryable, and wait with growing delays for transient web errors. Subclasses decide which
 * exceptions are retryable, how to reset and how to convert errors.
 */
using Devart.Data.Expressions;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Net;
using System.Threading;

namespace Devart.Data
{
  internal abstract class RequestExecutor : BaseCommand, IDisposable
  {
    private readonly object gate;
    /// <summary>
    /// True while no reset is in progress. A thread that finds it false under the lock does not
    /// start another reset.
    /// </summary>
    private bool open;
    private string _packageId;
    private string _sessionGuid;
    private ConnectionOptions options;
    private Session session;
    private ObjectRegistry reader;
    protected static ObjectRegistry defaultFormatter;
    private int commandTimeout = 60;
    /// <summary>
    /// The constructor replaces this default with options.RetryCount.
    /// </summary>
    private int maxRetries = 7;

    protected abstract void ResetConnection();

    protected abstract void ReleaseResources();

    protected abstract ObjectRegistry CreateReader(MetadataStorage storage);

    protected abstract int GetMaxRetries(ConnectionOptions options);

    protected abstract bool IsRetryableException(Exception ex);

    protected abstract DbException ConvertException(Exception ex);

    static RequestExecutor()
    {
      RequestExecutor.defaultFormatter = (ObjectRegistry) new DefaultObjectRegistry();
    }

    internal RequestExecutor(ConnectionOptions options, string packageId)
    {
      if (string.IsNullOrEmpty(packageId))
        throw new ArgumentNullException("packageId");
      gate = new object();
      open = true;
      _packageId = packageId;
      _sessionGuid = Guid.NewGuid().ToString("N");
      this.options = options;
      maxRetries = options.RetryCount;
    }

    protected ConnectionOptions Connection => this.options;

    public ObjectRegistry Reader => reader;

    public ObjectRegistry DefaultFormatter => RequestExecutor.defaultFormatter;

    public Session Session => session;

    public virtual int CommandTimeout => commandTimeout;

    public virtual void SetCommandTimeout(int value) => commandTimeout = value;

    public virtual int MaxRetries => maxRetries;

    public virtual void SetMaxRetries(int value) => maxRetries = value;

    /// <summary>
    /// Follows the session, not the open flag used by the retry loop.
    /// </summary>
    public bool IsOpen => this.session != null;

    public void Open()
    {
      try
      {
        // Restarts are off here, so a retryable failure during the first reset is converted and
        // thrown; only transient web errors are retried.
        this.ExecuteWithRetry<int>(false, new Func<int>(this.ResetConnectionWrapped));
        // Yields null for an empty URL or a scheme other than http or https, and the reader is
        // created with that null.
        MetadataStorage storage = RequestExecutor.CreateRestService(this.options.Url);
        this.reader = this.CreateReader(storage);
        this.session = (Session) new RestSession(this.options.SessionInfo, this._packageId, this._sessionGuid);
      }
      catch (Exception ex)
      {
        // Cleanup runs in the same order as Close before the exception is converted and rethrown.
        this.ReleaseResources();
        if (this.session != null)
        {
          this.session.Dispose();
          this.session = (Session) null;
        }
        this.reader = (ObjectRegistry) null;
        throw this.ConvertException(ex);
      }
    }

    public void Close()
    {
      this.ReleaseResources();
      if (this.session != null)
      {
        this.session.Dispose();
        this.session = (Session) null;
        this.reader = (ObjectRegistry) null;
      }
    }

    public virtual IAbstractConnectionInfo TranslateStatement(
      SqlNode statement,
      bool schemaOnly = false)
    {
      // Custom statements go to TranslateCustomStatement by their tag. Information-schema
      // statements wrap a union or a select; any other type throws NotSupportedException.
      switch (statement.Type) {
        case SqlNodeType.Custom:
          SqlCustomStatement sqlCustomStatement = (SqlCustomStatement) statement;
          string tag = sqlCustomStatement.Tag as string;
          return this.TranslateCustomStatement(sqlCustomStatement, tag);
        case SqlNodeType.InformationSchema:
          SqlInformationSchemaStatement informationSchemaStatement = (SqlInformationSchemaStatement) statement;
          if (informationSchemaStatement.Statement.Type == SqlNodeType.Union)
            return (IAbstractConnectionInfo) new StoredProcConnectionInfo<BaseCommand>((BaseCommand) this, (SqlUnion) informationSchemaStatement.Statement);
          return (IAbstractConnectionInfo) new StoredProcConnectionInfo<BaseCommand>((BaseCommand) this, (SqlSelect) informationSchemaStatement.Statement);
        default:
          throw new NotSupportedException(string.Format("Statement type '{0}' is not supported.", (object) statement.Type));
      }
    }

    protected virtual IAbstractConnectionInfo TranslateCustomStatement(
      SqlCustomStatement statement,
      string type)
    {
      // Only the tag "local" is handled, by the session; a null or other tag throws
      // NotSupportedException.
      if (type == "local")
        return this.Session.GetConnectionInfo(statement, null);
      throw new NotSupportedException(string.Format("Unknown type of custom operation: '{0}'.", (object) type));
    }

    public void Dispose() => this.Close();

    /// <summary>
    /// Walks the inner-exception chain. The first WebException carrying an HTTP response decides
    /// alone, true only for 502, 503 or 504. A WebException without a response is judged by its
    /// status.
    /// </summary>
    protected virtual bool IsTransientWebError(Exception ex)
    {
      for (; ex != null; ex = ex.InnerException)
      {
        WebException webException = ex as WebException;
        if (webException != null)
        {
          if (webException.Response != null)
          {
            HttpWebResponse httpResponse = webException.Response as HttpWebResponse;
            if (httpResponse != null)
            {
              int statusCode = (int) httpResponse.StatusCode;
              return statusCode == 502 || statusCode == 503 || statusCode == 504;
            }
          }
          else
          {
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
        }
        // This exact message also counts as transient wherever it appears in the chain.
        if (ex.Message.Equals("The request was aborted: Could not create SSL/TLS secure channel."))
          return true;
      }
      return false;
    }

    protected virtual bool CanRetryWithHeaders(Dictionary<string, string> headers) => false;

    protected virtual Dictionary<string, string> GetExtraHeaders() => (Dictionary<string, string>) null;

    /// <summary>
    /// Allows one connection restart per call, unlike Open.
    /// </summary>
    protected T Execute<T>(Func<T> func) => this.ExecuteWithRetry<T>(true, func);

    protected virtual int BaseRetryDelay => 300;

    protected T ExecuteWithRetry<T>(bool allowRestart, Func<T> func) => this.ExecuteWithRetry<T>(allowRestart, this.MaxRetries, func);

    protected T ExecuteWithRetry<T>(bool allowRestart, int retryCount, Func<T> func)
    {
      int num1 = 0;
      // Upper bound for a single wait, in milliseconds.
      int num2 = 300000;
      while (true)
      {
        T obj;
        try
        {
          obj = func();
        }
        catch (Exception ex)
        {
          // A retryable exception never enters the transient-delay branch. It either restarts the
          // connection or is converted and thrown.
          if (this.IsRetryableException(ex))
          {
            if (allowRestart)
            {
              bool lockTaken = false;
              try
              {
                Monitor.Enter(this.gate, ref lockTaken);
                // Only the first thread to take the lock resets. allowRestart is cleared, so a
                // second retryable failure in the same call is thrown. If the flag is already
                // false, the exception is thrown after the lock is released.
                if (this.open)
                {
                  this.open = false;
                  allowRestart = false;
                  this.ResetConnection();
                  this.open = true;
                  continue;
                }
              }
              finally
              {
                if (lockTaken)
                  Monitor.Exit(this.gate);
              }
            }
          }
          else
          {
            // Transient web errors are retried at most retryCount times, with waits that double on
            // each attempt.
            if (this.IsTransientWebError(ex) && num1 < retryCount)
            {
              // Wait equals 2^attempt times BaseRetryDelay plus jitter below min(BaseRetryDelay,
              // 1000) taken from the tick count. With the base of 300, the first wait is 300 to
              // 599 ms and the fourth is 2400 to 2699 ms. The result is then clamped between
              // BaseRetryDelay and 300000.
              int num3 = (1 << num1) * this.BaseRetryDelay + Math.Abs(Environment.TickCount % (this.BaseRetryDelay < 1000 ? this.BaseRetryDelay : 1000));
              if (num3 > num2)
                num3 = num2;
              if (num3 < this.BaseRetryDelay)
                num3 = this.BaseRetryDelay;
              Thread.Sleep(num3);
              ++num1;
              continue;
            }
          }
          throw this.ConvertException(ex);
        }
        return obj;
      }
    }

    /// <summary>
    /// new Uri throws UriFormatException for a non-empty string that is not an absolute URI.
    /// </summary>
    private static MetadataStorage CreateRestService(string url)
    {
      if (!string.IsNullOrEmpty(url))
      {
        Uri uri = new Uri(url);
        if (uri.Scheme == "http" || uri.Scheme == "https")
          return (MetadataStorage) new HttpRestService(url);
      }
      return (MetadataStorage) null;
    }

    /// <summary>
    /// Encodes as UTF-8 without a byte-order mark and rewinds, so the stream can be read or sent
    /// from its start.
    /// </summary>
    protected Stream ToStream(string content)
    {
      MemoryStream memoryStream = new MemoryStream();
      System.Text.Encoding utF8 = System.Text.Encoding.UTF8;
      byte[] bytes = utF8.GetBytes(content);
      memoryStream.Write(bytes, 0, bytes.Length);
      memoryStream.Position = 0L;
      return (Stream) memoryStream;
    }

    /// <summary>
    /// Adapts ResetConnection to the Func&lt;int&gt; that ExecuteWithRetry needs; the returned
    /// value is not used.
    /// </summary>
    private int ResetConnectionWrapped()
    {
      ResetConnection();
      return 1;
    }
  }
}
