/*
 * Stores and fetches JSON text on an HTTP service at one fixed URL, keyed by a license string sent
 * in a request header. MapName does a GET and returns the body, and AddMapping POSTs the JSON.
 * Both build their requests through CreateRequest, which also asks for gzip, and ReadResponse
 * decompresses a gzip reply before reading it as text.
 */
namespace Devart.Data {
using System.Text;
using System.Net;
using System.IO;
using System.IO.Compression;

  internal sealed class CloudHttpClient : INameMapper {

    readonly string m_serviceUrl;

    internal CloudHttpClient(string serviceUrl) {
      m_serviceUrl = serviceUrl;
    }

    /// <summary>
    /// Any WebException, which GetResponse also raises for error status codes, makes this return
    /// null instead of a body.
    /// </summary>
    public string MapName(string atLicense) {
      HttpWebRequest request = CreateRequest(atLicense);
      request.Method = "GET";
            
      try {
        using (HttpWebResponse response = (HttpWebResponse)request.GetResponse()) {
          string result = ReadResponse(response);
          return result;
        }
      } catch(WebException) {
      }
        
      return null;
    }

    /// <summary>
    /// The JSON is sent as UTF-8 bytes, so ContentLength is the byte count rather than the string
    /// length. A WebException is swallowed and the response body is discarded.
    /// </summary>
    public void AddMapping(string atLicense, string json) {
      byte[] buf = Encoding.UTF8.GetBytes(json);
        
      HttpWebRequest request = CreateRequest(atLicense);
      request.Method = "POST";
      request.ContentType = "text/plain";
      request.ContentLength = buf.Length;
            
      try {
        using (System.IO.Stream stream = request.GetRequestStream()) {
          stream.Write(buf, 0, buf.Length);
        }

        using(HttpWebResponse response = (HttpWebResponse)request.GetResponse()) {
        }
      } catch(WebException) {
      }
    }      

    HttpWebRequest CreateRequest(string atLicense) {
      HttpWebRequest result = (HttpWebRequest)WebRequest.Create(m_serviceUrl);

      result.Headers.Add("Accept-Encoding", "gzip");
      result.Headers.Add("X-METADATA-KEY", atLicense);
      result.UserAgent = "CloudConnect";            
            
      return result;
    }

    static string ReadResponse(HttpWebResponse response) {
      System.IO.Stream responseStream = response.GetResponseStream();
            
      if (response.ContentEncoding == "gzip")
        responseStream = new GZipStream(responseStream, CompressionMode.Decompress);

      using (StreamReader sr = new StreamReader(responseStream)) {
        string result = sr.ReadToEnd();
        return result;
      }
    }
  }
}
