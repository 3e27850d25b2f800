// Stand-in for the ExactTarget SOAP API: answers, on 127.0.0.1 at the port it is given (the provider's Url setting),
// the SOAP calls that the ExactTarget provider (085 ExactTargetConnection, MetadataLoader, ExactTargetRequestBuilder,
// ExactTargetDataReader) posts, told apart by their SOAPAction header. Each envelope must carry the user name and
// password in its WS-Security UsernameToken, else a SOAP fault "Login Failed" is answered. Describe answers each
// requested object's ObjectDefinition with its Properties (Name, DataType); Retrieve answers the records of its
// ObjectType whose properties match the Filter (SimpleFilterPart, ComplexFilterPart with AND/OR), each as a Results
// element holding the requested Properties (a dotted name nested: List.ID is <List><ID>); Create stores each Objects
// element under the next ID (answered as NewID), Update merges its elements into the record of the same ID and Delete
// removes that record. Records are held as property name (dotted) to text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

namespace ExactTargetService
{
  public sealed class PartnerService : IDisposable
  {
    private static readonly XNamespace Api = "http://exacttarget.com/wsdl/partnerAPI";
    private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
    private static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";
    private static readonly XNamespace Security = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
    private readonly HttpListener listener = new HttpListener();
    private readonly string user, password;
    private readonly Dictionary<string, string[][]> objects = new Dictionary<string, string[][]>();
    private readonly Dictionary<string, List<Dictionary<string, string>>> records = new Dictionary<string, List<Dictionary<string, string>>>();

    public PartnerService(int port, string user, string password)
    {
      this.user = user;
      this.password = password;
      listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
      listener.Start();
      new Thread(Serve) { IsBackground = true }.Start();
    }

    /// <summary>Makes an object type known with its properties, each a name and its Describe DataType ("ID", "Int32").</summary>
    public void AddObject(string objectType, params string[][] properties)
    {
      objects[objectType] = properties;
      records[objectType] = new List<Dictionary<string, string>>();
    }

    /// <summary>The records of an object type, as the service holds them now.</summary>
    public List<Dictionary<string, string>> Records(string objectType)
    {
      return records[objectType];
    }

    private void Serve()
    {
      while (listener.IsListening)
      {
        HttpListenerContext context;
        try { context = listener.GetContext(); }
        catch (Exception) { return; }
        XElement body;
        try
        {
          XDocument envelope = XDocument.Load(context.Request.InputStream);
          XElement token = envelope.Descendants(Security + "UsernameToken").FirstOrDefault();
          if (token == null || (string)token.Element(Security + "Username") != user || (string)token.Element(Security + "Password") != password)
            throw new UnauthorizedAccessException("Login Failed");
          lock (records)
            body = Answer(context.Request.Headers["SOAPAction"], envelope.Descendants(Soap + "Body").Single().Elements().First());
        }
        catch (Exception e)
        {
          context.Response.StatusCode = 500;
          body = new XElement(Soap + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", e.Message));
        }
        byte[] data = Encoding.UTF8.GetBytes(new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap.NamespaceName),
          new XAttribute(XNamespace.Xmlns + "xsi", Xsi.NamespaceName), new XElement(Soap + "Body", body))).ToString());
        context.Response.ContentType = "text/xml; charset=utf-8";
        context.Response.OutputStream.Write(data, 0, data.Length);
        context.Response.Close();
      }
    }

    private XElement Answer(string action, XElement request)
    {
      switch (action)
      {
        case "Describe":
          return new XElement(Api + "DefinitionResponseMsg", request.Descendants(Api + "ObjectType").Select(type =>
            new XElement(Api + "ObjectDefinition", new XElement(Api + "ObjectType", type.Value), Known(type.Value).Select(p =>
              new XElement(Api + "Properties", new XElement(Api + "Name", p[0]), new XElement(Api + "DataType", p[1]))))));
        case "Retrieve":
          return Retrieve(request.Element(Api + "RetrieveRequest"));
        case "Create":
        case "Update":
        case "Delete":
          var results = request.Elements(Api + "Objects").Select(o => Change(action, o)).ToList();
          return new XElement(Api + action + "Response", results, new XElement(Api + "OverallStatus", "OK"));
        default:
          throw new NotSupportedException("Unknown SOAPAction \"" + action + "\".");
      }
    }

    private string[][] Known(string objectType)
    {
      if (!objects.ContainsKey(objectType))
        throw new ArgumentException("Unable to find the object type " + objectType + ".");
      return objects[objectType];
    }

    private XElement Retrieve(XElement request)
    {
      string objectType = request.Element(Api + "ObjectType").Value;
      Known(objectType);
      List<string> properties = request.Elements(Api + "Properties").Select(p => p.Value).ToList();
      XElement filter = request.Element(Api + "Filter");
      var answer = new XElement(Api + "RetrieveResponseMsg", new XElement(Api + "OverallStatus", "OK"), new XElement(Api + "RequestID", Guid.NewGuid().ToString()));
      foreach (var record in records[objectType].Where(r => filter == null || Matches(r, filter)))
      {
        var result = new XElement(Api + "Results", new XAttribute(Xsi + "type", objectType));
        foreach (string property in properties.Where(record.ContainsKey))
        {
          XElement parent = result;
          string[] path = property.Split('.');
          foreach (string step in path.Take(path.Length - 1))
          {
            XElement next = parent.Element(Api + step);
            if (next == null)
              parent.Add(next = new XElement(Api + step));
            parent = next;
          }
          parent.Add(new XElement(Api + path.Last(), record[property]));
        }
        answer.Add(result);
      }
      return answer;
    }

    private static bool Matches(Dictionary<string, string> record, XElement filter)
    {
      if (filter.Element(Api + "LogicalOperator") != null)
      {
        bool left = Matches(record, filter.Element(Api + "LeftOperand")), right = Matches(record, filter.Element(Api + "RightOperand"));
        return filter.Element(Api + "LogicalOperator").Value == "OR" ? left || right : left && right;
      }
      string actual;
      record.TryGetValue(filter.Element(Api + "Property").Value, out actual);
      string[] values = filter.Elements(Api + "Value").Select(v => v.Value).ToArray();
      switch (filter.Element(Api + "SimpleOperator").Value)
      {
        case "equals": return actual == values[0];
        case "notEquals": return actual != values[0];
        case "IN": return values.Contains(actual);
        case "isNull": return actual == null;
        case "isNotNull": return actual != null;
        case "like": return actual != null && Regex.IsMatch(actual, "^" + Regex.Escape(values[0]).Replace("%", ".*").Replace("_", ".") + "$", RegexOptions.IgnoreCase);
        case "lessThan": return actual != null && Compare(actual, values[0]) < 0;
        case "lessThanOrEqual": return actual != null && Compare(actual, values[0]) <= 0;
        case "greaterThan": return actual != null && Compare(actual, values[0]) > 0;
        case "greaterThanOrEqual": return actual != null && Compare(actual, values[0]) >= 0;
        case "between": return actual != null && Compare(actual, values[0]) >= 0 && Compare(actual, values[1]) <= 0;
        default: throw new NotSupportedException("Unknown SimpleOperator " + filter.Element(Api + "SimpleOperator").Value + ".");
      }
    }

    private static int Compare(string a, string b)
    {
      decimal x, y;
      if (decimal.TryParse(a, NumberStyles.Any, CultureInfo.InvariantCulture, out x) && decimal.TryParse(b, NumberStyles.Any, CultureInfo.InvariantCulture, out y))
        return x.CompareTo(y);
      return string.CompareOrdinal(a, b);
    }

    private XElement Change(string action, XElement item)
    {
      string objectType = ((string)item.Attribute(Xsi + "type") ?? "").Split(':').Last();
      Known(objectType);
      var values = new Dictionary<string, string>();
      Flatten(item, "", values);
      List<Dictionary<string, string>> rows = records[objectType];
      var result = new XElement(Api + "Results");
      if (action == "Create")
      {
        values["ID"] = (rows.Select(r => int.Parse(r["ID"])).DefaultIfEmpty().Max() + 1).ToString(CultureInfo.InvariantCulture);
        rows.Add(values);
        result.Add(new XElement(Api + "StatusCode", "OK"), new XElement(Api + "StatusMessage", objectType + " created."), new XElement(Api + "NewID", values["ID"]));
        return result;
      }
      string id;
      Dictionary<string, string> found = values.TryGetValue("ID", out id) ? rows.FirstOrDefault(r => r["ID"] == id) : null;
      if (found == null)
        return new XElement(Api + "Results", new XElement(Api + "StatusCode", "Error"), new XElement(Api + "StatusMessage", objectType + " " + id + " does not exist."));
      if (action == "Delete")
        rows.Remove(found);
      else
        foreach (var value in values)
          found[value.Key] = value.Value;
      result.Add(new XElement(Api + "StatusCode", "OK"), new XElement(Api + "StatusMessage", objectType + " " + action.ToLowerInvariant() + "d."));
      return result;
    }

    private static void Flatten(XElement element, string prefix, Dictionary<string, string> values)
    {
      foreach (XElement child in element.Elements())
        if (child.HasElements)
          Flatten(child, prefix + child.Name.LocalName + ".", values);
        else
          values[prefix + child.Name.LocalName] = child.Value;
    }

    public void Dispose()
    {
      listener.Close();
    }
  }
}
