/*
 * Trades an OAuth authorization code for tokens by POSTing it to a grant URL, then picks the named
 * fields out of the JSON reply. ExchangeCodeForToken builds the request body and sends it, then
 * hands the response to GetOAuthSwapResult, which reads it through Inflate2 and joins the
 * requested values with commas. If the server returns an error status with a body, Inflate reads
 * that body as text and it becomes the message of an InvalidOperationException. A failure with no
 * response is rethrown unchanged.
 */
#region Using directives
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Net;
using System.IO;
using System.IO.Compression;
using Newtonsoft.Json.Linq;
#endregion

namespace Devart.SSIS
{
  internal static class OAuthHelper
  {
    /// <summary>
    /// auth_result is a comma-separated list of JSON field names to return. Each extraHeader entry
    /// is added after the standard headers.
    /// </summary>
    public static string ExchangeCodeForToken(string code, string client_id, string client_secret, string redirect_uri, string grant_url, string auth_result, bool isAlpha = false, string content_type = "application/x-www-form-urlencoded;charset=\"utf-8\"", Dictionary<string, string> extraHeader = null)
    {
      // Nothing is sent without a code; null and empty both fail here.
      if (String.IsNullOrEmpty(code))
        throw new InvalidOperationException("Authorization failed.");

      StringBuilder postData = new StringBuilder();
      // The Alpha grant endpoint takes a JSON body, the classic one form-encoded fields, so
      // content_type must match the branch chosen. Form values are URL-encoded, except the code,
      // which comes still encoded from the redirect's query; JSON values go in as they are.
      if (!isAlpha)
      {
        postData.Append("code=").Append(code);
        postData.Append("&grant_type=authorization_code");
        postData.Append("&client_id=").Append(Uri.EscapeDataString(client_id ?? ""));
        postData.Append("&client_secret=").Append(Uri.EscapeDataString(client_secret ?? ""));
        postData.Append("&redirect_uri=").Append(Uri.EscapeDataString(redirect_uri ?? ""));
      }
      else
      {
        postData.AppendLine("{");
        postData.AppendLine("\"code\":\"" + code + "\",");
        postData.AppendLine("\"grant_type\":\"authorization_code\",");
        postData.AppendLine("\"client_id\":\"" + client_id + "\",");
        postData.AppendLine("\"client_secret\":\"" + client_secret + "\",");
        postData.AppendLine("\"redirect_uri\":\"" + redirect_uri + "\"");
        postData.AppendLine("}");
      }

      byte[] data = Encoding.UTF8.GetBytes(postData.ToString());

      HttpWebRequest req = (HttpWebRequest)WebRequest.Create(grant_url);
      // Because gzip is requested, both readers check ContentEncoding and unzip the reply when the
      // server honours it.
      req.Headers.Add(@"Accept-Encoding", "gzip");
      req.UserAgent = "Devart SSIS 2012 Data Flow Components";
      req.Method = "POST";
      req.ContentType = content_type;
      // ContentLength must come from the UTF-8 bytes, not from the string length, because a
      // non-ASCII character takes more than one byte.
      req.ContentLength = data.Length;
      if (extraHeader != null)
      {
        foreach (KeyValuePair<string, string> kvp in extraHeader)
        {
          req.Headers.Add(kvp.Key, kvp.Value);
        }
      }

      // Send request
      using (Stream reqStream = req.GetRequestStream())
      {
        reqStream.Write(data, 0, data.Length);
      }

      HttpWebResponse resp = null;
      try
      {
        // Get response
        resp = (HttpWebResponse)req.GetResponse();
      }
      catch (System.Net.WebException ex)
      {
        if (ex.Response != null)
        {
          // The error body usually says why the grant was refused, so it is surfaced instead of
          // the bare status.
          resp = (HttpWebResponse)ex.Response;
          throw new InvalidOperationException(OAuthHelper.Inflate(resp));
        }
        else
        {
          throw;
        }
      }

      return OAuthHelper.GetOAuthSwapResult(resp, auth_result);
    }

    private static string Inflate(HttpWebResponse response)
    {
      Stream resp = response.GetResponseStream();
      // Any encoding other than "gzip" is read as plain text.
      if (response.ContentEncoding == "gzip")
        resp = new GZipStream(response.GetResponseStream(), CompressionMode.Decompress);

      using (StreamReader sr = new StreamReader(resp))
      {
        return sr.ReadToEnd();
      }
    }

    private static JObject Inflate2(HttpWebResponse response)
    {
      Stream resp = response.GetResponseStream();
      if (response.ContentEncoding == "gzip")
        resp = new GZipStream(response.GetResponseStream(), CompressionMode.Decompress);

      using (StreamReader sr = new StreamReader(resp))
      {
        return JObject.Parse(sr.ReadToEnd());
      }
    }

    private static string GetOAuthSwapResult(HttpWebResponse httpResult, string pos)
    {
      // For example, pos "access_token,refresh_token" with the reply
      // {"access_token":"a","expires_in":3600} yields "a" and an empty value joined by a comma.
      // Reply keys not in pos are dropped, and a name repeated in pos makes ToDictionary throw.
      Dictionary<string, string> results = pos.Split(',').ToDictionary(k => k, k => "");

      foreach (KeyValuePair<string, JToken> item in Inflate2(httpResult))
      {
        // Nested objects or arrays come back as their JSON text.
        if (results.ContainsKey(item.Key))
          results[item.Key] = item.Value.ToString();
      }

      return string.Join(",", results.Values.ToArray<string>());
    }
  }
}
