/*
 * Exchanges an OAuth authorization code for tokens by posting to a token endpoint, and returns
 * chosen fields of the JSON reply as one comma-joined string. RequestToken builds a form or JSON
 * body, sends it with any extra headers, and hands a successful reply to the field filter. An HTTP
 * error reply is read as raw text and raised as the message of an InvalidOperationException. Both
 * readers unzip gzip bodies, because the request always asks for gzip.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Devart.SSIS
{
	internal static class AuthCodeExchange
	{
		/// <summary>
		/// responseFields is a comma-separated list of JSON property names. For example,
		/// "access_token,refresh_token" against {"access_token":"A","expires_in":3600} yields "A"
		/// and "" joined by a comma, because absent fields stay empty.
		/// </summary>
		public static string RequestToken(string code, string clientId, string clientSecret, string redirectUri, string tokenUrl, string responseFields, bool useJson = false, string contentType = "application/x-www-form-urlencoded;charset=\"utf-8\"", Dictionary<string, string> headers = null)
		{
			// A null or empty code fails here, before any network call is made.
			if (string.IsNullOrEmpty(code))
				throw new InvalidOperationException("Authorization failed.");
			var body = new StringBuilder();
			if (!useJson)
			{
				body.Append("code=").Append(code);
				body.Append("&grant_type=authorization_code");
				body.Append("&client_id=").Append(clientId);
				body.Append("&client_secret=").Append(clientSecret);
				body.Append("&redirect_uri=").Append(redirectUri);
			}
			else
			{
				body.AppendLine("{");
				body.AppendLine("\"code\":\"" + code + "\",");
				body.AppendLine("\"grant_type\":\"authorization_code\",");
				body.AppendLine("\"client_id\":\"" + clientId + "\",");
				body.AppendLine("\"client_secret\":\"" + clientSecret + "\",");
				body.AppendLine("\"redirect_uri\":\"" + redirectUri + "\"");
				body.AppendLine("}");
			}
			// ContentLength must be the UTF-8 byte count rather than the character count, so the
			// body is encoded first.
			var bodyBytes = Encoding.UTF8.GetBytes(body.ToString());
			var request = (HttpWebRequest)WebRequest.Create(tokenUrl);
			request.Headers.Add("Accept-Encoding", "gzip");
			request.UserAgent = "Devart SSIS 2008 Data Flow Components";
			request.Method = "POST";
			request.ContentType = contentType;
			request.ContentLength = bodyBytes.Length;
			if (headers != null)
			{
				foreach (var header in headers)
					request.Headers.Add(header.Key, header.Value);
			}
			// The body has to be fully written and the stream closed before GetResponse sends the
			// request.
			using (var requestStream = request.GetRequestStream())
			{
				requestStream.Write(bodyBytes, 0, bodyBytes.Length);
			}
			HttpWebResponse response = null;
			try
			{
				response = (HttpWebResponse)request.GetResponse();
			}
			catch(WebException ex)
			{
				// A WebException that carries a response means the server answered with an error
				// status, and its body becomes the exception text. Failures with no response, such
				// as timeouts, are rethrown unchanged.
				if(ex.Response != null)
				{
					response = (HttpWebResponse)ex.Response;

					var message = GetResponseJsonString(response);
					throw new InvalidOperationException(message);
				}
				else
					throw;
			}
			

			return GetResponseJsonString(response, responseFields);
		}

		static string GetResponseJsonString(HttpWebResponse response)
		{
			System.IO.Stream stream = response.GetResponseStream();
			// Only the exact encoding "gzip" triggers decompression. Any other encoding is read
			// as-is.
			if (response.ContentEncoding == "gzip")
				stream = new GZipStream(response.GetResponseStream(), CompressionMode.Decompress);

			using (var reader = new System.IO.StreamReader(stream))
			{
				var text = reader.ReadToEnd();
				return text;
			}
		}

		static JObject GetResponseJson(HttpWebResponse response)
		{
			System.IO.Stream stream = response.GetResponseStream();
			if (response.ContentEncoding == "gzip")
				stream = new GZipStream(response.GetResponseStream(), CompressionMode.Decompress);

			using (var reader = new System.IO.StreamReader(stream))
			{
				var text = reader.ReadToEnd();
				return JObject.Parse(text);
			}
		}

		static string GetResponseJsonString(HttpWebResponse response, string responseFields)
		{
			string filter = responseFields;

			// Duplicate names such as "a,a" make ToDictionary throw ArgumentException. A null
			// responseFields throws before the reply is read.
			Dictionary<string, string> filteredFields = filter.Split(',').ToDictionary(field => field, field => "");
			var json = GetResponseJson(response);

			// Properties that were not requested are ignored. For string tokens, ToString yields
			// the bare text without quotes.
			foreach (var property in json)
				if (filteredFields.ContainsKey(property.Key))
					filteredFields[property.Key] = property.Value.ToString();

			return string.Join(",", filteredFields.Values.ToArray());
		}
	}
}
