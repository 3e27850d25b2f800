/*
 * Exchanges an OAuth authorization code for tokens by POSTing to a token endpoint and returns
 * chosen fields of the JSON reply. RequestAccessToken builds the body as form data or JSON, sends
 * it accepting gzip, and on an HTTP error reads the error body through GetResult and throws it as
 * the message. A successful reply is decompressed and parsed by GetJson, and the requested fields
 * are picked from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Devart.SSIS
{
    internal static class ZohoTokenClient
    {
        /// <summary>
        /// requestedOutput is a comma-separated list of field names; the result joins their values
        /// with commas, using an empty string for any field absent from the reply, so asking for
        /// two fields when only one is present yields one value and one empty string.
        /// </summary>
        public static string RequestAccessToken(
            string authorizationCode,
            string clientId,
            string clientSecret,
            string redirectUri,
            string tokenUrl,
            string requestedOutput,
            bool isJsonFormat = false,
            string contentType = "application/x-www-form-urlencoded;charset=\"utf-8\"",
            Dictionary<string, string> headers = null
            )
        {
            // An empty code fails before any request is sent.
            if (string.IsNullOrEmpty(authorizationCode))
                throw new InvalidOperationException("Authorization failed.");
            var cont = new StringBuilder();

            // Form values are URL-encoded, except the code, which comes still encoded from the
            // redirect's query; JSON values are written as JSON strings.
            if (!isJsonFormat)
            {
                cont.Append("code=").Append(authorizationCode);
                cont.Append("&grant_type=authorization_code");
                cont.Append("&client_id=").Append(Uri.EscapeDataString(clientId ?? ""));
                cont.Append("&client_secret=").Append(Uri.EscapeDataString(clientSecret ?? ""));
                cont.Append("&redirect_uri=").Append(Uri.EscapeDataString(redirectUri ?? ""));
            }
            else
            {
                cont.AppendLine("{");
                cont.AppendLine("\"code\":" + JsonConvert.ToString(authorizationCode) + ",");
                cont.AppendLine("\"grant_type\":\"authorization_code\",");
                cont.AppendLine("\"client_id\":" + JsonConvert.ToString(clientId ?? "") + ",");
                cont.AppendLine("\"client_secret\":" + JsonConvert.ToString(clientSecret ?? "") + ",");
                cont.AppendLine("\"redirect_uri\":" + JsonConvert.ToString(redirectUri ?? ""));
                cont.AppendLine("}");
            }
            var data = Encoding.UTF8.GetBytes(cont.ToString());

            var request = ((HttpWebRequest) WebRequest.Create(tokenUrl));
            // Because gzip is requested, both readers check ContentEncoding and wrap the stream in
            // GZipStream when needed.
            request.Headers.Add("Accept-Encoding", "gzip");
            request.UserAgent = "Devart SSIS 2008 Data Flow Components";
            request.Method = "POST";
            request.ContentType = contentType;
            // ContentLength is the UTF-8 byte count, not the character count, so non-ASCII values
            // are sized correctly.
            request.ContentLength = data.Length;

            if (headers != null)
            {
                foreach (var item in headers)
                {
                    request.Headers.Add(item.Key, item.Value);
                }
            }
            // The body must be written before GetResponse sends the request.
            using (var dataStream = request.GetRequestStream())
            {
                dataStream.Write(data, 0, data.Length);
            }

            HttpWebResponse response = null;
            try
            {
                response = ((HttpWebResponse) request.GetResponse());
            }
            catch (WebException we)
            {
                // An error status with a body turns that body into the exception message; failures
                // without any response rethrow the original WebException.
                if (we.Response != null)
                {
                    response = ((HttpWebResponse) we.Response);
                    var b =   GetResult(response);
                    throw new InvalidOperationException(b);
                }
                throw;
            }
            // Repeated names in requestedOutput make ToDictionary throw.
            var outputCollections = requestedOutput.Split(',').ToDictionary(token => token, token => "");
            var j = GetJson(response);
            // Only top-level properties are matched; JToken.ToString gives string values without
            // quotes.
            foreach (var item in j)
            {
                if (outputCollections.ContainsKey(item.Key))
                {
                    outputCollections[item.Key] = item.Value.ToString();
                }
            }
            return string.Join(",", outputCollections.Values.ToArray());
        }

        private static  string GetResult(HttpWebResponse response)
        {

            var stream = response.GetResponseStream();
            if (response.ContentEncoding == "gzip")
                stream = new GZipStream(response.GetResponseStream(), CompressionMode.Decompress);
            using (var reader = new StreamReader(stream))
            {
                var doc = reader.ReadToEnd();
                return doc;
            }
        }

        private static JObject GetJson(HttpWebResponse response)
        {

            var stream = response.GetResponseStream();
            if(response.ContentEncoding=="gzip")
                stream = new GZipStream(response.GetResponseStream(), CompressionMode.Decompress);
            using (var reader = new StreamReader(stream))
            {
                var doc = reader.ReadToEnd();
                // Throws if the reply is not a JSON object.
                return  JObject.Parse(doc);
            }
        }
    }
}
