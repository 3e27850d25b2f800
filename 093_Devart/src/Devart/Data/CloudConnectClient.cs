/*
 * Exchanges plain text with a single HTTP endpoint. Every request goes to the same base URI given
 * to the constructor, and the logical path travels in a custom header instead of the URL.
 * DownloadText and UploadText both build their request through PrepareRequest. Responses that
 * arrive gzip-compressed are inflated before being read as text. Web failures are absorbed: a
 * failed download returns null and a failed upload returns silently.
 */
using System.Text;
using System.Data;
using System.Net;
using System.IO;
using System.IO.Compression;

namespace Devart.Data
{
#region CloudConnectClient
  internal sealed class CloudConnectClient : INameMapper
  {
    private readonly string varg_m_Uri;

    internal CloudConnectClient(string apiUri)
    {
      varg_m_Uri = apiUri;
    }

    /// <summary>
    /// Returns the response body, or null when GetResponse raises a WebException, including HTTP
    /// error statuses.
    /// </summary>
    public string DownloadText(string apiPath)
    {
      HttpWebRequest webRequest = PrepareRequest(apiPath);
      webRequest.Method = "GET";
      try
      {
        using (HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse())
        {
          string result = ReadResponse(response);
          return result;
        }
      }
      catch (WebException) { }

      return null;
    }

    /// <summary>
    /// Sends the text as UTF-8 with an explicit ContentLength; a WebException from writing or from
    /// the response ends the call without a signal to the caller.
    /// </summary>
    public void UploadText(string apiPath, string data)
    {
      byte[] postData = Encoding.UTF8.GetBytes(data);
      HttpWebRequest webRequest = PrepareRequest(apiPath);
      webRequest.Method = "POST";
      webRequest.ContentType = "text/plain";
      webRequest.ContentLength = postData.Length;
      try
      {
        using (Stream stream = webRequest.GetRequestStream())
        {
          stream.Write(postData, 0, postData.Length);
        }

        // The response is opened and disposed without being read, only to complete the exchange
        // and surface a status failure as a WebException.
        using (HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse())
        {
        }
      }
      catch (WebException) { }
    }

    private HttpWebRequest PrepareRequest(string apiPath)
    {
      HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(varg_m_Uri);
      webRequest.Headers.Add("Accept-Encoding", "gzip");
      webRequest.Headers.Add("X-METADATA-KEY", apiPath);
      webRequest.UserAgent = "CloudConnect";
      return webRequest;
    }

    private static string ReadResponse(HttpWebResponse webResponse)
    {
      Stream responseStream = webResponse.GetResponseStream();
      // Decompression depends only on the ContentEncoding header. Any other value is read as-is by
      // the StreamReader.
      if (webResponse.ContentEncoding == "gzip")
        responseStream = new GZipStream(responseStream, CompressionMode.Decompress);

      using (StreamReader responseReader = new StreamReader(responseStream))
      {
        string result = responseReader.ReadToEnd();
        return result;
      }
    }

  }
#endregion
}
