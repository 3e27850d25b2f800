/*
 * Sends HTTP requests and parses the response bodies as JSON. Every request goes through
 * SendRequest. It fills in JSON defaults for the content type and accept headers, writes any body,
 * and turns a failed response into RestResponseException or RestException2, carrying the status
 * and any parsed error body. The RequestJson overloads differ only in the arguments they pass on
 * and in whether parsing is strict. All parsing ends in ParseResponse, which hands the text to a
 * parser delegate and then throws or returns null on bad input.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml.Linq;

namespace Devart.Data.Rest
{
	internal partial class RestClient : RestClientBase
	{
		/// <summary>
		/// Created on first use and reused after that.
		/// </summary>
		private static Func<string, Newtonsoft.Json.Linq.JToken> responseTokenParser;

		private static Func<string, Newtonsoft.Json.Linq.JToken> tokenParser;

		internal RestClient(IWebProxy proxy, bool firstFlag = false, bool secondFlag = false)
			: base(proxy, firstFlag, secondFlag)
		{
		}

		/// <summary>
		/// Strict: non-empty text that the parser rejects throws; an empty body gives null.
		/// </summary>
		public Newtonsoft.Json.Linq.n RequestJsonObject(string url, string method = "GET", string contentType = null, int? timeout = null)
		{
			HttpWebResponse response = this.SendRequest(url, method, null, contentType, null, null, timeout);
			return this.ParseJsonObject(response, true);
		}

		public Newtonsoft.Json.Linq.n RequestJsonObject(string url, string method, string contentType, IRestRequestFilter filter = null)
		{
			HttpWebResponse response = this.SendRequest(url, method, null, contentType, null, filter);
			// A 200 reply parses leniently: unparsable text becomes an object holding a "status"
			// field instead of an exception. Any other status parses strictly.
			return this.ParseJsonObject(response, response.StatusCode != HttpStatusCode.OK);
		}

		public Newtonsoft.Json.Linq.JToken RequestJsonToken(string url, string method, string contentType, IRestRequestFilter filter = null)
		{
			using (HttpWebResponse httpWebResponse = this.SendRequest(url, method, null, contentType, null, filter))
			{
				// A 204 reply returns null without reading the body; the using block closes the
				// response in every case.
				if (httpWebResponse.StatusCode == HttpStatusCode.NoContent)
				{
					return null;
				}
				return this.ParseResponseToken(httpWebResponse, true);
			}
		}

		public Newtonsoft.Json.Linq.n RequestJsonObject(string url, string method, Stream body, string contentType = null, IRestRequestFilter filter = null, int? timeout = null)
		{
			HttpWebResponse response = this.SendRequest(url, method, body, contentType, null, filter, timeout);
			return this.ParseJsonObject(response, response.StatusCode != HttpStatusCode.OK);
		}

		/// <summary>
		/// Strict, like the first overload; these two differ only in also sending custom headers
		/// and, in the second, a body.
		/// </summary>
		public Newtonsoft.Json.Linq.n RequestJsonObject(string url, string method, Dictionary<string, string> headers, string contentType = null, int? timeout = null)
		{
			HttpWebResponse response = this.SendRequest(url, method, null, contentType, headers, null, timeout);
			return this.ParseJsonObject(response, true);
		}

		public Newtonsoft.Json.Linq.n RequestJsonObject(string url, string method, Dictionary<string, string> headers, Stream body, string contentType = null, int? timeout = null)
		{
			HttpWebResponse response = this.SendRequest(url, method, body, contentType, headers, null, timeout);
			return this.ParseJsonObject(response, true);
		}

		public override HttpWebResponse SendRequest(string url, string method = "GET", Stream body = null, string contentType = null, Dictionary<string, string> headers = null, IRestRequestFilter filter = null, int? timeout = null, int? rangeFrom = null, int? rangeTo = null, string accept = null)
		{
			HttpWebResponse result = null;
			// An empty content type or accept header falls back to JSON, with UTF-8 for the
			// content type.
			contentType = (string.IsNullOrEmpty(contentType) ? "application/json;charset=UTF-8" : contentType);
			accept = (string.IsNullOrEmpty(accept) ? "application/json" : accept);
			HttpWebRequest httpWebRequest = this.CreateRequest(url, method, contentType, accept, headers, timeout);
			// A Range header is added only when both ends are given.
			if (rangeFrom.HasValue && rangeTo.HasValue)
			{
				httpWebRequest.AddRange(rangeFrom.Value, rangeTo.Value);
			}
			if (filter != null)
			{
				// The filter runs after the request is fully set up, so it sees and can change
				// every header set so far.
				filter.Apply(httpWebRequest);
			}
			try
			{
				if (body != null)
				{
					// A MemoryStream is rewound so that a body the caller just wrote is sent from
					// the start; other streams are sent from their current position.
					MemoryStream memoryStream = body as MemoryStream;
					if (memoryStream != null)
					{
						memoryStream.Position = 0L;
					}
					// ContentLength comes from body.Length, so the stream must support Length;
					// with write buffering off, the request relies on this declared length.
					httpWebRequest.KeepAlive = false;
					httpWebRequest.AllowWriteStreamBuffering = false;
					httpWebRequest.ContentLength = body.Length;
					using (Stream stream = httpWebRequest.GetRequestStream())
					{
						StreamExtensions.CopyStreamTo(body, stream);
					}
				}
				else
				{
					// A request with no body still declares a length of zero.
					httpWebRequest.ContentLength = 0L;
				}
				result = (HttpWebResponse)httpWebRequest.GetResponse();
				return result;
			}
			catch (WebException ex)
			{
				// Fallback message, used only when the exception carries none.
				string text = "Error accessing web service.";
				if (!string.IsNullOrEmpty(ex.Message))
				{
					text = ex.Message;
				}
				if (ex.Response != null)
				{
					result = (HttpWebResponse)ex.Response;
					// JSON error bodies are parsed leniently. If parsing gives nothing, the raw
					// text becomes the message. Only an object token is attached, so an array body
					// attaches null.
					if (result.ContentType != null && (result.ContentType.Contains("json") || result.ContentType.Contains("x-javascript")))
					{
						string s = this.ReadResponseText(result);
						Newtonsoft.Json.Linq.JToken token = this.ParseJsonToken(s, false);
						if (token == null && !string.IsNullOrEmpty(s))
						{
							text = s;
						}
						throw new RestResponseException(text, ex, result.StatusCode, token as Newtonsoft.Json.Linq.JObject);
					}
					// HTML or plain-text bodies replace the message when they are not empty.
					if (result.ContentType != null && (result.ContentType.Contains("html") || result.ContentType.Contains("text/plain")))
					{
						string responseText = this.ReadResponseText(result);
						if (!string.IsNullOrEmpty(responseText))
						{
							text = responseText;
						}
						throw new RestResponseException(text, ex, result.StatusCode, null);
					}
					if (result.ContentType != null && result.ContentType.Contains("xml"))
					{
						XDocument xDocument = this.LoadXmlResponse(result, true);
						throw new RestException2(text, ex, result.StatusCode, xDocument);
					}
					// For any other content type, the status is read before Close so that it
					// survives in the exception.
					HttpStatusCode statusCode = result.StatusCode;
					result.Close();
					throw new RestResponseException(text, ex, statusCode, null);
				}
				// No response at all, for example after a connection failure, so the exception
				// carries only the message and the original error.
				throw new RestResponseException(text, ex);
			}
		}

		public Newtonsoft.Json.Linq.n ParseJsonObject(HttpWebResponse response, bool throwOnError = true)
		{
			// Trimmed so that a body of only whitespace counts as empty.
			string text = this.ReadResponseText(response).Trim();
			Newtonsoft.Json.Linq.n result = this.ParseResponse<Newtonsoft.Json.Linq.n>(text, throwOnError, Newtonsoft.Json.Linq.n.a);
			// In lenient mode a failed parse still returns a result with a "status" entry, built
			// from "ok" for an empty body or from the raw text otherwise.
			if (result == null && !throwOnError)
			{
				result = new Newtonsoft.Json.Linq.n();
				if (text == string.Empty)
				{
					result.Add("status", Newtonsoft.Json.Linq.f.b("ok"));
				}
				else
				{
					result.Add("status", Newtonsoft.Json.Linq.f.b(text));
				}
			}
			return result;
		}

		/// <summary>
		/// Unlike ParseJsonObject, the text is not trimmed and there is no lenient fallback;
		/// lenient failure returns null.
		/// </summary>
		public Newtonsoft.Json.Linq.o ParseJsonArray(HttpWebResponse response, bool throwOnError = true) => this.ParseResponse<Newtonsoft.Json.Linq.o>(response, throwOnError, Newtonsoft.Json.Linq.o.a);

		public Newtonsoft.Json.Linq.JToken ParseResponseToken(HttpWebResponse response, bool throwOnError = true)
		{
			if (responseTokenParser == null)
			{
				responseTokenParser = new Func<string, Newtonsoft.Json.Linq.JToken>(RestClient.ReadTokenFromResponse);
			}
			return this.ParseResponse<Newtonsoft.Json.Linq.JToken>(response, throwOnError, responseTokenParser);
		}

		public Newtonsoft.Json.Linq.JToken ParseJsonToken(string text, bool throwOnError = true)
		{
			if (tokenParser == null)
			{
				tokenParser = new Func<string, Newtonsoft.Json.Linq.JToken>(RestClient.ReadToken);
			}
			return this.ParseResponse<Newtonsoft.Json.Linq.JToken>(text, throwOnError, tokenParser);
		}

		private T ParseResponse<T>(HttpWebResponse response, bool throwOnError, Func<string, T> parser) where T : Newtonsoft.Json.Linq.JToken
		{
			string text = this.ReadResponseText(response);
			return ParseResponse<T>(text, throwOnError, parser);
		}

		/// <summary>
		/// A JsonFormattedException from the parser and a null result are treated alike. Null or
		/// empty text returns default without throwing, even in strict mode; other rejected text
		/// throws when throwOnError is set and returns null otherwise.
		/// </summary>
		protected T ParseResponse<T>(string text, bool throwOnError, Func<string, T> parser) where T : Newtonsoft.Json.Linq.JToken
		{
			if (!string.IsNullOrEmpty(text))
			{
				try
				{
					T val = parser(text);
					if (val != null)
					{
						return val;
					}
				}
				catch (Newtonsoft.Json.JsonFormattedException)
				{
				}
			}
			if (throwOnError && !string.IsNullOrEmpty(text))
			{
				throw new RestResponseException("Invalid response from service.");
			}
			return default(T);
		}

		/// <summary>
		/// Looks only at the first token: StartObject goes to n.a and StartArray to o.a. A scalar
		/// or empty input gives null, which ParseResponse treats as invalid.
		/// </summary>
		private static Newtonsoft.Json.Linq.JToken ReadTokenFromResponse(string text)
		{
			using (Newtonsoft.Json.JsonTextReader reader = new Newtonsoft.Json.JsonTextReader(new StringReader(text)))
			{
				if (reader.Read())
				{
					if (reader.TokenType == Newtonsoft.Json.JsonToken.StartObject)
					{
						return Newtonsoft.Json.Linq.n.a(reader);
					}
					if (reader.TokenType == Newtonsoft.Json.JsonToken.StartArray)
					{
						return Newtonsoft.Json.Linq.o.a(reader);
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Same steps as ReadTokenFromResponse; it backs ParseJsonToken, which parses text that has
		/// already been read.
		/// </summary>
		private static Newtonsoft.Json.Linq.JToken ReadToken(string text)
		{
			using (Newtonsoft.Json.JsonTextReader reader = new Newtonsoft.Json.JsonTextReader(new StringReader(text)))
			{
				if (reader.Read())
				{
					if (reader.TokenType == Newtonsoft.Json.JsonToken.StartObject)
					{
						return Newtonsoft.Json.Linq.n.a(reader);
					}
					if (reader.TokenType == Newtonsoft.Json.JsonToken.StartArray)
					{
						return Newtonsoft.Json.Linq.o.a(reader);
					}
				}
				return null;
			}
		}
	}
}
