// Stand-in for the FreshBooks accounting service (its JSON REST API), which no machine here can reach: answers, on
// 127.0.0.1 at the port it is given, the calls that the FreshBooks provider (088 FreshBooksConnection,
// RestCommandFactory, 000_Core RestDataReader) makes: GET "auth/api/v1/users/me" (the signed-in user's business and
// its account id), GET "accounting/account/{account}/{list}?search[field]=value&per_page=n&page=p" (one page of the
// list's records whose fields equal the search values) and ".../{list}/{id}" (one record), POST "{list}" with
// {entity: {fields}} (stored under the next id), PUT "{list}/{id}" (the fields merged into the record) and DELETE
// "{list}/{id}". A list answers {"response": {"result": {list entity: [...], "page": p, "pages": n}}}, a record
// {"response": {"result": {entity: {...}}}}, an error {"response": {"errors": [{"errno": n, "message": text}]}}.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace FreshBooksService
{
  public sealed class AccountingService : IDisposable
  {
    private readonly HttpListener listener = new HttpListener();
    private readonly string accountId;
    private readonly Dictionary<string, string[]> lists = new Dictionary<string, string[]>();
    private readonly Dictionary<string, List<Dictionary<string, object>>> records = new Dictionary<string, List<Dictionary<string, object>>>();
    private readonly JavaScriptSerializer json = new JavaScriptSerializer();

    public AccountingService(int port, string accountId)
    {
      this.accountId = accountId;
      listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
      listener.Start();
      new Thread(Serve) { IsBackground = true }.Start();
    }

    /// <summary>Makes a list ("users/clients") known under the names of its answers: the list's ("clients") and a record's ("client").</summary>
    public void AddList(string list, string listEntity, string entity)
    {
      lists[list] = new[] { listEntity, entity };
      records[list] = new List<Dictionary<string, object>>();
    }

    /// <summary>The records of a list, as the service holds them now (lock the list to read it while serving).</summary>
    public List<Dictionary<string, object>> Records(string list)
    {
      return records[list];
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
      string path = request.Url.AbsolutePath.Trim('/');
      if (path == "auth/api/v1/users/me")
        return json.Serialize(new { response = new { business_memberships = new[] { new { business = new { id = 1, name = "Business", account_id = accountId } } } } });
      string prefix = "accounting/account/" + accountId + "/";
      string list = path.StartsWith(prefix) ? lists.Keys.FirstOrDefault(l => path.Substring(prefix.Length) == l || path.Substring(prefix.Length).StartsWith(l + "/")) : null;
      if (list == null)
      {
        response.StatusCode = 404;
        return Error("The requested resource was not found.");
      }
      string id = path.Length > prefix.Length + list.Length ? path.Substring(prefix.Length + list.Length + 1) : null;
      List<Dictionary<string, object>> rows = records[list];
      string entity = lists[list][1];
      lock (rows)
      {
        Dictionary<string, object> record = id == null ? null : rows.FirstOrDefault(r => Text(r["id"]) == id);
        if (id != null && record == null)
        {
          response.StatusCode = 404;
          return Error("The requested resource was not found.");
        }
        if (request.HttpMethod == "GET" && id == null)
          return Page(rows, lists[list][0], request.QueryString);
        if (request.HttpMethod == "DELETE")
        {
          rows.Remove(record);
          return Result(entity, record);
        }
        if (request.HttpMethod != "GET")
        {
          var fields = json.Deserialize<Dictionary<string, Dictionary<string, object>>>(new System.IO.StreamReader(request.InputStream).ReadToEnd())[entity];
          if (record == null)
          {
            record = new Dictionary<string, object> { { "id", rows.Select(r => Convert.ToInt64(r["id"])).DefaultIfEmpty().Max() + 1 }, { "vis_state", 0 } };
            rows.Add(record);
          }
          foreach (KeyValuePair<string, object> field in fields.Where(f => f.Key != "id"))
            record[field.Key] = field.Value;
        }
        return Result(entity, record);
      }
    }

    // search[field]=value keeps the records whose field has that value (with no search[vis_state], the active ones:
    // vis_state 0); per_page and page cut out one page.
    private string Page(List<Dictionary<string, object>> rows, string listEntity, System.Collections.Specialized.NameValueCollection query)
    {
      int perPage = int.Parse(query["per_page"] ?? "100"), page = int.Parse(query["page"] ?? "1");
      var search = query.AllKeys.Where(k => k != null && k.StartsWith("search[")).ToDictionary(k => k.Substring(7, k.Length - 8), k => query.GetValues(k));
      if (!search.ContainsKey("vis_state"))
        search["vis_state"] = new[] { "0" };
      var found = rows.Where(r => search.All(s => s.Value.Contains(r.ContainsKey(s.Key) ? Text(r[s.Key]) : ""))).ToList();
      var result = new Dictionary<string, object> { { listEntity, found.Skip((page - 1) * perPage).Take(perPage).ToList() }, { "page", page }, { "pages", Math.Max(1, (found.Count + perPage - 1) / perPage) } };
      return json.Serialize(new { response = new { result } });
    }

    private string Result(string entity, Dictionary<string, object> record)
    {
      return json.Serialize(new { response = new { result = new Dictionary<string, object> { { entity, record } } } });
    }

    private string Error(string message)
    {
      return json.Serialize(new { response = new { errors = new[] { new { errno = 1, message } } } });
    }

    private static string Text(object value)
    {
      return Convert.ToString(value is bool ? value.ToString().ToLowerInvariant() : value, System.Globalization.CultureInfo.InvariantCulture);
    }

    public void Dispose()
    {
      listener.Close();
    }
  }
}
