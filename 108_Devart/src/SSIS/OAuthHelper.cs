/*
 * Exchanges an OAuth authorization code for tokens. RequestAccessToken builds a form-encoded or
 * JSON body, POSTs it to the token URL and, on success, hands the response to GetToken, which
 * picks the requested fields out of the parsed JSON. Both response readers undo gzip when the
 * server reports it, because the request advertises gzip support. HTTP failures that carry a
 * response become an InvalidOperationException whose message is the raw response body.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Transactions;
using Devart.Data.Zoho;
using Devart.SSIS.Zoho.Design;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS
{
    static class OAuthHelper
    {
        /// <summary>
        /// refreshTokenParameterName is a comma-separated list of response field names, and the
        /// return value joins their values in the same comma-separated form.
        /// </summary>
        public static string RequestAccessToken(string code, string clientId, string clientSecret, string redirectUrl, string tokenUrl, string refreshTokenParameterName, bool jsonEncoded = false, string contentType = "application/x-www-form-urlencoded;charset=\"utf-8\"", Dictionary<string,string> requestHeaders = null)
        {
            // An empty code means the user never completed the authorization step, so no request
            // is sent.
            if (string.IsNullOrEmpty(code))
                throw new System.InvalidOperationException("Authorization failed.");

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (!jsonEncoded)
            {
                // Values are URL-encoded, except the code, which comes still encoded from the
                // redirect's query.
                sb.Append("code=").Append(code);
                sb.Append("&grant_type=authorization_code");
                sb.Append("&client_id=").Append(Uri.EscapeDataString(clientId ?? ""));
                sb.Append("&client_secret=").Append(Uri.EscapeDataString(clientSecret ?? ""));
                sb.Append("&redirect_uri=").Append(Uri.EscapeDataString(redirectUrl ?? ""));
            }
            else
            {
                // Each value is written as a JSON string.
                sb.AppendLine("{");
                // JsonConvert.ToString emits a quoted, escaped JSON string literal, so quotes or
                // backslashes in a value cannot break the object.
                sb.AppendLine("\"code\":" + Newtonsoft.Json.JsonConvert.ToString(code) + ",");
                sb.AppendLine("\"grant_type\":\"authorization_code\",");
                sb.AppendLine("\"client_id\":" + Newtonsoft.Json.JsonConvert.ToString(clientId ?? "") + ",");
                sb.AppendLine("\"client_secret\":" + Newtonsoft.Json.JsonConvert.ToString(clientSecret ?? "") + ",");
                sb.AppendLine("\"redirect_uri\":" + Newtonsoft.Json.JsonConvert.ToString(redirectUrl ?? ""));
                sb.AppendLine("}");
            }

            // ContentLength below must be the UTF-8 byte count, not the character count, since
            // non-ASCII secrets take more than one byte per character.
            byte[] parameters = System.Text.Encoding.UTF8.GetBytes(sb.ToString());

            System.Net.HttpWebRequest wrq= (System.Net.HttpWebRequest)(System.Net.WebRequest.Create(tokenUrl));

            // Because gzip is advertised, every read of the response must check ContentEncoding
            // and decompress.
            wrq.Headers.Add("Accept-Encoding", "gzip");
            wrq.UserAgent = "Devart SSIS 2014 Data Flow Components";
            wrq.Method = "POST";
            wrq.ContentType = contentType;
            wrq.ContentLength = parameters.Length;

            // Extra headers are added after the standard ones; a caller header with the same name
            // as one set above is appended to it.
            if (requestHeaders != null)
            {
                foreach (var item in requestHeaders)
                    wrq.Headers.Add(item.Key, item.Value);
            }

            // The body is written and its stream closed before GetResponse, which sends the
            // request.
            using (System.IO.Stream st = wrq.GetRequestStream())
            {
                st.Write(parameters, 0, parameters.Length);
            }

            System.Net.HttpWebResponse result = null;

            try
            {
                result = (System.Net.HttpWebResponse)(wrq.GetResponse());
            }
            catch (System.Net.WebException wexc)
            {
                // An HTTP error status such as 400 still has a response whose body usually
                // explains the failure, and that body becomes the exception message; errors
                // without a response, such as a failed connection, propagate unchanged.
                if (wexc.Response != null)
                {
                    result = (System.Net.HttpWebResponse)wexc.Response;
                    throw new System.InvalidOperationException(GetResponseJsonText(result));
                }
                else
                    throw;
            }

            return GetToken(result, refreshTokenParameterName);
        }

        /// <summary>
        /// Returns the body as plain text, used only for error messages.
        /// </summary>
        private static string GetResponseJsonText(System.Net.HttpWebResponse resp)
        {
            System.IO.Stream s = resp.GetResponseStream();
            if (resp.ContentEncoding == "gzip")
                s = new System.IO.Compression.GZipStream(resp.GetResponseStream(), System.IO.Compression.CompressionMode.Decompress);

            using (System.IO.StreamReader rd = new System.IO.StreamReader(s))
            {
                return rd.ReadToEnd();
            }
        }

        /// <summary>
        /// Parses the whole body as one JSON object; a body that is not a JSON object makes Parse
        /// throw.
        /// </summary>
        private static Newtonsoft.Json.Linq.JObject ReadResponseJsonObject(System.Net.HttpWebResponse resp)
        {
            System.IO.Stream s = resp.GetResponseStream();
            if (resp.ContentEncoding == "gzip")
                s = new System.IO.Compression.GZipStream(resp.GetResponseStream(), System.IO.Compression.CompressionMode.Decompress);

            using (System.IO.StreamReader rd = new System.IO.StreamReader(s))
            {
                return Newtonsoft.Json.Linq.JObject.Parse(rd.ReadToEnd());
            }
        }

        /// <summary>
        /// For "access_token,refresh_token" and a response holding only access_token "a", the
        /// result is "a" and an empty string joined by a comma.
        /// </summary>
        private static string GetToken(System.Net.HttpWebResponse resp, string refreshTokenParameterName)
        {
            // Every requested name starts as an empty string, so a field missing from the response
            // still keeps its slot in the result. A name listed twice makes ToDictionary throw.
            Dictionary<string, string> parametersToFind = refreshTokenParameterName.Split(',').ToDictionary(pName => pName, pName => "");

            // Response fields that were not requested are ignored, and a string field's value is
            // taken without its JSON quotes.
            foreach (var p in ReadResponseJsonObject(resp))
            {
                if (parametersToFind.ContainsKey(p.Key))
                    parametersToFind[p.Key] = p.Value.ToString();
            }

            return string.Join(",", parametersToFind.Values.ToArray());
        }
    }

}
