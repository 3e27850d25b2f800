/*
 * A JSON-oriented REST client. SendRequest sends a request with JSON defaults, optional byte
 * range, security settings and body, and turns a WebException into RestException2 or
 * RestResponseException carrying the status code and the parsed error body. The Get/Send/Upload
 * helpers call SendRequest and then parse the response through ParseJObject or ParseJToken. Those
 * methods share ParseText, which returns null for empty content and throws only for non-empty
 * content it cannot parse when errors are requested. The returned HttpWebResponse belongs to the
 * caller, and only SendForToken disposes it here.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Xml.Linq;

namespace Devart.Data.Rest
{
  internal class RestServiceClient : RestClientBase
  {
    #region Data

    internal RestServiceClient(IWebProxy webProxy, bool vtWebProxy = false, bool isTableAPIEndpoint = false) : base(webProxy, vtWebProxy, isTableAPIEndpoint)
    {
    }

    #region Действия с JSON
    /// <summary>
    /// Получает JSON полученный из сервиса
    /// </summary>
    public JObject GetJson(string endpointURL, string method = "GET", string contentType = null, int? timeout = null)
    {
      HttpWebResponse response = SendRequest(endpointURL, method, null, contentType, null, null, timeout, null, null, null);
      return this.ParseJObject(response, true);
    }

    public JObject SendJson(string endpointURL, string method, string contentType, RequestOptions security = null)
    {
      HttpWebResponse response = SendRequest(endpointURL, method, null, contentType, null, security, null, null, null, null);
      // Errors are requested only for statuses other than 200 OK. A 200 response with a body that
      // is not JSON therefore becomes a status object, while, for example, a 201 response with
      // such a body throws.
      return this.ParseJObject(response, response.StatusCode != HttpStatusCode.OK);
    }

    public JContainer SendForToken(string endpointURL, string method, string contentType, RequestOptions security = null)
    {
      using (HttpWebResponse response = SendRequest(endpointURL, method: method, postStream: null, contentType: contentType, headerCollection: null, security: security, timeout: null, rangeStart: null, rangeEnd: null, acceptType: null))
      {
        // A 204 response has no body, so null is returned without parsing.
        if (response.StatusCode == HttpStatusCode.NoContent) return null;
        return this.ParseJToken(response, true);
      }
    }

    public JObject UploadJson(string endpointURL, string method, Stream postStream, string contentType = null, RequestOptions security = null, int? timeout = null)
    {
      HttpWebResponse response = SendRequest(endpointURL, method, postStream, contentType, null, security, timeout, null, null, null);
      return this.ParseJObject(response, response.StatusCode != HttpStatusCode.OK);
    }

    public JObject GetJsonWithQuery(string endpointURL, string method, Dictionary<string, string> headerCollection, string contentType = null, int? timeout = null)
    {
      HttpWebResponse response = SendRequest(endpointURL, method, null, contentType, headerCollection, null, timeout, null, null, null);
      return this.ParseJObject(response, true);
    }

    public JObject UploadJsonWithQuery(string endpointURL, string method, Dictionary<string, string> headerCollection, Stream postStream, string contentType = null, int? timeout = null)
    {
      HttpWebResponse response = SendRequest(endpointURL, method, postStream, contentType, headerCollection, null, timeout, null, null, null);
      return this.ParseJObject(response, true);
    }

    #endregion

    #endregion

    public override HttpWebResponse SendRequest(string url, string method = "GET", Stream postStream = null, string contentType = null, Dictionary<string, string> headerCollection = null, RequestOptions security = null, int? timeout = null, int? rangeStart = null, int? rangeEnd = null, string acceptType = null)
    {
      HttpWebResponse response = null;

      // Empty or null content and accept types fall back to JSON, so every request from this class
      // advertises JSON unless the caller overrides it.
      contentType = String.IsNullOrEmpty(contentType) ? "application/json;charset=UTF-8" : contentType;
      acceptType = String.IsNullOrEmpty(acceptType) ? "application/json" : acceptType;
      HttpWebRequest request = base.CreateRequest(url, method, contentType, acceptType, headerCollection, timeout);
      if (rangeStart != null && rangeEnd != null)
        request.AddRange((int)rangeStart, (int)rangeEnd);

      if (security != null)
        security.Apply(request);

      try
      {
        if (postStream != null)
        {
          // A MemoryStream is rewound so a stream the caller has just written is sent from the
          // start; other streams are sent from their current position.
          if (postStream is MemoryStream)
            (postStream as MemoryStream).Position = 0;
          request.KeepAlive = false;
          // With write buffering off, ContentLength must be set before GetRequestStream is called,
          // which is why the length is read first. A stream that cannot report its Length throws
          // here.
          request.AllowWriteStreamBuffering = false;
          request.ContentLength = postStream.Length;
          using (Stream req_stream = request.GetRequestStream())
          {
            StreamCopier.Copy(postStream, req_stream);
          }
        }
        else
          request.ContentLength = 0;

        // A non-success status makes GetResponse raise a WebException, which is handled below.
        response = (HttpWebResponse)request.GetResponse();

        return response;
      }
      catch (WebException ex)
      {
        string message = "Error accessing web service.";
        if (!String.IsNullOrEmpty(ex.Message))
          message = ex.Message;
        // The error body is interpreted according to the content type. JSON is parsed and attached
        // to the exception, and if it does not parse, the raw text becomes the message. HTML and
        // plain text become the message. XML goes to RestResponseException. Anything else carries
        // only the status code.
        if (ex.Response != null)
        {
          response = (HttpWebResponse)ex.Response;
          if (response.ContentType != null && (response.ContentType.Contains("json") || response.ContentType.Contains("x-javascript")))
          {
            string responseContent = ReadResponseText(response);
            JContainer jsonObj = ParseJTokenText(responseContent, false);
            if (jsonObj == null && !String.IsNullOrEmpty(responseContent))
              message = responseContent;
            throw new RestException2(message, ex, response.StatusCode, jsonObj);
          }
          else if (response.ContentType != null && (response.ContentType.Contains("html") || response.ContentType.Contains("text/plain")))
          {
            string responseContent = ReadResponseText(response);
            if (!String.IsNullOrEmpty(responseContent))
              message = responseContent;
            throw new RestException2(message, ex, response.StatusCode, null);
          }
          else if(response.ContentType != null && response.ContentType.Contains("xml"))
          {
            // With errors requested, an XML body that does not parse makes ReadXml throw its own
            // RestResponseException before this line's exception is created.
            XDocument xdoc = ReadXml(response, true);
            throw new RestResponseException(message, ex, response.StatusCode, xdoc);
          }
          else
            throw new RestException2(message, ex, response.StatusCode, null);
        }
        else
          throw new RestException2(message, ex);
      }
    }

    /// <summary>
    /// Получает JSON на базе ответа от сервиса
    /// </summary>
    public JObject ParseJObject(HttpWebResponse response, bool generateErrorIfNotExist = true)
    {
      string responseContent = ReadResponseText(response).Trim();
      JObject jsonObj = ParseText<JObject>(responseContent, generateErrorIfNotExist, (str) => JObject.Parse(str));
      // When errors are not requested, an empty or unparseable body is wrapped instead of returned
      // as null: an empty body gives {"status":"ok"}, and the body "Done" gives {"status":"Done"}.
      if (jsonObj == null && !generateErrorIfNotExist)
      {
        jsonObj = new JObject();
        if (responseContent == String.Empty)
          jsonObj.Add("status", new JValue("ok"));
        else
          jsonObj.Add("status", new JValue(responseContent));
      }
      return jsonObj;
    }

    /// <summary>
    /// Получает JSON на базе ответа от сервиса
    /// </summary>
    public JArray ParseJArray(HttpWebResponse response, bool generateErrorIfNotExist = true)
    {
      JArray jsonObj = ParseResponse<JArray>(response, generateErrorIfNotExist, (str) => JArray.Parse(str));
      return jsonObj;
    }

    public JContainer ParseJToken(HttpWebResponse response, bool generateErrorIfNotExist = true)
    {
      return ParseResponse<JContainer>(response, generateErrorIfNotExist, (jsonContent) =>
      {
        using (var jr = new JsonTextReader(new System.IO.StringReader(jsonContent)))
        {
          // The first token decides the container type. A scalar such as 42 gives null, which
          // ParseText then treats as unparseable.
          if (jr.Read())
          {
            if (jr.TokenType == JsonToken.StartObject)
              return JObject.Load(jr);
            else if (jr.TokenType == JsonToken.StartArray)
              return JArray.Load(jr);
          }
          return null;
        }
      });
    }

    public JContainer ParseJTokenText(string jsonContent, bool generateErrorIfNotExist = true)
    {
      return ParseText<JContainer>(jsonContent, generateErrorIfNotExist, (content) =>
      {
        using (var jr = new JsonTextReader(new System.IO.StringReader(content)))
        {
          if (jr.Read())
          {
            if (jr.TokenType == JsonToken.StartObject)
              return JObject.Load(jr);
            else if (jr.TokenType == JsonToken.StartArray)
              return JArray.Load(jr);
          }
          return null;
        }
      });
    }

    private T ParseResponse<T>(HttpWebResponse response, bool generateErrorIfNotExist, Func<string, T> jsonParser) where T : JContainer
    {
      string responseContent = ReadResponseText(response);
      return ParseText<T>(responseContent, generateErrorIfNotExist, jsonParser);
    }

    /// <summary>
    /// Only JsonReaderException is caught; other exceptions from the parser propagate. Empty
    /// content returns null even when errors are requested.
    /// </summary>
    protected T ParseText<T>(string jsonContent, bool generateErrorIfNotExist, Func<string, T> jsonParser) where T : JContainer
    {
      try
      {
        if (!String.IsNullOrEmpty(jsonContent))
        {
          T jsonObj = jsonParser(jsonContent);
          if (jsonObj != null)
            return jsonObj;
        }
      }
      catch (JsonReaderException) { }

      // Reached when parsing failed or produced null. Non-empty content then throws if errors are
      // requested, and otherwise null is returned.
      if (generateErrorIfNotExist && !String.IsNullOrEmpty(jsonContent))
        throw new RestException2("Invalid response from service.");
      return null;
    }
  }
}
