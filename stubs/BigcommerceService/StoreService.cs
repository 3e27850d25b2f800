// Stand-in for the Bigcommerce store service (v2 REST API): answers, on 127.0.0.1 at the port it is given, the calls
// that the Bigcommerce provider (080 BigcommerceConnection, RestDataReader, RequestBuilder) makes: GET
// "{server}api/v2/store" (the store's time zone) and "{server}api/v2/{resource}?page=p&limit=n&field=value..." (one
// page of the resource's records, those whose fields equal the query's values); POST "{resource}" with a JSON record
// (stored under the next id, answered with the stored record), PUT "{resource}/{id}" (the fields merged into the
// record, answered with it) and DELETE "{resource}/{id}" (204, or 404 when no record has that id). A resource is the
// path after "api/v2/", so a child one reads "products/{parent}/skus". Records are JSON objects held in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace BigcommerceService
{
  public sealed class StoreService : IDisposable
  {
    private readonly HttpListener listener = new HttpListener();
    private readonly Dictionary<string, List<Dictionary<string, object>>> resources = new Dictionary<string, List<Dictionary<string, object>>>();
    private readonly JavaScriptSerializer json = new JavaScriptSerializer();

    public StoreService(int port)
    {
      listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
      listener.Start();
      new Thread(Serve) { IsBackground = true }.Start();
    }

    /// <summary>Adds a record to a resource ("products"); values are written as JSON strings, numbers as numbers.</summary>
    public void Add(string resource, Dictionary<string, string> record)
    {
      List<Dictionary<string, object>> records = Records(resource);
      lock (records)
        records.Add(record.ToDictionary(p => p.Key, p => decimal.TryParse(p.Value, out decimal number) ? (object)number : p.Value));
    }

    /// <summary>The records of a resource, as the service holds them now (lock the list to read it while serving).</summary>
    public List<Dictionary<string, object>> Records(string resource)
    {
      lock (resources)
      {
        if (!resources.ContainsKey(resource))
          resources[resource] = new List<Dictionary<string, object>>();
        return resources[resource];
      }
    }

    private void Serve()
    {
      while (listener.IsListening)
      {
        HttpListenerContext context;
        try { context = listener.GetContext(); }
        catch (Exception) { return; }
        string path = context.Request.Url.AbsolutePath.Trim('/');
        string resource = path.Substring(path.IndexOf("api/v2/") + 7), body;
        string method = context.Request.HttpMethod;
        if (resource == "store")
          body = "{\"timezone\":{\"dst_offset\":0}}";
        else if (method == "GET")
          body = Page(resource, context.Request.QueryString);
        else
          body = Change(method, resource, new System.IO.StreamReader(context.Request.InputStream).ReadToEnd(), context.Response);
        byte[] data = Encoding.UTF8.GetBytes(body);
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(data, 0, data.Length);
        context.Response.Close();
      }
    }

    private string Page(string resource, System.Collections.Specialized.NameValueCollection query)
    {
      int page = int.Parse(query["page"] ?? "1"), limit = int.Parse(query["limit"] ?? "250");
      List<Dictionary<string, object>> records = Records(resource);
      lock (records)
        return json.Serialize(records.Where(r => query.AllKeys.All(k => k == "page" || k == "limit" || (r.ContainsKey(k) && Text(r[k]) == query[k]))).Skip((page - 1) * limit).Take(limit).ToList());
    }

    // POST adds to the collection the path names; PUT and DELETE name one record by its id, the path's last segment.
    private string Change(string method, string resource, string body, HttpListenerResponse response)
    {
      string id = method == "POST" ? null : resource.Substring(resource.LastIndexOf('/') + 1);
      List<Dictionary<string, object>> records = Records(id == null ? resource : resource.Substring(0, resource.LastIndexOf('/')));
      lock (records)
      {
        Dictionary<string, object> record = id == null ? new Dictionary<string, object> { { "id", records.Select(r => Convert.ToInt64(r["id"])).DefaultIfEmpty().Max() + 1 } } : records.FirstOrDefault(r => Text(r["id"]) == id);
        if (record == null)
        {
          response.StatusCode = 404;
          return "[{\"status\":404,\"message\":\"The requested resource was not found.\"}]";
        }
        if (method == "DELETE")
        {
          records.Remove(record);
          response.StatusCode = 204;
          return "";
        }
        foreach (KeyValuePair<string, object> field in json.Deserialize<Dictionary<string, object>>(body))
          if (field.Key != "id")
            record[field.Key] = field.Value;
        if (id == null)
          records.Add(record);
        response.StatusCode = id == null ? 201 : 200;
        return json.Serialize(record);
      }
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
