// Stand-in for the Salesforce partner SOAP API and its sign-in, which no machine here can reach: a TLS web server on
// 127.0.0.1 at the port it is given, which the provider (103 SalesforceConnection) reaches through its Host setting
// ("Host=127.0.0.1:port": the provider posts its SOAP calls to "https://{Host}/services/Soap/u/41.0" and, after login,
// to the serverUrl the login answers, on the same host). Its certificate is made for 127.0.0.1 when it starts (openssl),
// added to this user's Mono trust store and taken out on Dispose. It answers, by the body's first element: login (user
// name and password plus security token, else the fault INVALID_LOGIN), describeGlobal, describeSObject(s),
// query/queryAll (SOQL: SELECT fields FROM object [WHERE comparisons with AND/OR/NOT, LIKE, IN] [ORDER BY] [LIMIT]
// [OFFSET]) and queryMore (pages of the QueryOptions batch size), create (each record under a new Id), update and delete
// (ENTITY_IS_DELETED for an Id it does not hold), getServerTimestamp and logout. Every call but login must carry the
// session id that login gave. The Bulk API beside it: PartnerApi.Bulk.cs.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

namespace SalesforceService
{
  public sealed partial class PartnerApi : IDisposable
  {
    private static readonly XNamespace P = "urn:partner.soap.sforce.com", S = "urn:sobject.partner.soap.sforce.com", F = "urn:fault.partner.soap.sforce.com";
    private static readonly XNamespace Env = "http://schemas.xmlsoap.org/soap/envelope/", Xsi = "http://www.w3.org/2001/XMLSchema-instance";
    private readonly string host;
    private readonly TcpListener listener;
    private readonly List<TcpClient> clients = new List<TcpClient>();
    private readonly string user, password;
    private readonly string sessionId = Guid.NewGuid().ToString("N");
    private readonly X509Certificate2 certificate;
    private readonly string trustFile;
    private readonly Dictionary<string, string[][]> fields = new Dictionary<string, string[][]>(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, string> prefixes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, List<Dictionary<string, string>>> records = new Dictionary<string, List<Dictionary<string, string>>>(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, Queue<XElement>> cursors = new Dictionary<string, Queue<XElement>>();
    private int lastId;

    public PartnerApi(int port, string user, string password)
    {
      this.user = user;
      this.password = password;
      host = "127.0.0.1:" + port;
      string dir = Path.Combine(Path.GetTempPath(), "salesforce-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      try
      {
        OpenSsl(dir, "req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=127.0.0.1 -addext subjectAltName=IP:127.0.0.1,DNS:127.0.0.1 -addext basicConstraints=critical,CA:TRUE -keyout key.pem -out cert.pem");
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

    /// <summary>Makes an object known with its Id key prefix and its fields, each { name, field type } ("Name", "string"); Id is added.</summary>
    public void AddObject(string name, string keyPrefix, params string[][] objectFields)
    {
      fields[name] = new[] { new[] { "Id", "id" } }.Concat(objectFields).ToArray();
      prefixes[name] = keyPrefix;
      records[name] = new List<Dictionary<string, string>>();
    }

    /// <summary>Adds a record (field name to text) under a new Id and answers the Id.</summary>
    public string Add(string name, Dictionary<string, string> record)
    {
      var stored = new Dictionary<string, string>(record, StringComparer.OrdinalIgnoreCase);
      stored["Id"] = prefixes[name] + (++lastId).ToString("D12", CultureInfo.InvariantCulture) + "AAA";
      records[name].Add(stored);
      return stored["Id"];
    }

    /// <summary>The records of an object as the service holds them now; lock the list to read it while serving.</summary>
    public List<Dictionary<string, string>> Records(string name)
    {
      return records[name];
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

    // Each connection speaks TLS, in which the SOAP posts follow one another.
    private void Serve(TcpClient client)
    {
      using (client)
      {
        try
        {
          Dictionary<string, string> headers;
          string line;
          SslStream tls = new SslStream(client.GetStream());
          tls.AuthenticateAsServer(certificate, false, System.Security.Authentication.SslProtocols.Tls12, false);
          while ((line = ReadHead(tls, out headers)) != null)
          {
            if (headers.ContainsKey("expect"))
              Write(tls, "HTTP/1.1 100 Continue\r\n\r\n");
            byte[] body = new byte[headers.ContainsKey("content-length") ? int.Parse(headers["content-length"]) : 0];
            for (int read = 0; read < body.Length; )
              read += tls.Read(body, read, body.Length - read);
            if (line.Split(' ')[1].StartsWith("/services/async/"))
            {
              Bulk(tls, line, headers, body);
              continue;
            }
            int status = 200;
            XElement answer;
            try
            {
              XDocument envelope = XDocument.Parse(Encoding.UTF8.GetString(body));
              lock (records)
                answer = Answer(envelope.Root.Element(Env + "Header"), envelope.Root.Element(Env + "Body").Elements().First());
            }
            catch (Exception e)
            {
              status = 500;
              answer = Fault(e as ServiceFault ?? new ServiceFault("UNKNOWN_EXCEPTION", e.Message));
            }
            byte[] data = Encoding.UTF8.GetBytes(new XDocument(new XElement(Env + "Envelope", new XAttribute(XNamespace.Xmlns + "soapenv", Env.NamespaceName),
              new XAttribute(XNamespace.Xmlns + "xsi", Xsi.NamespaceName), new XAttribute(XNamespace.Xmlns + "sf", S.NamespaceName), new XElement(Env + "Body", answer))).ToString(SaveOptions.DisableFormatting));
            Write(tls, "HTTP/1.1 " + status + " " + (status == 200 ? "OK" : "Server Error") + "\r\nContent-Type: text/xml; charset=utf-8\r\nContent-Length: " + data.Length + "\r\n\r\n");
            tls.Write(data, 0, data.Length);
            tls.Flush();
          }
        }
        catch (Exception) { }
      }
    }

    private sealed class ServiceFault : Exception
    {
      public readonly string Code;
      public ServiceFault(string code, string message) : base(message) { Code = code; }
    }

    // The fault carries its code and string only: Mono's WCF client reads a fault's detail as its own ExceptionDetail
    // and fails on the service's LoginFault element.
    private static XElement Fault(ServiceFault fault)
    {
      return new XElement(Env + "Fault", new XAttribute(XNamespace.Xmlns + "fns", F.NamespaceName), new XElement("faultcode", "fns:" + fault.Code),
        new XElement("faultstring", fault.Code + ": " + fault.Message));
    }

    private XElement Answer(XElement header, XElement request)
    {
      string call = request.Name.LocalName;
      if (call == "login")
      {
        if ((string)request.Element(P + "username") != user || (string)request.Element(P + "password") != password)
          throw new ServiceFault("INVALID_LOGIN", "Invalid username, password, security token; or user locked out.");
        string serverUrl = "https://" + host + "/services/Soap/u/41.0/00D000000000001";
        return Result(call, new XElement(P + "metadataServerUrl", serverUrl.Replace("/u/", "/m/")), new XElement(P + "passwordExpired", false), new XElement(P + "sandbox", false),
          new XElement(P + "serverUrl", serverUrl), new XElement(P + "sessionId", sessionId), new XElement(P + "userId", "005000000000001AAA"),
          new XElement(P + "userInfo", new XElement(P + "accessibilityMode", false), new XElement(P + "currencySymbol", "$"), new XElement(P + "organizationId", "00D000000000001AAA"),
            new XElement(P + "organizationMultiCurrency", false), new XElement(P + "organizationName", "Stand-in"), new XElement(P + "sessionSecondsValid", 7200),
            new XElement(P + "userFullName", user), new XElement(P + "userId", "005000000000001AAA"), new XElement(P + "userLanguage", "en_US"),
            new XElement(P + "userLocale", "en_US"), new XElement(P + "userName", user), new XElement(P + "userTimeZone", "UTC"), new XElement(P + "userType", "Standard")));
      }
      XElement session = header == null ? null : header.Descendants(P + "sessionId").FirstOrDefault();
      if (session == null || session.Value != sessionId)
        throw new ServiceFault("INVALID_SESSION_ID", "Invalid Session ID found in SessionHeader: Illegal Session");
      switch (call)
      {
        case "logout":
          return new XElement(P + "logoutResponse");
        case "getServerTimestamp":
          return Result(call, new XElement(P + "timestamp", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture)));
        case "describeGlobal":
          return Result(call, new XElement(P + "encoding", "UTF-8"), new XElement(P + "maxBatchSize", 200), fields.Keys.Select(name => new XElement(P + "sobjects",
            Flags("activateable", "createable", "custom", "customSetting", "deletable", "deprecatedAndHidden", "feedEnabled"), new XElement(P + "keyPrefix", prefixes[name]),
            new XElement(P + "label", name), new XElement(P + "labelPlural", name + "s"), Flags("layoutable", "mergeable", "mruEnabled"), new XElement(P + "name", name),
            Flags("queryable", "replicateable", "retrieveable", "searchable", "triggerable", "undeletable", "updateable"))));
        case "describeSObject":
        case "describeSObjects":
          return new XElement(P + call + "Response", request.Elements(P + "sObjectType").Select(type => new XElement(P + "result", Describe(type.Value))));
        case "query":
        case "queryAll":
          return Query(call, header, request.Element(P + "queryString").Value);
        case "queryMore":
          return Page(call, request.Element(P + "queryLocator").Value);
        case "create":
        case "update":
          return new XElement(P + call + "Response", request.Elements(P + "sObjects").Select(o => Save(call, o)));
        case "delete":
          return new XElement(P + call + "Response", request.Elements(P + "ids").Select(id => Delete(id.Value)));
        default:
          throw new ServiceFault("UNKNOWN_EXCEPTION", "The stand-in does not answer " + call + ".");
      }
    }

    private static XElement Result(string call, params object[] content)
    {
      return new XElement(P + call + "Response", new XElement(P + "result", content));
    }

    private static IEnumerable<XElement> Flags(params string[] names)
    {
      return names.Select(name => new XElement(P + name, name != "custom" && name != "customSetting" && name != "deprecatedAndHidden" && name != "activateable" && name != "feedEnabled"));
    }

    private string[][] Known(string name)
    {
      string[][] known;
      if (!fields.TryGetValue(name, out known))
        throw new ServiceFault("INVALID_TYPE", "sObject type '" + name + "' is not supported.");
      return known;
    }

    private IEnumerable<object> Describe(string name)
    {
      string[][] known = Known(name);
      name = fields.Keys.First(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));
      yield return Flags("activateable", "createable", "custom", "customSetting", "deletable", "deprecatedAndHidden", "feedEnabled");
      foreach (string[] field in known)
      {
        bool id = field[1] == "id";
        yield return new XElement(P + "fields", new XElement(P + "aggregatable", true), new XElement(P + "autoNumber", false), new XElement(P + "calculated", false),
          new XElement(P + "caseSensitive", false), new XElement(P + "createable", !id), new XElement(P + "custom", false), new XElement(P + "defaultedOnCreate", id),
          new XElement(P + "filterable", true), new XElement(P + "groupable", true), new XElement(P + "idLookup", id), new XElement(P + "label", field[0]),
          new XElement(P + "length", field[1] == "string" ? 255 : id ? 18 : 0), new XElement(P + "name", field[0]), new XElement(P + "nameField", field[0] == "Name"),
          new XElement(P + "nillable", !id), new XElement(P + "permissionable", !id), new XElement(P + "precision", field[1] == "double" ? 18 : 0),
          new XElement(P + "scale", field[1] == "double" ? 2 : 0), new XElement(P + "sortable", true), new XElement(P + "type", field[1]),
          new XElement(P + "unique", false), new XElement(P + "updateable", !id));
      }
      yield return new XElement(P + "keyPrefix", prefixes[name]);
      yield return new XElement(P + "label", name);
      yield return new XElement(P + "labelPlural", name + "s");
      yield return Flags("layoutable", "mergeable", "mruEnabled");
      yield return new XElement(P + "name", name);
      yield return Flags("queryable", "replicateable", "retrieveable", "searchable", "triggerable", "undeletable", "updateable");
    }

    private XElement Query(string call, XElement header, string soql)
    {
      var query = new Soql(soql);
      string[][] known = Known(query.From);
      string name = fields.Keys.First(k => string.Equals(k, query.From, StringComparison.OrdinalIgnoreCase));
      var selected = query.Columns.Select(c => c.Split('.').Last()).ToList();
      foreach (string column in selected.Where(c => c != "COUNT()" && !known.Any(f => string.Equals(f[0], c, StringComparison.OrdinalIgnoreCase))))
        throw new ServiceFault("INVALID_FIELD", "No such column '" + column + "' on entity '" + name + "'.");
      IEnumerable<Dictionary<string, string>> found = records[name].Where(r => query.Where == null || query.Where(r)).ToList();
      foreach (var order in query.OrderBy.AsEnumerable().Reverse())
        found = order.Item2 ? found.OrderByDescending(r => Get(r, order.Item1), Comparer<string>.Create(Compare)) : found.OrderBy(r => Get(r, order.Item1), Comparer<string>.Create(Compare));
      found = found.Skip(query.Offset).Take(query.Limit);
      if (selected.Contains("COUNT()"))
        return Result(call, new XElement(P + "done", true), new XElement(P + "queryLocator", new XAttribute(Xsi + "nil", true)), new XElement(P + "size", found.Count()));
      var rows = new Queue<XElement>(found.Select(r => new XElement(P + "records", new XAttribute(Xsi + "type", "sf:sObject"), new XElement(S + "type", name),
        selected.Contains("Id", StringComparer.OrdinalIgnoreCase) ? new XElement(S + "Id", r["Id"]) : new XElement(S + "Id", new XAttribute(Xsi + "nil", true)),
        selected.Select(c => Get(r, c) == null ? new XElement(S + c, new XAttribute(Xsi + "nil", true)) : new XElement(S + c, Get(r, c))))));
      XElement size = header.Descendants(P + "batchSize").FirstOrDefault();
      string locator = name.Substring(0, 3) + Guid.NewGuid().ToString("N") + "-" + (size == null ? "2000" : size.Value);
      cursors[locator] = rows;
      return Page(call, locator, rows.Count);
    }

    private XElement Page(string call, string locator, int total = -1)
    {
      Queue<XElement> rows;
      if (!cursors.TryGetValue(locator, out rows))
        throw new ServiceFault("INVALID_QUERY_LOCATOR", "invalid query locator");
      int size = Math.Max(200, int.Parse(locator.Split('-').Last(), CultureInfo.InvariantCulture));
      var page = new List<XElement>();
      while (rows.Count > 0 && page.Count < size)
        page.Add(rows.Dequeue());
      bool done = rows.Count == 0;
      if (done)
        cursors.Remove(locator);
      return Result(call, new XElement(P + "done", done), done ? new XElement(P + "queryLocator", new XAttribute(Xsi + "nil", true)) : new XElement(P + "queryLocator", locator),
        page, new XElement(P + "size", total < 0 ? page.Count : total));
    }

    private XElement Save(string call, XElement item)
    {
      string name = item.Element(S + "type").Value;
      string[][] known = Known(name);
      var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
      foreach (XElement value in item.Elements().Where(e => (e.Name.Namespace == S || e.Name.Namespace == XNamespace.None) && e.Name.LocalName != "type" && e.Name.LocalName != "fieldsToNull" && e.Name.LocalName != "Id"))
      {
        if (!known.Any(f => string.Equals(f[0], value.Name.LocalName, StringComparison.OrdinalIgnoreCase)))
          return Failed(null, "INVALID_FIELD", "No such column '" + value.Name.LocalName + "' on sobject of type " + name, value.Name.LocalName);
        values[value.Name.LocalName] = (string)value.Attribute(Xsi + "nil") == "true" ? null : value.Value;
      }
      foreach (XElement empty in item.Elements(S + "fieldsToNull"))
        values[empty.Value] = null;
      if (call == "create")
        return new XElement(P + "result", new XElement(P + "id", Add(name, values)), new XElement(P + "success", true));
      string id = (string)item.Element(S + "Id");
      Dictionary<string, string> found = records[name].FirstOrDefault(r => r["Id"] == id);
      if (found == null)
        return Failed(id, "ENTITY_IS_DELETED", "entity is deleted", null);
      foreach (var value in values)
        found[value.Key] = value.Value;
      return new XElement(P + "result", new XElement(P + "id", id), new XElement(P + "success", true));
    }

    private XElement Delete(string id)
    {
      foreach (var list in records.Values)
        if (list.RemoveAll(r => r["Id"] == id) > 0)
          return new XElement(P + "result", new XElement(P + "id", id), new XElement(P + "success", true));
      return Failed(id, "ENTITY_IS_DELETED", "entity is deleted", null);
    }

    private static XElement Failed(string id, string code, string message, string field)
    {
      return new XElement(P + "result", new XElement(P + "errors", field == null ? null : new XElement(P + "fields", field), new XElement(P + "message", message),
        new XElement(P + "statusCode", code)), id == null ? new XElement(P + "id", new XAttribute(Xsi + "nil", true)) : new XElement(P + "id", id), new XElement(P + "success", false));
    }

    private static string Get(Dictionary<string, string> record, string field)
    {
      string value;
      return record.TryGetValue(field.Split('.').Last(), out value) ? value : null;
    }

    private static int Compare(string a, string b)
    {
      if (a == null || b == null)
        return a == null ? (b == null ? 0 : -1) : 1;
      decimal x, y;
      if (decimal.TryParse(a, NumberStyles.Any, CultureInfo.InvariantCulture, out x) && decimal.TryParse(b, NumberStyles.Any, CultureInfo.InvariantCulture, out y))
        return x.CompareTo(y);
      return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
    }

    // A SOQL statement read token by token: the select list, the object, the filter as a predicate, the order, limit and offset.
    private sealed class Soql
    {
      private readonly List<string> tokens;
      private int at;
      public readonly List<string> Columns = new List<string>();
      public readonly List<Tuple<string, bool>> OrderBy = new List<Tuple<string, bool>>();
      public readonly string From;
      public Func<Dictionary<string, string>, bool> Where;
      public int Limit = int.MaxValue, Offset;

      public Soql(string text)
      {
        tokens = Regex.Matches(text, @"'(?:\\.|[^'\\])*'|[A-Za-z_][\w.]*\(\)|[A-Za-z_][\w.]*|-?\d+(?:\.\d+)?(?:[-T:Z+]\S*?(?=[\s,)]|$))?|<>|!=|<=|>=|[=<>(),]").Cast<Match>().Select(m => m.Value).ToList();
        Expect("SELECT");
        do Columns.Add(Name()); while (Take(",") != null);
        Expect("FROM");
        From = Name();
        if (Take("WHERE") != null)
          Where = Or();
        if (Take("ORDER") != null)
        {
          Expect("BY");
          do
          {
            string field = Name();
            bool descending = Take("DESC") != null;
            if (!descending)
              Take("ASC");
            if (Take("NULLS") != null)
              at++;
            OrderBy.Add(Tuple.Create(field, descending));
          } while (Take(",") != null);
        }
        if (Take("LIMIT") != null)
          Limit = int.Parse(Name(), CultureInfo.InvariantCulture);
        if (Take("OFFSET") != null)
          Offset = int.Parse(Name(), CultureInfo.InvariantCulture);
        if (at < tokens.Count)
          throw new ServiceFault("MALFORMED_QUERY", "unexpected token: '" + tokens[at] + "'");
      }

      private static bool Is(string token, string word)
      {
        return string.Equals(token, word, StringComparison.OrdinalIgnoreCase);
      }

      private string Take(string word)
      {
        if (at < tokens.Count && Is(tokens[at], word))
          return tokens[at++];
        return null;
      }

      private void Expect(string word)
      {
        if (Take(word) == null)
          throw new ServiceFault("MALFORMED_QUERY", "expecting '" + word + "', found '" + (at < tokens.Count ? tokens[at] : "") + "'");
      }

      public string Name()
      {
        if (at >= tokens.Count)
          throw new ServiceFault("MALFORMED_QUERY", "unexpected end of query");
        string token = tokens[at++];
        return token;
      }

      private Func<Dictionary<string, string>, bool> Or()
      {
        var left = And();
        while (Take("OR") != null)
        {
          var l = left; var right = And();
          left = r => l(r) || right(r);
        }
        return left;
      }

      private Func<Dictionary<string, string>, bool> And()
      {
        var left = Not();
        while (Take("AND") != null)
        {
          var l = left; var right = Not();
          left = r => l(r) && right(r);
        }
        return left;
      }

      private Func<Dictionary<string, string>, bool> Not()
      {
        if (Take("NOT") != null)
        {
          var inner = Not();
          return r => !inner(r);
        }
        if (Take("(") != null)
        {
          var inner = Or();
          Expect(")");
          return inner;
        }
        string field = Name();
        bool negate = Take("NOT") != null;
        if (Take("IN") != null)
        {
          Expect("(");
          var values = new List<string>();
          do values.Add(Value()); while (Take(",") != null);
          Expect(")");
          return r => values.Any(v => Compare(Get(r, field), v) == 0 && (v == null) == (Get(r, field) == null)) != negate;
        }
        if (Take("LIKE") != null)
        {
          var pattern = new Regex("^" + Regex.Escape(Value()).Replace("%", ".*").Replace("_", ".") + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
          return r => (Get(r, field) != null && pattern.IsMatch(Get(r, field))) != negate;
        }
        string op = Name();
        string value = Value();
        switch (op)
        {
          case "=": return r => value == null ? Get(r, field) == null : Get(r, field) != null && Compare(Get(r, field), value) == 0;
          case "!=":
          case "<>": return r => value == null ? Get(r, field) != null : Get(r, field) == null || Compare(Get(r, field), value) != 0;
          case "<": return r => Get(r, field) != null && Compare(Get(r, field), value) < 0;
          case "<=": return r => Get(r, field) != null && Compare(Get(r, field), value) <= 0;
          case ">": return r => Get(r, field) != null && Compare(Get(r, field), value) > 0;
          case ">=": return r => Get(r, field) != null && Compare(Get(r, field), value) >= 0;
          default: throw new ServiceFault("MALFORMED_QUERY", "unexpected token: '" + op + "'");
        }
      }

      private string Value()
      {
        string token = Name();
        if (token.StartsWith("'"))
          return Regex.Replace(token.Substring(1, token.Length - 2), @"\\(.)", "$1");
        return Is(token, "null") ? null : token;
      }
    }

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
