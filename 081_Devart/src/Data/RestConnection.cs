/*
 * Base for a REST-backed connection that opens a session, builds a provider and a BigQueryClient
 * executor, and runs work through a retry loop. Open first resets the session through the retry
 * helper. It then builds a context from the settings address, the provider from that context, and
 * the executor with a per-instance session id. If any step fails, Open tears down what it built
 * and rethrows a wrapped exception. Subclasses supply session reset, disconnect, provider creation
 * and exception classification. ExecuteWithRetry retries transient web failures with capped
 * exponential backoff, and it resets an expired session at most once per call.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Threading;
using Devart.Data.BigQuery;
using Devart.Data;
namespace Devart.Data
{
  
  internal abstract class RestConnection : BigQueryCommandBuilder, IDisposable
  {
    

    #region Private Fields
    /// <summary>
    /// Lock object that serializes session resets across threads running ExecuteWithRetry.
    /// </summary>
    private readonly object syncRoot;
    /// <summary>
    /// Cleared while ResetSession runs. Because the lock is reentrant, a nested ExecuteWithRetry on
    /// the same thread sees false and throws the wrapped expiry instead of starting a second reset.
    /// </summary>
    private bool canResetSession;
    private string applicationName = null;
    private string sessionId = null;
    private ConnectionInfo settings = null;
    private SqlExecutor executor = null;
    private IColumnCollection schemaSource = null;

    

    #endregion

    #region Protected Fields
    /// <summary>
    /// Shared by every instance. Provider returns this shared object, not the per-connection one
    /// built in Open.
    /// </summary>
    protected static IColumnCollection providerFactory = new DefaultProviderFactory();
    #endregion

    

    #region Abstracts Method Declarations
    protected abstract void ResetSession();
    protected abstract void Disconnect();
    protected abstract IColumnCollection CreateProvider(CommandContext context);
    protected abstract int GetMaxRetries(ConnectionInfo info);
    protected abstract bool IsSessionExpired(Exception exception);
    protected abstract System.Data.Common.DbException WrapException(Exception exception);
    #endregion

    #region Fields
    private int timeout = 60;
    private int maxRetries = 7;
    #endregion

    #region Constructors
    internal RestConnection(ConnectionInfo info, string applicationName)
    {
      // An empty name also throws ArgumentNullException.
      if (string.IsNullOrEmpty(applicationName))
        throw new ArgumentNullException("applicationName");

      this.syncRoot = new object();
      this.canResetSession = true;
      this.applicationName = applicationName;
      // The "N" format gives 32 hex digits without dashes. The id stays fixed for the object's
      // lifetime and is passed to the client in Open.
      this.sessionId = Guid.NewGuid().ToString("N");
      this.settings = info;
      // The limit taken from the settings replaces the default of 7.
      this.maxRetries = info.y();
    }
    #endregion

    #region Properties

    protected ConnectionInfo GetSettings()
    {
      return this.settings;
    }

    /// <summary>
    /// Despite its name, this returns the provider built in Open, which is null before Open and
    /// after Close.
    /// </summary>
    public IColumnCollection ConnectionInfo
    {
      get { return this.schemaSource; }
    }

    public IColumnCollection Provider
    {
      get { return RestConnection.providerFactory; }
    }

    public SqlExecutor Executor
    {
      get { return this.executor; }
    }

    public virtual int Timeout
    {
      get { return this.timeout; }
      set { this.timeout = value; }
    }

    public virtual int MaxRetries
    {
      get { return this.maxRetries; }
      set { this.maxRetries = value; }
    }

    public bool IsEnabled
    {
      get { return this.settings.t(); }
    }
    #endregion

    #region Connectivity

    public void Open()
    {
      try
      {
        // With resetOnExpiry false, a session-expired error during this first reset is wrapped and
        // thrown rather than triggering another reset. The returned 1 only satisfies the generic
        // helper.
        this.ExecuteWithRetry<int>(false, delegate
        {
          this.ResetSession();
          
          return 1;
        });
        // CreateContext returns null for an empty or non-http(s) address, and that null is handed
        // to CreateProvider.
        CommandContext context = CreateContext(this.settings.u());
        this.schemaSource = this.CreateProvider(context);
        this.executor = new BigQueryClient(this.settings.v(), this.applicationName, this.sessionId);
      }
      catch (Exception ex)
      {
        // Cleanup mirrors Close, so a failed Open leaves the executor and provider null. The
        // caller receives the wrapped exception instead of the original.
        this.Disconnect();
        if (this.executor != null)
        {
          this.executor.Dispose();
          this.executor = null;
        }
        this.schemaSource = null;
        throw this.WrapException(ex);
      }
    }

    public void Close()
    {
      // Disconnect runs even if Open never succeeded. A second Close only repeats Disconnect,
      // because the executor is already null.
      this.Disconnect();
      if (this.executor != null)
      {
        this.executor.Dispose();
        this.executor = null;
        this.schemaSource = null;
      }
    }

    #endregion

    #region Command

    public virtual BigQueryCommand CreateStatement(Devart.Data.Expressions.SqlNode node, bool option = false)
    {
      switch (node.Type)
      {
        case Devart.Data.Expressions.SqlNodeType.Custom:
          Devart.Data.Expressions.SqlCustomStatement customStatement = (Devart.Data.Expressions.SqlCustomStatement)node;
          // The "as" cast yields null for a tag that is not a string, and ExecuteCustom then
          // rejects it with NotSupportedException.
          string tag = customStatement.Tag as string;
          return this.ExecuteCustom(customStatement, tag);
        case Devart.Data.Expressions.SqlNodeType.InformationSchema:
          Devart.Data.Expressions.SqlInformationSchemaStatement schemaStatement = (Devart.Data.Expressions.SqlInformationSchemaStatement)node;
          if (schemaStatement.Statement.Type == Devart.Data.Expressions.SqlNodeType.Union)
            return new StatementReader<BigQueryCommandBuilder>(this, (Devart.Data.Expressions.SqlUnion)schemaStatement.Statement);
          return new StatementReader<BigQueryCommandBuilder>(this, (Devart.Data.Expressions.SqlSelect)schemaStatement.Statement);
        case Devart.Data.Expressions.SqlNodeType.StoredProcedure:
        default:
          throw new NotSupportedException(string.Format("Statement type '{0}' is not supported.", node.Type));
      }
    }

    protected virtual BigQueryCommand ExecuteCustom(Devart.Data.Expressions.SqlCustomStatement statement, string operation)
    {
      // Only "local" is handled, and it goes to Executor, which stays null until Open succeeds.
      if (operation == "local")
      {
        return this.Executor.bn9(statement, null);
      }
      throw new NotSupportedException(string.Format("Unknown type of custom operation: '{0}'.", operation));
    }

    #endregion
    #region IDisposable Members

    public void Dispose()
    {
      this.Close();
    }

    #endregion
    #region Authorization

    /// <summary>
    /// Walks the InnerException chain. A WebException with an HTTP response decides at once: 502,
    /// 503 and 504 are transient, and anything else is not. A WebException with no response is
    /// classified by its Status. A non-HTTP response falls through to the message check and the
    /// next inner exception.
    /// </summary>
    protected virtual bool IsTransient(Exception exception)
    {
      while (exception != null)
      {
        if (exception is WebException)
        {
          WebException webException = (WebException)exception;
          if (webException.Response != null)
          {
            if (webException.Response is System.Net.HttpWebResponse)
            {
              switch ((int)((System.Net.HttpWebResponse)webException.Response).StatusCode)
              {
                case 502:
                case 503:
                case 504:
                  return true;
                default:
                  return false;
              }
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
        // Compared against the exact English message text.
        if (exception.Message.Equals("The request was aborted: Could not create SSL/TLS secure channel."))
          return true;
        exception = exception.InnerException;
      }
      return false;
    }

    protected virtual bool ValidateOptions(Dictionary<string, string> options)
    {
      return false;
    }

    protected virtual Dictionary<string, string> GetOptions()
    {
      return null;
    }
    #endregion

    #region Helpers
    protected T ExecuteWithRetry<T>(Func<T> action)
    {
      return this.ExecuteWithRetry<T>(true, action);
    }

    /// <summary>
    /// Base backoff in milliseconds. It must be positive, because ExecuteWithRetry uses it as a
    /// modulus.
    /// </summary>
    protected virtual int GetBaseDelay()
    {
      return 300;
    }

    protected T ExecuteWithRetry<T>(bool resetOnExpiry, Func<T> action)
    {
      return this.ExecuteWithRetry<T>(resetOnExpiry, this.MaxRetries, action);
    }

    protected T ExecuteWithRetry<T>(bool resetOnExpiry, int retryLimit, Func<T> action)
    {
      int attempt = 0;
      // The wait between attempts is capped at 300,000 ms.
      int maxDelay = 300 * 1000;
      T result;
      while (true)
      {
        try
        {
          result = action();
          break;
        }
        catch (Exception ex)
        {
          // Expiry is checked before transience, so a session reset never uses up a retry attempt.
          if (this.IsSessionExpired(ex))
          {
            if (resetOnExpiry)
            {
              lock (this.syncRoot)
              {
                if (this.canResetSession)
                {
                  this.canResetSession = false;
                  // Clearing the flag means a second expiry in the same call is wrapped and thrown
                  // instead of causing another reset.
                  resetOnExpiry = false;
                  try
                  {
                    this.ResetSession();
                  }
                  finally
                  {
                    this.canResetSession = true;
                  }
                  // Re-runs the action right away, with no delay and without advancing the attempt
                  // count.
                  continue;
                }
              }
            }
            throw this.WrapException(ex);
          }

          if (this.IsTransient(ex) && attempt < retryLimit)
          {
            // Example with base 300 and attempt 2: 4 × 300 = 1200, plus jitter TickCount % 300 in
            // the range 0 to 299, gives 1200–1499 ms. The jitter modulus is the base delay capped
            // at 1000. Math.Abs is there because TickCount can be negative.
            int delay = (1 << attempt) * GetBaseDelay() + Math.Abs(Environment.TickCount % (GetBaseDelay() < 1000 ? GetBaseDelay() : 1000));
            // With base 300, attempt 10 gives 1024 × 300 = 307,200 ms, which is clamped to
            // 300,000.
            if (delay > maxDelay)
              delay = maxDelay;
            if (delay < GetBaseDelay())
              delay = GetBaseDelay();
            Thread.Sleep(delay);
            attempt++;
            continue;
          }
          // Non-transient errors, and transient ones after retryLimit attempts, end the loop. With
          // a limit of 7, the action runs up to 8 times.
          throw this.WrapException(ex);
        }
      }
      return result;
    }

    #endregion
    #region Static Helpers
    /// <summary>
    /// Returns an HttpEndpoint only for absolute http or https addresses. A malformed or relative
    /// address makes new Uri throw UriFormatException.
    /// </summary>
    private static CommandContext CreateContext(string address)
    {
      if (!string.IsNullOrEmpty(address))
      {
        Uri uri = new Uri(address);
        if (uri.Scheme == "http" || uri.Scheme == "https")
          return new HttpEndpoint(address);
      }
      return null;
    }
    #endregion

    #region Common Helpers

    /// <summary>
    /// Writes the text as UTF-8 bytes, without a byte-order mark since GetBytes adds none. The
    /// stream is rewound to 0 so the caller reads from the start, and the caller is responsible for
    /// disposing it.
    /// </summary>
    protected Stream CreateStream(string text)
    {
      Stream stream = new MemoryStream();
      System.Text.Encoding encoding = System.Text.Encoding.UTF8;
      byte[] bytes = encoding.GetBytes(text);
      stream.Write(bytes, 0, bytes.Length);
      stream.Position = 0;
      return stream;
    }

    #endregion
  }
  
}
