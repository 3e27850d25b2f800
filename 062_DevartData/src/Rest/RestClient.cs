/*
 * Shared base for the REST clients. It builds configured HttpWebRequest objects, reads text and
 * XML replies with optional gzip decoding, and leaves sending and error handling to the abstract
 * SendRequestBase. A static constructor installs a single certificate validation callback for the
 * application domain. Each client's ignore settings reach that callback through CustomUri, which
 * CreateApiRequest uses only when at least one ignore flag is set.
 */
#region USING

using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Text;
using System.IO;
using System.Threading;
using System.Xml.Linq;
using System.Xml;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Devart.Data;
using System.IO.Compression;

#endregion

namespace Devart.Data.Rest
{
    internal abstract class RestClient
    {
        /// <summary>
        /// Assigned to each request only when not null; otherwise the request keeps its default
        /// proxy.
        /// </summary>
        private IWebProxy proxy;
        internal RestClient(IWebProxy proxy, bool ignoreCertificateNameMismatch = false, bool igonreCertificateUntrustedRoot = false)
        {
            this.proxy = proxy;
            this.ignoreCertificateNameMismatch = ignoreCertificateNameMismatch;
            this.ignoreCertificateUntrustedRoot = igonreCertificateUntrustedRoot;
        }

        private const string UserAgent = "Devart";
        private bool ignoreCertificateNameMismatch = false;
        private bool ignoreCertificateUntrustedRoot = false;

        static RestClient()
        {
#pragma warning disable 252,253
            // Registered once per application domain by the static constructor. It runs for every
            // SSL connection made through ServicePointManager, not only for this client's
            // requests.
            ServicePointManager.ServerCertificateValidationCallback += delegate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslPolicyErrors)
            {
                // Return true if there was not SSL errors
                if (sslPolicyErrors == SslPolicyErrors.None)
                    return true;

                // Only requests created from a CustomUri can have errors tolerated. Any other
                // sender with an error falls through to the final return false.
                if (sender is HttpWebRequest)
                {
                    CustomUri requestUri = (sender as HttpWebRequest).RequestUri as CustomUri;
                    if (requestUri != null)
                    {
                        bool notIgnore = false;
                        if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors) != 0)
                        {
                            bool badChain = false;
                            bool badRoot = false;

                            // Each chain status is classified. UntrustedRoot is bad only when it
                            // is not ignored, NoError is neutral, and any other status, such as an
                            // expired certificate, always counts as bad.
                            foreach (var status in chain.ChainStatus)
                            {
                                switch (status.Status)
                                {
                                    case System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.UntrustedRoot:
                                        badRoot |= !requestUri.IgnoreUntrustedRoot;
                                        break;
                                    case System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.NoError:
                                        break;
                                    default:
                                        badChain = true;
                                        break;
                                }
                            }

                            notIgnore |= (badRoot || badChain);
                        }

                        // For example, a self-signed certificate with a matching name and
                        // IgnoreUntrustedRoot set has only UntrustedRoot in its chain and is
                        // accepted. If its name also mismatches, it is accepted only when
                        // IgnoreCertificateNameMismatch is set too.
                        if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNameMismatch) != 0)
                        {
                            notIgnore |= !requestUri.IgnoreCertificateNameMismatch;
                        }

                        // A missing certificate is never tolerated.
                        if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNotAvailable) != 0)
                            notIgnore = true;
                                                
                        return (!notIgnore);
                    }
                }

                return false;
            };
#pragma warning restore 252,253
        }

        protected HttpWebRequest CreateApiRequest(string uri, string method, string contentType, string acceptHeader, Dictionary<string, string> headers = null, int? timeout = null)
        {
            HttpWebRequest request;
            // The plain string path is taken when neither flag is set, so the callback rejects any
            // certificate error for those requests.
            if (this.ignoreCertificateNameMismatch || this.ignoreCertificateUntrustedRoot)
                request = (HttpWebRequest)WebRequest.Create(new CustomUri(uri, this.ignoreCertificateNameMismatch, this.ignoreCertificateUntrustedRoot));
            else
                request = (HttpWebRequest)WebRequest.Create(uri);
            // Compressed replies are requested here. ReadResponseString and ReadXml decode them
            // when Content-Encoding is exactly gzip.
            request.Headers.Add("Accept-Encoding", "gzip");

            request.UserAgent = UserAgent;
            request.Accept = acceptHeader;
            request.ContentType = contentType;
            request.Method = method;

            if (this.proxy != null)
                request.Proxy = this.proxy;

            // The timeout is given in seconds and applies to both Timeout and ReadWriteTimeout.
            // For example, 30 gives 30000 ms, zero or a negative value means infinite, and null
            // leaves the framework defaults.
            if (timeout.HasValue)
            {
                request.Timeout = (timeout ?? 0) > 0 ? timeout.Value * 1000 : Timeout.Infinite;
                request.ReadWriteTimeout = (timeout ?? 0) > 0 ? timeout.Value * 1000 : Timeout.Infinite;
            }

            // Custom headers are applied last, so they replace any same-named header set above.
            if (headers != null)
            {
                foreach (var header in headers)
                    request.Headers[header.Key] = header.Value;
            }

            return request;
        }

        /// <summary>
        /// Reads the whole body and trims surrounding whitespace; disposing the reader disposes the
        /// stream.
        /// </summary>
        public string ReadResponseString(HttpWebResponse response)
        {
            Stream stream = response.GetResponseStream();
            if (response.ContentEncoding == "gzip")
                stream = new GZipStream(stream, CompressionMode.Decompress);

            using (StreamReader reader = new StreamReader(stream))
            {
                var responseBody = reader.ReadToEnd().Trim();
                return responseBody;
            }
        }

        /// <summary>
        /// Parses the body with DTD processing ignored and no resolver. Any parse error is
        /// swallowed, the stream is disposed in every case, and a failure then throws or returns
        /// null depending on throwError.
        /// </summary>
        protected XDocument ReadXml(HttpWebResponse response, bool throwError = true)
        {
            Stream stream = response.GetResponseStream();
            if (response.ContentEncoding == "gzip")
                stream = new GZipStream(stream, CompressionMode.Decompress);

            try
            {
                using (StreamReader reader = new StreamReader(stream))
                using (XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
                {
                    XDocument xml = XDocument.Load(xmlReader);
                    return xml;
                }
            }
            catch
            {
            }
            finally
            {
                stream.Dispose();
            }

            if (throwError)
                throw new XmlRestServiceException("Invalid response from service.");

            return null;
        }

        /// <summary>
        /// Returns a UTF-8 MemoryStream rewound to position 0, ready to pass as a request body. The
        /// caller owns the stream.
        /// </summary>
        public static Stream CreateDataStream(string data)
        {
            var postData = new MemoryStream();
            var encoding = Encoding.UTF8;
            var dataBytes = encoding.GetBytes(data);
            postData.Write(dataBytes, 0, dataBytes.Length);
            postData.Position = 0;
            return postData;
        }

        /// <summary>
        /// Contract for sending one request and returning its successful response. Each subclass
        /// picks its own content defaults and error translation.
        /// </summary>
        public abstract HttpWebResponse SendRequestBase(string uri, string method = "GET",
          Stream requestBody = null, string contentType = null, Dictionary<string, string> headers = null,
          IAuthorizer authorizer = null, int? timeout = null, int? rangeFrom = null, int? rangeTo = null, string acceptHeader = null);
    }
}
