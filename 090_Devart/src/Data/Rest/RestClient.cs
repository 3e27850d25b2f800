/*
 * Sends HTTP requests with JSON defaults and turns the replies into Json.NET objects. Every public
 * helper goes through SendRequest, which builds the request, writes an optional body and returns
 * the response. On a WebException it throws RestResponseException or InvalidResponseException,
 * depending on the error reply's content type. Reply text is parsed by ParseText, which returns
 * null instead of throwing when the text is empty or the caller asked not to throw;
 * ParseObjectResponse replaces that null with a status object when not throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace Devart.Data.Rest
{
  internal class RestClient : RestClientBase
  {
    internal RestClient(IWebProxy proxy, bool sslEnabled = false, bool isNestedHttpRequestsMode = false)
      : base(proxy, sslEnabled, isNestedHttpRequestsMode) {
    }

    public JObject GetObject(string url, string method = "GET", string contentType = null, int? timeout = null) {
      HttpWebResponse response = SendRequest(url, method, null, contentType, null, null, timeout, null, null, null);
      return ParseObjectResponse(response, true);
    }

    /// <summary>
    /// Parse errors are raised only for a non-200 status; a 200 reply that is not a JSON object
    /// becomes a status object instead, and UploadObject follows the same rule.
    /// </summary>
    public JObject GetObjectChecked(string url, string method, string contentType, Authenticator authenticator = null) {
      HttpWebResponse response = SendRequest(url, method, null, contentType, null, authenticator, null, null, null, null);
      return ParseObjectResponse(response, response.StatusCode != HttpStatusCode.OK);
    }

    public JContainer GetToken(string url, string method, string contentType, Authenticator authenticator = null) {
      // A 204 reply returns null without reading a body; the response is disposed in both cases.
      using (HttpWebResponse response = SendRequest(url, method, null, contentType, null, authenticator, null, null, null, null)) {
        if (response.StatusCode == HttpStatusCode.NoContent)
          return null;
        return ParseTokenResponse(response, true);
      }
    }

    public JObject UploadObject(string url, string method, Stream body, string contentType = null, Authenticator authenticator = null, int? timeout = null) {
      HttpWebResponse response = SendRequest(url, method, body, contentType, null, authenticator, timeout, null, null, null);
      return ParseObjectResponse(response, response.StatusCode != HttpStatusCode.OK);
    }

    public JObject PostFormObject(string url, string method, Dictionary<string, string> formData, string contentType = null, int? timeout = null) {
      HttpWebResponse response = SendRequest(url, method, null, contentType, formData, null, timeout, null, null, null);
      return ParseObjectResponse(response, true);
    }

    public JObject UploadFormObject(string url, string method, Dictionary<string, string> formData, Stream body, string contentType = null, int? timeout = null) {
      HttpWebResponse response = SendRequest(url, method, body, contentType, formData, null, timeout, null, null, null);
      return ParseObjectResponse(response, true);
    }

    public override HttpWebResponse SendRequest(string url, string method = "GET", Stream body = null, string contentType = null, Dictionary<string, string> formData = null, Authenticator authenticator = null, int? timeout = null, int? rangeFrom = null, int? rangeTo = null, string accept = null) {
      HttpWebResponse response = null;
      // An empty content type or accept value falls back to JSON.
      contentType = string.IsNullOrEmpty(contentType) ? "application/json;charset=UTF-8" : contentType;
      accept = string.IsNullOrEmpty(accept) ? "application/json" : accept;
      var request = CreateRequest(url, method, contentType, accept, formData, timeout);
      // A Range header is added only when both bounds are given.
      if (rangeFrom.HasValue && rangeTo.HasValue)
        request.AddRange(rangeFrom.Value, rangeTo.Value);
      if (authenticator != null)
        authenticator.hh(request);
      try {
        if (body != null) {
          // A MemoryStream is rewound so a buffer that was just written is sent from its start;
          // ContentLength is taken from body.Length, so the stream must report its length.
          if (body is MemoryStream) {
            (body as MemoryStream).Position = 0;
          }
          // With write buffering off, the declared ContentLength has to match the number of bytes
          // written to the request stream.
          request.KeepAlive = false;
          request.AllowWriteStreamBuffering = false;
          request.ContentLength = body.Length;
          using (Stream requestStream = request.GetRequestStream())
            j.a(body, requestStream);
        }
        else
          request.ContentLength = 0;

        response = (HttpWebResponse) request.GetResponse();
        return response;
      } catch (WebException ex) {
        // The message falls back to ex.Message, or to the fixed text when that is empty; with no
        // response at all, only the message is thrown.
        string message = "Error accessing web service.";
        if (!string.IsNullOrEmpty(ex.Message))
          message = ex.Message;
        if (ex.Response != null) {
          response = (HttpWebResponse) ex.Response;
          // A JSON error body is attached as details when it parses to an object or array;
          // otherwise its raw text, if any, becomes the message.
          if (response.ContentType != null && (response.ContentType.Contains("json") || response.ContentType.Contains("x-javascript"))) {
            string text = ReadResponseText(response);
            JContainer details = ParseTokenText(text, false);
            if (details == null && !string.IsNullOrEmpty(text))
              message = text;

            throw new RestResponseException(message, ex, response.StatusCode, details);
          }
          // HTML or plain-text bodies become the message; XML bodies are read into an XDocument
          // and thrown as InvalidResponseException.
          if (response.ContentType != null && (response.ContentType.Contains("html") || response.ContentType.Contains("text/plain"))) {
            string text = ReadResponseText(response);
            if (!string.IsNullOrEmpty(text))
              message = text;
            throw new RestResponseException(message, ex, response.StatusCode, (JContainer) null);
          }
          if (response.ContentType != null && response.ContentType.Contains("xml")) {
            XDocument document = ReadXml(response, true);
            throw new InvalidResponseException(message, ex, response.StatusCode, document);
          }
          // For any other content type, the status code is read before the response is closed.
          HttpStatusCode statusCode = response.StatusCode;
          response.Close();
          throw new RestResponseException(message, ex, statusCode, (JContainer) null);
        }
        throw new RestResponseException(message, ex);
      }
    }

    public JObject ParseObjectResponse(HttpWebResponse response, bool throwOnFailure = true) {
      // The text is trimmed before parsing. When parsing yields nothing and throwOnFailure is
      // false, a status object is returned: an empty body gives status "ok", and a body of done
      // gives status "done". With throwOnFailure true, an empty body still returns null.
      string text = ReadResponseText(response).Trim();
      JObject o = ParseText<JObject>(text, throwOnFailure, new Func<string, JObject>(JObject.Parse));
      if (o == null && !throwOnFailure) {
        o = new JObject();
        if (text == string.Empty)
          o.Add(new JProperty("status", new JValue("ok")));
        else
          o.Add(new JProperty("status", new JValue(text)));
      }
      return o;
    }

    public JArray ParseArrayResponse(HttpWebResponse response, bool throwOnFailure = true) {
      return ParseResponse<JArray>(response, throwOnFailure, new Func<string, JArray>(JArray.Parse));
    }

    public JContainer ParseTokenResponse(HttpWebResponse response, bool throwOnFailure = true) {
      return ParseResponse<JContainer>(response, throwOnFailure, ParseResponseContainer);
    }

    public JContainer ParseTokenText(string text, bool throwOnFailure = true) {
      return ParseText<JContainer>(text, throwOnFailure, ParseTextContainer);
    }

    private T ParseResponse<T>(HttpWebResponse response, bool throwOnFailure, Func<string, T> parser) where T : JContainer {
      string text = ReadResponseText(response);
      return ParseText<T>(text, throwOnFailure, parser);
    }

    protected T ParseText<T>(string text, bool throwOnFailure, Func<string, T> parser) where T : JContainer {
      // A JsonReaderException is swallowed here. An exception is thrown only when throwOnFailure
      // is set and the text is not empty, so empty text always returns null.
      if (!string.IsNullOrEmpty(text)) {
        try {
          T result = parser(text);
          if (result != null)
            return result;
        } catch (JsonReaderException) {
        }
      }
      if (throwOnFailure && !string.IsNullOrEmpty(text))
        throw new RestResponseException("Invalid response from service.");
      return default(T);
    }

    /// <summary>
    /// Reads only the first token: an object or array is loaded, while a scalar reply such as 42
    /// yields null, which ParseText then treats as a failed parse.
    /// </summary>
    private static JContainer ParseResponseContainer(string text) {
      using (var jsonReader = new JsonTextReader(new StringReader(text))) {
        if (jsonReader.Read()) {
          if (jsonReader.TokenType == JsonToken.StartObject)
            return JObject.Load(jsonReader);
          if (jsonReader.TokenType == JsonToken.StartArray)
            return JArray.Load(jsonReader);
        }
        return null;
      }
    }

    /// <summary>
    /// Same rule as ParseResponseContainer, used by ParseTokenText for error bodies already read as
    /// text.
    /// </summary>
    private static JContainer ParseTextContainer(string text) {
      using (var jsonReader = new JsonTextReader(new StringReader(text))) {
        if (jsonReader.Read()) {
          if (jsonReader.TokenType == JsonToken.StartObject)
            return JObject.Load(jsonReader);
          if (jsonReader.TokenType == JsonToken.StartArray)
            return JArray.Load(jsonReader);
        }
        return null;
      }
    }
  }
}
