/*
 * Sends HTTP requests to web services and turns the responses into Json.NET tokens or XML
 * documents. Each public RestClient helper calls SendRequest, which gets a configured
 * HttpWebRequest from CreateRequest, writes any body stream and returns the response. On failure
 * it turns the WebException into a RestException or BadXmlResponseException carrying the status
 * and parsed error body. Bodies are read as text by ReadResponseText, which undoes gzip, and
 * parsed by ParseText, where the required flag decides whether an unparseable body throws or
 * yields null. The static constructor of RestClientBase installs a process-wide certificate
 * callback, which reads per-request leniency flags back from requests built on
 * IgnoreCertValidationUri.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Text;
using System.Xml.Linq;

namespace Devart.Data.Rest
{
  internal class RestClient : RestClientBase
  {
    internal RestClient(IWebProxy proxy, bool ignoreCertificateUntrusted = false, bool ignoreCertificateNameMismatch = false)
      : base(proxy, ignoreCertificateUntrusted, ignoreCertificateNameMismatch)
    { }

    /// <summary>
    /// accept is sent as the request Content-Type; the Accept header is SendRequest's error content
    /// type, application/json by default. Returns null for an empty body and throws RestException
    /// for a non-empty body that does not parse as a JSON object.
    /// </summary>
    public JObject GetObject(string address, string method = "GET", string accept = null, int? timeout = null)
    {
      HttpWebResponse response = SendRequest(address, method: method, contentType: accept, timeout: timeout);
      return ParseObject(response);
    }

    public JObject RequestObject(string address, string method, string contentType, HttpHeaders requestHeaders = null)
    {
      HttpWebResponse response = SendRequest(address, method: method, contentType: contentType, bodyHeaders: requestHeaders);
      // required is true only for statuses other than 200. A 200 with an empty or non-JSON body
      // yields a synthetic status object. A 201 with a non-JSON body throws, and a 201 with an
      // empty body returns null.
      return ParseObject(response, response.StatusCode != HttpStatusCode.OK);
    }

    public JToken RequestToken(string address, string method, string contentType, HttpHeaders requestHeaders = null)
    {
      using (HttpWebResponse response = SendRequest(address, method: method, contentType: contentType, bodyHeaders: requestHeaders))
      {
        // A 204 No Content returns null without reading the body; the using block disposes the
        // response either way.
        if (response.StatusCode == HttpStatusCode.NoContent)
          return null;
        return ParseTokenFromResponse(response);
      }
    }

    public JObject UploadStream(string address, string method, Stream body, string contentType = null, HttpHeaders requestHeaders = null, int? timeout = null)
    {
      HttpWebResponse response = SendRequest(address, method, body, contentType, null, requestHeaders, timeout);
      return ParseObject(response, response.StatusCode != HttpStatusCode.OK);
    }

    /// <summary>
    /// The dictionary named body is sent as request headers and accept becomes the Content-Type; no
    /// body stream is written, so ContentLength is 0.
    /// </summary>
    public JObject RequestWithHeaders(string address, string method, Dictionary<string, string> body, string accept = null, int? timeout = null)
    {
      HttpWebResponse response = SendRequest(address, method, null, accept, body, timeout: timeout);
      return ParseObject(response);
    }

    /// <summary>
    /// Same as RequestWithHeaders, but bodyData is also written as the request body.
    /// </summary>
    public JObject UploadWithHeaders(string address, string method, Dictionary<string, string> body, Stream bodyData, string accept = null, int? timeout = null)
    {
      HttpWebResponse response = SendRequest(address, method, bodyData, accept, body, timeout: timeout);
      return ParseObject(response);
    }

    public override HttpWebResponse SendRequest(string address, string method = "GET",
      Stream body = null, string contentType = null, Dictionary<string, string> headers = null,
      HttpHeaders bodyHeaders = null, int? timeout = null, int? chunkStart = null, int? chunkEnd = null,
      string errorContentType = null)
    {
      HttpWebResponse response = null;
      // Content-Type defaults to JSON in UTF-8. errorContentType, defaulting to application/json,
      // is passed to CreateRequest as the Accept header.
      contentType = string.IsNullOrEmpty(contentType) ? "application/json;charset=UTF-8" : contentType;
      errorContentType = string.IsNullOrEmpty(errorContentType) ? "application/json" : errorContentType;
      HttpWebRequest request = CreateRequest(address, method, contentType, errorContentType, headers, timeout);
      // A Range header is added only when both chunk bounds are given.
      if (chunkStart.HasValue && chunkEnd.HasValue)
        request.AddRange(chunkStart.Value, chunkEnd.Value);
      // The extra headers are applied after CreateRequest has set the standard ones.
      if (bodyHeaders != null)
        bodyHeaders.ApplyHttpHeaders(request);
      try
      {
        // Without a body, ContentLength is set to 0 explicitly, so methods such as POST still send
        // a valid empty body.
        if (body != null)
        {
          // A MemoryStream is rewound so that content just written into it, as by ToStream, is
          // sent from its start.
          MemoryStream memoryStream = body as MemoryStream;
          if (memoryStream != null)
            memoryStream.Position = 0;
          // With write buffering off, ContentLength must be set before GetRequestStream is called.
          // Reading body.Length needs a stream that supports seeking.
          request.KeepAlive = false;
          request.AllowWriteStreamBuffering = false;
          request.ContentLength = body.Length;
          using (Stream reqStream = request.GetRequestStream())
          {
            Utils.CopyStream(body, reqStream);
          }
        }
        else
          request.ContentLength = 0;
        response = (HttpWebResponse)request.GetResponse();
        return response;
      }
      catch (WebException we)
      {
        // Exceptions other than WebException propagate unchanged. The message starts as the
        // WebException text and is replaced by the server's body where one is readable.
        string error = "Error accessing web service.";
        if (!string.IsNullOrEmpty(we.Message))
          error = we.Message;
        // The error branch is chosen by substrings of Content-Type, in order: json or
        // x-javascript, then html or text/plain, then xml. For example, application/xhtml+xml
        // matches html first and is read as text.
        if (we.Response != null)
        {
          response = (HttpWebResponse)we.Response;
          if (response.ContentType != null && (response.ContentType.Contains("json") || response.ContentType.Contains("x-javascript")))
          {
            string responseBody = ReadResponseText(response);
            // Parsed with required false, so a malformed JSON error body gives null instead of a
            // second exception, and the raw text then becomes the message.
            JToken jResponse = ParseTokenFromText(responseBody, false);

            if (jResponse == null && !string.IsNullOrEmpty(responseBody))
              error = responseBody;

            throw new RestException(error, we, response.StatusCode, jResponse);
          }
          if (response.ContentType != null && (response.ContentType.Contains("html") || response.ContentType.Contains("text/plain")))
          {
            string responseBody = ReadResponseText(response);
            if (!string.IsNullOrEmpty(responseBody))
              error = responseBody;

            throw new RestException(error, we, response.StatusCode, (JToken)null);
          }
          if (response.ContentType != null && response.ContentType.Contains("xml"))
          {
            XDocument xmlResponse = ReadResponseXml(response, true);
            throw new BadXmlResponseException(error, we, response.StatusCode, xmlResponse);
          }
          // Any other content type keeps the WebException message and passes on only the status.
          throw new RestException(error, we, response.StatusCode, (JToken)null);
        }

        // When there is no response at all, as when a connection fails or times out, the
        // RestException carries no status.
        throw new RestException(error, we);
      }
    }

    /// <summary>
    /// When parsing fails and required is false, returns a synthetic object: status ok for an empty
    /// body, or status set to the body text otherwise. When required is true, an empty body gives
    /// null and any other unparseable body throws.
    /// </summary>
    public JObject ParseObject(HttpWebResponse response, bool required = true)
    {
      string responseBody = ReadResponseText(response).Trim();

      JObject jObject = ParseText<JObject>(responseBody, required, JObject.Parse);
      if (jObject == null && !required)
      {
        jObject = new JObject();
        if (responseBody == string.Empty)
          jObject.Add("status", JValue.CreateString("ok"));
        else
          jObject.Add("status", JValue.CreateString(responseBody));
      }
      return jObject;
    }

    public JArray ParseArray(HttpWebResponse response, bool required = true)
    {
      return ParseResponse<JArray>(response, required, JArray.Parse);
    }

    public JToken ParseTokenFromResponse(HttpWebResponse response, bool required = true)
    {
      return ParseResponse<JToken>(response, required, ParseJson);
    }

    public JToken ParseTokenFromText(string responseBody, bool required = true)
    {
      return ParseText<JToken>(responseBody, required, ParseJson);
    }

    private T ParseResponse<T>(HttpWebResponse response, bool required, Func<string, T> parse) where T : JToken
    {
      string responseBody = ReadResponseText(response);
      return ParseText<T>(responseBody, required, parse);
    }

    /// <summary>
    /// An empty body returns default(T) whatever required says. Only JsonReaderException is
    /// swallowed; other parse errors propagate. A null result, which ParseJson gives for a scalar,
    /// counts as a failed parse.
    /// </summary>
    protected T ParseText<T>(string responseBody, bool required, Func<string, T> parse) where T : JToken
    {
      if (!string.IsNullOrEmpty(responseBody))
      {
        try
        {
          T result = parse(responseBody);
          if (result != null)
            return result;
        }
        catch (JsonReaderException)
        {
        }
      }
      if (required && !string.IsNullOrEmpty(responseBody))
        throw new RestException("Invalid response from service.");
      return default(T);
    }

    /// <summary>
    /// Accepts only a top-level object or array; a body such as 42 returns null, which ParseText
    /// then rejects when required is true.
    /// </summary>
    private static JToken ParseJson(string responseBody)
    {
      using (JsonTextReader jReader = new JsonTextReader(new StringReader(responseBody)))
      {
        if (jReader.Read())
        {
          if (jReader.TokenType == Newtonsoft.Json.JsonToken.StartObject)
            return JObject.Load(jReader);
          if (jReader.TokenType == Newtonsoft.Json.JsonToken.StartArray)
            return JArray.Load(jReader);
        }
        return null;
      }
    }
  }

  abstract class RestClientBase
  {
    private const string UserAgent = "Devart";

    /// <summary>
    /// When null, CreateRequest leaves the request's default proxy in place.
    /// </summary>
    private IWebProxy _proxy;

    private bool _ignoreCertificateUntrusted;

    private bool _ignoreWebCertificateNameMismatch;

    /// <summary>
    /// Runs once, before first use of the type, and replaces the process-wide ServicePointManager
    /// callback. A previously installed validator keeps handling ordinary requests. Requests on an
    /// IgnoreCertValidationUri go to ServerCertificateValidationCallback, and so do all requests
    /// when there was no previous validator.
    /// </summary>
    static RestClientBase()
    {
      RemoteCertificateValidationCallback previousValidator = ServicePointManager.ServerCertificateValidationCallback;
      ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) =>
        previousValidator != null && !((sender as HttpWebRequest)?.RequestUri is IgnoreCertValidationUri) ? previousValidator(sender, certificate, chain, errors) : ServerCertificateValidationCallback(sender, certificate, chain, errors);
    }

    internal RestClientBase(IWebProxy proxy, bool ignoreCertificateUntrusted = false, bool ignoreCertificateNameMismatch = false)
    {
      _proxy = proxy;
      _ignoreCertificateUntrusted = ignoreCertificateUntrusted;
      _ignoreWebCertificateNameMismatch = ignoreCertificateNameMismatch;
    }

    public abstract HttpWebResponse SendRequest(string address, string method = "GET", Stream body = null, string contentType = null,
      Dictionary<string, string> headers = null, HttpHeaders bodyHeaders = null, int? timeout = null,
      int? chunkStart = null, int? chunkEnd = null, string errorContentType = null);

    protected HttpWebRequest CreateRequest(string address, string method, string contentType, string accept,
      Dictionary<string, string> headers = null, int? timeout = null)
    {
      HttpWebRequest request = null;
      // Wrapping the address in IgnoreCertValidationUri is how the flags reach the certificate
      // callback, which reads them back from the request's RequestUri.
      if (_ignoreCertificateUntrusted || _ignoreWebCertificateNameMismatch)
        request = (HttpWebRequest)WebRequest.Create(new IgnoreCertValidationUri(address, _ignoreCertificateUntrusted, _ignoreWebCertificateNameMismatch));
      else
        request = (HttpWebRequest)WebRequest.Create(address);
      // Asks for gzip; ReadResponseText and ReadResponseXml decompress when the response reports
      // gzip encoding.
      request.Headers.Add("Accept-Encoding", "gzip");
      request.UserAgent = UserAgent;
      request.Accept = accept;
      request.ContentType = contentType;
      request.Method = method;
      if (_proxy != null) 
        request.Proxy = _proxy;

      // timeout is in seconds, so 30 becomes 30000 ms for both Timeout and ReadWriteTimeout. A
      // value of 0 or less becomes -1, meaning no limit, and null keeps the HttpWebRequest
      // defaults.
      if (timeout != null)
      {
        request.Timeout = timeout > 0 ? timeout.Value * 1000 : -1;
        request.ReadWriteTimeout = timeout > 0 ? timeout.Value * 1000 : -1;
      }
      if (headers != null)
      {
        foreach (var header in headers)
        {
           // If-Modified-Since is a restricted header that HttpWebRequest accepts only through its
           // property. The value is parsed with DateTime.Parse in the current culture and
           // converted to UTC.
           if (header.Key == "If-Modified-Since")
             request.IfModifiedSince = DateTime.Parse(header.Value).ToUniversalTime();
           else
             request.Headers[header.Key] = header.Value;
        }
      }
      return request;
    }

    /// <summary>
    /// Disposing the reader also closes the response stream, so a response body can be read only
    /// once.
    /// </summary>
    public string ReadResponseText(HttpWebResponse response)
    {
      Stream responseStream = response.GetResponseStream();
      if (response.ContentEncoding == "gzip")
        responseStream = new System.IO.Compression.GZipStream(responseStream, System.IO.Compression.CompressionMode.Decompress);
      using (StreamReader streamReader = new StreamReader(responseStream))
      {
        string responseBody = streamReader.ReadToEnd().Trim();  
        return responseBody;
      }
    }

    /// <summary>
    /// Any load failure is swallowed and the stream is always disposed; required then decides
    /// between throwing BadXmlResponseException and returning null.
    /// </summary>
    protected XDocument ReadResponseXml(HttpWebResponse response, bool required = true)
    {
      Stream responseStream = response.GetResponseStream();
      if (response.ContentEncoding == "gzip")
        responseStream = new System.IO.Compression.GZipStream(responseStream, System.IO.Compression.CompressionMode.Decompress);

      try
      {
        using (TextReader textReader = new StreamReader(responseStream))
        {
          return XDocument.Load(textReader);
        }
      }
      catch
      {
      }
      finally
      {
        responseStream.Dispose();
      }

      if (required)
        throw new BadXmlResponseException("Invalid response from service.");
      else
        return null;
    }

    /// <summary>
    /// Encoding.GetBytes writes no byte-order mark, and the stream is rewound so it is read or sent
    /// from its start.
    /// </summary>
    public static Stream ToStream(string content)
    {
      MemoryStream stream = new MemoryStream();
      Encoding enc = Encoding.UTF8;
      byte[] strBytes = enc.GetBytes(content);
      stream.Write(strBytes, 0, strBytes.Length);
      stream.Position = 0;
      return stream;
    }

    /// <summary>
    /// Accepts any certificate that has no policy errors. With errors, only requests built on
    /// IgnoreCertValidationUri can pass, and only for the cases their flags allow.
    /// </summary>
    static bool ServerCertificateValidationCallback(object sender,
      System.Security.Cryptography.X509Certificates.X509Certificate certificate,
      System.Security.Cryptography.X509Certificates.X509Chain chain,
      System.Net.Security.SslPolicyErrors sslPolicyErrors)
    {
      if (sslPolicyErrors == System.Net.Security.SslPolicyErrors.None)
        return true;
      if (sender is HttpWebRequest)
      {
        IgnoreCertValidationUri requestUri = (sender as HttpWebRequest).RequestUri as IgnoreCertValidationUri;
        if (requestUri != null)
        {
          bool fail = false;
          bool untrustedRoot = false;

          // Each chain status is checked. UntrustedRoot fails unless the untrusted flag is set,
          // and any status other than NoError or UntrustedRoot fails regardless of flags.
          if ((sslPolicyErrors & System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors) != 0)
          {
            foreach (System.Security.Cryptography.X509Certificates.X509ChainStatus s in chain.ChainStatus)
            {
              switch (s.Status)
              {
                case System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.NoError:
                  break;
                case System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.UntrustedRoot:
                  untrustedRoot |= !requestUri.IgnoreCertValidationUntrusted;
                  break;
                default:
                  untrustedRoot = true;
                  break;
              }
            }
            fail |= untrustedRoot;
          }
          // A name mismatch passes only with the mismatch flag, and a missing certificate always
          // fails. For example, UntrustedRoot plus a name mismatch with only the untrusted flag
          // set gives fail true, and the certificate is rejected.
          if ((sslPolicyErrors & System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch) != 0)
            fail |= !requestUri.IgnoreCertValidationMismatch;
          if ((sslPolicyErrors & System.Net.Security.SslPolicyErrors.RemoteCertificateNotAvailable) != 0)
            fail = true;
          return !fail;
        }
      }
      return false;
    }
  }
}
