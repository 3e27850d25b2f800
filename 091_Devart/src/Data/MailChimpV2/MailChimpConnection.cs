/*
 * Maps each SQL statement node to a MailChimp command and sends the API calls those commands
 * build. Each send stores the API key in the :apikey parameter and renders the request body. A
 * body is posted, and a request without one is sent as a GET, either to a version 2.0 method URL
 * or to a resolved version 3.0 URI, through the REST client under the retry loop. Subscribe and
 * member-update calls read the requested status from a static returning row and issue follow-up
 * subscribe or unsubscribe calls. REST errors are rewrapped as MailChimpException carrying the
 * API's own error text.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using Devart.Data.MailChimp;
using Devart.Data.Rest;
using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimpV2
{
  internal partial class MailChimpConnection : ConnectionBase, IMailChimpConnection
  {
    /// <summary>
    /// Request filter that sends the key as an Authorization header of the form "apikey
    /// &lt;key&gt;". An empty key is rejected when the filter is built.
    /// </summary>
    private class ApiKeyAuthenticator : IRestRequestFilter
    {
      public ApiKeyAuthenticator(string apiKey)
      {
        if (string.IsNullOrEmpty(apiKey)) throw new ArgumentException("API key cannot be null or empty.");
        this.apiKey = apiKey;
      }

      private const string HeaderName = "Authorization";
      private string apiKey;
      public void Apply(WebRequest request) { request.Headers.Add(MailChimpConnection.ApiKeyAuthenticator.HeaderName, "apikey " + this.apiKey); }
    }

    public MailChimpConnection(MailChimpConnection2 options)
      : base(options, "mailchimp")
    {
    }

    internal MailChimpConnection2 Client
    {
      get { return (MailChimpConnection2)base.Options; }
    }

    #region Override methods
    public override IDataReaderCore Execute(Devart.Data.Expressions.SqlNode statement, bool schemaOnly = false)
    {
      // Select and Union produce readers that honour schemaOnly. Write statements and stored
      // procedures get their own commands, and any other node goes to the base implementation.
      switch (statement.Type)
      {
        case Devart.Data.Expressions.SqlNodeType.Union:
          return new MailChimpSelectCommand((IMailChimpConnection)this, (Devart.Data.Expressions.SqlUnion)statement, schemaOnly);

        case Devart.Data.Expressions.SqlNodeType.Select:
          return new MailChimpSelectCommand((IMailChimpConnection)this, (Devart.Data.Expressions.SqlSelect)statement, schemaOnly);

        case Devart.Data.Expressions.SqlNodeType.Delete:
          return new MailChimpDeleteCommand(this, (Devart.Data.Expressions.SqlDelete)statement);

        case Devart.Data.Expressions.SqlNodeType.Insert:
          return new InsertCommand2(this, (Devart.Data.Expressions.SqlInsert)statement);

        case Devart.Data.Expressions.SqlNodeType.Update:
          return new MailChimpUpdateCommand(this, (Devart.Data.Expressions.SqlUpdate)statement);

        case Devart.Data.Expressions.SqlNodeType.StoredProcedure:
          return new FakeDeletedProcedureCommand(this, (Devart.Data.Expressions.SqlStoredProcedure)statement);
      }

      return base.Execute(statement, schemaOnly);
    }
    #endregion

    public string GetApiKey()
    {
      return this.Client.GetApiKey();
    }

    public JToken SendRequest(ApiRequestConfig request, IParameterCollection context)
    {
      // Set before rendering so the body template can include the key.
      context[":apikey"].Value = this.Client.GetApiKey();
      string body = (string)request.GetValue(context);
      // A non-empty body is sent as a UTF-8 POST; otherwise the call is a GET. The path fills {0}
      // in urlFormat: "3.0/" plus the URI resolved against the parameters for v3, or "2.0/" plus
      // the method URL for v2, for example "2.0/lists/subscribe".
      if (!string.IsNullOrEmpty(body))
      {
        using (Stream utf8Stream = this.ToMemoryStream(body))
        {
          return this.ExecuteRequest(string.Format(CultureInfo.InvariantCulture, this.urlFormat, (object)(request.IsAPIv3 ? "3.0/" + request.Uri.GetValue(context) : "2.0/" + request.MethodUrl)), "POST", utf8Stream);
        }
      }
      else
      {
        return this.ExecuteRequest(string.Format(CultureInfo.InvariantCulture, this.urlFormat, (object)(request.IsAPIv3 ? "3.0/" + request.Uri.GetValue(context) : "2.0/" + request.MethodUrl)), "GET", (Stream)null);
      }
    }

    public JToken SubscribeAndReturn(ApiRequestConfig request, IParameterCollection context)
    {
      context[":apikey"].Value = this.Client.GetApiKey();
      JToken response = this.SendRequest(request, context);
      // Only a lists/subscribe call with a static returning row is checked. Column 0 of that row
      // is the requested Status and column 1 the ListId.
      if (request.MethodUrl == "lists/subscribe" && request.StaticReturning != null)
      {
        ColumnInfoCollection fields = new ColumnInfoCollection();
        fields.Add(new ColumnInfo(this.Parameters.GetColumn("ListMembers").GetTable("Status")));
        fields.Add(new ColumnInfo(this.Parameters.GetColumn("ListMembers").GetTable("ListId")));
        RowBufferReader reader = new RowBufferReader(request.StaticReturning, fields, context);
        reader.NextResult();
        // A member inserted as Unsubscribed is first subscribed by the request above, then
        // unsubscribed using the id read from the response's returning id column.
        if (!reader.IsDBNull(0) && reader.GetString(0) == "Unsubscribed") this.UnsubscribeMember(reader.GetString(1), (string)response[request.ReturningIdColumnName], context);
      }
      return response;
    }

    public JToken UpdateMember(ApiRequestConfig request, IParameterCollection context)
    {
      context[":apikey"].Value = this.Client.GetApiKey();
      RowBufferReader reader = null;
      if (request.MethodUrl == "lists/update-member" && request.StaticReturning != null)
      {
        ColumnInfoCollection fields = new ColumnInfoCollection();
        fields.Add(new ColumnInfo(this.Parameters.GetColumn("ListMembers").GetTable("Status")));
        fields.Add(new ColumnInfo(this.Parameters.GetColumn("ListMembers").GetTable("ListId")));
        fields.Add(new ColumnInfo(this.Parameters.GetColumn("ListMembers").GetTable("Id")));
        // returningFields is the same collection as fields, so IsEmpty becomes column 3 of the
        // reader.
        ColumnInfoCollection returningFields = fields;
        ColumnInfo isEmptyColumn = new ColumnInfo();
        isEmptyColumn.Name = "IsEmpty";
        isEmptyColumn.DbType = DbType.Boolean;
        returningFields.Add(isEmptyColumn);
        reader = new RowBufferReader(request.StaticReturning, fields, context);
        reader.NextResult();
        // A Subscribed status is applied before the update is sent.
        if (!reader.IsDBNull(0) && reader.GetString(0) == "Subscribed") this.SubscribeMember(reader.GetString(1), reader.GetString(2), context);
      }

      JToken result = new JObject();
      // Without a returning row the update is always sent. With one, it is skipped when IsEmpty is
      // true, and the result stays an empty object.
      if (reader == null || reader != null && !reader.GetBoolean(3))
      {
        result = this.SendRequest(request, context);
        // A non-empty errors array in an otherwise successful response is raised using the first
        // entry's error text.
        if (result["errors"] != null && result["errors"] is JArray && ((JArray)result["errors"])?.Count > 0) throw new MailChimpException(result["errors"].First()["error"].ToString(), (Exception)null);
      }
      // An Unsubscribed status is applied after the update, the reverse of the Subscribed case.
      if (reader != null && !reader.IsDBNull(0) && reader.GetString(0) == "Unsubscribed") this.UnsubscribeMember(reader.GetString(1), reader.GetString(2), context);
      return result;
    }

    private void UnsubscribeMember(string listId, string memberId, IParameterCollection context)
    {
      // Builds a v2 lists/unsubscribe body that identifies the member by leid and sets
      // delete_member, send_goodbye and send_notify to false.
      ApiRequestConfig methodInfo = new ApiRequestConfig();
      methodInfo.MethodUrl = "lists/unsubscribe";
      methodInfo.WriteStartObject();
      methodInfo.WritePropertyName("apikey");
      methodInfo.WriteValue(context[":apikey"].Value);
      methodInfo.WritePropertyName("id");
      methodInfo.WriteValue(listId, DbType.String);
      methodInfo.WritePropertyName("email");
      methodInfo.WriteStartObject();
      methodInfo.WritePropertyName("leid");
      methodInfo.WriteValue(memberId, DbType.String);
      methodInfo.WriteEndObject();
      methodInfo.WritePropertyName("delete_member");
      methodInfo.WriteValue((object)false, DbType.Boolean);
      methodInfo.WritePropertyName("send_goodbye");
      methodInfo.WriteValue((object)false, DbType.Boolean);
      methodInfo.WritePropertyName("send_notify");
      methodInfo.WriteValue((object)false, DbType.Boolean);
      methodInfo.WriteEndObject();
      try
      {
        this.SendRequest(methodInfo, context);
      }
      catch (MailChimpException ex)
      {
        // A member who is already unsubscribed counts as success, so repeating the change is
        // harmless; other API errors propagate.
        if (!ex.Message.Contains(" is not subscribed to list ")) throw;
      }
    }

    private void SubscribeMember(string listId, string memberId, IParameterCollection context)
    {
      // Builds a v2 lists/subscribe body with double_optin off and update_existing on, so an
      // existing member is resubscribed in place.
      ApiRequestConfig methodInfo = new ApiRequestConfig();
      methodInfo.MethodUrl = "lists/subscribe";
      methodInfo.WriteStartObject();
      methodInfo.WritePropertyName("apikey");
      methodInfo.WriteValue(context[":apikey"].Value);
      methodInfo.WritePropertyName("id");
      methodInfo.WriteValue(listId, DbType.String);
      methodInfo.WritePropertyName("double_optin");
      methodInfo.WriteValue((object)false, DbType.Boolean);
      methodInfo.WritePropertyName("update_existing");
      methodInfo.WriteValue((object)true, DbType.Boolean);
      methodInfo.WritePropertyName("email");
      methodInfo.WriteStartObject();
      methodInfo.WritePropertyName("leid");
      methodInfo.WriteValue(memberId, DbType.String);
      methodInfo.WriteEndObject();
      methodInfo.WriteEndObject();
      try
      {
        this.SendRequest(methodInfo, context);
      }
      catch (MailChimpException ex)
      {
        // A member who is already subscribed is not treated as an error.
        if (!ex.Message.EndsWith(" is already subscribed to the list.")) throw;
      }
    }

    /// <summary>
    /// Like SendRequest, but raises the first errors-array entry as MailChimpException and discards
    /// the response.
    /// </summary>
    public void ExecuteAndCheck(ApiRequestConfig request, IParameterCollection context)
    {
      context[":apikey"].Value = this.Client.GetApiKey();
      JToken response = this.SendRequest(request, context);
      if (response["errors"] != null && response["errors"] is JArray && ((JArray)response["errors"])?.Count > 0) throw new MailChimpException(response["errors"].First()["error"].ToString(), (Exception)null);
    }

    private JToken ExecuteRequest(string path, string httpMethod, Stream body)
    {
      // Sending and parsing run inside one retried action, so a failure in either goes through the
      // same retry decision.
      return this.ExecuteWithRetry<JToken>(() =>
      {
        HttpWebResponse response = this.restClient.SendRequest(path, httpMethod, body, null, null, this.requestOptions, default(int?), default(int?), default(int?), null);
        return this.restClient.ParseResponseToken(response, true);
      });
    }

    /// <summary>
    /// Drops the REST client and the request filter; no request can be sent until they are set
    /// again.
    /// </summary>
    protected override void Disconnect()
    {
      this.requestOptions = null;
      this.restClient = null;
    }

    protected override IColumnCollection CreateSession(INameMapper connectionInfo)
    {
      return new MailChimpSchemaBuilder(this, connectionInfo, this.Client);
    }

    /// <summary>
    /// Composite format string whose {0} receives the versioned API path.
    /// </summary>
    private string urlFormat;
    private RestClient restClient;
    private IRestRequestFilter requestOptions;

    /// <summary>
    /// No exception counts as a lost session for this connection.
    /// </summary>
    protected override bool IsSessionLost(Exception exception) { return false; }

    protected override DbException WrapException(Exception exception)
    {
      // For REST errors, the API's error string replaces the generic message when the response
      // body has one. The inner exception is kept unless it is only the generic 500 text.
      if (exception is RestResponseException)
      {
        RestResponseException restException = (RestResponseException)exception;
        string message = restException.Message;
        if (restException.Response() != null)
        {
          JToken error = restException.Response()["error"];
          if (error != null && error.Type == JTokenType.String) message = (string)error;
        }
        Exception inner = null;
        if (restException.InnerException != null && restException.InnerException.Message != "The remote server returned an error: (500) Internal Server Error.") inner = restException.InnerException;
        return new MailChimpException(message, inner);
      }
      // Any other exception keeps its message and becomes the inner exception.
      return new MailChimpException(exception.Message, exception);
    }

    protected override int GetRetryLimit(ConnectionOptions options)
    {
      MailChimpConnection2 connectionOptions = (MailChimpConnection2)options;
      return connectionOptions.GetApiKey().GetHashCode();
    }
  }
}
