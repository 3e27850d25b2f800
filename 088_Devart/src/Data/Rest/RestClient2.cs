/*
 * Sends HTTP requests whose body and expected response are XML and turns failures into
 * RestException2. SendWebRequest defaults the content type, applies any request filter, streams an
 * optional body and returns the raw response; on a WebException it maps the error response by its
 * content type. SendForXml and GetXml load the response as an XDocument, and SendNoContent reports
 * whether the service answered 204.
 */
namespace Devart.Data.Rest
{
  using System;
  using System.Collections.Generic;
  using System.Net;
  using System.IO;
  using System.Xml.Linq;

  internal class RestClient2 : RestClient
  {
      internal RestClient2(IWebProxy proxy, bool isHttps = false, bool useNtlmAuthentication = false)
        : base(proxy, isHttps, useNtlmAuthentication)
      {
      }

        public override HttpWebResponse SendWebRequest(string url, string method = "GET", Stream requestStream = null, string contentType = null, Dictionary<string, string> headers = null, IRestRequestFilter authInfo = null, int? timeoutMs = null, int? readWriteTimeoutMs = null, int? keepAliveTimeoutMs = null, string accept = null)
        {
            HttpWebResponse webResponse = null;

            // A null or empty content type falls back to UTF-8 XML; any value the caller supplies
            // is used unchanged.
            contentType = String.IsNullOrEmpty(contentType) ? "application/xml;charset=utf-8" : contentType;

            HttpWebRequest httpWebRequest = CreateRequest(url, method, contentType, "application/xml", headers, timeoutMs);

            // The filter runs before any body is written, because HttpWebRequest headers cannot be
            // changed once the request stream has been obtained.
            if (authInfo != null)
                authInfo.Apply(httpWebRequest);

            try
            {
                if (requestStream != null)
                {
                    // With write buffering off, the length must be known before writing, so
                    // requestStream must support Length; the copy then sends exactly that many
                    // bytes.
                    httpWebRequest.KeepAlive = false;
                    httpWebRequest.AllowWriteStreamBuffering = false;
                    httpWebRequest.ContentLength = requestStream.Length;
   
                    using (Stream stream = httpWebRequest.GetRequestStream())
                    {
                        requestStream.CopyStreamTo(stream);
                    }
                }

                // The caller owns the returned response and must dispose it, as SendNoContent
                // does.
                webResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                return webResponse;
            }
            catch (WebException webException)
            {
                // Used only when the exception's message is empty; otherwise that message becomes
                // the default text.
                string messageText = "Error accessing web service.";

                if (!String.IsNullOrEmpty(webException.Message))
                {
                    messageText = webException.Message;
                    if (webException.Response != null)
                    {
                        webResponse = (HttpWebResponse)webException.Response;

                        // An XML error body is parsed and attached to the exception, together with
                        // the HTTP status.
                        if (webResponse.ContentType != null && webResponse.ContentType.Contains("xml"))
                        {
                            XDocument webResponseXml = LoadXmlResponse(webResponse, true);
                            throw new RestException2(messageText, webException, webResponse.StatusCode, webResponseXml);
                        }
                        else if (webResponse.ContentType != null && webResponse.ContentType.Contains("html"))
                        {
                            // For an HTML error body, its text becomes the message when it is not
                            // empty; otherwise the exception message is kept.
                            string webResponseText = ReadResponseText(webResponse);
                            if (!string.IsNullOrEmpty(webResponseText))
                                messageText = webResponseText;
                            throw new RestException2(messageText, webException, webResponse.StatusCode, null);
                        }
                        else
                            throw new RestException2(messageText, webException, webResponse.StatusCode, null);
                    }
                    else
                        throw new RestException2(messageText, webException);
                }
                else
                    throw new RestException2(messageText, webException);
            }
        }

        public XDocument SendForXml(string url, string method, Stream requestStream, Dictionary<string, string> headers = null, IRestRequestFilter authInfo = null, int? timeoutMs = null)
        {
            HttpWebResponse response = SendWebRequest(url, method, requestStream, null, headers, authInfo, timeoutMs);

            return LoadXmlResponse(response, true);
        }

        public XDocument GetXml(string url, string method, IRestRequestFilter authInfo = null, int? timeoutMs = null)
        {
            HttpWebResponse response = SendWebRequest(url, method, null, null, null, authInfo, timeoutMs);

            return LoadXmlResponse(response, true);
        }

        public bool SendNoContent(string url, string method, IRestRequestFilter authInfo = null)
        {
            // The using block disposes the response; only a 204 status gives true, so a 200 with a
            // body gives false.
            using (HttpWebResponse response = SendWebRequest(url, method, null, null, null, authInfo, null))
            {
                return response.StatusCode == HttpStatusCode.NoContent;
            }
        }
    }
}
