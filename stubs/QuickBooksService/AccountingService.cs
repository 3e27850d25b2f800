// Stand-in for the QuickBooks accounting service (API v3): a web proxy on 127.0.0.1 at the port it is given, which the
// provider (099 QuickBooksConnection) reaches through its Proxy Host and Proxy Port settings. The provider asks for
// "https://quickbooks.api.intuit.com/v3/company/{company id}/..." (or the sandbox host): the proxy takes the tunnel
// (CONNECT) itself and speaks TLS with a certificate made for both hosts when it starts (openssl), which it adds to this
// user's Mono trust store and takes out again on Dispose. Each call must carry an OAuth 1.0 header with the consumer key
// and access token it was given, and name its company. The answers, from entities kept in memory by kind: "preferences";
// "query?query=SELECT ... FROM {kind} [WHERE field op value AND ...] STARTPOSITION n MAXRESULTS m" (=, !=, <, >, <=, >=,
// IN and LIKE on the entity's own properties, a string value in single quotes, numbers and booleans bare; only active entities unless Active is named; COUNT(*) gives totalCount);
// a POST to "{kind}" creates (no Id), changes (its Id and SyncToken; sparse keeps the other properties) or, with
// "operation=delete", removes an entity, and answers it; "batch" runs BatchItemRequest's items one by one. A failed
// call is answered as the service does, status 400 with {"Fault":{"Error":[{"Message","Detail","code"}],"type"}}.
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
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Script.Serialization;

namespace QuickBooksService
{
  public sealed class AccountingService : IDisposable
  {
    private readonly TcpListener listener;
    private readonly string companyId, consumerKey, accessToken;
    private readonly X509Certificate2 certificate;
    private readonly string trustFile;
    private readonly Dictionary<string, List<Dictionary<string, object>>> entities = new Dictionary<string, List<Dictionary<string, object>>>(StringComparer.OrdinalIgnoreCase);
    private readonly JavaScriptSerializer json = new JavaScriptSerializer();
    private int lastId;

    public AccountingService(int port, string companyId, string consumerKey, string accessToken)
    {
      this.companyId = companyId;
      this.consumerKey = consumerKey;
      this.accessToken = accessToken;
      string dir = Path.Combine(Path.GetTempPath(), "qbo-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      try
      {
        OpenSsl(dir, "req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=quickbooks.api.intuit.com -addext subjectAltName=DNS:quickbooks.api.intuit.com,DNS:sandbox-quickbooks.api.intuit.com -addext basicConstraints=critical,CA:TRUE -keyout key.pem -out cert.pem");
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

    /// <summary>The entities of one kind as the service holds them now (lock the service to read them while serving).</summary>
    public List<Dictionary<string, object>> Entities(string kind)
    {
      lock (entities)
      {
        if (!entities.ContainsKey(kind))
          entities[kind] = new List<Dictionary<string, object>>();
        return entities[kind];
      }
    }

    /// <summary>Adds an entity as the service would create it (Id, SyncToken, MetaData, Active) and answers it.</summary>
    public Dictionary<string, object> Add(string kind, Dictionary<string, object> entity)
    {
      lock (entities)
      {
        entity["Id"] = (++lastId).ToString();
        entity["SyncToken"] = "0";
        entity["MetaData"] = new Dictionary<string, object> { { "CreateTime", "2024-01-02T03:04:05-08:00" }, { "LastUpdatedTime", "2024-01-02T03:04:05-08:00" } };
        if (!entity.ContainsKey("Active"))
          entity["Active"] = true;
        Entities(kind).Add(entity);
        return entity;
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
            string answer;
            try
            {
              answer = Answer(line.Split(' ')[0], line.Split(' ')[1], headers, Encoding.UTF8.GetString(body), ref status);
            }
            catch (FaultException fault)
            {
              status = fault.Status;
              answer = json.Serialize(new Dictionary<string, object> { { "Fault", Fault(fault.Message, fault.Code) } });
            }
            byte[] data = Encoding.UTF8.GetBytes(answer);
            Write(tls, "HTTP/1.1 " + status + (status == 200 ? " OK" : " Bad Request") + "\r\nContent-Type: application/json\r\nContent-Length: " + data.Length + "\r\n\r\n");
            tls.Write(data, 0, data.Length);
            tls.Flush();
          }
        }
        catch (Exception) { } // the connection's end; when the tests' domain unloads, its aborted TLS read comes wrapped in another exception
      }
    }

    private string Answer(string method, string path, Dictionary<string, string> headers, string body, ref int status)
    {
      string auth;
      if (!headers.TryGetValue("authorization", out auth) || !auth.StartsWith("OAuth ") || !auth.Contains("oauth_consumer_key=\"" + consumerKey + "\"") || !auth.Contains("oauth_token=\"" + accessToken + "\"") || !auth.Contains("oauth_signature=\""))
        throw new FaultException(401, "100", "AuthenticationFailed");
      Match call = Regex.Match(path, @"/v3/company/([^/?]+)/([^?]+)\??(.*)$");
      if (!call.Success || call.Groups[1].Value != companyId)
        throw new FaultException(400, "2030", "Invalid company: " + path);
      Dictionary<string, string> query = call.Groups[3].Value.Split('&').Where(p => p.Length > 0).Select(p => p.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p.Length > 1 ? Uri.UnescapeDataString(p[1].Replace('+', ' ')) : "");
      string operation = call.Groups[2].Value;
      lock (entities)
      {
        if (method == "GET" && operation == "preferences")
          return "{\"Preferences\":{\"SalesFormsPrefs\":{},\"VendorAndPurchasesPrefs\":{}}}";
        if (method == "GET" && operation == "query")
          return json.Serialize(new Dictionary<string, object> { { "QueryResponse", Query(query["query"]) } });
        if (method == "POST" && operation == "batch")
        {
          var items = new List<object>();
          foreach (Dictionary<string, object> item in (System.Collections.ArrayList)json.Deserialize<Dictionary<string, object>>(body)["BatchItemRequest"])
          {
            string kind = item.Keys.First(k => k != "bId" && k != "operation");
            try { items.Add(new Dictionary<string, object> { { "bId", item["bId"] }, { kind, Change(kind, (Dictionary<string, object>)item[kind], (string)item["operation"] == "delete") } }); }
            catch (FaultException fault) { items.Add(new Dictionary<string, object> { { "bId", item["bId"] }, { "Fault", Fault(fault.Message, fault.Code) } }); }
          }
          return json.Serialize(new Dictionary<string, object> { { "BatchItemResponse", items } });
        }
        if (method == "POST")
        {
          string kind = entities.Keys.FirstOrDefault(k => string.Equals(k, operation, StringComparison.OrdinalIgnoreCase)) ?? char.ToUpperInvariant(operation[0]) + operation.Substring(1);
          Dictionary<string, object> changed = Change(kind, json.Deserialize<Dictionary<string, object>>(body), query.ContainsKey("operation") && query["operation"] == "delete");
          return json.Serialize(new Dictionary<string, object> { { kind, changed }, { "time", "2024-01-02T03:04:05-08:00" } });
        }
      }
      throw new FaultException(400, "4000", "Unsupported operation: " + method + " " + operation);
    }

    private Dictionary<string, object> Change(string kind, Dictionary<string, object> request, bool delete)
    {
      if (!request.ContainsKey("Id"))
        return Add(kind, request);
      Dictionary<string, object> entity = Entities(kind).FirstOrDefault(e => (string)e["Id"] == Convert.ToString(request["Id"]));
      if (entity == null)
        throw new FaultException(400, "610", "Object Not Found: " + kind + " " + request["Id"]);
      if (!request.ContainsKey("SyncToken") || Convert.ToString(request["SyncToken"]) != (string)entity["SyncToken"])
        throw new FaultException(400, "5010", "Stale Object Error: You and someone else have edited the same object.");
      if (delete)
      {
        Entities(kind).Remove(entity);
        return new Dictionary<string, object> { { "status", "Deleted" }, { "Id", entity["Id"] } };
      }
      bool sparse = request.ContainsKey("sparse") && Convert.ToBoolean(request["sparse"]);
      if (!sparse)
        foreach (string key in entity.Keys.Where(k => k != "Id" && k != "MetaData").ToList())
          entity.Remove(key);
      foreach (var pair in request.Where(p => p.Key != "sparse" && p.Key != "Id" && p.Key != "SyncToken"))
        entity[pair.Key] = pair.Value;
      entity["SyncToken"] = (int.Parse(Convert.ToString(request["SyncToken"])) + 1).ToString();
      return entity;
    }

    // The service's query language: one entity kind, AND-ed conditions on its properties, paging.
    private Dictionary<string, object> Query(string text)
    {
      Match select = Regex.Match(text, @"^\s*SELECT\s+(.+?)\s+FROM\s+(\w+)(?:\s+WHERE\s+(.+?))?(?:\s+ORDER\s*BY\s+.+?)?(?:\s+STARTPOSITION\s+(\d+))?(?:\s+MAXRESULTS\s+(\d+))?\s*$", RegexOptions.IgnoreCase);
      if (!select.Success)
        throw new FaultException(400, "4000", "Error parsing query: " + text);
      string kind = select.Groups[2].Value;
      IEnumerable<Dictionary<string, object>> rows = Entities(kind);
      string where = select.Groups[3].Value;
      if (!Regex.IsMatch(where, @"\bActive\b", RegexOptions.IgnoreCase))
        rows = rows.Where(e => !e.ContainsKey("Active") || Convert.ToBoolean(e["Active"]));
      foreach (string condition in Regex.Split(where, @"\s+AND\s+", RegexOptions.IgnoreCase).Where(c => c.Trim().Length > 0))
      {
        Match test = Regex.Match(condition.Trim(), @"^(\w+)\s*(=|!=|<=|>=|<|>|\bIN\b|\bLIKE\b)\s*(.+)$", RegexOptions.IgnoreCase);
        if (!test.Success)
          throw new FaultException(400, "4000", "Error parsing query: " + condition);
        string field = test.Groups[1].Value, op = test.Groups[2].Value.ToUpperInvariant();
        List<string> values = Regex.Matches(test.Groups[3].Value, @"'((?:[^'\\]|\\.)*)'|\b(true|false|-?[\d.]+)\b").Cast<Match>().Select(m => m.Groups[1].Success ? m.Groups[1].Value.Replace("\\'", "'") : m.Groups[2].Value).ToList();
        if (values.Count == 0)
          throw new FaultException(400, "4000", "Error parsing query: " + condition);
        rows = rows.Where(e => Matches(e.ContainsKey(field) ? Convert.ToString(e[field], System.Globalization.CultureInfo.InvariantCulture) : null, op, values)).ToList();
      }
      List<Dictionary<string, object>> all = rows.ToList();
      if (Regex.IsMatch(select.Groups[1].Value, @"count\s*\(\s*\*\s*\)", RegexOptions.IgnoreCase))
        return new Dictionary<string, object> { { "totalCount", all.Count } };
      int start = select.Groups[4].Success ? int.Parse(select.Groups[4].Value) : 1;
      int max = select.Groups[5].Success ? int.Parse(select.Groups[5].Value) : 100;
      List<Dictionary<string, object>> page = all.Skip(start - 1).Take(max).ToList();
      var response = new Dictionary<string, object> { { "startPosition", start }, { "maxResults", page.Count } };
      if (page.Count > 0)
        response[kind] = page;
      return response;
    }

    private static bool Matches(string value, string op, List<string> values)
    {
      if (value == null)
        return false;
      switch (op)
      {
        case "=": return string.Equals(value, values[0], StringComparison.OrdinalIgnoreCase);
        case "!=": return !string.Equals(value, values[0], StringComparison.OrdinalIgnoreCase);
        case "IN": return values.Any(v => string.Equals(value, v, StringComparison.OrdinalIgnoreCase));
        case "LIKE": return Regex.IsMatch(value, "^" + Regex.Escape(values[0]).Replace("%", ".*") + "$", RegexOptions.IgnoreCase);
      }
      int order = decimal.TryParse(value, out decimal a) && decimal.TryParse(values[0], out decimal b) ? a.CompareTo(b) : string.Compare(value, values[0], StringComparison.OrdinalIgnoreCase);
      return op == "<" ? order < 0 : op == ">" ? order > 0 : op == "<=" ? order <= 0 : order >= 0;
    }

    private static Dictionary<string, object> Fault(string message, string code)
    {
      return new Dictionary<string, object> { { "Error", new[] { new Dictionary<string, object> { { "Message", message }, { "Detail", message }, { "code", code } } } }, { "type", "ValidationFault" } };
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

    private sealed class FaultException : Exception
    {
      public FaultException(int status, string code, string message) : base(message)
      {
        Status = status;
        Code = code;
      }

      public int Status { get; private set; }

      public string Code { get; private set; }
    }
  }
}
