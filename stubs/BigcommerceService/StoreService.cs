// Stand-in for the Bigcommerce store service (v2 REST API): answers, on 127.0.0.1 at the port it is given, the GET
// calls that the Bigcommerce provider (080 BigcommerceConnection, RestDataReader) makes: "{server}api/v2/store" (the
// store's time zone) and "{server}api/v2/{resource}?page=p&limit=n&field=value..." (one page of the resource's
// records, those whose fields equal the query's values). Records are JSON objects held in memory, one list a resource.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace BigcommerceService
{
  public sealed class StoreService : IDisposable
  {
    private readonly HttpListener listener = new HttpListener();
    private readonly Dictionary<string, List<Dictionary<string, string>>> resources = new Dictionary<string, List<Dictionary<string, string>>>();

    public StoreService(int port)
    {
      listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
      listener.Start();
      new Thread(Serve) { IsBackground = true }.Start();
    }

    /// <summary>Adds a record to a resource ("products"); values are written as JSON strings, numbers as numbers.</summary>
    public void Add(string resource, Dictionary<string, string> record)
    {
      lock (resources)
      {
        if (!resources.ContainsKey(resource))
          resources[resource] = new List<Dictionary<string, string>>();
        resources[resource].Add(record);
      }
    }

    private void Serve()
    {
      while (listener.IsListening)
      {
        HttpListenerContext context;
        try { context = listener.GetContext(); }
        catch (Exception) { return; }
        string path = context.Request.Url.AbsolutePath.TrimEnd('/');
        string resource = path.Substring(path.LastIndexOf('/') + 1);
        string body = resource == "store" ? "{\"timezone\":{\"dst_offset\":0}}" : Page(resource, context.Request.QueryString);
        byte[] data = Encoding.UTF8.GetBytes(body);
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(data, 0, data.Length);
        context.Response.Close();
      }
    }

    private string Page(string resource, System.Collections.Specialized.NameValueCollection query)
    {
      int page = int.Parse(query["page"] ?? "1"), limit = int.Parse(query["limit"] ?? "250");
      List<Dictionary<string, string>> records;
      lock (resources)
      {
        if (!resources.TryGetValue(resource, out records))
          records = new List<Dictionary<string, string>>();
        records = records.Where(r => query.AllKeys.All(k => k == "page" || k == "limit" || (r.ContainsKey(k) && r[k] == query[k]))).Skip((page - 1) * limit).Take(limit).ToList();
      }
      return "[" + string.Join(",", records.Select(ToJson)) + "]";
    }

    private static string ToJson(Dictionary<string, string> record)
    {
      return "{" + string.Join(",", record.Select(p => "\"" + p.Key + "\":" + (decimal.TryParse(p.Value, out _) ? p.Value : "\"" + p.Value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\""))) + "}";
    }

    public void Dispose()
    {
      listener.Close();
    }
  }
}
