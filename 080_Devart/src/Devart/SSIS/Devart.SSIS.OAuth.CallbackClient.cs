/*
 * Carries out the two token requests of an OAuth 1.0 exchange signed with HMAC-SHA1.
 * RequestTemporaryToken and RequestAccessToken each assemble the protocol parameters with a fresh
 * nonce and timestamp, sign them with ComputeSignature, and pass them to RequestToken.
 * RequestToken sends them as a GET query built by BuildUrl and parses oauth_token and
 * oauth_token_secret from the form-encoded reply. The token and secret returned by the first call
 * are what RequestAccessToken takes as token and tokenSecret.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace Devart.SSIS
{
	internal static class OAuthClient
	{
		private const string SignatureMethod = "HMAC-SHA1";

		private const string OAuthVersion = "1.0";

		public static void RequestTemporaryToken(string url, string callbackUrl, string consumerKey, string consumerSecret, out string token, out string tokenSecret)
		{
			// The nonce is a GUID in "n" format (32 hex digits), so requests made within the same
			// second still differ.
			Dictionary<string, string> dictionary = new Dictionary<string, string>
			{
				{
					"oauth_callback",
					callbackUrl
				},
				{
					"oauth_consumer_key",
					consumerKey
				},
				{
					"oauth_nonce",
					Guid.NewGuid().ToString("n")
				},
				{
					"oauth_signature_method",
					"HMAC-SHA1"
				},
				{
					"oauth_timestamp",
					OAuthClient.GetTimestamp()
				},
				{
					"oauth_version",
					OAuthClient.OAuthVersion
				}
			};
			// The key is the consumer secret followed by "&" with nothing after it, since no token
			// secret exists yet. The signature is added only after signing, so it is not part of
			// its own base string.
			dictionary["oauth_signature"] = OAuthClient.ComputeSignature(consumerSecret + "&", "GET", url, dictionary);
			OAuthClient.RequestToken(url, dictionary, out token, out tokenSecret);
		}

		public static void RequestAccessToken(string url, string consumerKey, string consumerSecret, string verifier, string token, string tokenSecret, out string accessToken, out string accessTokenSecret)
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>
			{
				{
					"oauth_consumer_key",
					consumerKey
				},
				{
					"oauth_nonce",
					Guid.NewGuid().ToString("n")
				},
				{
					"oauth_signature_method",
					"HMAC-SHA1"
				},
				{
					"oauth_timestamp",
					OAuthClient.GetTimestamp()
				},
				{
					"oauth_token",
					token
				},
				{
					"oauth_verifier",
					verifier
				},
				{
					"oauth_version",
					OAuthClient.OAuthVersion
				}
			};
			// Here the temporary token secret completes the signing key.
			dictionary["oauth_signature"] = OAuthClient.ComputeSignature(consumerSecret + "&" + tokenSecret, "GET", url, dictionary);
			OAuthClient.RequestToken(url, dictionary, out accessToken, out accessTokenSecret);
		}

		private static void RequestToken(string url, Dictionary<string, string> parameters, out string token, out string tokenSecret)
		{
			token = null;
			tokenSecret = null;
			HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(OAuthClient.BuildUrl(url, parameters));
			httpWebRequest.Method = "GET";
			httpWebRequest.UserAgent = "Devart SSIS 2017 Data Flow Components";
			HttpWebResponse httpWebResponse = null;
			try
			{
				httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
			}
			catch (WebException ex)
			{
				if (ex.Response != null)
				{
					// The error body is read and discarded, and the original WebException is
					// rethrown unchanged.
					OAuthClient.ReadResponse((HttpWebResponse)ex.Response);
				}
				throw;
			}
			string text = OAuthClient.ReadResponse(httpWebResponse);
			if (!string.IsNullOrEmpty(text))
			{
				// The reply is split into name=value pairs, and each value is taken as sent,
				// without URL-decoding.
				string[] array = text.Split(new char[]
				{
					'&'
				});
				foreach (string text2 in array)
				{
					string[] array3 = text2.Split(new char[]
					{
						'='
					});
					if (array3[0] == "oauth_token_secret")
					{
						tokenSecret = array3[1];
					}
					else if (array3[0] == "oauth_token")
					{
						token = array3[1];
					}
				}
			}
			// A reply lacking either field, including an empty body, ends in an exception, so the
			// out values are never returned empty.
			if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(tokenSecret))
			{
				throw new InvalidOperationException("Empty response from server.");
			}
		}

		private static string BuildUrl(string url, Dictionary<string, string> parameters)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(url);
			stringBuilder.Append("?");
			bool flag = false;
			foreach (KeyValuePair<string, string> keyValuePair in parameters)
			{
				if (flag)
				{
					stringBuilder.Append("&");
				}
				// Only the values are escaped; the keys are written as given.
				stringBuilder.Append(keyValuePair.Key).Append("=").Append(Uri.EscapeDataString(keyValuePair.Value));
				flag = true;
			}
			return stringBuilder.ToString();
		}

		private static string ComputeSignature(string key, string method, string url, Dictionary<string, string> parameters)
		{
			StringBuilder stringBuilder = new StringBuilder();
			// Parameters are sorted by key before joining, because the signature base string needs
			// a fixed order.
			foreach (string text in from k in parameters.Keys
			orderby k
			select k)
			{
				if (stringBuilder.Length > 0)
				{
					stringBuilder.Append("&");
				}
				stringBuilder.Append(text).Append("=").Append(Uri.EscapeDataString(parameters[text]));
			}
			// Example: parameters a="x y" and b="2" join to "a=x%20y&b=2", which is escaped again
			// to "a%3Dx%2520y%26b%3D2" and appended after "GET&" and the escaped URL.
			string s = "GET&" + Uri.EscapeDataString(url) + "&" + Uri.EscapeDataString(stringBuilder.ToString());
			// The key and the base string are converted as ASCII, and the 20-byte digest is
			// returned as Base64.
			HMACSHA1 hmacshA = new HMACSHA1(Encoding.ASCII.GetBytes(key));
			byte[] bytes = Encoding.ASCII.GetBytes(s);
			bytes = hmacshA.ComputeHash(bytes);
			return Convert.ToBase64String(bytes);
		}

		private static string GetTimestamp()
		{
			// Counts whole seconds since the Unix epoch; the cast drops fractions, so 90.7 seconds
			// gives "90".
			long num = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
			return num.ToString();
		}

		private static string ReadResponse(HttpWebResponse response)
		{
			Stream stream = response.GetResponseStream();
			// A gzip-encoded body is decompressed before it is read as text.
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
	}
}
