/*
 * Sends HTTP requests through HttpWebRequest and reads JSON answers. Every public request method
 * goes through SendRequest, which sets JSON content and accept types by default, applies an
 * optional request filter, writes an optional body, and turns a WebException into a RestException
 * or XmlRestException based on the error response's content type. The reading helpers trim and
 * parse the body. With throwError false, an unparseable body gives null, or a status object in
 * ReadJsonObject, instead of an exception.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml.Linq;


#nullable disable
namespace Devart.Data.Rest
{
  internal class RestClient : HttpClientBase
  {
    internal RestClient(IWebProxy proxy, bool useSSL = false, bool skipServerCertificateCheck = false)
      : base(proxy, useSSL, skipServerCertificateCheck)
    {
    }

    public JObject RequestJson(
      string url,
      string method = "GET",
      string dataType = null,
      int? timeout = null)
    {
      // The dataType argument is passed on as the request content type.
      HttpWebResponse response = this.SendRequest(url, method, (Stream) null, dataType, (Dictionary<string, string>) null, (IRestRequestFilter) null, timeout, new int?(), new int?(), (string) null);
      return this.ReadJsonObject(response);
    }

    public JObject RequestWithStatus(
      string url,
      string method,
      string data,
      IRestRequestFilter authentication = null)
    {
      HttpWebResponse response = this.SendRequest(url, method, (Stream) null, data, (Dictionary<string, string>) null, authentication, new int?(), new int?(), new int?(), (string) null);
      // Invalid JSON throws only when the status is not 200. A 200 with a non-JSON body yields a
      // status object instead.
      return this.ReadJsonObject(response, response.StatusCode != HttpStatusCode.OK);
    }

    public JContainer RequestOptionalJson(
      string url,
      string method,
      string data,
      IRestRequestFilter authentication = null)
    {
      using (HttpWebResponse response = this.SendRequest(url, method, (Stream) null, data, (Dictionary<string, string>) null, authentication, new int?(), new int?(), new int?(), (string) null))
      {
        // 204 No Content gives null without reading the body. The using block disposes the
        // response in both cases.
        if (response.StatusCode == HttpStatusCode.NoContent)
          return (JContainer) null;
        return this.ReadJsonToken(response);
      }
    }

    public JObject UploadStream(
      string url,
      string method,
      Stream postData,
      string dataType = null,
      IRestRequestFilter authentication = null,
      int? timeout = null)
    {
      HttpWebResponse response = this.SendRequest(url, method, postData, dataType, (Dictionary<string, string>) null, authentication, timeout, new int?(), new int?(), (string) null);
      // The same status-dependent error rule as RequestWithStatus applies to the upload's
      // response.
      return this.ReadJsonObject(response, response.StatusCode != HttpStatusCode.OK);
    }

    public JObject RequestWithHeaders(
      string url,
      string method,
      Dictionary<string, string> headers,
      string dataType = null,
      int? timeout = null)
    {
      HttpWebResponse response = this.SendRequest(url, method, (Stream) null, dataType, headers, (IRestRequestFilter) null, timeout, new int?(), new int?(), (string) null);
      return this.ReadJsonObject(response);
    }

    public JObject UploadWithHeaders(
      string url,
      string method,
      Dictionary<string, string> headers,
      Stream postData,
      string dataType = null,
      int? timeout = null)
    {
      HttpWebResponse response = this.SendRequest(url, method, postData, dataType, headers, (IRestRequestFilter) null, timeout, new int?(), new int?(), (string) null);
      return this.ReadJsonObject(response);
    }

    public override HttpWebResponse SendRequest(
      string url,
      string method = "GET",
      Stream postData = null,
      string contentType = null,
      Dictionary<string, string> headers = null,
      IRestRequestFilter authentication = null,
      int? timeout = null,
      int? startBytes = null,
      int? endBytes = null,
      string acceptType = null)
    {
      HttpWebResponse response = (HttpWebResponse) null;
      // Empty or null content and accept types fall back to JSON defaults.
      contentType = string.IsNullOrEmpty(contentType) ? "application/json;charset=UTF-8" : contentType;
      acceptType = string.IsNullOrEmpty(acceptType) ? "application/json" : acceptType;
      HttpWebRequest requestWebObject = this.CreateRequest(url, method, contentType, acceptType, headers, timeout);
      // A byte range is requested only when both bounds are given.
      if (startBytes.HasValue && endBytes.HasValue)
        requestWebObject.AddRange(startBytes.Value, endBytes.Value);
      if (authentication != null)
        authentication.Apply((WebRequest) requestWebObject);
      try
      {
        if (postData != null)
        {
          // A MemoryStream is rewound so that a stream just written is sent from its start. Other
          // streams are sent from their current position.
          if (postData is MemoryStream)
            postData.Position = 0L;
          requestWebObject.KeepAlive = false;
          // With write buffering off, ContentLength must be set before the body is written, so
          // postData must report its Length.
          requestWebObject.AllowWriteStreamBuffering = false;
          requestWebObject.ContentLength = postData.Length;
          using (Stream requestStream = requestWebObject.GetRequestStream())
            StreamExtensions.CopyTo(postData, requestStream);
        }
        else
          requestWebObject.ContentLength = 0L;
        // HttpWebRequest raises WebException for error statuses, which leads to the handler below.
        response = (HttpWebResponse) requestWebObject.GetResponse();
        return response;
      }
      catch (WebException ex)
      {
        string message = "Error accessing web service.";
        if (!string.IsNullOrEmpty(ex.Message))
          message = ex.Message;
        if (ex.Response != null)
        {
          response = (HttpWebResponse) ex.Response;
          string responseContentType = response.ContentType;
          // For a JSON error body the parsed container goes into the exception. Body text replaces
          // the message only when it is not a JSON object or array.
          if (responseContentType != null && (responseContentType.Contains("json") || responseContentType.Contains("x-javascript")))
          {
            string serverOutput = this.ReadResponseText(response);
            JContainer jcontainer = this.ParseJsonToken(serverOutput, false);
            if (jcontainer == null && !string.IsNullOrEmpty(serverOutput))
              message = serverOutput;
            throw new RestException(message, (Exception) ex, response.StatusCode, jcontainer);
          }
          if (responseContentType != null && (responseContentType.Contains("html") || responseContentType.Contains("text/plain")))
          {
            string serverOutput = this.ReadResponseText(response);
            if (!string.IsNullOrEmpty(serverOutput))
              message = serverOutput;
            throw new RestException(message, (Exception) ex, response.StatusCode, (JContainer) null);
          }
          // XML error bodies are parsed and carried in an XmlRestException.
          if (responseContentType != null && responseContentType.Contains("xml"))
          {
            XDocument xml = this.ParseXml(response, true);
            throw new XmlRestException(message, (Exception) ex, response.StatusCode, xml);
          }
          // Any other or missing content type keeps the WebException message or the default text,
          // together with the status code.
          throw new RestException(message, (Exception) ex, response.StatusCode, (JContainer) null);
        }
        // No response at all, as with DNS or connection failures, gives an exception without a
        // status code.
        throw new RestException(message, (Exception) ex);
      }
    }

    /// <summary>
    /// With throwError false, a body that does not parse becomes {"status": text}: an empty body
    /// gives {"status": "ok"}, and plain text such as done gives {"status": "done"}.
    /// </summary>
    public JObject ReadJsonObject(HttpWebResponse response, bool throwError = true)
    {
      string serverOutput = this.ReadResponseText(response).Trim();
      JObject jsonObj = this.ParseResponse<JObject>(serverOutput, throwError, new Func<string, JObject>(JObject.Parse));
      if (jsonObj == null && !throwError)
      {
        jsonObj = new JObject();
        jsonObj.Add("status", new JValue(serverOutput == string.Empty ? "ok" : serverOutput));
      }
      return jsonObj;
    }

    public JArray ReadJsonArray(HttpWebResponse response, bool throwError = true) => this.ParseResponse<JArray>(response, throwError, new Func<string, JArray>(JArray.Parse));

    public JContainer ReadJsonToken(HttpWebResponse response, bool throwError = true)
    {
      return this.ParseResponse<JContainer>(response, throwError, new Func<string, JContainer>(RestClient.ParseContainer));
    }

    public JContainer ParseJsonToken(string s, bool throwError = true)
    {
      return this.ParseResponse<JContainer>(s, throwError, new Func<string, JContainer>(RestClient.ParseContainer));
    }

    private T ParseResponse<T>(
      HttpWebResponse response,
      bool throwError,
      Func<string, T> selector)
      where T : JContainer
    {
      string serverOutput = this.ReadResponseText(response);
      return this.ParseResponse<T>(serverOutput, throwError, selector);
    }

    /// <summary>
    /// An empty string always yields null. Non-empty text that fails to parse, or parses to null,
    /// throws only when throwError is set. Only JsonReaderException is swallowed.
    /// </summary>
    protected T ParseResponse<T>(string str, bool throwError, Func<string, T> selector) where T : JContainer
    {
      if (!string.IsNullOrEmpty(str))
      {
        try
        {
          T obj = selector(str);
          if ((object) obj != null)
            return obj;
        }
        catch (JsonReaderException)
        {
        }
      }
      if (throwError && !string.IsNullOrEmpty(str))
        throw new RestException("Invalid response from service.");
      return default (T);
    }

    /// <summary>
    /// Returns an object or an array depending on the first token. A scalar body such as 42 gives
    /// null, which ParseResponse then treats as invalid.
    /// </summary>
    private static JContainer ParseContainer(string str)
    {
      using (JsonReader jsonReader = (JsonReader) new JsonTextReader((TextReader) new StringReader(str)))
      {
        if (jsonReader.Read())
        {
          if (jsonReader.TokenType == JsonToken.StartObject)
            return (JContainer) JObject.Load(jsonReader);
          if (jsonReader.TokenType == JsonToken.StartArray)
            return (JContainer) JArray.Load(jsonReader);
        }
      }
      return (JContainer) null;
    }
  }
}
