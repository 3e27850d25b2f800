/*
 * Exchanges an OAuth 2.0 authorization code for tokens by POSTing it, with the client credentials
 * and redirect URI, to a token endpoint as either a form body or JSON. The JSON reply is scanned
 * for the comma-separated field names the caller asks for, and their values come back joined by
 * commas. An HTTP error that has a body becomes an InvalidOperationException carrying that body
 * text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Devart.SSIS
{
	internal static class TokenExchange
	{
		public static string ExchangeCodeForToken(string code, string clientId, string clientSecret, string redirectUri, string tokenUrl, string fields, bool useJson = false, string contentType = "application/x-www-form-urlencoded;charset=\"utf-8\"", Dictionary<string, string> headers = null)
		{
			// A missing or empty code fails before any request is made.
			if (string.IsNullOrEmpty(code))
			{
				throw new InvalidOperationException("Authorization failed.");
			}
			StringBuilder stringBuilder = new StringBuilder();
			if (!useJson)
			{
				// Form values are URL-encoded, except the code, which callers take still encoded from
				// the redirect's query; JSON values are inserted as given, without escaping.
				stringBuilder.Append("code=").Append(code);
				stringBuilder.Append("&grant_type=authorization_code");
				stringBuilder.Append("&client_id=").Append(Uri.EscapeDataString(clientId ?? ""));
				stringBuilder.Append("&client_secret=").Append(Uri.EscapeDataString(clientSecret ?? ""));
				stringBuilder.Append("&redirect_uri=").Append(Uri.EscapeDataString(redirectUri ?? ""));
			}
			else
			{
				stringBuilder.AppendLine("{");
				stringBuilder.AppendLine("\"code\":\"" + code + "\",");
				stringBuilder.AppendLine("\"grant_type\":\"authorization_code\",");
				stringBuilder.AppendLine("\"client_id\":\"" + clientId + "\",");
				stringBuilder.AppendLine("\"client_secret\":\"" + clientSecret + "\",");
				stringBuilder.AppendLine("\"redirect_uri\":\"" + redirectUri + "\"");
				stringBuilder.AppendLine("}");
			}
			// ContentLength is the UTF-8 byte count, not the character count, and must be set
			// before GetRequestStream opens the body.
			byte[] bytes = Encoding.UTF8.GetBytes(stringBuilder.ToString());
			HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(tokenUrl);
			// Because gzip is requested, the reply may arrive compressed; the readers below
			// decompress it by hand when ContentEncoding says gzip.
			httpWebRequest.Headers.Add("Accept-Encoding", "gzip");
			httpWebRequest.UserAgent = "Devart SSIS 2017 Data Flow Components";
			httpWebRequest.Method = "POST";
			httpWebRequest.ContentType = contentType;
			httpWebRequest.ContentLength = (long)bytes.Length;
			if (headers != null)
			{
				foreach (KeyValuePair<string, string> keyValuePair in headers)
				{
					// Caller headers are added last, after the method, content type and length are
					// set.
					httpWebRequest.Headers.Add(keyValuePair.Key, keyValuePair.Value);
				}
			}
			using (Stream requestStream = httpWebRequest.GetRequestStream())
			{
				requestStream.Write(bytes, 0, bytes.Length);
			}
			HttpWebResponse httpWebResponse = null;
			try
			{
				httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
			}
			catch (WebException ex)
			{
				if (ex.Response != null)
				{
					httpWebResponse = (HttpWebResponse)ex.Response;
					// The error body becomes the exception message, so the server's error
					// description reaches the caller.
					throw new InvalidOperationException(TokenExchange.ReadResponseText(httpWebResponse));
				}
				// Failures that carry no response, such as a broken connection, propagate as the
				// original WebException.
				throw;
			}
			return TokenExchange.GetFieldValues(httpWebResponse, fields);
		}

		private static string ReadResponseText(HttpWebResponse response)
		{
			Stream stream = response.GetResponseStream();
			if (response.ContentEncoding == "gzip")
			{
				stream = new GZipStream(response.GetResponseStream(), CompressionMode.Decompress);
			}
			string result;
			using (StreamReader streamReader = new StreamReader(stream))
			{
				result = streamReader.ReadToEnd();
			}
			return result;
		}

		private static n ReadJson(HttpWebResponse response)
		{
			Stream stream = response.GetResponseStream();
			if (response.ContentEncoding == "gzip")
			{
				stream = new GZipStream(response.GetResponseStream(), CompressionMode.Decompress);
			}
			n result;
			using (StreamReader streamReader = new StreamReader(stream))
			{
				// The whole body is read as text and passed to n.a, and the result is enumerated
				// below as name and JToken pairs.
				result = n.a(streamReader.ReadToEnd());
			}
			return result;
		}

		private static string GetFieldValues(HttpWebResponse response, string fields)
		{
			// Each requested field starts as an empty string, so a field missing from the reply
			// still yields an empty slot. A name listed twice makes ToDictionary throw
			// ArgumentException.
			Dictionary<string, string> dictionary = fields.Split(new char[]
			{
				','
			}).ToDictionary((string x) => x, (string x) => "");
			foreach (KeyValuePair<string, JToken> keyValuePair in TokenExchange.ReadJson(response))
			{
				// Names match case-sensitively, and reply fields that were not requested are
				// ignored.
				if (dictionary.ContainsKey(keyValuePair.Key))
				{
					dictionary[keyValuePair.Key] = keyValuePair.Value.ToString();
				}
			}
			// Example: fields "access_token,expires_in" and a reply with access_token "abc" and
			// expires_in 3600 give the values "abc" and "3600" joined by a comma.
			return string.Join(",", dictionary.Values.ToArray<string>());
		}
	}
}
