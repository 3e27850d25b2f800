/*
 * Sends HTTP requests that expect JSON and turns the replies into Json.NET containers. The
 * SendRequest overloads differ in which of body, headers, authorizer and timeout they pass to
 * SendRequestBase, and in whether a non-JSON reply raises an error. SendRequestBase builds the
 * request through CreateApiRequest, writes the body, and turns each WebException into a
 * RestServiceException subtype chosen by the error reply's content type. All parsing goes through
 * SafeParseJson, which returns null for empty bodies and throws only for non-empty, unparseable
 * ones when asked to.
 */
#region USING

using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Xml.Linq;

#endregion

namespace Devart.Data.Rest
{
    internal class JsonRestClient : RestClient
    {
        internal JsonRestClient(IWebProxy proxy, bool ignoreCertificateNameMismatch = false, bool igonreCertificateUntrustedRoot = false)
            : base(proxy, ignoreCertificateNameMismatch, igonreCertificateUntrustedRoot)
        { }

        /// <summary>
        /// Uses the default throwError, so a non-JSON body throws and an empty body returns null
        /// rather than a status object.
        /// </summary>
        public JObject SendRequest(string uri, string method = "GET", string contentType = null, int? timeout = null)
        {
            HttpWebResponse response = SendRequestBase(uri, method, null, contentType, null, null, timeout);
            JObject responseObj = ReadJObject(response);
            return responseObj;
        }

        /// <summary>
        /// Errors are suppressed only for status 200. A 200 reply with a non-JSON body becomes a
        /// status object, while another success code such as 201 with a non-JSON body throws.
        /// </summary>
        public JObject SendRequest(string uri, string method, string contentType, IAuthorizer authorizer = null)
        {
            HttpWebResponse response = SendRequestBase(uri, method, null, contentType, null, authorizer);
            JObject responseObj = ReadJObject(response, response.StatusCode != HttpStatusCode.OK);
            return responseObj;
        }

        /// <summary>
        /// Returns null for 204 No Content and otherwise an object or an array. The response is
        /// disposed before returning.
        /// </summary>
        public JContainer SendRequest1(string uri, string method, string contentType, IAuthorizer authorizer = null)
        {
            using (HttpWebResponse response = SendRequestBase(uri, method, null, contentType, null, authorizer))
            {
                if (response.StatusCode == HttpStatusCode.NoContent)
                    return null;

                return ReadJObjectOrArray(response);
            }
        }

        /// <summary>
        /// Same status-dependent error handling as the authorizer overload above, with a request
        /// body and a timeout added.
        /// </summary>
        public JObject SendRequest(string uri, string method, Stream requestBody, string contentType = null, IAuthorizer authorizer = null, int? timeout = null)
        {
            HttpWebResponse response = SendRequestBase(uri, method, requestBody, contentType, null, authorizer, timeout);
            JObject responseObj = ReadJObject(response, response.StatusCode != HttpStatusCode.OK);
            return responseObj;
        }

        /// <summary>
        /// The header overloads use the default throwError and send no authorizer.
        /// </summary>
        public JObject SendRequest(string uri, string method, Dictionary<string, string> headers,
          string contentType = null, int? timeout = null)
        {
            HttpWebResponse response = SendRequestBase(uri, method, null, contentType, headers, null, timeout);
            JObject responseObj = ReadJObject(response);
            return responseObj;
        }

        public JObject SendRequest(string uri, string method, Dictionary<string, string> headers,
          Stream requestBody, string contentType = null, int? timeout = null)
        {
            HttpWebResponse response = SendRequestBase(uri, method, requestBody, contentType, headers, null, timeout);
            JObject responseObj = ReadJObject(response);
            return responseObj;
        }

        public override HttpWebResponse SendRequestBase(string uri, string method = "GET",
            Stream requestBody = null, string contentType = null, Dictionary<string, string> headers = null,
            IAuthorizer authorizer = null, int? timeout = null, int? rangeFrom = null, int? rangeTo = null, string acceptHeader = null)
        {
            HttpWebResponse response = null;
            // A null or empty content type or accept header falls back to the JSON defaults.
            contentType = string.IsNullOrEmpty(contentType) ? "application/json;charset=\"utf-8\"" : contentType;
            acceptHeader = string.IsNullOrEmpty(acceptHeader) ? "application/json" : acceptHeader;
            var request = CreateApiRequest(uri, method, contentType, acceptHeader, headers, timeout);

            // A Range header is added only when both bounds are given.
            if (rangeFrom != null && rangeTo != null)
                request.AddRange(rangeFrom.Value, rangeTo.Value);

            // Runs before the body is written, because headers cannot change once the request
            // stream is opened.
            if (authorizer != null)
                authorizer.Authorize(request);

            try
            {
                // Requests without a body send Content-Length 0.
                if (requestBody != null)
                {
                    // A MemoryStream body is rewound so that a freshly written stream is sent from
                    // its start, matching ContentLength, which is the stream's full length.
                    if (requestBody is MemoryStream)
                        (requestBody as MemoryStream).Position = 0;

                    request.KeepAlive = false;
                    // With write buffering off, HttpWebRequest requires ContentLength to be set
                    // before GetRequestStream.
                    request.AllowWriteStreamBuffering = false;
                    request.ContentLength = requestBody.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        requestBody.CopyTo(stream);
                    }
                }
                else
                    request.ContentLength = 0;

                // HttpWebRequest throws WebException for error statuses, so only successful
                // responses return here. The caller owns the response and must dispose it.
                response = (HttpWebResponse)request.GetResponse();
                return response;
            }
            catch (WebException e)
            {

                // The exception's own message is the default text, replaced by the reply body when
                // the service sent readable text.
                string message = "Error accessing web service.";

                if (!string.IsNullOrEmpty(e.Message))
                    message = e.Message;

                if (e.Response != null)
                {
                    response = (HttpWebResponse)e.Response;

                    // JSON error bodies are parsed without throwing, and if parsing fails the raw
                    // body becomes the message. For example, a 400 reply with {"message":"x"}
                    // gives Error set to that object and keeps the WebException message.
                    if (response.ContentType != null && (response.ContentType.Contains("json") || response.ContentType.Contains("x-javascript")))
                    {
                        var responseBody = ReadResponseString(response);
                        var errorResponse = ReadJObjectOrArray(responseBody, throwError: false);
                        if ((errorResponse == null) && (!string.IsNullOrEmpty(responseBody)))
                            message = responseBody;
                        throw new JsonRestServiceException(message, e, response.StatusCode, errorResponse);
                    }

                    // HTML and plain-text bodies become the message, with no Error container.
                    if (response.ContentType != null && (response.ContentType.Contains("html") || response.ContentType.Contains("text/plain")))
                    {
                        var responseBody = ReadResponseString(response);
                        if (!string.IsNullOrEmpty(responseBody))
                            message = responseBody;
                        throw new JsonRestServiceException(message, e, response.StatusCode, null);
                    }

                    // XML bodies raise XmlRestServiceException. If the body does not parse,
                    // ReadXml throws its own XmlRestServiceException without a status code.
                    if (response.ContentType != null && response.ContentType.Contains("xml"))
                    {
                        XDocument errorResponse = ReadXml(response);
                        throw new XmlRestServiceException(message, e, response.StatusCode, errorResponse);
                    }

                    // Other content types close the response and keep only the status code.
                    HttpStatusCode statusCode = response.StatusCode;
                    response.Close();
                    throw new JsonRestServiceException(message, e, statusCode, null);
                }

                // With no response at all, for example after a timeout or a name resolution
                // failure, StatusCode keeps its default value.
                throw new JsonRestServiceException(message, e);
            }
        }

        /// <summary>
        /// A parse failure and an empty body both give null. With throwError false these become a
        /// status object: an empty body gives {"status":"ok"} and a body of Deleted gives
        /// {"status":"Deleted"}. A JSON array body fails JObject.Parse and is treated as invalid.
        /// </summary>
        public JObject ReadJObject(HttpWebResponse response, bool throwError = true)
        {
            string responseBody = ReadResponseString(response).Trim();

            var json = SafeParseJson(responseBody, throwError, JObject.Parse);
            if ((json == null) && (!throwError))
            {
                json = new JObject();
                if (responseBody == string.Empty)
                    json.Add("status", "ok");
                else
                    json.Add("status", responseBody);
            }

            return json;
        }

        public JArray ReadJArray(HttpWebResponse response, bool throwError = true)
        {
            var responseObj = SafeParseJson(response, throwError, JArray.Parse);

            return responseObj;
        }

        /// <summary>
        /// Reads only the first token to choose between object and array. Any other first token,
        /// such as the number 42, returns null, which SafeParseJson treats as invalid.
        /// </summary>
        public JContainer ReadJObjectOrArray(HttpWebResponse response, bool throwError = true)
        {
            var responseObj = SafeParseJson<JContainer>(response, throwError, responseBody =>
            {
                using (var reader = new JsonTextReader(new StringReader(responseBody)))
                    if (reader.Read())
                    {
                        if (reader.TokenType == JsonToken.StartObject)
                            return JObject.Load(reader);
                        else if (reader.TokenType == JsonToken.StartArray)
                            return JArray.Load(reader);
                    }
                return null;
            });

            return responseObj;
        }

        /// <summary>
        /// Same detection for a body that has already been read as text, as the error path does
        /// after consuming the stream.
        /// </summary>
        public JContainer ReadJObjectOrArray(string responseStr, bool throwError = true)
        {
            var responseObj = SafeParseJson<JContainer>(responseStr, throwError, responseBody =>
            {
                using (var reader = new JsonTextReader(new StringReader(responseBody)))
                    if (reader.Read())
                    {
                        if (reader.TokenType == JsonToken.StartObject)
                            return JObject.Load(reader);
                        else if (reader.TokenType == JsonToken.StartArray)
                            return JArray.Load(reader);
                    }
                return null;
            });

            return responseObj;
        }

        /// <summary>
        /// Reads the whole response stream, so the body cannot be read again afterwards.
        /// </summary>
        private T SafeParseJson<T>(HttpWebResponse response, bool throwError, Func<string, T> parse) where T : JContainer
        {
            string responseBody = ReadResponseString(response);
            return SafeParseJson(responseBody, throwError, parse);
        }

        /// <summary>
        /// Only JsonException is caught; other exceptions from the parse delegate propagate. Empty
        /// bodies never throw. Non-empty bodies that fail to parse or parse to null throw only when
        /// throwError is true.
        /// </summary>
        protected T SafeParseJson<T>(string responseBody, bool throwError, Func<string, T> parse) where T : JContainer
        {
            if (!String.IsNullOrEmpty(responseBody))
            {
                try
                {
                    var result = parse(responseBody);
                    if (result != null)
                        return result;
                }
                catch (JsonException)
                {
                }
            }

            if (throwError && !string.IsNullOrEmpty(responseBody))
                throw new JsonRestServiceException("Invalid response from service.");

            return null;
        }
    }
}
