/*
 * Connects to the MailChimp REST API and executes the queries built by the operation classes.
 * CreateOperation dispatches each SQL statement type to its operation, and those call Create,
 * Update or Delete, all of which go through Execute and MailChimpFailoverApiCall. InternalLogin
 * must run before any call: it creates the authorizer and REST client and sets baseUrl. baseUrl is
 * a URL pattern whose "{0}" receives each query's formatted path. WrapException turns REST
 * failures into MailChimpException messages built from the response's error details.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Net;
using System.Text;
using Devart.Data.Expressions;
using Devart.Data.Rest;
using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimp
{
  internal class MailChimpService : ServiceBase, IMailChimpService
  {
    /// <summary>
    /// Holds a "{0}" placeholder for the request path; only InternalLogin sets it.
    /// </summary>
    private string baseUrl;
    private JsonRestClient restClient;
    private IAuthorizer authorizer = null;

    public MailChimpService(MailChimpConnectionOptions connectOptions)
      : base(connectOptions, "mailchimp")
    {

    }

    internal MailChimpConnectionOptions ConnectOptions
    {
      get { return (MailChimpConnectionOptions)base.ConnectOptions; }
    }

    /// <summary>
    /// Encodes the text as UTF-8 and rewinds to position 0 so the request sender reads from the
    /// start.
    /// </summary>
    private Stream CreateDataStream(string data)
    {
      MemoryStream stream = new MemoryStream();

      Encoding encoding = System.Text.Encoding.UTF8;
      byte[] bytes = encoding.GetBytes(data);
      stream.Write(bytes, 0, bytes.Length);

      stream.Position = 0;

      return stream;
    }

    /// <summary>
    /// Unions and selects share the select operation; statement types not listed go to the base
    /// implementation.
    /// </summary>
    public override IOperation CreateOperation(SqlNode statement, bool byPassCache = false)
    {
      switch (statement.Type)
      {
        case SqlNodeType.Union:
          return new MailChimpSelectOperation(this, (SqlUnion)statement, byPassCache);
        case SqlNodeType.Select:
          return new MailChimpSelectOperation(this, (SqlSelect)statement, byPassCache);
        case SqlNodeType.Delete:
          return new MailChimpDeleteOperation(this, (SqlDelete)statement);
        case SqlNodeType.Insert:
          return new MailChimpInsertOperation(this, (SqlInsert)statement);
        case SqlNodeType.Update:
          return new MailChimpUpdateOperation(this, (SqlUpdate)statement);
        case SqlNodeType.StoredProcedure:
          return new MailChimpCallOperation(this, (SqlStoredProcedure)statement);
        default:
          return base.CreateOperation(statement, byPassCache);
      }
    }

    public string GetAPIKey()
    {
      string apiKey = this.ConnectOptions.APIKey;
      return (apiKey);
    }

    public JToken Execute(MailChimpQuery query, IParameters parameters)
    {
      string data = null;
      // Only POST, PUT and PATCH carry a body; a formatted body that is null or empty is sent as
      // no body at all.
      if ((query.WebRequestMethod == "POST") || (query.WebRequestMethod == "PUT") || (query.WebRequestMethod == "PATCH"))
      {
        data = (string)query.Format(parameters);
      }

      JToken result;

      if (!string.IsNullOrEmpty(data))
      {
        // The body stream is disposed once the call returns.
        using (Stream requestBody = this.CreateDataStream(data))
        {
          result = this.MailChimpFailoverApiCall(string.Format(this.baseUrl, query.Uri.Format(parameters)), query.WebRequestMethod, requestBody);
        }
      }
      else
      {
        result = this.MailChimpFailoverApiCall(string.Format(this.baseUrl, query.Uri.Format(parameters)), query.WebRequestMethod, null);
      }

      return (result);
    }

    /// <summary>
    /// Create, Update and Delete all run the same Execute, so the query's own HTTP method decides
    /// what the request does; Delete discards the response.
    /// </summary>
    public JToken Create(MailChimpQuery query, IParameters parameters)
    {
      var result = this.Execute(query, parameters);

      return (result);
    }

    public JToken Update(MailChimpQuery query, IParameters parameters)
    {
      var result = this.Execute(query, parameters);

      return (result);
    }

    public void Delete(MailChimpQuery query, IParameters parameters)
    {
      this.Execute(query, parameters);
    }

    protected override void InternalLogin()
    {
      if (string.IsNullOrEmpty(this.ConnectOptions.APIKey))
      {
        throw new JsonRestServiceException("API Key is invalid.");
      }

      this.authorizer = new Authorizer(this.ConnectOptions.APIKey);
      this.restClient = new JsonRestClient(this.ConnectOptions.GetWebProxy(), false, false);

      // A key with a suffix after its last dash is treated as an API key whose suffix is the data
      // centre: for "key-dc1", index is 3 and dataCentre is "dc1". A key with no dash, or with one
      // only at position 0, is treated as an OAuth token.
      int index = this.ConnectOptions.APIKey.LastIndexOf('-');
      if (index > 0)
      {
        var dataCentre = this.ConnectOptions.APIKey.Substring(index + 1);

        var url = string.Format("https://{0}.api.mailchimp.com/3.0/?fields=account_name", dataCentre);

        // This request goes to the data-centre host before baseUrl is set, so if it throws,
        // baseUrl stays unset.
        var response = this.restClient.SendRequestBase(url, "GET", null, null, null, authorizer, this.ConnectOptions.ConnectionTimeout);

        var token = this.restClient.ReadJObjectOrArray(response, true);

        this.baseUrl = string.Format("https://{0}.api.mailchimp.com/3.0/", dataCentre) + "{0}";
      }
      else
      {
        // The OAuth path asks the login metadata endpoint for the account's API endpoint, and
        // fails with the returned error description when there is one.
        var headers = new Dictionary<string, string>();
        headers["Authorization"] = "OAuth " + this.ConnectOptions.APIKey;

        JObject metadata = this.restClient.SendRequest("https://login.mailchimp.com/oauth2/metadata", "GET", headers, (string)null, (int?)this.ConnectOptions.ConnectionTimeout);

        JToken error = metadata["error_description"];
        if ((error != null) && (error.Type == JTokenType.String))
        {
          throw new InvalidOperationException((string)error);
        }

        JToken url = metadata["api_endpoint"];
        if ((url == null) || (url.Type != JTokenType.String) || string.IsNullOrEmpty((string)url))
        {
          throw new InvalidOperationException("Login failed.");
        }

        // The endpoint from the metadata becomes the host, with the API version path and the
        // placeholder appended.
        this.baseUrl = (string)url + "/3.0/{0}";
      }
    }

    private JToken MailChimpFailoverApiCall(string url, string method, Stream requestBody)
    {
      return (this.InvokeApiCall<JToken>(() =>
        {
          var headers = new Dictionary<string, string>();

          // PATCH goes out as POST, with an X-HTTP-Method-Override header naming PATCH.
          if (method == "PATCH")
          {
            method = "POST";
            headers.Add("X-HTTP-Method-Override", "PATCH");
          }

          // Every call uses the authorizer created at login and passes no per-request timeout.
          HttpWebResponse response = this.restClient.SendRequestBase(url, method, requestBody, null, headers, authorizer, null);

          JToken result = this.restClient.ReadJObjectOrArray(response, true);

          return (result);
        })
      );
    }

    /// <summary>
    /// After logout restClient is null, so further calls need a new login.
    /// </summary>
    protected override void InternalLogout()
    {
      this.authorizer = null;
      this.restClient = null;
    }

    protected override IServiceMetadata CreateMetadata(IMetadataStore store)
    {
      // Lists and ListMergeFields are loaded before the metadata is returned rather than on first
      // use.
      var metadata = new MailChimpMetadata(this, store, this.ConnectOptions);
      MetadataObject lists = (MetadataObject)metadata.GetObject("Lists");
      lists.EnsureLoaded();
      MetadataObject merges = (MetadataObject)metadata.GetObject("ListMergeFields");
      merges.EnsureLoaded();

      return (metadata);
    }

    /// <summary>
    /// Reports no exception as unauthorized, whatever its type.
    /// </summary>
    protected override bool IsUnauthorizedException(Exception ex)
    {
      bool result = false;
      return (result);
    }

    protected override DbException WrapException(Exception ex)
    {
      if (ex is JsonRestServiceException)
      {
        var jsonRestException = (JsonRestServiceException)ex;
        StringBuilder buf = new StringBuilder(jsonRestException.Message);

        if (jsonRestException.Error != null)
        {
          // A fixed suffix and prefix are stripped from the detail text. For a detail that is
          // exactly the prefix followed by the suffix, msg becomes empty. With errors [{message:
          // "Invalid value.", field: "email"}], no " Errors: " lead-in is added and the message is
          // "Invalid value(Field: 'email')."
          JToken detail = jsonRestException.Error["detail"];
          string msg = (string)detail;

          if (msg.EndsWith(" For field-specific details, see the 'errors' array."))
          {
            msg = msg.Remove(msg.Length - " For field-specific details, see the 'errors' array.".Length);
          }
          if (msg.StartsWith("The resource submitted could not be validated."))
          {
            msg = msg.Substring("The resource submitted could not be validated.".Length);
          }

          // Replaces the exception's own message, so when Error is set only the detail text and
          // the errors list appear.
          buf = new StringBuilder(msg);

          JToken errors = jsonRestException.Error["errors"];
          if (errors != null)
          {
            if (buf.Length > 0)
            {
              buf.Append(" Errors: ");
            }

            bool first = true;
            foreach (JObject e in errors)
            {
              if (!first)
              {
                buf.Append(";");
              }

              // Trailing dots are trimmed from each entry, entries are joined by ";", and one
              // closing dot follows the list.
              string error = ((string)e["message"]).TrimEnd(new char[] { '.' });
              if (!string.IsNullOrEmpty((string)e["field"]))
              {
                error += string.Format("(Field: '{0}')", (string)e["field"]);
              }

              buf.Append(error);
              first = false;
            }
            buf.Append(".");
          }
        }

        // An inner exception carrying the plain 500 message is dropped; any other inner exception
        // is kept.
        Exception innerException = (jsonRestException.InnerException != null && jsonRestException.InnerException.Message != "The remote server returned an error: (500) Internal Server Error.")
                                     ? jsonRestException.InnerException
                                     : null;

        return (new MailChimpException(buf.ToString(), innerException));
      }

      // Exceptions other than JsonRestServiceException keep their message and become the inner
      // exception.
      return (new MailChimpException(ex.Message, ex));
    }

    protected override int HashConnectOptions(SqlShimConnectionOptions options)
    {
      var mcOptions = (MailChimpConnectionOptions)options;
      // Only the API key feeds the hash, so options that differ in anything else hash the same.
      int hash = mcOptions.APIKey.GetHashCode();
      return (hash);
    }

    #region Nested types

    private class Authorizer : IAuthorizer
    {
      private const string AuthorizationHeader = "Authorization";
      private string apiKey;

      public Authorizer(string apiKey)
      {
        if (string.IsNullOrEmpty(apiKey))
        {
          throw new ArgumentException("API key cannot be null or empty.");
        }

        this.apiKey = apiKey;
      }

      /// <summary>
      /// Adds an Authorization header of "apikey" plus the stored key to each request passed in;
      /// the constructor has already rejected a null or empty key.
      /// </summary>
      public void Authorize(WebRequest webRequest)
      {
        webRequest.Headers.Add(AuthorizationHeader, "apikey " + this.apiKey);
      }
    }

    #endregion
  }
}
