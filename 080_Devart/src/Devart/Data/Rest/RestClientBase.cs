/*
 * Base for HTTP clients. It builds HttpWebRequest objects with gzip, a user agent, an optional
 * proxy, timeouts and extra headers, and it reads gzip-aware responses either as trimmed text or
 * as XML. SendRequest is left to subclasses. When a client relaxes host name or root checks, its
 * requests are built on a RestUri that carries those choices. The process-wide certificate
 * callback, installed by the static constructor, reads them back from the request's RequestUri.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Globalization;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Devart.Data.Rest
{
  internal abstract class RestClientBase
  {
    private const string UserAgent = "Devart";

    private IWebProxy proxy;
    private bool validateHostName;
    private bool allowUntrustedRoot;
    private static RemoteCertificateValidationCallback validationCallback;

    public abstract HttpWebResponse SendRequest(string url, string method = "GET", Stream content = null, string contentType = null, Dictionary<string, string> headers = null, IRestRequestFilter filter = null, int? timeout = null, int? maxRetries = null, int? retryDelay = null, string accept = null);

    /// <summary>
    /// The callback is set once per AppDomain: it decides for this client's own requests, and a
    /// handler already installed keeps deciding for every other request.
    /// </summary>
    static RestClientBase()
    {
      RemoteCertificateValidationCallback previous = ServicePointManager.ServerCertificateValidationCallback;
      if (validationCallback == null)
        validationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
      // previous is captured once, at type initialization. If it was null,
      // ValidateServerCertificate decides for all requests; for a request without a RestUri, that
      // means only error-free certificates pass.
      ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) =>
        previous != null && !((sender as HttpWebRequest)?.RequestUri is RestUri) ? previous(sender, certificate, chain, errors) : validationCallback(sender, certificate, chain, errors);
    }

    internal RestClientBase(IWebProxy proxy, bool validateHostName = false, bool allowUntrustedRoot = false)
    {
      this.proxy = proxy;
      this.validateHostName = validateHostName;
      this.allowUntrustedRoot = allowUntrustedRoot;
    }

    protected HttpWebRequest CreateRequest(string url, string method, string contentType, string accept, Dictionary<string, string> headers = null, int? timeout = null)
    {
      HttpWebRequest request;
      // With both options off, a plain string URL is used. The callback then finds no RestUri and
      // accepts only certificates without policy errors.
      if (validateHostName || allowUntrustedRoot)
        request = (HttpWebRequest)WebRequest.Create(new RestUri(url, validateHostName, allowUntrustedRoot));
      else
        request = (HttpWebRequest)WebRequest.Create(url);

      request.Headers.Add("Accept-Encoding", "gzip");
      request.UserAgent = UserAgent;
      request.Accept = accept;
      request.ContentType = contentType;
      request.Method = method;
      if (proxy != null)
        request.Proxy = proxy;

      if (timeout.HasValue)
      {
        // The timeout is given in seconds: 30 becomes 30000 ms, and zero or a negative value
        // becomes -1, which HttpWebRequest treats as infinite. With no value, the request keeps
        // its defaults.
        request.Timeout = timeout.Value > 0 ? timeout.Value * 1000 : -1;
        request.ReadWriteTimeout = timeout.Value > 0 ? timeout.Value * 1000 : -1;
      }

      if (headers != null)
      {
        foreach (KeyValuePair<string, string> header in headers)
        {
          // If-Modified-Since is a restricted header and must be set via the property; the value
          // is parsed in the invariant culture and converted to UTC.
          if (header.Key == "If-Modified-Since")
            request.IfModifiedSince = DateTime.Parse(header.Value, CultureInfo.InvariantCulture).ToUniversalTime();
          else
            request.Headers[header.Key] = header.Value;
        }
      }
      return request;
    }

    public string ReadResponseText(HttpWebResponse response)
    {
      Stream stream = response.GetResponseStream();
      // Only an exact "gzip" ContentEncoding, the one requested through Accept-Encoding, is
      // decompressed; any other encoding is read as raw bytes.
      if (response.ContentEncoding == "gzip")
        stream = new GZipStream(stream, CompressionMode.Decompress);
      using (StreamReader reader = new StreamReader(stream))
      {
        // Disposing the StreamReader also disposes the response stream beneath it.
        string text = reader.ReadToEnd().Trim();
        return text;
      }
    }

    protected XDocument LoadXmlResponse(HttpWebResponse response, bool throwOnError = true)
    {
      Stream stream = response.GetResponseStream();
      if (response.ContentEncoding == "gzip")
        stream = new GZipStream(stream, CompressionMode.Decompress);
      try
      {
        XmlReaderSettings settings = new XmlReaderSettings();
        // DTDs are refused and there is no resolver, so no external entity is fetched;
        // whitespace-only nodes are dropped.
        settings.DtdProcessing = DtdProcessing.Prohibit;
        settings.XmlResolver = null;
        settings.IgnoreWhitespace = true;
        using (XmlReader xmlReader = XmlReader.Create(new StreamReader(stream), settings))
          return XDocument.Load(xmlReader);
      }
      catch
      {
      }
      finally
      {
        stream.Dispose();
      }
      // Any parse failure is swallowed, and the stream has already been disposed in finally, so
      // the caller gets either RestException2 or null.
      if (throwOnError)
        throw new RestException2("Invalid response from service.");
      return null;
    }

    public static Stream CreateStreamFromString(string text)
    {
      // The text is encoded as UTF-8 without a byte order mark, and the position is rewound so
      // readers start at the first byte. The caller owns the returned stream.
      MemoryStream stream = new MemoryStream();
      byte[] bytes = Encoding.UTF8.GetBytes(text);
      stream.Write(bytes, 0, bytes.Length);
      stream.Position = 0L;
      return stream;
    }

    private static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
      // A certificate with no policy errors is accepted whatever the request.
      if (sslPolicyErrors == SslPolicyErrors.None)
        return true;

      HttpWebRequest request = sender as HttpWebRequest;
      if (request != null)
      {
        RestUri uri = request.RequestUri as RestUri;
        if ((object)uri != null)
        {
          bool failed = false;
          bool chainFailed = false;
          // Any chain status other than NoError fails the check, except UntrustedRoot, which fails
          // only when the RestUri disallows it. Example: [UntrustedRoot] with AllowUntrustedRoot
          // true passes, while [UntrustedRoot, Revoked] fails.
          if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors) != 0)
          {
            foreach (X509ChainStatus status in chain.ChainStatus)
            {
              if (status.Status == X509ChainStatusFlags.NoError)
                continue;
              if (status.Status == X509ChainStatusFlags.UntrustedRoot)
                chainFailed |= !uri.AllowUntrustedRoot;
              else
                chainFailed = true;
            }
            failed |= chainFailed;
          }
          // A name mismatch is accepted only when the RestUri's ValidateHostName is true.
          if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNameMismatch) != 0)
            failed |= !uri.ValidateHostName;
          if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNotAvailable) != 0)
            failed = true;
          return !failed;
        }
      }
      // Once any policy error exists, a sender that is not an HttpWebRequest, or whose RequestUri
      // is not a RestUri, is rejected.
      return false;
    }
  }
}
