/*
 * Talks to the Magento SOAP API v2 over HTTP for the provider. Login sends the user and API key
 * and keeps the returned session id. Execute writes that id into the :apiSessionId parameter of
 * each later query before posting it; Create and Update make the same call, and Delete reads a
 * success flag from the reply. Each request is wrapped in a SOAP envelope and posted with optional
 * gzip, and a SOAP fault in the reply is raised as an exception. WrapException and
 * IsUnauthorizedException read such faults from failed HTTP responses, to build provider errors
 * and to detect an expired session.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Xml.Linq;
using Devart.Data.Expressions;

namespace Devart.Data.Magento
{
  internal sealed class MagentoService : ServiceBase, IMagentoService
  {
    public const string MagentoNamespace = "urn:Magento";

    string user;
    string apikey;
    string domain;
    string sessionId;
    IWebProxy proxy;

    #region Creation

    internal MagentoService(MagentoConnectionOptions options)
      : base(options, "magento")
    {
      this.user = options.User;
      this.apikey = options.APIKey;

      this.domain = options.Domain;

      if (!domain.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase) &&
          !domain.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase))
        domain = "http://" + domain;
    }

    #endregion

    #region Abstract methods

    protected override void InternalLogin()
    {
      if (string.IsNullOrEmpty(apikey))
        throw new ArgumentException("APIKey is empty.");

      if (string.IsNullOrEmpty(user))
        throw new ArgumentException("User is empty.");

      this.proxy = ConnectOptions.GetWebProxy();

      string bodyTemplate = @"    <q1:login xmlns:q1=""urn:Magento"">
      <username xsi:type=""xsd:string"">{0}</username>
      <apiKey xsi:type=""xsd:string"">{1}</apiKey>
    </q1:login>";

      // The user and key are XML-escaped before being placed into the login body, so characters
      // such as < or & do not break the markup.
      XDocument document = this.ExecuteAuthenticatedSoapRequest("urn:Mage_Api_Model_Server_V2_HandlerAction", string.Format(bodyTemplate, SecurityElement.Escape(user), SecurityElement.Escape(apikey)), false);

      // The reply must hold exactly one loginReturn element, and its text becomes the session id.
      this.sessionId = document.Descendants(XName.Get("loginReturn")).Single().Value;
    }

    protected override void InternalLogout()
    {
      this.sessionId = string.Empty;
      this.proxy = null;
    }

    protected override Dictionary<string, string> SaveSession()
    {
      var result = new Dictionary<string, string>();
      result["sessionId"] = this.sessionId;
      return result;
    }

    protected override bool RestoreSession(Dictionary<string, string> values)
    {
      // When the key is missing, TryGetValue sets sessionId to null and false is returned.
      if (values.TryGetValue("sessionId", out this.sessionId))
        return true;

      return false;
    }

    protected override DbException WrapException(Exception ex)
    {
      var wex = ex as WebException;

      // A WebException gets a fixed message. If the response body is UTF-8 XML, the message is
      // extended with the SOAP faultstring, decompressing gzip first when needed. Any error while
      // reading the body is swallowed and the fixed message is kept. Other exceptions keep their
      // own message.
      if (wex != null)
      {
        string message = "Error accessing web service.";
        if (wex.Response != null)
        {
          try
          {
            var response = (HttpWebResponse)wex.Response;
            
            //Response Xml
            if (response.ContentType == "text/xml; charset=utf-8")
            {
              Stream stream = response.GetResponseStream();
              if (response.ContentEncoding == "gzip")
                stream = new GZipStream(response.GetResponseStream(), CompressionMode.Decompress);

              XDocument document = null;
              using (StreamReader sr = new StreamReader(stream))
              {
                document = XDocument.Load(sr);

                XElement innerException = document.Descendants(XName.Get("Fault", "http://schemas.xmlsoap.org/soap/envelope/")).FirstOrDefault();
                if (innerException != null)
                  message = message + " " + innerException.Element("faultstring").Value;
              }
            }
          }
          catch
          {
          }

          return new MagentoException(message, ex);
        }
        return new MagentoException(message, ex);
      }
      else
        return new MagentoException(ex.Message, ex);
    }

    protected override bool IsUnauthorizedException(Exception ex)
    {
      // An expired session is recognized in three ways: a message starting with "Session
      // expired.", an HTTP 401 status, or a SOAP fault whose faultstring contains "Reason:
      // Expired.".
      if (ex.Message.StartsWith("Session expired."))
        return true;

      WebException wex = ex as WebException;
      if (wex != null && wex.Response is HttpWebResponse)
      {
        HttpWebResponse response = (HttpWebResponse)wex.Response;

        if (response.StatusCode == HttpStatusCode.Unauthorized)
          return true;

        //Response Xml
        if (response.ContentType == "text/xml; charset=utf-8")
        {
          Stream stream = response.GetResponseStream();
          if (response.ContentEncoding == "gzip")
            stream = new GZipStream(response.GetResponseStream(), CompressionMode.Decompress);

          XDocument document = null;
          StreamReader sr = new StreamReader(stream);
          try
          {
            document = XDocument.Load(sr);

            XElement innerException = document.Descendants(XName.Get("Fault", "http://schemas.xmlsoap.org/soap/envelope/")).FirstOrDefault();
            if (innerException != null)
              return innerException.Element("faultstring").Value.Contains("Reason: Expired.");
          }
          finally
          {
            // A seekable stream is rewound after reading, so the body can be read again from the
            // start.
            if (stream.CanSeek)
              stream.Seek(0, SeekOrigin.Begin);
          }
        }
      }
      return false;
    }

    #endregion

    #region Operations

    public override IOperation CreateOperation(SqlNode statement, bool byPassCache = false)
    {
      // Each statement kind gets its own operation type, and any kind not listed goes to the base
      // class.
      switch (statement.Type)
      {
        case SqlNodeType.Union:            
          return new MagentoSelectOperation(this, (SqlUnion)statement, byPassCache);
        case SqlNodeType.Select:
          return new MagentoSelectOperation(this, (SqlSelect)statement, byPassCache);
        case SqlNodeType.Insert:
          return new MagentoInsertOperation(this, (SqlInsert)statement);
        case SqlNodeType.Update:
          return new MagentoUpdateOperation(this, (SqlUpdate)statement);
        case SqlNodeType.Delete:
          return new MagentoDeleteOperation(this, (SqlDelete)statement);
        case SqlNodeType.StoredProcedure:
          return new MagentoCallOperation(this, (SqlStoredProcedure)statement);
        default:
          return base.CreateOperation(statement, byPassCache);
      }
    }

    #region IMagentoService Members

    public XDocument Execute(MagentoQuery query, IParameters parameters)
    {
      // The request runs inside InvokeApiCall, and the session id is written into the parameters
      // within that call. Each run therefore sends the value held at that moment rather than the
      // one present when the query was built.
      return InvokeApiCall(() =>
      {
        // Set correct api session id
        parameters[":apiSessionId"].Value = this.sessionId;

        // Create SOAP query
        var document = this.ExecuteAuthenticatedSoapRequest("urn:Mage_Api_Model_Server_V2_HandlerAction", (string)query.Format(parameters), false);

        return document;
      });
    }

    public XDocument Create(MagentoQuery query, IParameters parameters)
    {
      XDocument response = Execute(query, parameters);

      return response;
    }

    public XDocument Update(MagentoQuery query, IParameters parameters)
    {
      XDocument response = Execute(query, parameters);

      return response;
    }

    public bool Delete(MagentoQuery query, IParameters parameters)
    {
      try
      {
        XDocument document = Execute(query, parameters);
        // The reply must contain exactly one element named by ReturningAttributeName. Its text "0"
        // means false and "1" means true. Anything else goes to bool.Parse, which accepts true or
        // false in any case and throws FormatException otherwise.
        var result = document.Descendants(XName.Get(query.ReturningAttributeName)).Single().Value;

        // Some modules returns 0 or 1
        if (result == "0")
          return false;

        if (result == "1")
          return true;

        // Some - returns bool
        return bool.Parse(result);
      }
      catch (MagentoException e)
      {
        // Some modules throws error on check OLD record
        if (e.Message.EndsWith("not exists."))
          return false;

        throw;
      }
    }

    #endregion

    #endregion

    protected override IServiceMetadata CreateMetadata(IMetadataStore store)
    {
      return new MagentoMetadata(this, store);
    }

    /// <summary>
    /// The user, the API key and, when set, the domain are mixed by XOR. The user and the API key
    /// must not be null, since GetHashCode is called on them directly.
    /// </summary>
    protected override int HashConnectOptions(SqlShimConnectionOptions options)
    {
      var opt = (MagentoConnectionOptions)options;
      int result = opt.User.GetHashCode();

      result ^= opt.APIKey.GetHashCode();

      if (opt.Domain != null)
        result ^= opt.Domain.GetHashCode();

      return result;
    }

    /// <summary>
    /// Places the body inside a SOAP 1.1 envelope whose Body declares SOAP encoding and the xsi and
    /// xsd namespaces, which the xsi:type attributes in the body rely on.
    /// </summary>
    private XDocument ExecuteAuthenticatedSoapRequest(string action, string body, bool ignoreError = false)
    {
      var bodyTemplate = @"<?xml version=""1.0"" encoding=""utf-8""?>
<s:Envelope xmlns:s=""http://schemas.xmlsoap.org/soap/envelope/"">
  <s:Body s:encodingStyle=""http://schemas.xmlsoap.org/soap/encoding/"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">
    {0}
  </s:Body>
</s:Envelope>";
      
      return ExecuteSoapRequest(action, string.Format(bodyTemplate, body), ignoreError);
    }

    /// <summary>
    /// Create and perform request
    /// </summary>
    private XDocument ExecuteSoapRequest(string action, string body, bool ignoreError)
    {
      // Every request goes to the SOAP v2 endpoint under the configured domain.
      var request = this.CreateRequest(string.Format("{0}/index.php/api/v2_soap/index/?wsdl%2F%24metadata=", this.domain));
      request.Headers.Add("Accept-Encoding", "gzip");
      request.Headers.Add("SOAPAction", action);
      request.UserAgent = "Devart";
      request.Method = "POST";
      // SendTimeout is in seconds and is converted to milliseconds, so 30 becomes 30000. Zero or a
      // negative value gives -1, which means no time limit.
      request.Timeout = this.SendTimeout > 0 ? this.SendTimeout * 1000 : -1;
      request.ReadWriteTimeout = this.SendTimeout > 0 ? this.SendTimeout * 1000 : -1;
      request.ContentType = "text/xml;charset=\"utf-8\"";
      request.KeepAlive = false;

      byte[] buffer = Encoding.UTF8.GetBytes(body);
      // The content length counts UTF-8 bytes, not characters, so non-ASCII text is sized
      // correctly.
      request.ContentLength = buffer.Length;

      using (Stream stream = request.GetRequestStream())
        stream.Write(buffer, 0, buffer.Length);

      var response = (HttpWebResponse)request.GetResponse();

      Stream rs = response.GetResponseStream();
      // gzip is requested in Accept-Encoding, so a gzip reply is decompressed before it is parsed.
      if (response.ContentEncoding == "gzip")
        rs = new GZipStream(response.GetResponseStream(), CompressionMode.Decompress);

      XDocument result = null;
      using (StreamReader rss = new StreamReader(rs))
        result = XDocument.Load(rss);

      if (result != null)
      {
        // Unless ignoreError is set, a SOAP Fault in a successful reply is raised as an Exception
        // carrying its faultstring.
        if (!ignoreError)
        {
          XElement innerException = result.Descendants(XName.Get("Fault", "http://schemas.xmlsoap.org/soap/envelope/")).FirstOrDefault();
          if (innerException != null)
            throw new Exception(innerException.Element("faultstring").Value);
        }

        return result;
      }

      throw InvalidResponseError();
    }

    private HttpWebRequest CreateRequest(string url)
    {
      return this.CreateRequest(new Uri(url));
    }

    private HttpWebRequest CreateRequest(Uri url)
    {
      var webRequest = (HttpWebRequest)WebRequest.Create(url);
      webRequest.UserAgent = "Devart";

      // The proxy is taken from the connection options at login and cleared at logout; without
      // one, the request keeps its default proxy.
      if (this.proxy != null)
        webRequest.Proxy = this.proxy;

      return webRequest;
    }

    private static Exception InvalidResponseError()
    {
      return new InvalidOperationException("Invalid response from service.");
    }
  }
}
