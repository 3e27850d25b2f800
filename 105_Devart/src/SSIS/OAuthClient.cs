/*
 * Exchanges an OAuth authorization code for tokens by POSTing to a token endpoint, then returns
 * chosen fields of the JSON reply as one comma-separated string. RequestAccessToken builds a
 * form-encoded or JSON body, adds any caller headers, and sends the request. If the server answers
 * with an error status, the reply text becomes an InvalidOperationException. On success,
 * GetWebResponseJObject parses the reply through ReadWebResponseJSON and picks out the requested
 * property values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

using Newtonsoft.Json.Linq;

using System.Windows.Forms;

namespace Devart.SSIS
{
	internal static class OAuthClient
	{
		public static string RequestAccessToken(string code, string clientId, string clientSecret, string redirectUri, string url, string properties, bool isJsonParam = false,  string contentType = "application/x-www-form-urlencoded;charset=\"utf-8\"", Dictionary<string,string> headers = null)
		{
			// A null or empty code throws before any network request is made.
			if (String.IsNullOrEmpty(code))
				throw new InvalidOperationException("Authorization failed.");

			StringBuilder requestData = new StringBuilder();
			if (!isJsonParam)
			{
				// Values are URL-encoded, except the code, which comes still encoded from the
				// redirect's query.
				requestData.Append("code=").Append(code);
				requestData.Append("&grant_type=authorization_code");
				requestData.Append("&client_id=").Append(Uri.EscapeDataString(clientId ?? ""));
				requestData.Append("&client_secret=").Append(Uri.EscapeDataString(clientSecret ?? ""));
				requestData.Append("&redirect_uri=").Append(Uri.EscapeDataString(redirectUri ?? ""));
			}
			else
			{
				requestData.AppendLine("{");
				// JsonConvert.ToString quotes and escapes each value, so in this branch the code
				// is JSON-escaped like every other field.
				requestData.AppendLine("\"code\":" + Newtonsoft.Json.JsonConvert.ToString(code) + ",");
				requestData.AppendLine("\"grant_type\":\"authorization_code\",");
				requestData.AppendLine("\"client_id\":" + Newtonsoft.Json.JsonConvert.ToString(clientId ?? "") + ",");
				requestData.AppendLine("\"client_secret\":" + Newtonsoft.Json.JsonConvert.ToString(clientSecret ?? "") + ",");
				requestData.AppendLine("\"redirect_uri\":" + Newtonsoft.Json.JsonConvert.ToString(redirectUri ?? ""));
				requestData.AppendLine("}");

			}

			byte[] requestBytes = System.Text.Encoding.UTF8.GetBytes(requestData.ToString());
			HttpWebRequest accesstokenRequest = (HttpWebRequest)WebRequest.Create(url);
			// Asking for gzip is why both readers check ContentEncoding and wrap the stream in a
			// GZipStream.
			accesstokenRequest.Headers.Add("Accept-Encoding", "gzip");
			accesstokenRequest.UserAgent = "Devart SSIS 2008 Data Flow Components";
			accesstokenRequest.Method = "POST";
			accesstokenRequest.ContentType = contentType;
			// The length is the UTF-8 byte count, not the character count, so values with
			// non-ASCII characters still send a correct length.
			accesstokenRequest.ContentLength = requestBytes.Length;
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> pair in headers)
                {
                    accesstokenRequest.Headers.Add(pair.Key, pair.Value);
                }
            }
			using (System.IO.Stream stream = accesstokenRequest.GetRequestStream())
			{
				stream.Write(requestBytes, 0, requestBytes.Length);
			}

			HttpWebResponse accesstokenResponse = null;
			try
			{
				accesstokenResponse = (HttpWebResponse)accesstokenRequest.GetResponse();
			}
			catch (WebException webEx)      //for status codes that are treated as errors by .Net classes
			{
				// A WebException that carries a response, such as a 400 or 401 status, has that
				// body read and used as the exception message. Failures with no response, such as
				// a timeout, rethrow the original exception.
				if (webEx.Response != null)
				{
					accesstokenResponse = (HttpWebResponse)webEx.Response;
					string message = ReadWebResponse(accesstokenResponse);
					throw new InvalidOperationException(message);
				}
				else
					throw;
			}

			return GetWebResponseJObject(accesstokenResponse, properties);
		}

		private static string ReadWebResponse(HttpWebResponse webResponse)
		{
			Stream stream = webResponse.GetResponseStream();
			// The comparison is exact and case-sensitive, so only the header value "gzip" triggers
			// decompression.
			if (webResponse.ContentEncoding == "gzip")
				stream = new System.IO.Compression.GZipStream(webResponse.GetResponseStream(), System.IO.Compression.CompressionMode.Decompress);

			using (System.IO.StreamReader reader = new System.IO.StreamReader(stream))
			{
				string responseString = reader.ReadToEnd();
				return responseString;
			}

		}

		private static Newtonsoft.Json.Linq.JObject ReadWebResponseJSON(HttpWebResponse webResponse)
		{
			Stream stream = webResponse.GetResponseStream();
			if (webResponse.ContentEncoding == "gzip")
				stream = new System.IO.Compression.GZipStream(webResponse.GetResponseStream(), System.IO.Compression.CompressionMode.Decompress);

			using (System.IO.StreamReader reader = new System.IO.StreamReader(stream))
			{
				string responseString = reader.ReadToEnd();
				// JObject.Parse throws if the reply is not a JSON object, for example an array or
				// an HTML page.
				return Newtonsoft.Json.Linq.JObject.Parse(responseString);
			}

		}

		/// <summary>
		/// Read query properties
		/// </summary>
		private static string GetWebResponseJObject(HttpWebResponse webResponse, string properties)
		{
			//Convert the property string into a dictionary with empty values

			var propertyList = properties.Split(new char[] { ',' })
				.ToDictionary(i => i, i => "");

			// For properties "access_token,refresh_token" and a reply
			// {"access_token":"a1","expires_in":3600}, the result is "a1,": the missing
			// refresh_token stays empty and expires_in is ignored. A repeated name in properties
			// makes ToDictionary throw. Non-string values come back as their JSON text.
			JObject jsonResult = Devart.SSIS.OAuthClient.ReadWebResponseJSON(webResponse);

			//update the values of the requested properties found in the result
			foreach (var data in jsonResult)
				if (propertyList.ContainsKey(data.Key))
					propertyList[data.Key] = data.Value.ToString();

			//properties missing from the result keep empty values
			return String.Join(",", propertyList.Values.ToArray());



		}
	}
}
