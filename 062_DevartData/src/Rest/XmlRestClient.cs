/*
 * XML variant of the JSON client. It overrides SendRequestBase with XML content and accept
 * defaults and XML-oriented error handling, and adds overloads that parse the reply as an
 * XDocument. Because SendRequestBase is virtual, the inherited JSON SendRequest overloads also run
 * through this override when called on an XmlRestClient.
 */
#region USING

using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Xml.Linq;
using Newtonsoft.Json;

#endregion

namespace Devart.Data.Rest
{
    internal class XmlRestClient : JsonRestClient
    {
        internal XmlRestClient(IWebProxy proxy, bool ignoreCertificateNameMismatch = false, bool igonreCertificateUntrustedRoot = false)
            : base(proxy, ignoreCertificateNameMismatch, igonreCertificateUntrustedRoot)
        { }

        public override HttpWebResponse SendRequestBase(string uri, string method = "GET",
            Stream requestBody = null, string contentType = null, Dictionary<string, string> headers = null,
            IAuthorizer authorizer = null, int? timeout = null, int? rangeFrom = null, int? rangeTo = null, string acceptHeader = null)
        {
            HttpWebResponse response = null;
            // Accept is always application/xml here; the acceptHeader, rangeFrom and rangeTo
            // arguments are not used.
            contentType = string.IsNullOrEmpty(contentType) ? "application/xml;charset=\"utf-8\"" : contentType;

            var request = CreateApiRequest(uri, method, contentType, "application/xml", headers, timeout);
                      
            if (authorizer != null)
                authorizer.Authorize(request);

            try
            {
                // The body is copied from its current position while ContentLength is its full
                // length, so callers must pass a stream positioned at its start.
                if (requestBody != null)
                {
                    request.KeepAlive = false;
                    // With write buffering off, ContentLength must be set before GetRequestStream.
                    request.AllowWriteStreamBuffering = false;
                    request.ContentLength = requestBody.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        requestBody.CopyTo(stream);
                    }
                }

                response = (HttpWebResponse)request.GetResponse();
                return response;
            }
            catch (WebException e)
            {
                string message = "Error accessing web service.";
                // The reply is inspected only when the exception has a message. An empty message
                // skips straight to the generic exception with the default text.
                if (!string.IsNullOrEmpty(e.Message))
                {
                    message = e.Message;

                    if (e.Response != null)
                    {
                        response = (HttpWebResponse)e.Response;

                        // XML error bodies are parsed into the exception. An unparseable body
                        // makes ReadXml throw its own exception without a status code.
                        if (response.ContentType != null && response.ContentType.Contains("xml"))
                        {
                            XDocument errorResponse = ReadXml(response);
                            throw new XmlRestServiceException(message, e, response.StatusCode, errorResponse);
                        }

                        // HTML bodies become the message. Plain text, unlike in the JSON client,
                        // falls through to the generic branch below.
                        if (response.ContentType != null && response.ContentType.Contains("html"))
                        {
                            var responseBody = ReadResponseString(response);
                            if (!string.IsNullOrEmpty(responseBody))
                                message = responseBody;
                            throw new XmlRestServiceException(message, e, response.StatusCode, null);
                        }

                        // Other content types close the response and keep only the status code.
                        HttpStatusCode statusCode = response.StatusCode;
                        response.Close();
                        throw new XmlRestServiceException(message, e, statusCode, null);
                    }

                    throw new XmlRestServiceException(message, e);
                }

                throw new XmlRestServiceException(message, e);
            }
        }

        /// <summary>
        /// The content type defaults to application/xml inside SendRequestBase. A reply that is not
        /// valid XML throws from ReadXml.
        /// </summary>
        public XDocument SendRequest(string uri, string method, Stream requestBody,
            Dictionary<string, string> headers = null, IAuthorizer authorizer = null, int? timeout = null)
        {
            HttpWebResponse response = SendRequestBase(uri, method, requestBody, null, headers, authorizer, timeout);
            XDocument responseObj = ReadXml(response);
            return responseObj;
        }

        public XDocument SendRequest(string uri, string method, IAuthorizer authorizer = null, int? timeout = null)
        {
            HttpWebResponse response = SendRequestBase(uri, method, null, null, null, authorizer, timeout);
            XDocument responseObj = ReadXml(response);
            return responseObj;
        }

        /// <summary>
        /// True only for 204 No Content. Any other success status returns false, and error statuses
        /// throw from SendRequestBase. The response is disposed before returning.
        /// </summary>
        public bool SendRequestNoContentResponse(string uri, string method, IAuthorizer authorizer = null)
        {
            using (HttpWebResponse response = SendRequestBase(uri, method, null, null, null, authorizer))
            {
                return response.StatusCode == HttpStatusCode.NoContent;
            }
        }
    }
}
