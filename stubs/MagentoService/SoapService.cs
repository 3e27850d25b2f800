// Stand-in for a Magento 1 store's SOAP API (V2, SOAP-encoded), which can't be had here: answers, on 127.0.0.1 at the
// port it is given (the provider's Domain setting), the calls that the Magento provider (090 Magento.MagentoConnection2,
// Service Version=1) posts to "api/v2_soap/": "login" with username and apiKey (its loginReturn is the session id that
// every other call must carry as sessionId), and for an entity added by its calls' prefix ("customerCustomer") and key
// ("customer_id"): "{prefix}List" (the records matching each complexFilter's key, operator and value: eq, neq, like,
// in; as "item" elements), "{prefix}Create" (the referenced data element's fields stored under the next key, answered
// with it as "result"), "{prefix}Update" and "{prefix}Delete" (by the key's "...Id" element; "result" true). A fault
// is answered as the store does: status 500 with a SOAP Fault's faultcode and faultstring.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

namespace MagentoService
{
  public sealed class SoapService : IDisposable
  {
    private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
    private readonly HttpListener listener = new HttpListener();
    private readonly string user, apiKey, session = Guid.NewGuid().ToString("N");
    private readonly Dictionary<string, string> keys = new Dictionary<string, string>();
    private readonly Dictionary<string, List<Dictionary<string, string>>> records = new Dictionary<string, List<Dictionary<string, string>>>();

    public SoapService(int port, string user, string apiKey)
    {
      this.user = user;
      this.apiKey = apiKey;
      listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
      listener.Start();
      new Thread(Serve) { IsBackground = true }.Start();
    }

    /// <summary>Makes an entity known by its calls' prefix ("customerCustomer") and its key field ("customer_id").</summary>
    public void AddEntity(string prefix, string key)
    {
      keys[prefix] = key;
      records[prefix] = new List<Dictionary<string, string>>();
    }

    /// <summary>The records of an entity, as the store holds them now (lock the list to read it while serving).</summary>
    public List<Dictionary<string, string>> Records(string prefix)
    {
      return records[prefix];
    }

    private void Serve()
    {
      while (listener.IsListening)
      {
        HttpListenerContext context;
        try { context = listener.GetContext(); }
        catch (Exception) { return; }
        XElement answer;
        try { answer = Answer(XDocument.Load(context.Request.InputStream)); }
        catch (Exception e)
        {
          context.Response.StatusCode = 500;
          answer = new XElement(Soap + "Fault", new XElement("faultcode", e is UnauthorizedAccessException ? "5" : "1"), new XElement("faultstring", e.Message));
        }
        byte[] data = Encoding.UTF8.GetBytes(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "SOAP-ENV", Soap), new XElement(Soap + "Body", answer)).ToString());
        context.Response.ContentType = "text/xml; charset=utf-8";
        context.Response.OutputStream.Write(data, 0, data.Length);
        context.Response.Close();
      }
    }

    private XElement Answer(XDocument request)
    {
      XElement body = request.Root.Element(Soap + "Body");
      XElement call = body.Elements().First();
      string name = call.Name.LocalName;
      Func<XElement, XElement> respond = content => new XElement((XNamespace)"urn:Magento" + (name + "Response"), content);
      if (name == "login")
      {
        if ((string)call.Element("username") != user || (string)call.Element("apiKey") != apiKey)
          throw new UnauthorizedAccessException("Access denied.");
        return respond(new XElement("loginReturn", session));
      }
      if ((string)call.Element("sessionId") != session)
        throw new UnauthorizedAccessException("Session expired. Try to relogin.");
      string prefix = keys.Keys.FirstOrDefault(p => name.StartsWith(p));
      if (prefix == null)
        throw new InvalidOperationException("Resource path is not callable.");
      string verb = name.Substring(prefix.Length), key = keys[prefix];
      List<Dictionary<string, string>> rows = records[prefix];
      Func<string, XElement> referenced = id => body.Descendants().First(e => (string)e.Attribute("id") == id.TrimStart('#'));
      lock (rows)
      {
        if (verb == "List")
        {
          IEnumerable<Dictionary<string, string>> found = rows;
          foreach (XElement filter in body.Descendants().Where(e => e.Name.LocalName == "complexFilter"))
          {
            XElement condition = referenced((string)filter.Element("value").Attribute("href"));
            string field = (string)filter.Element("key"), op = (string)condition.Element("key");
            string[] values = condition.Elements("value").Select(v => v.Value).ToArray();
            found = found.Where(r => Matches(r.ContainsKey(field) ? r[field] : null, op, values)).ToList();
          }
          return respond(new XElement("storeView", found.Select(r => new XElement("item", r.Select(f => new XElement(f.Key, f.Value))))));
        }
        if (verb == "Create")
        {
          var record = referenced((string)call.Elements().Last().Attribute("href")).Elements().ToDictionary(e => e.Name.LocalName, e => e.Value);
          record[key] = (rows.Select(r => int.Parse(r[key])).DefaultIfEmpty().Max() + 1).ToString();
          rows.Add(record);
          return respond(new XElement("result", record[key]));
        }
        string id = (string)call.Elements().First(e => e.Name.LocalName.EndsWith("Id") && e.Name.LocalName != "sessionId");
        Dictionary<string, string> existing = rows.FirstOrDefault(r => r[key] == id);
        if (existing == null)
          throw new InvalidOperationException("Customer not exists.");
        if (verb == "Update")
          foreach (XElement field in referenced((string)call.Elements().Last().Attribute("href")).Elements())
            existing[field.Name.LocalName] = field.Value;
        else if (verb == "Delete")
          rows.Remove(existing);
        else
          throw new InvalidOperationException("Resource path is not callable.");
        return respond(new XElement("result", "true"));
      }
    }

    private static bool Matches(string actual, string op, string[] values)
    {
      switch (op)
      {
        case "eq": return actual == values[0];
        case "neq": return actual != values[0];
        case "in": return values.Contains(actual);
        case "like": return actual != null && Regex.IsMatch(actual, "^" + Regex.Escape(values[0]).Replace("%", ".*") + "$", RegexOptions.IgnoreCase);
      }
      throw new NotSupportedException("Operator \"" + op + "\" is not supported here.");
    }

    public void Dispose()
    {
      listener.Close();
    }
  }
}
