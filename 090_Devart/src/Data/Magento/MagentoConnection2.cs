/*
 * Talks to a SOAP web service over HTTP and exposes it as a connection that runs parsed SQL
 * statements. ResetConnection logs in with the user name and API key and stores the returned
 * session id. SendRequest then sends each request through ExecuteWithRetry, writing that session
 * id into the :apiSessionId parameter inside the retried delegate. The private Execute overloads
 * wrap a body in a SOAP envelope, POST it, decompress gzip responses, parse the XML and turn a
 * SOAP Fault into MagentoResponseException. IsSessionLost and WrapException read those faults, or
 * the bodies of failed HTTP responses, to detect expired sessions and build error messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security;
using System.Xml.Linq;
using System.IO;
using System.IO.Compression;
using System.Text;
using Devart.Data.Expressions;

namespace Devart.Data.Magento
{
  internal sealed class MagentoConnection2 : ConnectionBase, IDataCommand, IDisposable
  {
    public const string MagentoNamespace = "urn:Magento";

    private string userName;
    private string sAPIKey;
    private string serverAddress;
    /// <summary>
    /// Session id obtained from login or from ValidateOptions; it is sent as the sessionId header
    /// and as the :apiSessionId request parameter, and Disconnect clears it.
    /// </summary>
    string sesionID;
    /// <summary>
    /// Created at each login from the connection options and applied to every request built
    /// afterwards; while it is null, requests keep their default proxy.
    /// </summary>
    IWebProxy proxy;

    // Constructors
    internal MagentoConnection2(MagentoConnectionSettings connectionmodel)
      : base(connectionmodel, "magento")
    {
      userName = connectionmodel.User;
      sAPIKey = connectionmodel.ApiKey;
      serverAddress = connectionmodel.Domain;
      if (!serverAddress.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase) && !serverAddress.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase))
        serverAddress = "http://" + serverAddress;
    }

    protected override void ResetConnection()
    {
      // Both credentials are checked before any request is sent, so an empty value fails at once
      // with ArgumentException instead of a SOAP fault.
      if (String.IsNullOrEmpty(sAPIKey))
        throw new ArgumentException("APIKey is empty.");

      if (String.IsNullOrEmpty(userName))
        throw new ArgumentException("User is empty.");

      this.proxy = this.Options.CreateProxy();
      // The credentials are escaped with SecurityElement.Escape before being placed in this
      // template, so characters such as < or & in them stay element text.
      string template = @"    <q1:login xmlns:q1=""urn:Magento"">
      <username xsi:type=""xsd:string"">{0}</username>
      <apiKey xsi:type=""xsd:string"">{1}</apiKey>
    </q1:login>";

      // Faults are not ignored here, so a rejected login throws MagentoResponseException; this
      // call goes straight to Execute, not through SendRequest and its retry.
      XDocument doc = Execute("urn:Mage_Api_Model_Server_V2_HandlerAction", string.Format(template, SecurityElement.Escape(this.userName), SecurityElement.Escape(this.sAPIKey)), CommandTimeout, false);
      // Single() requires exactly one loginReturn element; otherwise it throws
      // InvalidOperationException and no session id is stored.
      sesionID = doc.Descendants(XName.Get("loginReturn")).Single().Value;
    }

    protected override void Disconnect()
    {
      // After this, requests carry an empty session id until ResetConnection logs in again.
      sesionID = String.Empty;
      proxy = null;
    }

    protected override Dictionary<string, string> GetHeaders()
    {
      Dictionary<string, string> parameters = new Dictionary<string, string>();
      parameters["sessionId"] = sesionID;

      return parameters;
    }

    protected override bool ValidateOptions(Dictionary<string, string> parameters)
    {
      // TryGetValue writes sesionID through out even on a miss, so it becomes null when there is
      // no sessionId key.
      if (parameters.TryGetValue("sessionId", out sesionID))
        return true;
      
      return false;
    }

    protected override System.Data.Common.DbException WrapException(Exception e)
    {
      // When the response document has a Fault element, its faultstring replaces the exception
      // message; otherwise the original message is kept.
      if (e is MagentoResponseException && ((MagentoResponseException)e).ResponseDocument != null)
      {
        MagentoResponseException se = (MagentoResponseException)e;
        XElement fault = se.ResponseDocument.Descendants(XName.Get("Fault", "http://schemas.xmlsoap.org/soap/envelope/")).FirstOrDefault();
        string message = se.Message;
        if (fault != null)
          message = fault.Element("faultstring").Value;

        return new MagentoException(message, se.InnerException);
      }
      else
      {
        // A WebException becomes a generic service error, with the faultstring appended when the
        // error body is UTF-8 XML. Any failure while reading that body is swallowed, and the
        // generic message is used alone.
        WebException se = e as WebException;
        if (se != null)
        {
          string message = "Error accessing web service.";

          if (se.Response != null)
          {
            try
            {
              // try to get more detailed response from service
              HttpWebResponse webResp = (HttpWebResponse)se.Response;
              if (webResp.ContentType == "text/xml; charset=utf-8")
              {
                Stream stream = webResp.GetResponseStream();
                
                // Compressed error bodies are unwrapped here, since the request sets no automatic
                // decompression.
                if (webResp.ContentEncoding == "gzip")
                  stream = new GZipStream(stream, CompressionMode.Decompress);
                
                XDocument doc = null;
                using (StreamReader reader = new StreamReader(stream))
                {
                  doc = XDocument.Load(reader);
                  XElement fault = doc.Descendants(XName.Get("Fault", "http://schemas.xmlsoap.org/soap/envelope/")).FirstOrDefault();
                  if (fault != null)
                    message = message + " " + fault.Element("faultstring").Value;
                }
              }
            }
            catch
            { }

            return new MagentoException(message, e);
          }
          else
            return new MagentoException(message, e);
        }
      }

      // Any other exception is wrapped with its own message and kept as the inner exception.
      return new MagentoException(e.Message, e);
    }

    protected override bool IsSessionLost(Exception e)
    {
      // Three checks run in turn: a message starting with "Session expired.", a response fault
      // whose faultstring contains "Reason: Expired.", or a failed web response with status 401 or
      // a fault of that kind.
      if (e.Message.StartsWith("Session expired."))
        return true;
      
      if (e is MagentoResponseException && ((MagentoResponseException)e).ResponseDocument != null)
      {
        MagentoResponseException se = (MagentoResponseException)e;
        XElement fault = se.ResponseDocument.Descendants(XName.Get("Fault", "http://schemas.xmlsoap.org/soap/envelope/")).FirstOrDefault();
        if (fault != null)
          return fault.Element("faultstring").Value.Contains("Reason: Expired.");
      }
      else
      {
        WebException se = e as WebException;
        if (se != null)
        {
          if (se.Response is HttpWebResponse)
          {
            HttpWebResponse resp = (HttpWebResponse)se.Response;
            
            // A 401 status counts as a lost session without the body being read.
            if (resp.StatusCode == HttpStatusCode.Unauthorized)
              return true;

            if (resp.ContentType == "text/xml; charset=utf-8")
            {
              Stream s = resp.GetResponseStream();
              try
              {
                try
                {
                  Stream tmpS = s;
                  if (resp.ContentEncoding == "gzip")
                    tmpS = new GZipStream(tmpS, CompressionMode.Decompress);

                  XDocument doc = null;
                  StreamReader reader = new StreamReader(tmpS);
                  doc = XDocument.Load(reader);
                  XElement fault = doc.Descendants(XName.Get("Fault", "http://schemas.xmlsoap.org/soap/envelope/")).FirstOrDefault();
                  if (fault != null)
                    return fault.Element("faultstring").Value.Contains("Reason: Expired.");
                }
                catch
                {
                  // skip exceptions from invalid content
                  return false;
                }
              }
              finally
              {
                // The response stream is rewound in finally so that TranslateException can read
                // the body again. This is only done when the stream supports seeking.
                if (s.CanSeek)
                  s.Seek(0, SeekOrigin.Begin);
              }
            }
          }
        }
      }

      return false;
    }

    public override IDataReaderCore Execute(SqlNode node, bool forCommandText = false)
    {
      switch (node.Type)
      {
        case SqlNodeType.Union:
          // Unions and plain selects share one executor type; only the node cast differs.
          return new MagentoSelectExecutor(this, (SqlUnion)node, forCommandText);
        case SqlNodeType.Select:
          return new MagentoSelectExecutor(this, (SqlSelect)node, forCommandText);
        case SqlNodeType.Insert:
          return new MagentoInsertStatement(this, (SqlInsert)node);
        case SqlNodeType.Update:
          return new MagentoUpdateStatement(this, (SqlUpdate)node);
        case SqlNodeType.Delete:
          return new ShipmentTrackDelete(this, (SqlDelete)node);
        case SqlNodeType.StoredProcedure:
          return new FakeDeletedProcedure(this, (SqlStoredProcedure)node);
        default:
          return base.Execute(node, forCommandText);
      }
    }

    public XDocument SendRequest(MagentoXmlWriter request, IParameterCollection options)
    {
      return ExecuteWithRetry<XDocument>(
          delegate
          {
            // The session id is read inside the delegate, so each run of it, including any repeat
            // by ExecuteWithRetry, sends the value that is current at that moment.
            options[":apiSessionId"].Value = sesionID;
            return Execute("urn:Mage_Api_Model_Server_V2_HandlerAction", (string)request.GetValue(options), CommandTimeout, false);
          });
    }

    /// <summary>
    /// This and ExecuteRaw only forward to SendRequest and add no behavior of their own.
    /// </summary>
    public XDocument Execute(MagentoXmlWriter request, IParameterCollection options)
    {
      return SendRequest(request, options);
    }

    public XDocument ExecuteRaw(MagentoXmlWriter request, IParameterCollection options)
    {
      return SendRequest(request, options);
    }

    public bool ExecuteBoolean(MagentoXmlWriter request, IParameterCollection options)
    {
      try
      {
        XDocument res = SendRequest(request, options);
        // Single() needs exactly one element named after the request's ResultName. "0" and "1" map
        // directly; anything else goes to Boolean.Parse, which accepts true or false in any case
        // and throws otherwise.
        string val = res.Descendants(XName.Get(request.ResultName)).Single().Value;
        if (val == "0")
          return false;
        else if (val == "1")
          return true;
        else
          return Boolean.Parse(val);
      }
      catch (MagentoException se)
      {
        // A MagentoException whose message ends with "not exists." is read as false rather than as
        // an error; all others are rethrown unchanged.
        if (se.Message.EndsWith("not exists."))
          return false;
        else
          throw;
      }
    }

    protected override IColumnCollection CreateSession(INameMapper args)
    {
      return new MagentoSchema(this, args);
    }

    protected override int GetRetryLimit(ConnectionOptions key)
    {
      MagentoConnectionSettings settings = (MagentoConnectionSettings)key;
      // Returns an XOR of the hash codes of the user, the API key and, when present, the domain,
      // so equal settings give equal values. User and ApiKey must be non-null here.
      int hash = settings.User.GetHashCode();
      hash ^= settings.ApiKey.GetHashCode();
      if (settings.Domain != null)
        hash ^= settings.Domain.GetHashCode();
      return hash;
    }

    // Methods
    private XDocument Execute(string soapAction, string body, int timeout, bool ignoreFault = false)
    {
      // The xsi and xsd prefixes used by request bodies, such as the login template, are declared
      // on s:Body here.
      string template = @"<?xml version=""1.0"" encoding=""utf-8""?>
<s:Envelope xmlns:s=""http://schemas.xmlsoap.org/soap/envelope/"">
  <s:Body s:encodingStyle=""http://schemas.xmlsoap.org/soap/encoding/"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">
    {0}
  </s:Body>
</s:Envelope>";

      // The arguments are reordered to match the other overload, which takes ignoreFault before
      // timeout.
      return Execute(soapAction, String.Format(template, body), ignoreFault, timeout);
    }

    private XDocument Execute(string soapAction, string messageXML, bool ignoreFault, int timeout)
    {
      // Every call posts to the same endpoint under serverAddress; only the SOAPAction header and
      // the body vary.
      HttpWebRequest req = CreateWebRequest(serverAddress + "/api/v2_soap/?wsdl%2F%24metadata=");
      req.Headers.Add("SOAPAction", soapAction);
      req.UserAgent = "Devart";
      req.Method = "POST";
      // The timeout is given in seconds: 30 becomes 30000 ms, and zero or a negative value means
      // no timeout.
      req.Timeout = (timeout > 0) ? timeout * 1000 : System.Threading.Timeout.Infinite;
      req.ReadWriteTimeout = (timeout > 0) ? timeout * 1000 : System.Threading.Timeout.Infinite;
      req.ContentType = "text/xml;charset=\"utf-8\"";
      req.KeepAlive = false;
      // write SOAP envelope with to stream
      byte[] data = Encoding.UTF8.GetBytes(messageXML);
      // ContentLength is the UTF-8 byte count, which is larger than the character count when the
      // body contains non-ASCII text.
      req.ContentLength = (long)data.Length;
      using (var stream = req.GetRequestStream())
      {
        stream.Write(data, 0, data.Length);
      }

      HttpWebResponse resp = (HttpWebResponse)req.GetResponse();

      Stream s = resp.GetResponseStream();
      if (resp.ContentEncoding == "gzip")
        s = new GZipStream(s, CompressionMode.Decompress);

      XDocument doc = null;
      try
      {
        using (StreamReader reader = new StreamReader(s))
        {
          doc = XDocument.Load(reader);
        }
      }
      catch
      {
        // Any parse failure, whether bad XML or a broken stream, becomes an
        // InvalidOperationException with a generic message; the original exception is not kept.
        throw BadResponseException();
      }

      if (doc != null)
      {
        if (!ignoreFault)
        {
          XElement fault = doc.Descendants(XName.Get("Fault", "http://schemas.xmlsoap.org/soap/envelope/")).FirstOrDefault();
          // The faultstring becomes the message, and the status code and the whole document are
          // kept so that IsSessionLost and WrapException can inspect them later.
          if (fault != null)
            throw new MagentoResponseException(fault.Element("faultstring").Value, null, resp.StatusCode, doc);
        }

        return doc;
      }

      throw BadResponseException();
    }


    // Helpers
    private HttpWebRequest CreateWebRequest(string url)
    {
      return CreateWebRequest(new Uri(url));
    }

    private HttpWebRequest CreateWebRequest(Uri url)
    {
      HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(url);
      req.UserAgent = "Devart";
      if (proxy != null)
        req.Proxy = proxy;

      return req;
    }

    private static Exception BadResponseException()
    {
      return new InvalidOperationException("Invalid response from service.");
    }

  }
}
