// Stand-in for the MailChimp service (API 2.0 and 3.0): a web proxy on 127.0.0.1 at the port it is given, which the provider
// (091 MailChimpV2.MailChimpConnection) reaches through its Proxy Host and Proxy Port settings. The provider asks for
// "https://{data centre}.api.mailchimp.com/2.0/{method}" (the data centre is the API key's part after its last "-"): the
// proxy takes the tunnel (CONNECT) itself and speaks TLS with a certificate made for "*.api.mailchimp.com" when it starts
// (openssl), which it adds to this user's Mono trust store ("~/.config/.mono/new-certs/Trust") and takes out again on
// Dispose; the key stays in memory only. Each call is a POST of a JSON object with the "apikey"; the answers: "helper/ping"
// (the key check), "folders/list" (the folders of a "type", campaign or template), "folders/add" (name, type: stored
// under the next folder_id, answered with it), "folders/update" (fid, name, type) and "folders/del" (fid, type). A wrong
// key or an unknown folder is answered as the service does, status 500 with {"status":"error","code","name","error"}.
// API 3.0 (091 MailChimp.MailChimpConnection, "API Version=v3") asks for "https://{data centre}.api.mailchimp.com/3.0/..."
// in the same tunnel: the key check (GET "/3.0/"), and the campaign folders (the folders of type campaign) as REST:
// GET, POST, PATCH and DELETE on "campaign-folders[/{id}]"; see Answer3.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace MailChimpService
{
  public sealed class ChimpService : IDisposable
  {
    private readonly TcpListener listener;
    private readonly string apiKey;
    private readonly X509Certificate2 certificate;
    private readonly string trustFile;
    private readonly List<Dictionary<string, object>> folders = new List<Dictionary<string, object>>();
    private readonly JavaScriptSerializer json = new JavaScriptSerializer();

    public ChimpService(int port, string apiKey)
    {
      this.apiKey = apiKey;
      string dir = Path.Combine(Path.GetTempPath(), "chimp-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      try
      {
        OpenSsl(dir, "req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=api.mailchimp.com -addext subjectAltName=DNS:*.api.mailchimp.com -addext basicConstraints=critical,CA:TRUE -keyout key.pem -out cert.pem");
        OpenSsl(dir, "pkcs12 -export -in cert.pem -inkey key.pem -out cert.pfx -passout pass: -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1");
        certificate = new X509Certificate2(File.ReadAllBytes(Path.Combine(dir, "cert.pfx")), "");
        string trust = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "new-certs", "Trust");
        Directory.CreateDirectory(trust);
        trustFile = Path.Combine(trust, OpenSsl(dir, "x509 -hash -noout -in cert.pem").Trim() + ".0");
        File.Copy(Path.Combine(dir, "cert.pem"), trustFile, true);
      }
      finally
      {
        Directory.Delete(dir, true);
      }
      listener = new TcpListener(IPAddress.Loopback, port);
      listener.Start();
      new Thread(Accept) { IsBackground = true }.Start();
    }

    /// <summary>The folders as the service holds them now (lock the list to read it while serving).</summary>
    public List<Dictionary<string, object>> Folders { get { return folders; } }

    public void AddFolder(string name, string type)
    {
      lock (folders)
        folders.Add(new Dictionary<string, object> { { "folder_id", folders.Select(f => (int)f["folder_id"]).DefaultIfEmpty().Max() + 1 }, { "name", name }, { "date_created", "2024-01-02 03:04:05" }, { "type", type } });
    }

    private static string OpenSsl(string dir, string arguments)
    {
      ProcessStartInfo start = new ProcessStartInfo("openssl", arguments) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
      using (Process process = Process.Start(start))
      {
        string output = process.StandardOutput.ReadToEnd();
        process.StandardError.ReadToEnd();
        process.WaitForExit();
        return output;
      }
    }

    private void Accept()
    {
      while (true)
      {
        TcpClient client;
        try { client = listener.AcceptTcpClient(); }
        catch (Exception) { return; }
        new Thread(() => Serve(client)) { IsBackground = true }.Start();
      }
    }

    // The first request is the proxy's: CONNECT opens the tunnel, in which TLS and then the calls follow on one connection.
    private void Serve(TcpClient client)
    {
      using (client)
      {
        try
        {
          Stream stream = client.GetStream();
          Dictionary<string, string> headers;
          string line = ReadHead(stream, out headers);
          if (line == null || !line.StartsWith("CONNECT "))
            return;
          Write(stream, "HTTP/1.1 200 Connection established\r\n\r\n");
          SslStream tls = new SslStream(stream);
          tls.AuthenticateAsServer(certificate, false, System.Security.Authentication.SslProtocols.Tls12, false);
          while ((line = ReadHead(tls, out headers)) != null)
          {
            if (headers.ContainsKey("expect"))
              Write(tls, "HTTP/1.1 100 Continue\r\n\r\n");
            byte[] body = new byte[headers.ContainsKey("content-length") ? int.Parse(headers["content-length"]) : 0];
            for (int read = 0; read < body.Length; )
              read += tls.Read(body, read, body.Length - read);
            int status = 200;
            string path = line.Split(' ')[1];
            string answer = path.Contains("/3.0/")
              ? Answer3(headers.ContainsKey("x-http-method-override") ? headers["x-http-method-override"] : line.Split(' ')[0], path.Substring(path.IndexOf("/3.0/") + 5), headers, Encoding.UTF8.GetString(body), ref status)
              : Answer(path.Substring(path.IndexOf("/2.0/") + 5), Encoding.UTF8.GetString(body), ref status);
            byte[] data = Encoding.UTF8.GetBytes(answer);
            Write(tls, "HTTP/1.1 " + status + (status == 200 ? " OK" : status == 204 ? " No Content" : status == 404 ? " Not Found" : status == 401 ? " Unauthorized" : " Internal Server Error") + "\r\nContent-Type: application/json\r\nContent-Length: " + data.Length + "\r\n\r\n");
            tls.Write(data, 0, data.Length);
            tls.Flush();
          }
        }
        catch (Exception) { } // the connection's end; when the tests' domain unloads, its aborted TLS read comes wrapped in another exception
      }
    }

    private string Answer(string method, string body, ref int status)
    {
      Dictionary<string, object> call = body.Length == 0 ? new Dictionary<string, object>() : json.Deserialize<Dictionary<string, object>>(body);
      if (!call.ContainsKey("apikey") || (string)call["apikey"] != apiKey)
        return Error(ref status, 104, "Invalid_ApiKey", "Invalid MailChimp API key: " + (call.ContainsKey("apikey") ? call["apikey"] : ""));
      lock (folders)
      {
        Dictionary<string, object> folder = call.ContainsKey("fid") ? folders.FirstOrDefault(f => Convert.ToString(f["folder_id"]) == Convert.ToString(call["fid"]) && (string)f["type"] == (string)call["type"]) : null;
        switch (method)
        {
          case "helper/ping":
            return "{\"msg\":\"Everything's Chimpy!\"}";
          case "folders/list":
            return json.Serialize(folders.Where(f => (string)f["type"] == (string)call["type"]).ToList());
          case "folders/add":
            AddFolder((string)call["name"], call.ContainsKey("type") ? (string)call["type"] : "campaign");
            return "{\"folder_id\":" + folders.Last()["folder_id"] + "}";
          case "folders/update":
          case "folders/del":
            if (folder == null)
              return Error(ref status, 507, "Invalid_Folder", "Invalid Folder Id: " + call["fid"]);
            if (method == "folders/del")
              folders.Remove(folder);
            else
              folder["name"] = call["name"];
            return "{\"complete\":true}";
        }
      }
      return Error(ref status, -32601, "ServerError_MethodUnknown", "Method " + method + " is not exported by this server");
    }

    // API 3.0: REST on "campaign-folders" (a folder is {id, name, count}), signed with "Authorization: apikey <key>"; a
    // PATCH may come as a POST with X-HTTP-Method-Override. Errors are {"title","status","detail"} with the HTTP status.
    private string Answer3(string verb, string path, Dictionary<string, string> headers, string body, ref int status)
    {
      if (!headers.ContainsKey("authorization") || headers["authorization"] != "apikey " + apiKey)
        return Error3(ref status, 401, "API Key Invalid", "Your API key may be invalid, or you've attempted to access the wrong datacenter.");
      string[] parts = path.Split('?')[0].Trim('/').Split('/');
      if (parts[0].Length == 0)
        return "{\"account_name\":\"Stand-in\"}";
      if (parts[0] != "campaign-folders")
        return Error3(ref status, 404, "Resource Not Found", "The requested resource could not be found.");
      Dictionary<string, object> call = body.Length == 0 ? new Dictionary<string, object>() : json.Deserialize<Dictionary<string, object>>(body);
      lock (folders)
      {
        List<Dictionary<string, object>> campaignFolders = folders.Where(f => (string)f["type"] == "campaign").ToList();
        Func<Dictionary<string, object>, object> shown = f => new Dictionary<string, object> { { "id", Convert.ToString(f["folder_id"]) }, { "name", f["name"] }, { "count", 0 } };
        if (parts.Length == 1 && verb == "GET")
          return json.Serialize(new Dictionary<string, object> { { "folders", campaignFolders.Select(shown).ToList() }, { "total_items", campaignFolders.Count } });
        if (parts.Length == 1 && verb == "POST")
        {
          AddFolder((string)call["name"], "campaign");
          return json.Serialize(shown(folders.Last()));
        }
        Dictionary<string, object> folder = campaignFolders.FirstOrDefault(f => Convert.ToString(f["folder_id"]) == parts[1]);
        if (folder == null)
          return Error3(ref status, 404, "Resource Not Found", "The requested resource could not be found.");
        if (verb == "DELETE")
        {
          folders.Remove(folder);
          status = 204;
          return "";
        }
        if (verb == "PATCH" && call.ContainsKey("name"))
          folder["name"] = call["name"];
        return json.Serialize(shown(folder));
      }
    }

    private string Error3(ref int status, int code, string title, string detail)
    {
      status = code;
      return json.Serialize(new Dictionary<string, object> { { "title", title }, { "status", code }, { "detail", detail } });
    }

    private string Error(ref int status, int code, string name, string message)
    {
      status = 500;
      return json.Serialize(new Dictionary<string, object> { { "status", "error" }, { "code", code }, { "name", name }, { "error", message } });
    }

    // Reads a request line and its headers (names in lower case); null at the end of the stream.
    private static string ReadHead(Stream stream, out Dictionary<string, string> headers)
    {
      headers = new Dictionary<string, string>();
      string first = ReadLine(stream), line;
      if (string.IsNullOrEmpty(first))
        return null;
      while (!string.IsNullOrEmpty(line = ReadLine(stream)))
        headers[line.Substring(0, line.IndexOf(':')).Trim().ToLowerInvariant()] = line.Substring(line.IndexOf(':') + 1).Trim();
      return first;
    }

    private static string ReadLine(Stream stream)
    {
      StringBuilder line = new StringBuilder();
      int b;
      while ((b = stream.ReadByte()) >= 0 && b != '\n')
        if (b != '\r')
          line.Append((char)b);
      return b < 0 && line.Length == 0 ? null : line.ToString();
    }

    private static void Write(Stream stream, string text)
    {
      byte[] data = Encoding.ASCII.GetBytes(text);
      stream.Write(data, 0, data.Length);
    }

    public void Dispose()
    {
      listener.Stop();
      if (trustFile != null)
        File.Delete(trustFile);
    }
  }
}
