// Stand-in for the FreshBooks accounting service (its JSON REST API), which no machine here can reach: answers, on
// 127.0.0.1 at the port it is given, the calls that the FreshBooks provider (088 FreshBooksConnection,
// RestCommandFactory, 000_Core RestDataReader) makes: GET "auth/api/v1/users/me" (the signed-in user's business and
// its account id), GET "accounting/account/{account}/{list}?search[field]=value&per_page=n&page=p" (one page of the
// list's records whose fields equal the search values, the active ones unless vis_state is searched),
// ".../{list}/{id}" (one record) and ".../{list}/{id}/lines" (its lines), POST "{list}" with
// {entity: {fields}} (stored under the next id), PUT "{list}/{id}" (the fields merged into the record) and DELETE
// "{list}/{id}". A list answers {"response": {"result": {list entity: [...], "page": p, "pages": n}}}, a record
// {"response": {"result": {entity: {...}}}}, an error {"response": {"errors": [{"errno": n, "message": text}]}}.
// The classic XML API (088 ClassicConnection, SqlRequestBuilder, XmlDataReader): POST "api/2.1/xml-in" with
// <request method="row.list|get|create|update|delete">: a list answers one page of the rows whose elements equal the
// request's filter elements (<rows page per_page pages total><row>...</row></rows>), get the row of the id element
// "row_id", create the new id, update, delete and any other call (system.current) the status; an unknown id answers status "fail" with its error.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using System.Xml.Linq;

namespace FreshBooksService
{
  public sealed class AccountingService : IDisposable
  {
    private readonly HttpListener listener = new HttpListener();
    private readonly string accountId;
    private readonly Dictionary<string, string[]> lists = new Dictionary<string, string[]>();
    private readonly Dictionary<string, List<Dictionary<string, object>>> records = new Dictionary<string, List<Dictionary<string, object>>>();
    private readonly JavaScriptSerializer json = new JavaScriptSerializer();
    private readonly Dictionary<string, List<XElement>> rows = new Dictionary<string, List<XElement>>();
    private static readonly XNamespace api = "http://www.freshbooks.com/api/";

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

    /// <summary>The rows of the classic API's kind ("client"), as the service holds them now: elements named by their fields.</summary>
    public List<XElement> Rows(string row)
    {
      lock (rows)
      {
        if (!rows.ContainsKey(row))
          rows[row] = new List<XElement>();
        return rows[row];
      }
    }

    private void Serve()
    {
      while (listener.IsListening)
      {
        HttpListenerContext context;
        try { context = listener.GetContext(); }
        catch (Exception) { return; }
        string body;
        try { body = context.Request.Url.AbsolutePath.Trim('/') == "api/2.1/xml-in" ? Classic(XElement.Load(context.Request.InputStream)) : Answer(context.Request, context.Response); }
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
      bool lines = id != null && id.EndsWith("/lines");
      if (lines)
        id = id.Substring(0, id.Length - 6);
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
        if (lines)
          return Result("lines", record.ContainsKey("lines") ? record["lines"] : new object[0]);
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
          // The service numbers a record's lines: a line written without a lineid takes the next one.
          var lineList = record.ContainsKey("lines") ? (record["lines"] as System.Collections.IEnumerable)?.Cast<Dictionary<string, object>>().ToList() : null;
          foreach (Dictionary<string, object> line in lineList ?? new List<Dictionary<string, object>>())
            if (!line.ContainsKey("lineid"))
              line["lineid"] = lineList.Where(l => l.ContainsKey("lineid")).Select(l => Convert.ToInt32(l["lineid"])).DefaultIfEmpty().Max() + 1;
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

    private string Classic(XElement request)
    {
      string[] method = ((string)request.Attribute("method")).Split('.');
      List<XElement> list = Rows(method[0]);
      string key = method[0] + "_id";
      XElement answer = new XElement(api + "response", new XAttribute("status", "ok"));
      lock (list)
      {
        string id = (string)request.Element(key) ?? (string)request.Element(method[0])?.Element(key);
        XElement row = list.FirstOrDefault(r => (string)r.Element(key) == id);
        if (id != null && row == null && method[1] != "create")
          return new XElement(api + "response", new XAttribute("status", "fail"), new XElement(api + "error", method[0] + " not found."), new XElement(api + "code", "40010"), new XElement(api + "field", key)).ToString();
        switch (method[1])
        {
          case "list":
            var filters = request.Elements().Where(e => e.Name != "page" && e.Name != "per_page").ToList();
            var found = list.Where(r => filters.All(f => (string)r.Element(f.Name) == f.Value)).ToList();
            int perPage = (int?)request.Element("per_page") ?? 25, page = (int?)request.Element("page") ?? 1;
            answer.Add(new XElement(api + method[0] + "s", new XAttribute("page", page), new XAttribute("per_page", perPage), new XAttribute("pages", Math.Max(1, (found.Count + perPage - 1) / perPage)), new XAttribute("total", found.Count),
              found.Skip((page - 1) * perPage).Take(perPage).Select(r => new XElement(api + method[0], r.Elements().Select(e => new XElement(api + e.Name.LocalName, e.Value))))));
            break;
          case "get":
            answer.Add(new XElement(api + method[0], row.Elements().Select(e => new XElement(api + e.Name.LocalName, e.Value))));
            break;
          case "create":
            row = new XElement(method[0], new XElement(key, list.Select(r => (int)r.Element(key)).DefaultIfEmpty().Max() + 1));
            list.Add(row);
            answer.Add(new XElement(api + key, (string)row.Element(key)));
            goto case "update";
          case "update":
            foreach (XElement field in request.Element(method[0]).Elements().Where(e => e.Name != key))
              row.SetElementValue(field.Name, field.Value);
            break;
          case "delete":
            list.Remove(row);
            break;
        }
      }
      return answer.ToString();
    }

    private string Result(string entity, object record)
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
