/*
 * Base class for REST clients built on HttpWebRequest. It creates requests with gzip, a user
 * agent, proxy, timeouts and custom headers, and reads text or XML responses with gzip
 * decompression. It also converts strings to UTF-8 streams for request bodies. Certificate
 * leniency is carried per request by wrapping the URL in ServiceUri. A process-wide validation
 * callback, installed once by the static constructor, reads those flags. Subclasses implement
 * SendRequest using these helpers.
 */
using System;
using System.Net;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Collections.Generic;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Devart.Data.Rest
{
  internal abstract class RestClientBase
  {
    private const string ConnectionClientName = "Devart";
    private IWebProxy proxy;
    private bool acceptCertificates;
    private bool noRevocationCheck;

    internal RestClientBase(IWebProxy proxy,
                               bool acceptCertificates = false,
                               bool noRevocationCheck = false)
    {
      this.proxy = proxy;
      this.acceptCertificates = acceptCertificates;
      this.noRevocationCheck = noRevocationCheck;
    }

    static RestClientBase()
    {
      var orig = ServicePointManager.ServerCertificateValidationCallback;
      if (cb == null)
        cb = ValidateCertificate_Callback;
      // The previous global callback keeps handling non-ServiceUri requests. ServiceUri requests
      // go to ValidateCertificate_Callback, and so does every request when there was no previous
      // callback.
      ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) =>
      {
        var request = sender as HttpWebRequest;
        if (orig != null && (request == null || !(request.RequestUri is ServiceUri)))
          return orig(sender, certificate, chain, errors);
        return cb(sender, certificate, chain, errors);
      };
    }

    private static RemoteCertificateValidationCallback cb = null;

    public abstract HttpWebResponse SendRequest(string path, string method = "GET", Stream requestStream = null, string contentType = null, Dictionary<string, string> headers = null, Authenticator authenticator = null, int? timeout = null, int? readWriteTimeout = null, int? connectionTimeout = null, string certificatePassword = null);

    protected HttpWebRequest CreateRequest(string url, string method, string contentType, string accept, Dictionary<string, string> headers = null, int? timeout = null)
    {
      HttpWebRequest request;
      // ServiceUri is used only when a leniency flag is set, because it is the URI type through
      // which the callback finds the flags for this request.
      if (acceptCertificates || noRevocationCheck)
        request = (HttpWebRequest)WebRequest.Create(new ServiceUri(url, acceptCertificates, noRevocationCheck));
      else
#pragma warning disable SYSLIB0014 // Type or member is obsolete
        request = (HttpWebRequest)WebRequest.Create(url);
#pragma warning restore SYSLIB0014 // Type or member is obsolete
      request.Headers.Add("Accept-Encoding", "gzip");
      request.UserAgent = ConnectionClientName;
      request.Accept = accept;
      request.ContentType = contentType;
      request.Method = method;

      if (proxy != null)
        request.Proxy = proxy;

      if(timeout != null)
      {
        // The timeout is given in seconds, so 30 becomes 30000 ms, while zero or a negative value
        // becomes -1, meaning no limit. The same value applies to the response wait and to stream
        // reads.
        request.Timeout = timeout > 0 ? timeout.Value * 1000 : -1;
        request.ReadWriteTimeout = timeout > 0 ? timeout.Value * 1000 : -1;
      }

      if (headers != null)
      {
        foreach (var header in headers)
        {
          if (header.Key == "If-Modified-Since")
          {
            // If-Modified-Since cannot be set through the Headers collection of HttpWebRequest.
            // Its value is therefore parsed as a date, converted to UTC and set through the
            // property.
            request.IfModifiedSince = DateTime.Parse(header.Value).ToUniversalTime();
          }
          else
            request.Headers[header.Key] = header.Value;
        }
      }
      return request;
    }

    public string ReadResponseText(HttpWebResponse webResponse)
    {
      Stream responseStream = webResponse.GetResponseStream();

      // Decompresses only when the server answered with gzip, which CreateRequest offers through
      // Accept-Encoding.
      if (webResponse.ContentEncoding == "gzip")
        responseStream = new GZipStream(responseStream, CompressionMode.Decompress);

      using (var reader = new StreamReader(responseStream))
      {
        return reader.ReadToEnd().Trim();
      }
    }

    protected System.Xml.Linq.XDocument ReadXml(HttpWebResponse webResponse, bool throwIfError = true)
    {
      Stream responseStream = webResponse.GetResponseStream();

      if (webResponse.ContentEncoding == "gzip")
        responseStream = new GZipStream(responseStream, CompressionMode.Decompress);

      try
      {
        return System.Xml.Linq.XDocument.Load(new StreamReader(responseStream));
      }
      catch
      {
      }
      finally
      {
        responseStream.Dispose();
      }

      // Reached only when parsing failed. The stream has already been disposed in either case.
      if (throwIfError)
        throw new InvalidResponseException("Invalid response from service.");
      else
        return null;
    }

    public static Stream ToStream(string str)
    {
      var stream = new MemoryStream();
      var encoding = Encoding.UTF8;
      var bytes = encoding.GetBytes(str);
      stream.Write(bytes, 0, bytes.Length);
      // Rewinds to the start so the stream can be read from the beginning.
      stream.Position = 0;
      return stream;
    }

    private static bool ValidateCertificate_Callback(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
    {
      if (sslPolicyErrors == SslPolicyErrors.None)
        return true;

      if (sender is System.Net.HttpWebRequest)
      {
        var uri = (sender as System.Net.HttpWebRequest).RequestUri as ServiceUri;

        if (uri != null)
        {
          bool failed = false;
          bool chainFailed = false;

          // Within chain errors, an untrusted root passes only when NoRevocationCheck is set, and
          // any other non-zero status fails the chain.
          if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors) != 0)
          {
            foreach (X509ChainStatus status in chain.ChainStatus)
            {
              switch (status.Status)
              {
                case X509ChainStatusFlags.NoError:
                  break;
                case X509ChainStatusFlags.UntrustedRoot:
                  chainFailed |= !uri.NoRevocationCheck;
                  break;
                default:
                  chainFailed = true;
                  break;
              }
            }

            failed |= chainFailed;
          }
          // A host-name mismatch passes only with AcceptCertificates, and a missing certificate
          // always fails.
          if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNameMismatch) != 0)
            failed |= !uri.AcceptCertificates;
          if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNotAvailable) != 0)
            failed = true;

          return !failed;
        }
      }

      // Requests without a ServiceUri pass only when there were no policy errors.
      return false;
    }
  }
}
