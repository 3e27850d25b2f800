// Stand-in for the Zoho CRM service (API 1, its JSON answers), which no machine here can reach: answers, on 127.0.0.1
// at the port it is given, the calls that the Zoho provider's API 1 connection (000_Core ZohoProvider, 108
// ZohoUrlBuilder, ZohoMetadataLoader, ZohoDataReader) makes, each signed with "authtoken": POST
// "crm/private/json/Info/getModules" (the modules' names), "{module}/getFields" (the module's fields in one section),
// "{module}/getRecords" and "{module}/getSearchRecords?searchCondition=(Field|op|value)" (the records from fromIndex
// to toIndex, 1-based, whose field compares so with the value; AND/OR of such conditions in brackets). A list answers
// {"response": {"result": {module: {"row": [{"no": n, "FL": [{"val": field, "content": value}]}]}}}}, no records
// {"response": {"nodata": {...}}}, a wrong token or unknown call {"response": {"error": {"code", "message"}}}. Writes:
// "{module}/insertRecords", "updateRecords" (xmlData, version 4), "deleteRecords" (id) and "getDeletedRecordIds".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using System.Xml;
using System.Xml.Linq;

namespace ZohoService
{
  public sealed class CrmService : IDisposable
  {
    private readonly HttpListener listener = new HttpListener();
    private readonly string token;
    private readonly Dictionary<string, string[][]> fields = new Dictionary<string, string[][]>();
    private readonly Dictionary<string, List<Dictionary<string, string>>> records = new Dictionary<string, List<Dictionary<string, string>>>();
    private readonly Dictionary<string, List<string>> deleted = new Dictionary<string, List<string>>();
    private readonly JavaScriptSerializer json = new JavaScriptSerializer();
    private int lastId = 1000;

    public CrmService(int port, string token)
    {
      this.token = token;
      listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
      listener.Start();
      new Thread(Serve) { IsBackground = true }.Start();
    }

    /// <summary>Makes a module known with its fields, each { label, type, required ("true"/"false") }.</summary>
    public void AddModule(string module, params string[][] moduleFields)
    {
      fields[module] = moduleFields;
      records[module] = new List<Dictionary<string, string>>();
      deleted[module] = new List<string>();
    }

    /// <summary>The records of a module, by field name (its id under "{MODULE}ID"), as the service holds them now.</summary>
    public List<Dictionary<string, string>> Records(string module)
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
        try { body = Answer(context.Request); }
        catch (Exception e) { body = Error("4600", e.Message); }
        byte[] data = Encoding.UTF8.GetBytes(body);
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(data, 0, data.Length);
        context.Response.Close();
      }
    }

    private string Answer(HttpListenerRequest request)
    {
      if (request.QueryString["authtoken"] != token)
        return Error("4834", "Invalid Ticket Id");
      string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
      if (path.Length != 5 || path[0] != "crm" || path[2] != "json")
        throw new InvalidOperationException("Unknown call " + request.Url.AbsolutePath);
      string module = path[3], call = path[4];
      if (module == "Info" && call == "getModules")
        return json.Serialize(new { response = new { result = new { row = fields.Keys.Select((name, i) => new { no = (i + 1).ToString(), pl = name, content = name }).ToArray() } } });
      if (!fields.ContainsKey(module))
        throw new InvalidOperationException("Unknown module " + module);
      if (call == "getFields")
        return FieldsAnswer(module);
      if (call == "insertRecords" || call == "updateRecords" || call == "deleteRecords")
        lock (records[module])
          return Write(module, call, request.QueryString["id"], request.QueryString["xmlData"]);
      if (call == "getDeletedRecordIds")
        lock (records[module])
          return json.Serialize(new { response = new { result = new { DeletedIDs = string.Join(",", deleted[module]) } } });
      if (call != "getRecords" && call != "getSearchRecords")
        throw new InvalidOperationException("Unknown call " + call);
      List<Dictionary<string, string>> found;
      lock (records[module])
        found = records[module].Where(r => call == "getRecords" || Matches(r, request.QueryString["searchCondition"])).ToList();
      int from = int.Parse(request.QueryString["fromIndex"] ?? "1"), to = int.Parse(request.QueryString["toIndex"] ?? "20");
      found = found.Skip(from - 1).Take(to - from + 1).ToList();
      if (found.Count == 0)
        return json.Serialize(new { response = new { nodata = new { code = "4422", message = "There is no data to show" } } });
      var rows = found.Select((r, i) => new { no = (from + i).ToString(), FL = r.Select(p => new { val = p.Key, content = p.Value }).ToArray() }).ToArray();
      return json.Serialize(new { response = new { result = new Dictionary<string, object> { { module, new { row = rows } } } } });
    }

    /// <summary>The getFields answer stands beside "response", under the module's name.</summary>
    private string FieldsAnswer(string module)
    {
      var section = new { name = "Information", dv = "Information", FL = fields[module].Select(f => new { label = f[0], dv = f[0], type = f[1], req = f[2], isreadonly = "false", maxlength = "255" }).ToArray() };
      return json.Serialize(new Dictionary<string, object> { { module, new { section = new[] { section } } } });
    }

    /// <summary>
    /// insertRecords adds each row of xmlData ("<Module><row no="n"><FL val="field">value</FL>...</row></Module>") under
    /// a new id; updateRecords sets the fields of the record that each row's "Id" field names (xsi:nil clears one);
    /// deleteRecords removes the record with the given id and keeps the id for getDeletedRecordIds. Each row written is
    /// answered with its record's "Id" and time, under "row" (version 4) as the service does.
    /// </summary>
    private string Write(string module, string call, string id, string xmlData)
    {
      string idField = module.Substring(0, module.Length - 1).ToUpperInvariant() + "ID";
      if (call == "deleteRecords")
      {
        if (records[module].RemoveAll(r => r[idField] == id) == 0)
          throw new InvalidOperationException("Invalid Id " + id);
        deleted[module].Add(id);
        return json.Serialize(new { response = new { result = new { code = "5000", message = "Record Id(s) : " + id + ",Record(s) deleted successfully" } } });
      }
      var names = new XmlNamespaceManager(new NameTable());
      names.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");
      XElement root;
      using (XmlReader reader = XmlReader.Create(new StringReader(xmlData), null, new XmlParserContext(null, names, null, XmlSpace.None)))
        root = XElement.Load(reader);
      var answered = new List<object>();
      foreach (XElement row in root.Elements("row"))
      {
        Dictionary<string, string> record;
        var values = row.Elements("FL").ToDictionary(f => (string)f.Attribute("val"), f => f.Attribute(XNamespace.Get(names.LookupNamespace("xsi")) + "nil") != null ? null : f.Value);
        if (call == "insertRecords")
          records[module].Add(record = new Dictionary<string, string> { { idField, (++lastId).ToString() } });
        else if ((record = records[module].FirstOrDefault(r => values.ContainsKey("Id") && r[idField] == values["Id"])) == null)
          throw new InvalidOperationException("Invalid Id " + (values.ContainsKey("Id") ? values["Id"] : ""));
        foreach (var value in values.Where(v => v.Key != "Id"))
          if (value.Value == null) record.Remove(value.Key); else record[value.Key] = value.Value;
        var details = new[] { new { val = "Id", content = record[idField] }, new { val = "Modified Time", content = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") } };
        answered.Add(new { no = (string)row.Attribute("no"), success = new { code = call == "insertRecords" ? "2000" : "2001", details = new { FL = details } } });
      }
      return json.Serialize(new { response = new { uri = "/crm/private/json/" + module + "/" + call, result = new { row = answered } } });
    }

    /// <summary>A condition "(Field|op|value)", or "(c1ANDc2)"/"(c1ORc2)" of such, on a record.</summary>
    private static bool Matches(Dictionary<string, string> record, string condition)
    {
      string inner = condition.Substring(1, condition.Length - 2);
      if (inner.StartsWith("("))
      {
        int depth = 0, i = 0;
        do { depth += inner[i] == '(' ? 1 : inner[i] == ')' ? -1 : 0; i++; } while (depth > 0);
        bool or = inner.Substring(i).StartsWith("OR");
        bool left = Matches(record, inner.Substring(0, i)), right = Matches(record, inner.Substring(i + (or ? 2 : 3)));
        return or ? left || right : left && right;
      }
      string[] parts = inner.Split('|');
      string value = record.ContainsKey(parts[0]) ? record[parts[0]] : null;
      string wanted = parts[2].Trim('\'');
      int order = string.CompareOrdinal(value, wanted);
      switch (parts[1])
      {
        case "=": return value == wanted;
        case "<>": return value != wanted;
        case "<": return order < 0;
        case "<=": return order <= 0;
        case ">": return order > 0;
        case ">=": return order >= 0;
        default: throw new InvalidOperationException("Unknown operator " + parts[1]);
      }
    }

    private string Error(string code, string message)
    {
      return json.Serialize(new { response = new { error = new { code, message } } });
    }

    public void Dispose()
    {
      listener.Close();
    }
  }
}
