// Stand-in for a Magento 2 store's REST API: answers, on 127.0.0.1 at the port it is given (the provider's Domain
// setting), the calls that the Magento provider (090 Magento2.MagentoConnection, QueryFactory, MagentoPagedReader)
// makes under "rest/all/V1/": POST "integration/admin/token" with {"username", "password"} (the admin token, a JSON
// string; every other call must carry it as "Authorization: Bearer"), GET "{resource}/search?searchCriteria[...]"
// (the records whose fields match the filter groups' "eq" and "like" filters, one page of page_size at currentPage:
// {"items": [...], "total_count": n}), POST "{resource}" with {entity: {fields}} (stored under the next id, answered
// with the record), PUT "{resource}/{id}" (the fields merged into the record) and DELETE "{resource}/{id}" (true).
// An error is answered as the store does, {"message": text} with status 401 or 404.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Script.Serialization;

namespace MagentoService
{
  public sealed class StoreService : IDisposable
  {
    private const string Root = "rest/all/V1/";
    private readonly HttpListener listener = new HttpListener();
    private readonly string user, password, token = Guid.NewGuid().ToString("N");
    private readonly Dictionary<string, string> entities = new Dictionary<string, string>();
    private readonly Dictionary<string, List<Dictionary<string, object>>> records = new Dictionary<string, List<Dictionary<string, object>>>();
    private readonly JavaScriptSerializer json = new JavaScriptSerializer();

    public StoreService(int port, string user, string password)
    {
      this.user = user;
      this.password = password;
      listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
      listener.Start();
      new Thread(Serve) { IsBackground = true }.Start();
    }

    /// <summary>Makes a resource ("customerGroups") known with the name its writes wrap a record in ("group").</summary>
    public void AddResource(string resource, string entity)
    {
      entities[resource] = entity;
      records[resource] = new List<Dictionary<string, object>>();
    }

    /// <summary>The records of a resource, as the store holds them now (lock the list to read it while serving).</summary>
    public List<Dictionary<string, object>> Records(string resource)
    {
      return records[resource];
    }

    private void Serve()
    {
      while (listener.IsListening)
      {
        HttpListenerContext context;
        try { context = listener.GetContext(); }
        catch (Exception) { return; }
        string body;
        try { body = Answer(context.Request, context.Response); }
        catch (Exception e) { context.Response.StatusCode = 400; body = Error(e.Message); }
        byte[] data = Encoding.UTF8.GetBytes(body);
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(data, 0, data.Length);
        context.Response.Close();
      }
    }

    private string Answer(HttpListenerRequest request, HttpListenerResponse response)
    {
      string path = Uri.UnescapeDataString(request.Url.AbsolutePath).Trim('/');
      string text = new System.IO.StreamReader(request.InputStream).ReadToEnd();
      if (path == Root + "integration/admin/token" && request.HttpMethod == "POST")
      {
        var login = json.Deserialize<Dictionary<string, object>>(text);
        if ((string)login["username"] == user && (string)login["password"] == password)
          return json.Serialize(token);
        response.StatusCode = 401;
        return Error("The account sign-in was incorrect or your account is disabled temporarily.");
      }
      if (request.Headers["Authorization"] != "Bearer " + token)
      {
        response.StatusCode = 401;
        return Error("The consumer isn't authorized to access %resources.");
      }
      string[] parts = path.StartsWith(Root) ? path.Substring(Root.Length).Split('/') : new string[0];
      if (parts.Length == 0 || !records.ContainsKey(parts[0]) || parts.Length > 2)
      {
        response.StatusCode = 404;
        return Error("Request does not match any route.");
      }
      List<Dictionary<string, object>> rows = records[parts[0]];
      lock (rows)
      {
        if (parts.Length == 2 && parts[1] == "search" && request.HttpMethod == "GET")
          return Search(rows, request.Url.Query);
        if (parts.Length == 1 && request.HttpMethod == "POST")
        {
          var record = Entity(parts[0], text);
          record["id"] = rows.Select(r => Convert.ToInt32(r["id"])).DefaultIfEmpty().Max() + 1;
          rows.Add(record);
          return json.Serialize(record);
        }
        Dictionary<string, object> found = parts.Length == 2 ? rows.FirstOrDefault(r => Convert.ToString(r["id"]) == parts[1]) : null;
        if (found == null)
        {
          response.StatusCode = 404;
          return Error("No such entity with id = " + (parts.Length == 2 ? parts[1] : ""));
        }
        if (request.HttpMethod == "PUT")
        {
          foreach (var field in Entity(parts[0], text).Where(f => f.Key != "id"))
            found[field.Key] = field.Value;
          return json.Serialize(found);
        }
        if (request.HttpMethod == "DELETE")
        {
          rows.Remove(found);
          return "true";
        }
        return json.Serialize(found);
      }
    }

    private Dictionary<string, object> Entity(string resource, string text)
    {
      var body = json.Deserialize<Dictionary<string, object>>(text);
      return new Dictionary<string, object>((Dictionary<string, object>)body[entities[resource]]);
    }

    // searchCriteria[filter_groups][g][filters][f][field|value|condition_type], [page_size], [currentPage]: the
    // filters of one group are joined by OR, the groups by AND.
    private string Search(List<Dictionary<string, object>> rows, string query)
    {
      var criteria = new Dictionary<string, string>();
      foreach (string pair in query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
      {
        int eq = pair.IndexOf('=');
        criteria[Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
      }
      var groups = criteria.Keys.Select(k => Regex.Match(k, @"^searchCriteria\[filter_groups\]\[(\d+)\]\[filters\]\[(\d+)\]\[field\]$"))
        .Where(m => m.Success).GroupBy(m => m.Groups[1].Value, m => m.Groups[2].Value);
      IEnumerable<Dictionary<string, object>> found = rows;
      foreach (var group in groups)
      {
        var filters = group.Select(f => "searchCriteria[filter_groups][" + group.Key + "][filters][" + f + "]").ToList();
        found = found.Where(r => filters.Any(f => Matches(r, criteria[f + "[field]"], criteria.ContainsKey(f + "[value]") ? criteria[f + "[value]"] : null,
          criteria.ContainsKey(f + "[condition_type]") ? criteria[f + "[condition_type]"] : "eq")));
      }
      List<Dictionary<string, object>> all = found.ToList();
      int size = criteria.ContainsKey("searchCriteria[page_size]") ? int.Parse(criteria["searchCriteria[page_size]"]) : all.Count;
      int page = criteria.ContainsKey("searchCriteria[currentPage]") ? int.Parse(criteria["searchCriteria[currentPage]"]) : 1;
      return json.Serialize(new Dictionary<string, object> { { "items", all.Skip((page - 1) * size).Take(size).ToList() }, { "total_count", all.Count } });
    }

    private static bool Matches(Dictionary<string, object> record, string field, string value, string condition)
    {
      string actual = record.ContainsKey(field) ? Convert.ToString(record[field]) : null;
      if (condition == "like")
        return actual != null && Regex.IsMatch(actual, "^" + Regex.Escape(value).Replace("%", ".*") + "$", RegexOptions.IgnoreCase);
      if (condition == "eq")
        return actual == value;
      throw new NotSupportedException("Condition type \"" + condition + "\" is not supported here.");
    }

    private string Error(string message)
    {
      return json.Serialize(new Dictionary<string, object> { { "message", message } });
    }

    public void Dispose()
    {
      listener.Close();
    }
  }
}
