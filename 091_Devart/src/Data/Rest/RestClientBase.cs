/*
 * Base for HTTP clients that talk to REST services. It builds HttpWebRequest objects that carry
 * the configured proxy, a gzip Accept-Encoding header, a user agent, a timeout and caller-supplied
 * headers. It reads gzip-aware response bodies as text or XML. The static constructor adds a
 * certificate validation callback, process-wide, to ServicePointManager. That callback judges the
 * requests whose URI is a RestUri, which CreateRequest builds when the proxy flag or the
 * table-endpoint flag is set. Derived classes implement SendRequest on top of CreateRequest.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Xml.Linq;
using System.Text;
using System.Security.Cryptography.X509Certificates;

namespace Devart.Data.Rest
{
  internal abstract class RestClientBase
  {
    private const string ua = "Devart";
    private IWebProxy webProxy;
    private bool vtWebProxy;
    private bool isTableAPIEndpoint;

    static RestClientBase()
    {
      // The callback is combined with any callback already installed rather than replacing it.
      // Because a multicast delegate that returns a value yields the result of the last delegate
      // invoked, this callback's answer decides for every request in the process.
      System.Net.Security.RemoteCertificateValidationCallback previousCallback = ServicePointManager.ServerCertificateValidationCallback;
      ServicePointManager.ServerCertificateValidationCallback =
          (System.Net.Security.RemoteCertificateValidationCallback)Delegate.Combine(previousCallback,
          new System.Net.Security.RemoteCertificateValidationCallback(AcceptServerCertificateCallback));
    }

    #region Data

    internal RestClientBase(IWebProxy webProxy, bool vtWebProxy = false, bool isTableAPIEndpoint = false)
    {
      this.webProxy = webProxy;
      this.vtWebProxy = vtWebProxy;
      this.isTableAPIEndpoint = isTableAPIEndpoint;
    }

    #endregion

    public abstract HttpWebResponse SendRequest(string url, string method = "GET", Stream postStream = null, string contentType = null, Dictionary<string, string> headerCollection = null, RequestOptions security = null, int? timeout = null, int? rangeStart = null, int? rangeEnd = null, string acceptType = null);

    protected HttpWebRequest CreateRequest(string url, string method, string contentType, string acceptType, Dictionary<string, string> headerCollection = null, int? timeout = null)
    {
      HttpWebRequest request;
      // Only a RestUri lets AcceptServerCertificateCallback recognize the request; requests built
      // from a plain string URL are rejected there whenever the certificate has any policy error.
      if (vtWebProxy || isTableAPIEndpoint)
        request = (HttpWebRequest)WebRequest.Create(new RestUri(url, vtWebProxy, isTableAPIEndpoint));
      else
        request = (HttpWebRequest)WebRequest.Create(url);
      // Because gzip is requested, the readers below check ContentEncoding and decompress the body
      // before reading it.
      request.Headers.Add("Accept-Encoding", "gzip");
      request.UserAgent = ua;

      request.Accept = acceptType;
      request.ContentType = contentType;
      request.Method = method;

      if (webProxy != null)
        request.Proxy = webProxy;

      // The timeout is given in seconds and applies to both the connection and the reads. For
      // example, 30 becomes 30000 ms, while 0 or a negative value becomes Timeout.Infinite; null
      // leaves the framework defaults in place.
      if (timeout != null)
        request.Timeout = request.ReadWriteTimeout = (timeout > 0) ? ((int)timeout * 1000) : Timeout.Infinite;

      if (headerCollection != null)
        foreach (var kvp in headerCollection)
          if (kvp.Key == "If-Modified-Since")
            request.IfModifiedSince = DateTime.Parse(kvp.Value).ToUniversalTime();
          else
            request.Headers[kvp.Key] = kvp.Value;

      return request;
    }

    public string ReadResponseText(HttpWebResponse response)
    {
      Stream responseStream = response.GetResponseStream();
      // Only the exact value "gzip" triggers decompression. Disposing the reader also closes the
      // response stream.
      if (response.ContentEncoding == "gzip")
        responseStream = new System.IO.Compression.GZipStream(responseStream, System.IO.Compression.CompressionMode.Decompress);
      using (StreamReader sr = new StreamReader(responseStream))
      {
        string responseContent = sr.ReadToEnd().Trim();
        return responseContent;
      }
    }

    protected XDocument ReadXml(HttpWebResponse response, bool generateErrorIfNotExist = true)
    {
      Stream responseStream = response.GetResponseStream();
      if (response.ContentEncoding == "gzip")
        responseStream = new System.IO.Compression.GZipStream(responseStream, System.IO.Compression.CompressionMode.Decompress);
      // Any parse failure is swallowed and the stream is still disposed in finally. The caller
      // then gets either RestResponseException or null, depending on generateErrorIfNotExist.
      try
      {
        using (StreamReader sr = new StreamReader(responseStream))
        {
          return XDocument.Load(sr);
        }
      }
      catch
      {
      }
      finally
      {
        responseStream.Dispose();
      }

      if (generateErrorIfNotExist)
        throw new RestResponseException("Invalid response from service.");
      return null;
    }

    public static Stream CreateStreamFromText(string str)
    {
      MemoryStream memStream = new MemoryStream();
      Encoding UTF8Encoding = System.Text.Encoding.UTF8;
      byte[] bytes = UTF8Encoding.GetBytes(str);
      memStream.Write(bytes, 0, bytes.Length);
      // The position is rewound so the stream can be read from the start right away. The bytes are
      // UTF-8 with no byte order mark.
      memStream.Position = 0;
      return memStream;
    }

    /// <summary>
    /// A certificate with no policy errors is always accepted. Otherwise only RestUri requests can
    /// pass. A chain status of UntrustedRoot counts against the certificate only when GetIsSecure
    /// returns false, while any other non-NoError status always counts. A name mismatch or a
    /// missing certificate is always rejected. For example, a chain whose only problem is
    /// UntrustedRoot is accepted when GetIsSecure returns true.
    /// </summary>
    private static bool AcceptServerCertificateCallback(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
    {
      if (sslPolicyErrors == System.Net.Security.SslPolicyErrors.None)
        return true;

      if (sender is HttpWebRequest)
      {
        var restUri = (sender as HttpWebRequest).RequestUri as RestUri;
        if (restUri != null)
        {
          bool error = false, warning = false;
          if ((sslPolicyErrors & System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors) != 0)
          {
            foreach (X509ChainStatus chainStatus in chain.ChainStatus)
              switch (chainStatus.Status)
              {
                case X509ChainStatusFlags.NoError:
                  break;
                case X509ChainStatusFlags.UntrustedRoot:
                  warning = warning || !restUri.GetIsSecure();
                  break;
                default:
                  warning = true;
                  break;
              }
            error = error || warning;
          }

          if ((sslPolicyErrors & System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch) != 0)
            error = true;

          if ((sslPolicyErrors & System.Net.Security.SslPolicyErrors.RemoteCertificateNotAvailable) != 0)
            error = true;

          return !error;
        }
      }

      // Any request that is not an HttpWebRequest with a RestUri is rejected once a policy error
      // exists.
      return false;
    }
  }
}
