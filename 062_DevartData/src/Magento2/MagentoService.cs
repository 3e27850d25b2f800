/*
 * Connects to a Magento REST API and sends every request made by the operation classes. The
 * constructor normalises the domain and fixes the base URL. InternalLogin posts the user and
 * password to obtain a token, which is wrapped in a MagentoAuthorizer and sent with later
 * requests. SaveSession and RestoreSession store and reuse that token without a new login.
 * CreateOperation maps each SQL node to its Magento operation, which calls back into Create,
 * Update, Delete or Execute here. WrapException turns REST failures into MagentoException with the
 * server's message text filled in.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Net;
using Devart.Data.Linq;
using Devart.Data.Linq.Provider;
using Devart.Data.Rest;
using Devart.Data.Expressions;
using Devart.Data.Linq.SqlGeneration;
using Devart.Data.Linq.Translation;
using Devart.Data.Magento;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Magento2
{
  internal class MagentoService : ServiceBase, IMagentoService
  {
    private string baseApiUrl;
    private JsonRestClient restClient;
    /// <summary>
    /// Set by InternalLogin or RestoreSession together with restClient, and cleared by
    /// InternalLogout.
    /// </summary>
    private IAuthorizer authorizer = null;
    public MagentoService(MagentoConnectionOptions connectOptions)
      : base(connectOptions, "magento")
    {
      if (string.IsNullOrEmpty(ConnectOptions.Domain))
        throw new JsonRestServiceException("Domain cannot be empty.");
      Domain = connectOptions.Domain;
      if (!Domain.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase) && !Domain.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase))
        Domain = "http://" + Domain;
      baseApiUrl = Domain + "/rest/all/V1/";
    }

    public string Domain { get; private set; }

    internal new MagentoConnectionOptions ConnectOptions
    {
      get { return (MagentoConnectionOptions)base.ConnectOptions; }
    }

    /// <summary>
    /// Union and Select both become a select operation. Node types not listed fall back to the base
    /// class.
    /// </summary>
    public override IOperation CreateOperation(SqlNode statement, bool byPassCache = false)
    {
      switch (statement.Type)
      {
        case SqlNodeType.Union:
          return new MagentoSelectOperation(this, (SqlUnion)statement, byPassCache);
        case SqlNodeType.Select:
          return new MagentoSelectOperation(this, (SqlSelect)statement, byPassCache);
        case SqlNodeType.Delete:
          return new MagentoDeleteOperation(this, (SqlDelete)statement);
        case SqlNodeType.Insert:
          return new MagentoInsertOperation(this, (SqlInsert)statement);
        case SqlNodeType.Update:
          return new MagentoUpdateOperation(this, (SqlUpdate)statement);
        case SqlNodeType.StoredProcedure:
          return new MagentoCallOperation(this, (SqlStoredProcedure)statement);
        default:
          return base.CreateOperation(statement, byPassCache);
      }
    }

    public JToken Execute(MagentoQuery query, IParameters parameters)
    {
      string body = null;
      // Only POST and PUT send a body, and only when the formatted body is non-empty. The stream
      // is disposed once the call returns.
      if (query.WebRequestMethod == "POST" || query.WebRequestMethod == "PUT")
        body = (string)query.Format(parameters);
      if (!string.IsNullOrEmpty(body))
      {
        using (var stream = CreateDataStream(body))
          return MagentoFailoverApiCall(baseApiUrl + query.Uri.Format(parameters), query.WebRequestMethod, stream);
      }
      return MagentoFailoverApiCall(baseApiUrl + query.Uri.Format(parameters), query.WebRequestMethod, null);
    }

    public JToken Create(MagentoQuery query, IParameters parameters)
    {
      var result = Execute(query, parameters);
      return result;
    }

    public JToken Update(MagentoQuery query, IParameters parameters)
    {
      var result = Execute(query, parameters);
      return result;
    }

    /// <summary>
    /// The response is disposed unread, so success is only the absence of an exception. The bool
    /// exists to fill InvokeApiCall's generic result.
    /// </summary>
    public void Delete(MagentoQuery query, IParameters parameters)
    {
      InvokeApiCall<bool>(() =>
      {
        using (restClient.SendRequestBase(baseApiUrl + query.Uri.Format(parameters), query.WebRequestMethod,
          null, null, null, authorizer))
        {
        }
        return true;
      });
    }

    private JToken MagentoFailoverApiCall(string url, string method, Stream requestBody)
    {
      return InvokeApiCall(() =>
      {
        HttpWebResponse response = restClient.SendRequestBase(url, method, requestBody, null, null, authorizer, SendTimeout);
        var responseString = restClient.ReadResponseString(response);
        var result = restClient.ReadJObjectOrArray(responseString);
        // When ReadJObjectOrArray yields nothing but text came back, JToken.Parse still returns
        // scalar JSON such as a bare id, which the insert operation then wraps. An empty response
        // returns null.
        if (result == null & !string.IsNullOrEmpty(responseString))
          result = JToken.Parse(responseString);
        return result;
      });
    }

    protected override void InternalLogin()
    {
      // The settings are checked before any client is built, so a missing value fails without a
      // network call.
      if (string.IsNullOrEmpty(baseApiUrl))
        throw new JsonRestServiceException("Url cannot be empty.");
      if (string.IsNullOrEmpty(ConnectOptions.User))
        throw new JsonRestServiceException("User cannot be empty.");
      if (string.IsNullOrEmpty(ConnectOptions.Password))
        throw new JsonRestServiceException("Password cannot be empty.");

      restClient = new JsonRestClient(ConnectOptions.GetWebProxy(), false, false);

      var authToken = string.Empty;
      var credentials = new JObject();
      credentials.Add("username", ConnectOptions.User);
      credentials.Add("password", ConnectOptions.Password);

      using (var stream = CreateDataStream(credentials.ToString()))
      {
        // The token is requested without an authorizer and with ConnectionTimeout rather than
        // SendTimeout.
        HttpWebResponse response = restClient.SendRequestBase(baseApiUrl + "integration/admin/token",
          "POST", stream, "application/json", null, null, ConnectOptions.ConnectionTimeout);
        // The token comes back as a JSON string, so the surrounding quotes are stripped.
        authToken = restClient.ReadResponseString(response).TrimStart('"').TrimEnd('"');
        // A reply over 1000 characters is not accepted as a token and fails the login.
        if (authToken.Length > 1000)
        {
          throw new JsonRestServiceException("Error accessing web service.");
        }
      }
      authorizer = new MagentoAuthorizer(authToken);
    }

    protected override void InternalLogout()
    {
      authorizer = null;
      restClient = null;
    }

    protected override Dictionary<string, string> SaveSession()
    {
      Dictionary<string, string> result = new Dictionary<string, string>();
      // Needs a prior login or restore, since the token is read from the current authorizer.
      result["token"] = ((MagentoAuthorizer)authorizer).AuthToken;
      return result;
    }

    protected override bool RestoreSession(Dictionary<string, string> values)
    {
      // A saved token rebuilds the client and authorizer without a login request. Without a token,
      // false is returned.
      if (values.TryGetValue("token", out string token))
      {
        restClient = new JsonRestClient(ConnectOptions.GetWebProxy(), false, false);
        authorizer = new MagentoAuthorizer(token);
        return true;
      }
      return false;
    }

    protected override IServiceMetadata CreateMetadata(IMetadataStore store)
    {
      var metadata = new MagentoMetadata(this, store, ConnectOptions);

      // The product and category attribute objects are loaded as soon as the metadata is created.
      var attributes = (MetadataObject)metadata.GetObject("ProductAttributes");
      attributes.EnsureLoaded();
      attributes = (MetadataObject)metadata.GetObject("CategoryAttributes");
      attributes.EnsureLoaded();

      return metadata;
    }

    protected override bool IsUnauthorizedException(Exception ex)
    {
      bool result = false;

      return result;
    }

    protected override DbException WrapException(Exception ex)
    {
      if (ex is JsonRestServiceException)
      {
        var restException = (JsonRestServiceException)ex;
        var message = restException.Message;
        if (restException.Error != null)
        {
          JArray errors;
          // Error details come from "errors", else from "messages.error", else the whole error
          // object becomes the single entry.
          if (restException.Error["errors"] != null)
            errors = (JArray)restException.Error["errors"];
          else if (restException.Error["messages"] != null && restException.Error["messages"]["error"] != null)
            errors = (JArray)restException.Error["messages"]["error"];
          else
            errors = new JArray(restException.Error);

          if (errors.Count > 0)
          {
            // Several errors get a heading, with each message on its own line. A single error
            // becomes the whole message.
            if (errors.Count > 1)
              message = "One or more input exceptions have occurred: ";
            else
              message = "";
            foreach (JObject error in errors)
            {
              string errorMessage = (string)error["message"];
              if (errorMessage == null)
                errorMessage = (string)error["messages"];
              var parameters = error["parameters"];
              if (parameters != null)
              {
                // Array parameters fill %1, %2 in order, and object parameters fill %name. For
                // example, "Value %1 for %2" with ["5","qty"] becomes "Value 5 for qty".
                if (parameters is JArray)
                {
                  int index = 1;
                  foreach (var value in (JArray)parameters)
                  {
                    errorMessage = errorMessage.Replace("%" + index.ToString(), (string)value);
                    index++;
                  }
                }
                else
                {
                  foreach (var value in (JObject)parameters)
                  {
                    var propertyName = value.Key;
                    errorMessage = errorMessage.Replace("%" + propertyName, (string)value.Value);
                  }
                }
              }
              if (errors.Count > 1)
                message += Environment.NewLine;
              message += errorMessage;
            }
          }
        }

        Exception innerException = null;
        // The generic HTTP 500 inner exception is dropped. An empty built message falls back to
        // the REST exception's own text.
        if (restException.InnerException != null && restException.InnerException.Message != "The remote server returned an error: (500) Internal Server Error.")
          innerException = restException.InnerException;
        return new MagentoException(!string.IsNullOrEmpty(message) ? message : restException.Message, innerException);
      }
      else
        return new MagentoException(ex.Message, ex);
    }

    protected override int HashConnectOptions(SqlShimConnectionOptions options)
    {
      MagentoConnectionOptions o = (MagentoConnectionOptions)options;
      // XOR of the three string hashes, so options with equal domain, user and password hash
      // equally.
      int result = o.Domain.GetHashCode();
      result = result ^ o.User.GetHashCode();
      result = result ^ o.Password.GetHashCode();
      return result;
    }
  }
}
