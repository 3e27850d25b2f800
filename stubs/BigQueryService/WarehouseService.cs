// Stand-in for the BigQuery service (REST API v2) and its OAuth token endpoint: a web proxy on 127.0.0.1 at the port it
// is given, which the provider (081 Devart.Data.BigQuery) reaches through its Proxy Host and Proxy Port settings. The
// provider asks for "https://www.googleapis.com/...": the proxy takes the tunnel (CONNECT) itself and speaks TLS with a
// certificate made for "www.googleapis.com" when it starts (openssl), which it adds to this user's Mono trust store
// ("~/.config/.mono/new-certs/Trust") and takes out again on Dispose; the key stays in memory only. The answers:
// "oauth2/v3/token" (the refresh_token grant: an access token for the client id, secret and refresh token it was
// given), and under "bigquery/v2/projects/{project}" with that token: "datasets" (the list), "datasets/{d}" (one),
// "datasets/{d}/tables" (the list), "datasets/{d}/tables/{t}" (its schema), "queries" (POST: runs the statement and
// answers its first page) and "queries/{job}?pageToken=" (the next page). The statements it runs are the plain forms
// the provider passes on: SELECT columns FROM table [WHERE conditions joined by AND, such groups in parentheses joined by OR] (a
// schema read wrapped in SELECT * FROM (...) AS result LIMIT 0), INSERT INTO table (columns)
// VALUES (values), UPDATE table SET column = value, ... [WHERE ...], DELETE FROM table [WHERE ...]; values are
// 'strings', numbers, NULL or @parameters. Values are held as the service sends them, as text. Errors are answered
// as the service does: {"error": {"code", "message"}}.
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

namespace BigQueryService
{
  public sealed class WarehouseService : IDisposable
  {
    private readonly TcpListener listener;
    private readonly string project, clientId, clientSecret, refreshToken;
    private readonly X509Certificate2 certificate;
    private readonly string trustFile;
    private readonly HashSet<string> tokens = new HashSet<string>();
    private readonly Dictionary<string, Table> tables = new Dictionary<string, Table>();
    private readonly Dictionary<string, Result> jobs = new Dictionary<string, Result>();
    private readonly JavaScriptSerializer json = new JavaScriptSerializer();

    private sealed class Table
    {
      public string DataSet, Name;
      public List<string[]> Columns = new List<string[]>();
      public List<Dictionary<string, string>> Rows = new List<Dictionary<string, string>>();
    }

    private sealed class Result
    {
      public List<string[]> Columns;
      public List<string[]> Rows;
    }

    public WarehouseService(int port, string project, string clientId, string clientSecret, string refreshToken)
    {
      this.project = project;
      this.clientId = clientId;
      this.clientSecret = clientSecret;
      this.refreshToken = refreshToken;
      string dir = Path.Combine(Path.GetTempPath(), "bigquery-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      try
      {
        OpenSsl(dir, "req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=www.googleapis.com -addext subjectAltName=DNS:www.googleapis.com -addext basicConstraints=critical,CA:TRUE -keyout key.pem -out cert.pem");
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

    /// <summary>Rows a page holds in query answers; a longer result is answered with a pageToken.</summary>
    public int PageSize { get; set; } = 1000;

    /// <summary>Adds a table with columns given as "name:TYPE" (STRING, INTEGER, FLOAT, BOOLEAN, TIMESTAMP, ...).</summary>
    public void AddTable(string dataSet, string name, params string[] columns)
    {
      lock (tables)
        tables[dataSet + "." + name] = new Table { DataSet = dataSet, Name = name, Columns = columns.Select(c => c.Split(':')).ToList() };
    }

    public void AddRow(string dataSet, string name, params object[] values)
    {
      lock (tables)
      {
        Table table = tables[dataSet + "." + name];
        table.Rows.Add(Enumerable.Range(0, values.Length).ToDictionary(i => table.Columns[i][0], i => values[i] == null ? null : Convert.ToString(values[i], System.Globalization.CultureInfo.InvariantCulture)));
      }
    }

    /// <summary>The rows of a table as the service holds them now, each column's value as text.</summary>
    public List<Dictionary<string, string>> Rows(string dataSet, string name)
    {
      lock (tables)
        return tables[dataSet + "." + name].Rows.Select(r => new Dictionary<string, string>(r)).ToList();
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
            string[] request = line.Split(' ');
            string answer;
            try
            {
              answer = Answer(request[0], Regex.Replace(request[1], "^https?://[^/]+", ""), headers, Encoding.UTF8.GetString(body), ref status);
            }
            catch (Exception e)
            {
              answer = Error(ref status, 400, e.Message);
            }
            byte[] data = Encoding.UTF8.GetBytes(answer);
            Write(tls, "HTTP/1.1 " + status + " " + (status == 200 ? "OK" : "Error") + "\r\nContent-Type: application/json; charset=UTF-8\r\nContent-Length: " + data.Length + "\r\n\r\n");
            tls.Write(data, 0, data.Length);
            tls.Flush();
          }
        }
        catch (Exception) { } // the connection's end; when the tests' domain unloads, its aborted TLS read comes wrapped in another exception
      }
    }

    private string Answer(string method, string target, Dictionary<string, string> headers, string body, ref int status)
    {
      string path = target.Split('?')[0];
      Dictionary<string, string> query = Form(target.Contains("?") ? target.Substring(target.IndexOf('?') + 1) : "");
      if (path == "/oauth2/v3/token")
      {
        Dictionary<string, string> form = Form(body);
        if (method != "POST" || !form.ContainsKey("grant_type") || form["grant_type"] != "refresh_token" || !form.ContainsKey("client_id") || form["client_id"] != clientId || form["client_secret"] != clientSecret || form["refresh_token"] != refreshToken)
        {
          status = 400;
          return "{\"error\":\"invalid_grant\",\"error_description\":\"Bad Request\"}";
        }
        string token = "ya29." + Guid.NewGuid().ToString("N");
        lock (tokens)
          tokens.Add(token);
        return json.Serialize(new Dictionary<string, object> { { "access_token", token }, { "expires_in", 3600 }, { "token_type", "Bearer" } });
      }
      string authorization;
      lock (tokens)
        if (!headers.TryGetValue("authorization", out authorization) || !authorization.StartsWith("Bearer ") || !tokens.Contains(authorization.Substring(7)))
          return Error(ref status, 401, "Request is missing required authentication credential.");
      string[] parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
      if (parts.Length < 4 || parts[0] != "bigquery" || parts[1] != "v2" || parts[2] != "projects")
        return Error(ref status, 404, "Not found: URL " + path);
      if (parts[3] != project)
        return Error(ref status, 404, "Not found: Project " + parts[3]);
      lock (tables)
      {
        string[] rest = parts.Skip(4).ToArray();
        if (rest.Length >= 1 && rest[0] == "queries")
          return rest.Length == 1 ? Query(json.Deserialize<Dictionary<string, object>>(body), ref status) : Page(rest[1], query.ContainsKey("pageToken") ? int.Parse(query["pageToken"]) : 0, ref status);
        if (rest.Length >= 1 && rest[0] == "datasets")
        {
          List<string> dataSets = tables.Values.Select(t => t.DataSet).Distinct().ToList();
          if (rest.Length == 1)
            return json.Serialize(new Dictionary<string, object> { { "datasets", dataSets.Select(d => new Dictionary<string, object> { { "datasetReference", Reference(d, null) } }).ToList() } });
          if (!dataSets.Contains(rest[1]))
            return Error(ref status, 404, "Not found: Dataset " + project + ":" + rest[1]);
          if (rest.Length == 2)
            return json.Serialize(new Dictionary<string, object> { { "datasetReference", Reference(rest[1], null) } });
          if (rest.Length == 3 && rest[2] == "tables")
            return json.Serialize(new Dictionary<string, object> { { "tables", tables.Values.Where(t => t.DataSet == rest[1]).Select(t => new Dictionary<string, object> { { "tableReference", Reference(t.DataSet, t.Name) }, { "type", "TABLE" } }).ToList() } });
          Table table;
          if (rest.Length == 4 && rest[2] == "tables" && tables.TryGetValue(rest[1] + "." + rest[3], out table))
            return json.Serialize(new Dictionary<string, object> { { "tableReference", Reference(table.DataSet, table.Name) }, { "schema", Schema(table.Columns) } });
          return Error(ref status, 404, "Not found: Table " + project + ":" + string.Join(".", rest.Skip(1)));
        }
      }
      return Error(ref status, 404, "Not found: URL " + path);
    }

    private Dictionary<string, object> Reference(string dataSet, string table)
    {
      Dictionary<string, object> reference = new Dictionary<string, object> { { "projectId", project }, { "datasetId", dataSet } };
      if (table != null)
        reference["tableId"] = table;
      return reference;
    }

    private static Dictionary<string, object> Schema(List<string[]> columns)
    {
      return new Dictionary<string, object> { { "fields", columns.Select(c => new Dictionary<string, object> { { "name", c[0] }, { "type", c[1] }, { "mode", "NULLABLE" } }).ToList() } };
    }

    // Runs one statement of the forms above; a select's rows are kept as a job, whose first page is answered.
    private string Query(Dictionary<string, object> request, ref int status)
    {
      Dictionary<string, string> parameters = new Dictionary<string, string>();
      if (request.ContainsKey("queryParameters"))
        foreach (Dictionary<string, object> parameter in (System.Collections.IEnumerable)request["queryParameters"])
        {
          Dictionary<string, object> given = (Dictionary<string, object>)parameter["parameterValue"];
          parameters[(string)parameter["name"]] = given.ContainsKey("value") ? Convert.ToString(given["value"], System.Globalization.CultureInfo.InvariantCulture) : null;
        }
      string defaultDataSet = request.ContainsKey("defaultDataset") ? (string)((Dictionary<string, object>)request["defaultDataset"])["datasetId"] : null;
      // A schema read wraps its query: SELECT * FROM (query) AS result LIMIT 0 answers the query's columns and no row.
      string text = (string)request["query"];
      Match schemaOnly = Regex.Match(text, @"^SELECT \* FROM \((.*)\) AS result LIMIT 0$", RegexOptions.Singleline);
      if (schemaOnly.Success)
        text = schemaOnly.Groups[1].Value;
      List<string> words = Regex.Matches(text, @"`[^`]*`(?:\.`[^`]*`)*|'(?:[^']|'')*'|@\w+|-?\d+(?:\.\d+)?|[A-Za-z_][\w.]*|<>|!=|<=|>=|[=<>(),*;]")
        .Cast<Match>().Select(m => m.Value).Where(w => w != ";").ToList();
      int at = 0;
      Func<string> next = () => at < words.Count ? words[at++] : "";
      Func<string, bool> take = w => { if (at < words.Count && string.Equals(words[at], w, StringComparison.OrdinalIgnoreCase)) { at++; return true; } return false; };
      Func<string, string> name = w => w.Replace("`", "");
      Func<string, string> value = w => w.StartsWith("@") ? parameters[w.Substring(1)] : w.StartsWith("'") ? w.Substring(1, w.Length - 2).Replace("''", "'") : string.Equals(w, "NULL", StringComparison.OrdinalIgnoreCase) ? null : w;
      Func<Table> from = () =>
      {
        string tableName = name(next());
        if (!tableName.Contains(".") && defaultDataSet != null)
          tableName = defaultDataSet + "." + tableName;
        Table table;
        if (!tables.TryGetValue(tableName, out table))
          throw new InvalidOperationException("Not found: Table " + project + ":" + tableName);
        return table;
      };
      Func<Func<Dictionary<string, string>, bool>> where = () =>
      {
        // Terms joined by OR, each a comparison or a parenthesised list of comparisons joined by AND.
        List<List<Func<Dictionary<string, string>, bool>>> terms = new List<List<Func<Dictionary<string, string>, bool>>>();
        if (take("WHERE"))
          do
          {
            List<Func<Dictionary<string, string>, bool>> conditions = new List<Func<Dictionary<string, string>, bool>>();
            bool grouped = take("(");
            do
            {
              string column = name(next()), operation = next(), operand = value(next());
              conditions.Add(row => Compare(row[column], operation, operand));
            }
            while (take("AND"));
            if (grouped)
              take(")");
            terms.Add(conditions);
          }
          while (take("OR"));
        return row => terms.Count == 0 || terms.Any(t => t.All(c => c(row)));
      };
      string verb = next().ToUpperInvariant();
      if (verb == "SELECT")
      {
        List<string> columns = new List<string>();
        do columns.Add(name(next())); while (take(","));
        if (!take("FROM"))
          throw new InvalidOperationException("Syntax error: Expected keyword FROM");
        Table table = from();
        List<string[]> fields = columns.Contains("*") ? table.Columns : columns.Select(c => table.Columns.First(t => t[0] == c)).ToList();
        Func<Dictionary<string, string>, bool> filter = where();
        string job = "job_" + Guid.NewGuid().ToString("N");
        jobs[job] = new Result { Columns = fields, Rows = table.Rows.Where(row => !schemaOnly.Success && filter(row)).Select(r => fields.Select(f => r[f[0]]).ToArray()).ToList() };
        return Page(job, 0, ref status);
      }
      int affected;
      if (verb == "INSERT" && take("INTO"))
      {
        Table table = from();
        List<string> columns = new List<string>(), values = new List<string>();
        take("(");
        do columns.Add(name(next())); while (take(","));
        take(")");
        take("VALUES");
        take("(");
        do values.Add(value(next())); while (take(","));
        table.Rows.Add(table.Columns.ToDictionary(c => c[0], c => columns.Contains(c[0]) ? values[columns.IndexOf(c[0])] : null));
        affected = 1;
      }
      else if (verb == "UPDATE")
      {
        Table table = from();
        take("SET");
        Dictionary<string, string> changes = new Dictionary<string, string>();
        do { string column = name(next()); next(); changes[column] = value(next()); } while (take(","));
        List<Dictionary<string, string>> rows = table.Rows.Where(where()).ToList();
        foreach (Dictionary<string, string> row in rows)
          foreach (KeyValuePair<string, string> change in changes)
            row[change.Key] = change.Value;
        affected = rows.Count;
      }
      else if (verb == "DELETE" && take("FROM"))
      {
        Table table = from();
        affected = table.Rows.RemoveAll(new Predicate<Dictionary<string, string>>(where()));
      }
      else
        throw new InvalidOperationException("Syntax error: Unexpected keyword " + verb);
      return json.Serialize(new Dictionary<string, object> { { "kind", "bigquery#queryResponse" }, { "jobReference", new Dictionary<string, object> { { "projectId", project }, { "jobId", "job_" + Guid.NewGuid().ToString("N") } } }, { "jobComplete", true }, { "numDmlAffectedRows", affected.ToString() } });
    }

    private static bool Compare(string left, string operation, string right)
    {
      double a, b;
      int order = left == null || right == null ? (left == right ? 0 : 1)
        : double.TryParse(left, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out a) && double.TryParse(right, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out b) ? a.CompareTo(b)
        : string.CompareOrdinal(left, right);
      switch (operation)
      {
        case "=": return order == 0;
        case "<>": case "!=": return order != 0;
        case "<": return order < 0;
        case ">": return order > 0;
        case "<=": return order <= 0;
        case ">=": return order >= 0;
      }
      throw new InvalidOperationException("Syntax error: Unexpected " + operation);
    }

    private string Page(string job, int offset, ref int status)
    {
      Result result;
      if (!jobs.TryGetValue(job, out result))
        return Error(ref status, 404, "Not found: Job " + project + ":" + job);
      Dictionary<string, object> answer = new Dictionary<string, object>
      {
        { "kind", "bigquery#queryResponse" }, { "schema", Schema(result.Columns) }, { "jobComplete", true },
        { "jobReference", new Dictionary<string, object> { { "projectId", project }, { "jobId", job } } },
        { "totalRows", result.Rows.Count.ToString() },
        { "rows", result.Rows.Skip(offset).Take(PageSize).Select(r => new Dictionary<string, object> { { "f", r.Select(v => new Dictionary<string, object> { { "v", v } }).ToList() } }).ToList() }
      };
      if (offset + PageSize < result.Rows.Count)
        answer["pageToken"] = (offset + PageSize).ToString();
      return json.Serialize(answer);
    }

    private static Dictionary<string, string> Form(string text)
    {
      return text.Split('&').Where(p => p.Length > 0).Select(p => p.Split('=')).ToDictionary(p => Uri.UnescapeDataString(p[0]), p => p.Length > 1 ? Uri.UnescapeDataString(p[1].Replace('+', ' ')) : "");
    }

    private string Error(ref int status, int code, string message)
    {
      status = code;
      return json.Serialize(new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "code", code }, { "message", message }, { "errors", new[] { new Dictionary<string, object> { { "message", message }, { "reason", code == 404 ? "notFound" : code == 401 ? "required" : "invalidQuery" } } } } } } });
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
