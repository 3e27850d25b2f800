// Stand-in for the Zoho CRM service's API 2 and its sign-in, which no machine here can reach: a web proxy on 127.0.0.1
// at the port it is given, which the provider (108 ZohoConnection, API Version=2) reaches through its Proxy Host and Proxy
// Port settings, as stubs/MailChimpService is reached. The provider signs in at "https://accounts.zoho.com/oauth/v2/token"
// (refresh_token, client_id, client_secret in the query) and then calls the "api_domain" the answer names,
// "https://www.zohoapis.com", with the header "Authorization: Zoho-oauthtoken {access_token}". The proxy takes the tunnel
// (CONNECT) itself and speaks TLS with a certificate made for both hosts when it starts (openssl), added to this user's
// Mono trust store ("~/.config/.mono/new-certs/Trust") and taken out on Dispose. Under "/crm/v2/" it answers
// "settings/modules", "settings/fields?module=", "{module}" and "{module}/search?criteria=(Field:equals:value)" (or starts_with, greater_equal; and/or of
// such) with "per_page"/"page" (204 and no body when nothing is found), POST "{module}" (each record of "data" stored under
// a new "id"), PUT "{module}" or "{module}/{id}" (the fields of the records named by id) and DELETE "{module}?ids=" or
// "{module}/{id}" (the ids kept for "{module}/deleted"); each write answers {"data": [{"code": "SUCCESS", "details": {"id"}, "status": "success"}]}.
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

namespace ZohoService
{
  public sealed class CrmServiceV2 : IDisposable
  {
    private readonly TcpListener listener;
    private readonly List<TcpClient> clients = new List<TcpClient>();
    private readonly string refreshToken, clientId, clientSecret;
    private readonly string accessToken = Guid.NewGuid().ToString("N");
    private readonly X509Certificate2 certificate;
    private readonly string trustFile;
    private readonly Dictionary<string, string[][]> fields = new Dictionary<string, string[][]>();
    private readonly Dictionary<string, List<Dictionary<string, object>>> records = new Dictionary<string, List<Dictionary<string, object>>>();
    private readonly Dictionary<string, List<string>> deleted = new Dictionary<string, List<string>>();
    private readonly JavaScriptSerializer json = new JavaScriptSerializer();
    private long lastId = 4000000000000;

    public CrmServiceV2(int port, string refreshToken, string clientId, string clientSecret)
    {
      this.refreshToken = refreshToken;
      this.clientId = clientId;
      this.clientSecret = clientSecret;
      string dir = Path.Combine(Path.GetTempPath(), "zoho-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      try
      {
        OpenSsl(dir, "req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=accounts.zoho.com -addext subjectAltName=DNS:accounts.zoho.com,DNS:www.zohoapis.com -addext basicConstraints=critical,CA:TRUE -keyout key.pem -out cert.pem");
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

    /// <summary>Makes a module known with its fields, each { api_name, data_type }.</summary>
    public void AddModule(string module, params string[][] moduleFields)
    {
      fields[module] = moduleFields;
      records[module] = new List<Dictionary<string, object>>();
      deleted[module] = new List<string>();
    }

    /// <summary>The records of a module by field API name (its id under "id"); lock the list to read it while serving.</summary>
    public List<Dictionary<string, object>> Records(string module)
    {
      return records[module];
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
        lock (clients)
          clients.Add(client);
        new Thread(() => Serve(client)) { IsBackground = true }.Start();
      }
    }

    // The first request is the proxy's: CONNECT opens the tunnel to a host, in which TLS and then the calls follow.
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
          string host = line.Split(' ')[1].Split(':')[0];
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
            string[] request = line.Split(' ');
            string answer;
            try { answer = Answer(host, request[0], new Uri("https://" + host + request[1]), headers, Encoding.UTF8.GetString(body), ref status); }
            catch (Exception e) { answer = Error(ref status, 400, "INVALID_DATA", e.Message); }
            byte[] data = Encoding.UTF8.GetBytes(answer ?? "");
            Write(tls, "HTTP/1.1 " + status + " " + (HttpStatusCode)status + "\r\nContent-Type: application/json\r\nContent-Length: " + data.Length + "\r\n\r\n");
            tls.Write(data, 0, data.Length);
            tls.Flush();
          }
        }
        catch (Exception) { }
      }
    }

    private string Answer(string host, string method, Uri uri, Dictionary<string, string> headers, string body, ref int status)
    {
      var query = uri.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => Uri.UnescapeDataString(p.Length > 1 ? p[1] : ""));
      if (host == "accounts.zoho.com" && uri.AbsolutePath == "/oauth/v2/token")
        return query.ContainsKey("refresh_token") && query["refresh_token"] == refreshToken && query["client_id"] == clientId && query["client_secret"] == clientSecret
          ? json.Serialize(new { access_token = accessToken, api_domain = "https://www.zohoapis.com", token_type = "Bearer", expires_in = 3600 })
          : json.Serialize(new { error = "invalid_client" });
      if (host != "www.zohoapis.com" || !uri.AbsolutePath.StartsWith("/crm/v2/"))
        return Error(ref status, 404, "INVALID_URL_PATTERN", "Please check if the URL trying to access is a correct one");
      if (!headers.ContainsKey("authorization") || headers["authorization"] != "Zoho-oauthtoken " + accessToken)
        return Error(ref status, 401, "INVALID_TOKEN", "invalid oauth token");
      string[] path = uri.AbsolutePath.Substring("/crm/v2/".Length).Split('/');
      if (path[0] == "settings" && path[1] == "modules")
        return json.Serialize(new { modules = fields.Keys.Select(m => new { module_name = m, api_name = m, plural_label = m, generated_type = "default", api_supported = true, creatable = true, editable = true, deletable = true }).ToArray() });
      if (path[0] == "settings" && path[1] == "fields")
        return json.Serialize(new { fields = fields[query["module"]].Select(f => new { api_name = f[0], data_type = f[1], length = 255, read_only = false }).ToArray() });
      if (!records.ContainsKey(path[0]))
        return Error(ref status, 400, "INVALID_MODULE", "the module name given seems to be invalid");
      List<Dictionary<string, object>> list = records[path[0]];
      lock (list)
      {
        if (method == "GET" && path.Length > 1 && path[1] == "deleted")
        {
          var page = deleted[path[0]].Skip((int.Parse(query["page"]) - 1) * int.Parse(query["per_page"])).Take(int.Parse(query["per_page"])).ToList();
          if (page.Count == 0)
            status = 204;
          return page.Count == 0 ? null : json.Serialize(new { data = page.Select(id => new { id, type = "recycle" }), info = new { count = page.Count, more_records = false } });
        }
        if (method == "GET")
        {
          var found = list.Where(r => path.Length == 1 || path[1] != "search" || Matches(r, query["criteria"])).ToList();
          int perPage = query.ContainsKey("per_page") ? int.Parse(query["per_page"]) : 200, page = query.ContainsKey("page") ? int.Parse(query["page"]) : 1;
          found = found.Skip((page - 1) * perPage).Take(perPage).ToList();
          if (found.Count == 0)
          {
            status = 204;
            return null;
          }
          return json.Serialize(new { data = found, info = new { per_page = perPage, count = found.Count, page, more_records = list.Count > page * perPage } });
        }
        var written = new List<object>();
        if (method == "DELETE")
          foreach (string id in path.Length > 1 ? new[] { path[1] } : query["ids"].Split(','))
            written.Add(Removed(list, id) ? Success("record deleted", id) : Failure(id));
        else
          foreach (Dictionary<string, object> data in ((System.Collections.ArrayList)json.Deserialize<Dictionary<string, object>>(body)["data"]).Cast<Dictionary<string, object>>())
          {
            Dictionary<string, object> record = null;
            if (method == "POST")
              list.Add(record = new Dictionary<string, object> { { "id", (++lastId).ToString() } });
            else
              record = list.FirstOrDefault(r => (string)r["id"] == (path.Length > 1 ? path[1] : Convert.ToString(data["id"])));
            if (record == null)
            {
              written.Add(Failure(path.Length > 1 ? path[1] : Convert.ToString(data.ContainsKey("id") ? data["id"] : null)));
              continue;
            }
            foreach (var field in data.Where(f => f.Key != "id"))
              record[field.Key] = field.Value;
            written.Add(Success(method == "POST" ? "record added" : "record updated", (string)record["id"]));
          }
        if (method == "POST")
          status = 201;
        return json.Serialize(new { data = written });
      }
    }

    private bool Removed(List<Dictionary<string, object>> list, string id)
    {
      if (list.RemoveAll(r => (string)r["id"] == id) == 0)
        return false;
      deleted[records.First(m => m.Value == list).Key].Add(id);
      return true;
    }

    private static object Success(string message, string id)
    {
      return new { code = "SUCCESS", details = new { id, Modified_Time = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss+00:00") }, message, status = "success" };
    }

    private static object Failure(string id)
    {
      return new { code = "INVALID_DATA", details = new { id }, message = "the related id given seems to be invalid", status = "error" };
    }

    /// <summary>A criteria "(Field:operator:value)", or "(c1 and c2)"/"(c1 or c2)" of such, on a record.</summary>
    private static bool Matches(Dictionary<string, object> record, string criteria)
    {
      string inner = criteria.Substring(1, criteria.Length - 2);
      if (inner.StartsWith("("))
      {
        int depth = 0, i = 0;
        do { depth += inner[i] == '(' ? 1 : inner[i] == ')' ? -1 : 0; i++; } while (depth > 0);
        bool or = inner.Substring(i).TrimStart().StartsWith("or");
        bool left = Matches(record, inner.Substring(0, i)), right = Matches(record, inner.Substring(i).TrimStart().Substring(or ? 2 : 3).Trim());
        return or ? left || right : left && right;
      }
      string[] parts = inner.Split(new[] { ':' }, 3);
      string value = record.ContainsKey(parts[0]) ? Convert.ToString(record[parts[0]]) : null;
      switch (parts[1])
      {
        case "equals": return value == parts[2];
        case "starts_with": return value != null && value.StartsWith(parts[2]);
        case "greater_equal":
          decimal number, wanted;
          return value != null && (decimal.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out number) && decimal.TryParse(parts[2], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out wanted) ? number >= wanted : string.CompareOrdinal(value, parts[2]) >= 0);
        default: throw new InvalidOperationException("Unknown operator " + parts[1]);
      }
    }

    private string Error(ref int status, int code, string errorCode, string message)
    {
      status = code;
      return json.Serialize(new { code = errorCode, details = new { }, message, status = "error" });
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

    /// <summary>Stops listening and closes the tunnels still open, so that no serving thread outlives the stand-in.</summary>
    public void Dispose()
    {
      listener.Stop();
      lock (clients)
        clients.ForEach(c => c.Close());
      if (trustFile != null)
        File.Delete(trustFile);
    }
  }
}
