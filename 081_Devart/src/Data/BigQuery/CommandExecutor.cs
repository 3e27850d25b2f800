/*
 * Sends REST requests to BigQuery and Cloud Storage for a connection and turns the JSON replies
 * into JToken values. Execute accepts only information-schema statements and hands them to
 * InformationSchemaBuilder. Each network call is wrapped in a lambda and run through
 * ExecuteWithRetry, which relies on IsTransientError and IsSessionLost to decide whether to retry.
 * The access token is saved through GetHeaders and read back by ValidateOptions under the same
 * key, and CreateSession checks that the project and dataset exist before it builds the column
 * lookup. UploadObject runs a resumable upload and, after a transient failure, asks the server how
 * far it got through QueryUploadedRange.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Devart.Data.Rest;
using Devart.Data.Expressions;
using Devart.Data;

namespace Devart.Data.BigQuery
{
  internal partial class CommandExecutor : ConnectionBase
  {
    /// <summary>
    /// Request filter that adds a bearer Authorization header built from the token given at
    /// construction. A null or empty token is rejected there, so Apply never sends an empty bearer
    /// value.
    /// </summary>
    private class AccessTokenAuthenticator : IRestRequestFilter
    {
      private const string AuthorizationHeader = "Authorization";

      private string accessToken;

      public AccessTokenAuthenticator(string token)
      {
        if (string.IsNullOrEmpty(token))
          throw new ArgumentException("AccessToken cannot be null or empty.");
        accessToken = token;
      }

      public void Apply(System.Net.WebRequest request)
      {
        request.Headers.Add("Authorization", "Bearer " + accessToken);
      }
    }

    private const string TokenUrl = "https://www.googleapis.com/oauth2/v3/token";

    private RestClient restClient;

    private IRestRequestFilter authenticator;

    private string accessToken;

    /// <summary>
    /// Sets the shared defaultFactory once for the type, before any instance exists.
    /// </summary>
    static CommandExecutor()
    {
      defaultFactory = new SystemSchemaProvider();
    }

    public CommandExecutor(ConnectionSettings settings)
      : base(settings, "bigquery")
    {
    }

    /// <summary>
    /// Hides the base property and casts base.Options to ConnectionSettings, so it throws
    /// InvalidCastException if base.Options holds another options type.
    /// </summary>
    public new ConnectionSettings Options
    {
      get { return (ConnectionSettings)base.Options; }
    }

    /// <summary>
    /// Only InformationSchema nodes are handled, and the option argument is ignored; any other node
    /// type throws NotSupportedException naming that type.
    /// </summary>
    public override IDataReaderCore Execute(SqlNode node, bool option = false)
    {
      switch (node.Type)
      {
        case SqlNodeType.InformationSchema:
          SqlInformationSchemaStatement statement = (SqlInformationSchemaStatement)node;
          // A union gets the builder's union constructor; any other inner statement is cast to
          // SqlSelect, so an inner type that is neither throws InvalidCastException.
          if (statement.Statement.Type == SqlNodeType.Union)
            return new InformationSchemaBuilder<IDataCommand>(this, (SqlUnion)statement.Statement);
          return new InformationSchemaBuilder<IDataCommand>(this, (SqlSelect)statement.Statement);
      }
      throw new System.NotSupportedException(string.Format("Statement type '{0}' is not supported.", node.Type));
    }

    /// <summary>
    /// Evaluates the body text and the URL against the parameter context. A non-empty body is sent
    /// as a memory stream that is disposed after the reply is parsed, and a null or empty body
    /// sends no stream, which also leaves out the content type.
    /// </summary>
    public JToken ExecuteRequest(BigQueryRequest request, Devart.Data.IParameterCollection context)
    {
      string text = (string)request.GetValue(context);
      if (!string.IsNullOrEmpty(text))
        using (Stream stream = ToMemoryStream(text))
          return ExecuteJsonRequest((string)request.Builder.GetValue(context), request.HttpMethod, stream);
      return ExecuteJsonRequest((string)request.Builder.GetValue(context), request.HttpMethod, null);
    }

    internal JToken ExecuteJsonRequest(string url, string method, Stream body)
    {
      // Headers are rebuilt and the request is sent again on every retry. The JSON content type is
      // set only when there is a body, and CommandTimeout limits each attempt.
      System.Func<JToken> fn = () =>
        {
          Dictionary<string, string> dictionary = new Dictionary<string, string>();
          dictionary.Add("GData-Version", "3.0");
          HttpWebResponse httpWebResponse = Client.SendRequest(url, method, body, (body != null) ? "application/json; charset=UTF-8" : null, dictionary, authenticator, new int?(CommandTimeout), default(int?), default(int?), null);
          return restClient.ParseResponseToken(httpWebResponse, true);
        };
      return this.ExecuteWithRetry<JToken>(fn);
    }

    /// <summary>
    /// Fetches the dataset list, or the configured dataset, to prove the ids exist. Server messages
    /// starting "Not found: Project" or "Not found: Dataset" become errors naming the configured
    /// id, and other BigQuery errors are rethrown with their stack intact.
    /// </summary>
    public void CheckResourceExists()
    {
      try
      {
        ExecuteWithRetry(() => GetDataSets());
      }
      catch (BigQueryException ex)
      {
        if (ex.Message.StartsWith("Not found: Project"))
          throw new BigQueryException(string.Format("Project with id '{0}' is not found.", this.Options.GetProjectId()), null);
        if (ex.Message.StartsWith("Not found: Dataset"))
          throw new BigQueryException(string.Format("DataSet with id '{0}' is not found.", this.Options.GetDataSetId()), null);
        throw;
      }
    }

    /// <summary>
    /// Drops the authenticator and the REST client, so both stay null until they are set again.
    /// </summary>
    protected override void ResetConnection()
    {
      authenticator = null;
      restClient = null;
    }

    /// <summary>
    /// Saves the access token under the key "accessToken", the same key ValidateOptions reads.
    /// </summary>
    protected override Dictionary<string, string> GetHeaders()
    {
      Dictionary<string, string> dictionary = new Dictionary<string, string>();
      dictionary["accessToken"] = accessToken;
      return dictionary;
    }

    /// <summary>
    /// TryGetValue writes the field even when it fails, so a state without the key sets accessToken
    /// to null and returns false.
    /// </summary>
    protected override bool ValidateOptions(Dictionary<string, string> state)
    {
      if (state.TryGetValue("accessToken", out accessToken))
        return true;
      return false;
    }

    /// <summary>
    /// A missing project or dataset makes session creation fail with a clear message before the
    /// column lookup is built.
    /// </summary>
    protected override Devart.Data.IColumnCollection CreateSession(Devart.Data.INameMapper context)
    {
      CheckResourceExists();
      return new ColumnGroupLookup(this, context, Options);
    }

    /// <summary>
    /// Walks the InnerException chain and returns true at the first HTTP 401, whether it comes from
    /// a WebException response or a RestException status. It returns false once the chain ends in
    /// null.
    /// </summary>
    protected override bool IsSessionLost(Exception exception)
    {
      if (exception == null)
        return false;
      WebException ex = exception as WebException;
      if (ex != null && ex.Response is HttpWebResponse)
      {
        HttpWebResponse httpWebResponse = (HttpWebResponse)ex.Response;
        if (httpWebResponse.StatusCode == HttpStatusCode.Unauthorized)
          return true;
      }
      if (exception is RestException && ((RestException)exception).StatusCode() == HttpStatusCode.Unauthorized)
        return true;
      return IsSessionLost(exception.InnerException);
    }

    /// <summary>
    /// Adds to the base rule any REST error whose JSON "error" object has a message starting
    /// "Exceeded rate limits:", so rate-limit replies are retried.
    /// </summary>
    protected override bool IsTransientError(Exception exception)
    {
      bool flag = base.IsTransientError(exception);
      if (!flag && exception is RestResponseException)
      {
        RestResponseException responseException = (RestResponseException)exception;
        if (responseException.Response() != null)
        {
          JToken jToken = responseException.Response()["error"];
          if (jToken != null && jToken.Type == JTokenType.Object)
            flag = ((string)jToken["message"]).StartsWith("Exceeded rate limits:");
        }
      }
      return flag;
    }

    protected override int GetRetryLimit(Devart.Data.ConnectionOptions info)
    {
      ConnectionSettings settings = (ConnectionSettings)info;
      int num = settings.GetRefreshToken().GetHashCode();
      num ^= settings.GetClientId().GetHashCode();
      num ^= settings.GetClientSecret().GetHashCode();
      return num;
    }

    /// <summary>
    /// A successful GET on the bucket means it exists. A failure whose message is exactly "Not
    /// Found" becomes an error naming the bucket, and other failures are rethrown.
    /// </summary>
    public void CheckBucketExists(string bucketName)
    {
      System.Func<bool> fo = () =>
        {
          string uriString = string.Format("https://www.googleapis.com/storage/v1/b/{0}", System.Uri.EscapeUriString(bucketName));
          Client.SendRequest(uriString, "GET", null, null, null, authenticator);
          return true;
        };
      try
      {
        this.ExecuteWithRetry<bool>(fo);
      }
      catch (Exception ex)
      {
        if (ex.Message == "Not Found")
          throw new Exception(string.Format("The bucket '{0}' is not found.", bucketName));
        throw;
      }
    }

    public void DeleteObject(string objectName, string bucketName)
    {
      System.Func<bool> fn = () =>
        {
          // The object name uses EscapeDataString, so a slash in it becomes %2F and the name stays
          // one path segment, while the bucket name uses EscapeUriString.
          string uriString = string.Format("https://www.googleapis.com/storage/v1/b/{0}/o/{1}", System.Uri.EscapeUriString(bucketName), System.Uri.EscapeDataString(objectName));
          Client.SendRequest(uriString, "DELETE", null, null, null, authenticator);
          return true;
        };
      this.ExecuteWithRetry<bool>(fn);
    }

    /// <summary>
    /// The first phase POSTs JSON metadata with the content type and length to open a session, and
    /// the reply's Location header gives the session address. The second phase PUTs the content to
    /// that address and loops to resume after transient failures.
    /// </summary>
    public void UploadObject(Stream content, string objectName, string bucketName, string contentType = null)
    {
      if (string.IsNullOrEmpty(contentType))
        contentType = "text/csv";
      string uriString = string.Format("https://www.googleapis.com/upload/storage/v1/b/{0}/o?uploadType=resumable", System.Uri.EscapeUriString(bucketName));
      string method = "POST";
      long num = content.Length;
      string text = "";
      // The metadata stream is needed only to open the session and is disposed once that request
      // finishes.
      using (MemoryStream memoryStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes("{ name: \"" + objectName + "\"}")))
      {
        System.Func<bool> action = () =>
          {
            Dictionary<string, string> sessionHeaders = new Dictionary<string, string>();
            sessionHeaders.Add("X-Upload-Content-Type", contentType);
            sessionHeaders.Add("X-Upload-Content-Length", num.ToString());
            HttpWebResponse httpWebResponse = Client.SendRequest(uriString, method, memoryStream, "application/json;charset=\"utf-8\"", sessionHeaders, authenticator);
            text = httpWebResponse.Headers["Location"];
            return true;
          };
        this.ExecuteWithRetry<bool>(action);
      }
      Dictionary<string, string> dictionary = new Dictionary<string, string>();
      // The last resume point starts at -1, so a first reported offset of 0 still counts as
      // progress.
      long num2 = -1L;
      while (true)
      {
        // The dictionary is shared across tries; once a Content-Range is added, later PUTs send
        // only the bytes from the seek position.
        System.Func<bool> fn = () =>
          {
            HttpWebResponse httpWebResponse = Client.SendRequest(text, "PUT", content, contentType, dictionary, authenticator);
            restClient.ParseResponseToken(httpWebResponse, true);
            return true;
          };
        try
        {
          this.ExecuteWithRetry<bool>(fn);
        }
        catch (RestException ex)
        {
          // Resuming needs to seek the stream, so a non-seekable stream or a non-transient error
          // is passed on to the caller.
          if (!content.CanSeek)
            throw;
          if (!this.IsTransientError(ex))
            throw;
          // Returns the offset after the range the server has, 0 when it reports nothing, and -1 when
          // its Range header cannot be read. A -1 is never past the last resume point, so the error is
          // rethrown.
          long num3 = this.QueryUploadedRange(text, num);
          // Resumes only if the server's progress has moved forward from the last resume
          // point.
          if (num3 > num2)
          {
            num2 = num3;
            content.Seek(num2, SeekOrigin.Begin);
            // For example, with 1000 bytes and the server holding 0-499, num3 is 500 and the
            // header is "bytes 500-999/1000".
            dictionary["Content-Range"] = string.Format("bytes {0}-{1}/{2}", num2, num - 1L, num);
            continue;
          }
          throw;
        }
        // Reached only after a PUT succeeds, which ends the upload.
        break;
      }
    }

    /// <summary>
    /// The argument's static type is RestException, so the call in UploadObject binds to this
    /// overload, not the override taking Exception. It counts 5xx replies as transient, and with no
    /// reply it counts cancellation or timeout.
    /// </summary>
    private bool IsTransientError(RestException exception)
    {
      WebException ex = exception.InnerException as WebException;
      if (ex == null)
        return false;
      if (ex.Response != null)
      {
        int num = (int)((HttpWebResponse)ex.Response).StatusCode;
        return num >= 500 && num < 600;
      }
      if (ex.Status == WebExceptionStatus.RequestCanceled || ex.Status == WebExceptionStatus.Timeout)
        return true;
      return false;
    }

    private long QueryUploadedRange(string location, long length)
    {
      Dictionary<string, string> headers = new Dictionary<string, string>();
      headers.Add("Content-Length", "0");
      headers.Add("Content-Range", "bytes */" + length.ToString());
      string range = null;
      System.Func<bool> action = () =>
        {
          HttpWebResponse httpWebResponse = Client.SendRequest(location, "PUT", null, null, headers, authenticator);
          range = httpWebResponse.Headers["Range"];
          return true;
        };
      try
      {
        this.ExecuteWithRetry<bool>(action);
      }
      catch (RestException ex)
      {
        WebException ex2 = ex.InnerException as WebException;
        if (ex2 != null && ex2.Response != null)
        {
          HttpWebResponse httpWebResponse = (HttpWebResponse)ex2.Response;
          if (httpWebResponse.StatusCode == (HttpStatusCode)308)
            range = httpWebResponse.Headers["Range"];
        }
        // Any failed query without a Range value, including non-308 errors, returns 0, so the
        // upload restarts from the beginning.
        if (string.IsNullOrEmpty(range)) return 0L;
      }
      if (!string.IsNullOrEmpty(range))
      {
        // Takes the number after the dash plus one, so "bytes=0-524287" gives 524288.
        int num = range.IndexOf('-');
        // The dash must be followed by at least one character, so a value ending in a dash, or one
        // with no dash, gives -1.
        if (num > 0 && num < range.Length - 1)
        {
          string s = range.Substring(num + 1);
          long result = 0L;
          if (long.TryParse(s, out result))
            return result + 1L;
        }
      }
      return -1L;
    }

    /// <summary>
    /// With a dataset id set, the URL points at that single dataset; otherwise it lists the
    /// project's datasets. This request uses ConnectionTimeout rather than CommandTimeout.
    /// </summary>
    private JToken GetDataSets()
    {
      string url = string.Format("https://www.googleapis.com/bigquery/v2/projects/{0}/datasets", this.Options.GetProjectId());
      if (!string.IsNullOrEmpty(this.Options.GetDataSetId()))
        url = url + "/" + this.Options.GetDataSetId();
      Dictionary<string, string> dictionary = new Dictionary<string, string>();
      dictionary.Add("GData-Version", "3.0");
      HttpWebResponse httpWebResponse = Client.SendRequest(url, "GET", null, null, dictionary, authenticator, new int?(this.Options.ConnectionTimeout));
      return restClient.ParseResponseToken(httpWebResponse, true);
    }
  }

}
