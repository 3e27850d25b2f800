// Stand-in for the Marketo REST service: a web proxy on 127.0.0.1 at the port it is given, which the provider (093
// MarketoConnection2) reaches through its Proxy Host and Proxy Port settings. The provider asks for
// "https://{domain}.mktorest.com/...": the proxy takes the tunnel (CONNECT) itself and speaks TLS with a certificate made
// for "*.mktorest.com" when it starts (openssl), added to this user's Mono trust store and taken out again on Dispose.
// Answers: the sign-in "GET /identity/oauth/token" (client credentials; else 401 as the service answers), then with the
// bearer token (else error 601): "GET /rest/v1/customobjects.json" (none), and the static lists "GET /rest/v1/lists.json"
// (filtered by "name", a comma-separated list), the programs (see AnswerProgram) and the snippets (see AnswerSnippet).
// Replies are the service's {"requestId","success","result"} form.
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
using System.Web;
using System.Web.Script.Serialization;

namespace MarketoService
{
  public sealed class RestService : IDisposable
  {
    private readonly TcpListener listener;
    private readonly string clientId, clientSecret, token = Guid.NewGuid().ToString("N");
    private readonly X509Certificate2 certificate;
    private readonly string trustFile;
    private readonly List<Dictionary<string, object>> lists = new List<Dictionary<string, object>>();
    private readonly List<Dictionary<string, object>> programs = new List<Dictionary<string, object>>();
    private readonly List<Dictionary<string, object>> snippets = new List<Dictionary<string, object>>();
    private readonly HashSet<int> failingContents = new HashSet<int>();
    private readonly JavaScriptSerializer json = new JavaScriptSerializer();

    public RestService(int port, string clientId, string clientSecret)
    {
      this.clientId = clientId;
      this.clientSecret = clientSecret;
      string dir = Path.Combine(Path.GetTempPath(), "mkto-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      try
      {
        OpenSsl(dir, "req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=mktorest.com -addext subjectAltName=DNS:*.mktorest.com -addext basicConstraints=critical,CA:TRUE -keyout key.pem -out cert.pem");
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

    /// <summary>The request paths as they came (lock the list to read it while serving).</summary>
    public List<string> Requests { get; } = new List<string>();

    public void AddList(int id, string name, string programName)
    {
      lock (lists)
        lists.Add(new Dictionary<string, object> { { "id", id }, { "name", name }, { "description", "" }, { "programName", programName }, { "createdAt", "2024-01-02T03:04:05Z+0000" }, { "updatedAt", "2024-01-02T03:04:05Z+0000" } });
    }

    /// <summary>Adds an approved snippet with its HTML content; with failOnce the first request for its content fails
    /// (a system error).</summary>
    public void AddSnippet(int id, string name, string html, bool failOnce = false)
    {
      lock (snippets)
      {
        snippets.Add(new Dictionary<string, object> { { "id", id }, { "name", name }, { "status", "approved" }, { "html", html } });
        if (failOnce)
          failingContents.Add(id);
      }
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
            string answer = Answer(line.Split(' ')[0], line.Split(' ')[1], headers, Encoding.UTF8.GetString(body), ref status);
            byte[] data = Encoding.UTF8.GetBytes(answer);
            Write(tls, "HTTP/1.1 " + status + (status == 200 ? " OK" : " Unauthorized") + "\r\nContent-Type: application/json\r\nContent-Length: " + data.Length + "\r\n\r\n");
            tls.Write(data, 0, data.Length);
            tls.Flush();
          }
        }
        catch (Exception) { } // the connection's end; when the tests' domain unloads, its aborted TLS read comes wrapped in another exception
      }
    }

    private string Answer(string method, string target, Dictionary<string, string> headers, string body, ref int status)
    {
      lock (Requests)
        Requests.Add(method + " " + target);
      string path = target.Split('?')[0];
      var query = HttpUtility.ParseQueryString(target.Contains("?") ? target.Substring(target.IndexOf('?') + 1) : "");
      if (path == "/identity/oauth/token")
      {
        if (query["client_id"] != clientId || query["client_secret"] != clientSecret)
        {
          status = 401;
          return json.Serialize(new Dictionary<string, object> { { "error", "unauthorized" }, { "error_description", "Bad client credentials" } });
        }
        return json.Serialize(new Dictionary<string, object> { { "access_token", token }, { "token_type", "bearer" }, { "expires_in", 3599 }, { "scope", "api@example.com" } });
      }
      string authorization;
      if (!headers.TryGetValue("authorization", out authorization) || authorization != "Bearer " + token)
        return Reply(null, "601", "Access token invalid");
      switch (path)
      {
        case "/rest/v1/customobjects.json":
          return Reply(new object[0]);
        case "/rest/v1/lists.json":
          lock (lists)
          {
            string[] names = query["name"] == null ? null : query["name"].Split(',');
            return Reply(lists.Where(l => names == null || names.Contains((string)l["name"])).ToArray());
          }
      }
      if (path == "/rest/asset/v1/programs.json" || path.StartsWith("/rest/asset/v1/program/"))
        return AnswerProgram(method, path, query, body);
      if (method == "GET" && (path == "/rest/asset/v1/snippets.json" || path.StartsWith("/rest/asset/v1/snippet/")))
        return AnswerSnippet(path, query);
      return Reply(null, "610", "Requested resource not found");
    }

    /// <summary>The programs as the service holds them now (lock the list to read it while serving).</summary>
    public List<Dictionary<string, object>> Programs { get { return programs; } }

    // Programs (the asset API): GET lists them (maxReturn, offset), a form POST to programs.json creates one under the
    // next id, a form POST to program/{id}.json changes the fields it names (both answer with the program), and one to program/{id}/delete.json removes it (answered with its id).
    private string AnswerProgram(string method, string path, System.Collections.Specialized.NameValueCollection query, string body)
    {
      lock (programs)
      {
        if (method == "GET" && path == "/rest/asset/v1/programs.json")
        {
          int offset = int.Parse(query["offset"] ?? "0"), max = int.Parse(query["maxReturn"] ?? "20");
          return Reply(programs.Skip(offset).Take(max).ToArray());
        }
        var form = HttpUtility.ParseQueryString(body);
        Dictionary<string, object> program;
        if (path == "/rest/asset/v1/programs.json")
        {
          program = new Dictionary<string, object> { { "id", programs.Select(p => (int)p["id"]).DefaultIfEmpty(1000).Max() + 1 }, { "createdAt", "2024-01-02T03:04:05Z+0000" }, { "status", "" }, { "tags", new object[0] }, { "costs", new object[0] } };
          programs.Add(program);
        }
        else
        {
          program = programs.FirstOrDefault(p => path == "/rest/asset/v1/program/" + p["id"] + ".json" || path == "/rest/asset/v1/program/" + p["id"] + "/delete.json");
          if (program == null)
            return Reply(null, "702", "No data found for given search scope");
          if (path.EndsWith("/delete.json"))
          {
            programs.Remove(program);
            return Reply(new object[] { new Dictionary<string, object> { { "id", program["id"] } } });
          }
        }
        foreach (string key in form.AllKeys)
          program[key] = key == "folder" ? json.DeserializeObject(form[key]) : form[key];
        program["updatedAt"] = "2024-01-02T03:04:06Z+0000";
        return Reply(new object[] { program });
      }
    }

    // Snippets: GET lists them (maxReturn, offset) without their content; GET snippet/{id}/content.json answers the
    // content items (type and content).
    private string AnswerSnippet(string path, System.Collections.Specialized.NameValueCollection query)
    {
      lock (snippets)
      {
        if (path == "/rest/asset/v1/snippets.json")
        {
          int offset = int.Parse(query["offset"] ?? "0"), max = int.Parse(query["maxReturn"] ?? "20");
          return Reply(snippets.Skip(offset).Take(max).Select(s => s.Where(p => p.Key != "html").ToDictionary(p => p.Key, p => p.Value)).ToArray());
        }
        var snippet = snippets.FirstOrDefault(s => path == "/rest/asset/v1/snippet/" + s["id"] + "/content.json");
        if (snippet == null)
          return Reply(null, "702", "No data found for given search scope");
        if (failingContents.Remove((int)snippet["id"]))
          return Reply(null, "611", "System error");
        return Reply(new object[] { new Dictionary<string, object> { { "type", "HTML" }, { "content", snippet["html"] } } });
      }
    }

    private string Reply(object[] result, string code = null, string message = null)
    {
      var reply = new Dictionary<string, object> { { "requestId", "e42b#" + Guid.NewGuid().ToString("N").Substring(0, 12) }, { "success", code == null } };
      if (code == null)
        reply["result"] = result;
      else
        reply["errors"] = new[] { new Dictionary<string, object> { { "code", code }, { "message", message } } };
      return json.Serialize(reply);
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
