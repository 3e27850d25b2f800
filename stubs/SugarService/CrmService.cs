// Stand-in for the Sugar CRM service (its REST API v10), which no machine here can reach: answers, on 127.0.0.1 at
// the port it is given, under "rest/v10/", the calls that the Sugar provider (105 SugarConnection, RestQueryBuilder,
// SugarSchemaBuilder; 000_Core SugarConnection.Session, SugarDataReader2.Pages, SugarSchemaBuilder.Modules) makes:
// POST "oauth2/token" (the password grant: an access token for the one user's name and password), and with that
// token in the OAuth-Token header: GET "me" (the user's id), GET "metadata?type_filter=module_list|modules|relationships"
// (the modules, a module's fields as they were added, no relationships), GET "{module}?fields=..&filter=[..]&order_by=..
// &offset=n&max_num=m" (one page of the records that pass the filter: {"next_offset": n or -1, "records": [...]}),
// POST "{module}" (stored under a new id), PUT "{module}/{id}" (the fields merged) and DELETE "{module}/{id}", each
// answering the record ({"id": ..}). Any other token answers 401 with the service's error_message.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace SugarService
{
  public sealed class CrmService : IDisposable
  {
    private readonly HttpListener listener = new HttpListener();
    private readonly string user, password, userId = Guid.NewGuid().ToString();
    private readonly string token = Guid.NewGuid().ToString("N");
    private readonly Dictionary<string, Dictionary<string, object>> fields = new Dictionary<string, Dictionary<string, object>>();
    private readonly Dictionary<string, List<Dictionary<string, object>>> records = new Dictionary<string, List<Dictionary<string, object>>>();
    private readonly JavaScriptSerializer json = new JavaScriptSerializer();

    public CrmService(int port, string user, string password)
    {
      this.user = user;
      this.password = password;
      listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
      listener.Start();
      new Thread(Serve) { IsBackground = true }.Start();
    }

    /// <summary>Makes a module known with its fields (name and the service's type name); "id" is its key.</summary>
    public void AddModule(string module, params string[] nameAndType)
    {
      var list = new Dictionary<string, object>();
      for (int i = 0; i + 1 < nameAndType.Length; i += 2)
        list[nameAndType[i]] = new Dictionary<string, object> { { "name", nameAndType[i] }, { "type", nameAndType[i + 1] } };
      fields[module] = list;
      records[module] = new List<Dictionary<string, object>>();
    }

    /// <summary>The records of a module, as the service holds them now (lock the list to read it while serving).</summary>
    public List<Dictionary<string, object>> Records(string module)
    {
      return records[module];
    }

    private void Serve()
    {
      while (listener.IsListening)
      {
        HttpListenerContext context;
        try { context = listener.GetContext(); }
        catch (Exception) { return; }
        string body;
        try { body = json.Serialize(Answer(context.Request, context.Response)); }
        catch (Exception e) { context.Response.StatusCode = 400; body = json.Serialize(new { error = "request_error", error_message = e.Message }); }
        byte[] data = Encoding.UTF8.GetBytes(body);
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(data, 0, data.Length);
        context.Response.Close();
      }
    }

    private object Answer(HttpListenerRequest request, HttpListenerResponse response)
    {
      string path = request.Url.AbsolutePath.Trim('/');
      if (!path.StartsWith("rest/v10/"))
        return Fail(response, 404, "not_found", "Could not find a route.");
      path = path.Substring(9);
      string text = new System.IO.StreamReader(request.InputStream).ReadToEnd();
      if (path == "oauth2/token")
      {
        var grant = json.Deserialize<Dictionary<string, object>>(text);
        if ((string)grant["grant_type"] != "password" || (string)grant["username"] != user || (string)grant["password"] != password)
          return Fail(response, 401, "need_login", "You must specify a valid username and password.");
        return new { access_token = token, expires_in = 3600, token_type = "bearer" };
      }
      if (request.Headers["OAuth-Token"] != token)
        return Fail(response, 401, "invalid_grant", "The access token provided is invalid.");
      if (path == "me")
        return new { current_user = new { id = userId, user_name = user } };
      if (path == "metadata")
        return Metadata(request.QueryString["type_filter"], request.QueryString["module_filter"]);
      string[] parts = path.Split('/');
      if (!records.ContainsKey(parts[0]))
        return Fail(response, 404, "not_found", "Could not find module " + parts[0] + ".");
      List<Dictionary<string, object>> rows = records[parts[0]];
      lock (rows)
      {
        if (parts.Length == 1 && request.HttpMethod == "GET")
          return Page(rows, request.QueryString);
        if (parts.Length == 1 && request.HttpMethod == "POST")
        {
          var created = json.Deserialize<Dictionary<string, object>>(text);
          created["id"] = Guid.NewGuid().ToString();
          rows.Add(created);
          return created;
        }
        Dictionary<string, object> record = parts.Length == 2 ? rows.FirstOrDefault(r => (string)r["id"] == Uri.UnescapeDataString(parts[1])) : null;
        if (record == null)
          return Fail(response, 404, "not_found", "Could not find record.");
        if (request.HttpMethod == "DELETE")
        {
          rows.Remove(record);
          return new { id = record["id"] };
        }
        if (request.HttpMethod == "PUT")
          foreach (KeyValuePair<string, object> field in json.Deserialize<Dictionary<string, object>>(text).Where(f => f.Key != "id"))
            record[field.Key] = field.Value;
        return record;
      }
    }

    private object Metadata(string kind, string module)
    {
      if (kind == "module_list")
        return new { module_list = fields.Keys.ToDictionary(m => m, m => m) };
      if (kind == "modules")
        return new { modules = fields.Where(m => module == null || m.Key == module).ToDictionary(m => m.Key, m => new { fields = m.Value }) };
      return new { relationships = new Dictionary<string, object> { { "_hash", "1" } } };
    }

    // One page from "offset", at most "max_num" records, of those that pass every condition of the filter
    // array, in "order_by" order ("field:ASC|DESC"), each with the fields named in "fields" and its id.
    private object Page(List<Dictionary<string, object>> rows, System.Collections.Specialized.NameValueCollection query)
    {
      IEnumerable<Dictionary<string, object>> found = rows;
      if (!string.IsNullOrEmpty(query["filter"]))
        foreach (object condition in json.Deserialize<object[]>(query["filter"]))
          found = found.Where(r => Passes(r, (Dictionary<string, object>)condition)).ToList();
      string order = query["order_by"];
      if (!string.IsNullOrEmpty(order))
      {
        string[] by = order.Split(',')[0].Split(':');
        found = by.Length > 1 && by[1] == "DESC" ? found.OrderByDescending(r => Text(r, by[0])) : found.OrderBy(r => Text(r, by[0]));
      }
      int offset = int.Parse(query["offset"] ?? "0"), max = int.Parse(query["max_num"] ?? "20");
      List<Dictionary<string, object>> page = found.Skip(offset).Take(max).ToList();
      string[] names = string.IsNullOrEmpty(query["fields"]) ? null : query["fields"].Split(',');
      return new
      {
        next_offset = offset + page.Count < found.Count() ? offset + page.Count : -1,
        records = page.Select(r => r.Where(f => names == null || f.Key == "id" || names.Contains(f.Key)).ToDictionary(f => f.Key, f => f.Value)).ToList()
      };
    }

    private bool Passes(Dictionary<string, object> record, Dictionary<string, object> condition)
    {
      foreach (KeyValuePair<string, object> item in condition)
      {
        if (item.Key == "$and" || item.Key == "$or")
        {
          var parts = ((System.Collections.IEnumerable)item.Value).Cast<Dictionary<string, object>>().Select(c => Passes(record, c));
          if (item.Key == "$and" ? !parts.All(p => p) : !parts.Any(p => p))
            return false;
          continue;
        }
        string value = Text(record, item.Key);
        var test = item.Value as Dictionary<string, object> ?? new Dictionary<string, object> { { "$equals", item.Value } };
        foreach (KeyValuePair<string, object> op in test)
        {
          string operand = Convert.ToString(op.Value);
          bool ok;
          switch (op.Key)
          {
            case "$equals": ok = value == operand; break;
            case "$not_equals": ok = value != operand; break;
            case "$starts": ok = value != null && value.StartsWith(operand); break;
            case "$contains": ok = value != null && value.Contains(operand); break;
            case "$in": ok = ((System.Collections.IEnumerable)op.Value).Cast<object>().Any(v => Convert.ToString(v) == value); break;
            case "$is_null": ok = value == null; break;
            case "$not_null": ok = value != null; break;
            default: throw new NotSupportedException("Unsupported filter operator " + op.Key + ".");
          }
          if (!ok)
            return false;
        }
      }
      return true;
    }

    private static string Text(Dictionary<string, object> record, string field)
    {
      object value;
      return record.TryGetValue(field, out value) && value != null ? Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) : null;
    }

    private static object Fail(HttpListenerResponse response, int status, string error, string message)
    {
      response.StatusCode = status;
      return new { error = error, error_message = message };
    }

    public void Dispose()
    {
      listener.Close();
    }
  }
}
