/*
 * Sends HTTP requests with HttpWebRequest and turns responses into Json.NET tokens. The public
 * helpers all go through SendWebRequest, which applies JSON defaults and an optional auth filter
 * and uploads any body. It also turns a WebException into RestResponseException or RestException2
 * carrying the status and the parsed error body. ReadObject, ReadArray and ReadJson read the
 * response text and pass it to ParseAs. ParseAs returns null for empty text and throws only on
 * unparseable text when asked to.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Xml.Linq;
#endregion
namespace Devart.Data.Rest {
	internal partial class RestClient : RestClientBase {
		public JObject GetObject(string uri, string method = "GET", string contentType = null, System.Nullable<int> actionTimeoutMs = null) {
			HttpWebResponse response = SendWebRequest(uri, method, null, contentType, null, null, actionTimeoutMs);
			return ReadObject(response, true);
		}

		public JObject RequestObject(string uri, string method, string contentType, IRestRequestFilter authHeader = null) {
			HttpWebResponse response = SendWebRequest(uri, method, null, contentType, null, authHeader);
			// SendWebRequest has already thrown on error statuses, so this flag is set for 2xx
			// answers other than 200. Example: a 200 with a plain-text body becomes {"status":
			// text}, while a 201 with the same body throws.
			return ReadObject(response, response.StatusCode != HttpStatusCode.OK);
		}

		public JToken RequestJson(string uri, string method, string contentType, IRestRequestFilter authHeader = null) {
			using (HttpWebResponse response = SendWebRequest(uri, method, null, contentType, null, authHeader)) {
				// A 204 gives null without reading the body, and the using block disposes the
				// response.
				if (response.StatusCode == HttpStatusCode.NoContent)
					return null;

				return ReadJson(response, true);
			}
		}

		public JObject SendBody(string uri, string method, Stream postStream, string contentType = null, IRestRequestFilter authHeader = null, System.Nullable<int> actionTimeoutMs = null) {
			HttpWebResponse response = SendWebRequest(uri, method, postStream, contentType, null, authHeader, actionTimeoutMs);
			return ReadObject(response, response.StatusCode != HttpStatusCode.OK);
		}

		public JObject GetWithHeaders(string uri, string method, Dictionary<string, string> headers, string contentType = null, System.Nullable<int> actionTimeoutMs = null) {
			HttpWebResponse response = SendWebRequest(uri, method, null, contentType, headers, null, actionTimeoutMs);
			return ReadObject(response, true);
		}

		public JObject SendBodyWithHeaders(string uri, string method, Dictionary<string, string> headers, Stream postStream, string contentType = null, System.Nullable<int> actionTimeoutMs = null) {
			HttpWebResponse response = SendWebRequest(uri, method, postStream, contentType, headers, null, actionTimeoutMs);
			return ReadObject(response, true);
		}

		public virtual HttpWebResponse SendWebRequest(string uri, string method = "GET", Stream requestStream = null, string contentType = null, Dictionary<string, string> headers = null, IRestRequestFilter authHeader = null, System.Nullable<int> actionTimeoutMs = null, System.Nullable<int> rangeFrom = null, System.Nullable<int> rangeTo = null, string accept = null) {

			HttpWebResponse result = null;

			// Empty or null values default to JSON with UTF-8 for the request and JSON for the
			// reply.
			contentType = string.IsNullOrEmpty(contentType) ? "application/json;charset=UTF-8" : contentType;
			accept = string.IsNullOrEmpty(accept) ? "application/json" : accept;

			HttpWebRequest request = CreateRequest(uri, method, contentType, accept, headers, actionTimeoutMs);

			// A byte range is added only when both ends are given.
			if(rangeFrom != null && rangeTo != null)
				request.AddRange(rangeFrom.Value, rangeTo.Value);

			if (authHeader != null) {
				authHeader.Apply(request);
			}

			try {
				// A MemoryStream is rewound. Any other stream must already be positioned by the
				// caller and must support Length.
				if (requestStream != null) {
					if (requestStream is MemoryStream) {
						((MemoryStream)requestStream).Position = 0;
					}

					request.KeepAlive = false;
					// With write buffering off, HttpWebRequest needs ContentLength set before
					// GetRequestStream, which is why it is assigned first.
					request.AllowWriteStreamBuffering = false;
					request.ContentLength = requestStream.Length;

					using (Stream stream = request.GetRequestStream()) {
						requestStream.CopyStreamTo(stream);
					}
				} else {
					request.ContentLength = 0;
				}

				result = (HttpWebResponse)request.GetResponse();
				return result;

			} catch (WebException wex) {
				string errorMessage = "Error accessing web service.";
				if (!string.IsNullOrEmpty(wex.Message))
					errorMessage = wex.Message;

				// The body is decoded by content type. JSON is parsed; if it cannot be parsed, the
				// raw text becomes the message. HTML or plain text becomes the message. XML goes
				// into RestException2. Other types keep only the status, and with no response at
				// all only the message is kept.
				if (wex.Response != null) {
					result = (HttpWebResponse)wex.Response;

					if (result.ContentType != null) {
						if (result.ContentType.Contains("json") || result.ContentType.Contains("x-javascript")) {
							string content = ReadResponseText(result);
							// throwIfNull false makes ParseJson return null for unparseable text
							// instead of throwing inside the catch block.
							JToken error = ParseJson(content, false);
							if (error == null && !string.IsNullOrEmpty(content))
								errorMessage = content;

							throw new RestResponseException(errorMessage, wex, result.StatusCode, error as JObject);
						}

						if (result.ContentType.Contains("html") || result.ContentType.Contains("text/plain")) {
							string content = ReadResponseText(result);
							if (!string.IsNullOrEmpty(content))
								errorMessage = content;

							throw new RestResponseException(errorMessage, wex, result.StatusCode, null);
						}

						if (result.ContentType.Contains("xml")) {
							XDocument xml = LoadXmlResponse(result, true);
							throw new RestException2(errorMessage, wex, result.StatusCode, xml);
						}
					}

					throw new RestResponseException(errorMessage, wex, result.StatusCode, null);
				}

				throw new RestResponseException(errorMessage, wex);
			}
		}

		/// <summary>
		/// With throwIfNull false, "" becomes {"status":"ok"} and "done" becomes {"status":"done"}.
		/// With true, "done" throws and "" returns null.
		/// </summary>
		public JObject ReadObject(HttpWebResponse response, bool throwIfNull = true) {
			string input = ReadResponseText(response).Trim();

			JObject result = ParseAs<JObject>(input, throwIfNull, (value) => JObject.Parse(value));
			if (result == null && !throwIfNull) {
				result = new JObject();
				if (input == string.Empty)
					result.Add("status", JToken.FromObject("ok"));
				else
					result.Add("status", JToken.FromObject(input));
			}

			return result;
		}

		public JArray ReadArray(HttpWebResponse response, bool throwIfNull = true) {
			return ParseAs(response, throwIfNull, (value) => JArray.Parse(value));
		}

		public JToken ReadJson(HttpWebResponse response, bool throwIfNull = true) {
			Func<string, JToken> parseAuto = (value) => LoadResponseToken(value);

			return ParseAs(response, throwIfNull, parseAuto);
		}

		public JToken ParseJson(string input, bool throwIfNull = true) {

			Func<string, JToken> parseAuto = (value) => LoadToken(value);

			return ParseAs<JToken>(input, throwIfNull, parseAuto);
		}

		private A ParseAs<A>(HttpWebResponse response, bool throwIfNull, Func<string, A> parseAuto) where A: JToken  {
			string content = ReadResponseText(response);
			return ParseAs<A>(content, throwIfNull, parseAuto);
		}

		/// <summary>
		/// Only JsonReaderException is caught. Empty input always gives null, and non-empty text
		/// that parses to null or fails to parse throws only when throwIfNull is true.
		/// </summary>
		protected A ParseAs<A>(string input, bool throwIfNull, Func<string, A> parseAuto) where A : JToken {
			if (!string.IsNullOrEmpty(input)) {
				try {
					A result = parseAuto(input);
					if (result != null)
						return result;
				} catch (JsonReaderException) {
				}

			}

			if (throwIfNull && !string.IsNullOrEmpty(input))
				throw new RestResponseException("Invalid response from service.");

			return null;
		}

		/// <summary>
		/// Only the first token is checked. An object or array is loaded, while a scalar such as 42
		/// gives null, which ParseAs then treats as invalid.
		/// </summary>
		private static JToken LoadResponseToken(string input) {
			using (JsonReader reader = new JsonTextReader(new StringReader(input))) {
				if (reader.Read()) {
					if (reader.TokenType == JsonToken.StartObject)
						return JObject.Load(reader);
					if (reader.TokenType == JsonToken.StartArray)
						return JArray.Load(reader);
				}

				return null;
			}
		}

		/// <summary>
		/// Same object-or-array rule as LoadResponseToken. It serves ParseJson, which parses text
		/// that has already been read.
		/// </summary>
		private static JToken LoadToken(string input) {
			using (JsonReader reader = new JsonTextReader(new StringReader(input))) {
				if (reader.Read()) {
					if (reader.TokenType == JsonToken.StartObject)
						return JObject.Load(reader);
					if (reader.TokenType == JsonToken.StartArray)
						return JArray.Load(reader);
				}

				return null;
			}
		}
	}
}
