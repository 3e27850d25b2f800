// The body of one bulk batch upload: the open request to the batch's address and its request stream (written from SalesforceConnection's CreateBatches and AddBatch),
// and the loader's rows written to it in the content type the job is made with (XML): an sObject a row, a lookup as its relation's element (written from SalesforceLoader's calls).
namespace Devart.Data.Salesforce
{
  using System;
  using System.Globalization;
  using System.IO;
  using System.Linq;
  using System.Net;
  using System.Security;
  using System.Text;
  using System.Xml;

  internal sealed class BatchStream
  {
    private readonly Stream stream;
    private long size;

    public BatchStream(HttpWebRequest request, Stream stream, string objectName, BulkFieldInfo[] fields)
    {
      Request = request;
      this.stream = stream;
      ObjectName = objectName;
      Fields = fields;
    }

    public HttpWebRequest Request { get; }
    public string ObjectName { get; }
    public BulkFieldInfo[] Fields { get; }

    // Ends the upload body, so that the response can be read.
    public void Close()
    {
      if (stream != null && size > 0)
        Write("</sObjects>");
      stream?.Close();
    }

    // The bytes written so far.
    public long GetSize() => size;

    // One sObject of the row's set values (a null as xsi:nil, a lookup as <relation><field>value</field></relation>).
    public void AddRow(BulkFieldValue[] values)
    {
      if (size == 0)
        Write("<?xml version=\"1.0\" encoding=\"UTF-8\"?><sObjects xmlns=\"http://www.force.com/2009/06/asyncapi/dataload\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">");
      Write("<sObject>" + string.Concat(values.Select((v, i) => !v.IsSet ? string.Empty : Element(Fields[i], v.Value == null || v.Value == DBNull.Value ? null : SecurityElement.Escape(FormatValue(v.Value, Fields[i].DataType, false))))) + "</sObject>");
    }

    private static string Element(BulkFieldInfo field, string text)
    {
      string name = field.RelationName != null ? field.LookupField : field.Name;
      string element = text == null ? "<" + name + " xsi:nil=\"true\"/>" : "<" + name + ">" + text + "</" + name + ">";
      return field.RelationName != null ? "<" + field.RelationName + ">" + element + "</" + field.RelationName + ">" : element;
    }

    private void Write(string text)
    {
      byte[] line = Encoding.UTF8.GetBytes(text);
      stream.Write(line, 0, line.Length);
      size += line.Length;
    }

    // The service's text of a value: dates as ISO dates, binary as base64, numbers invariant; quoted for CSV when asked.
    public static string FormatValue(object value, SalesforceType type, bool quote)
    {
      string text;
      if (value is byte[] bytes)
        text = Convert.ToBase64String(bytes);
      else if (value is bool flag)
        text = XmlConvert.ToString(flag);
      else if (value is DateTime date)
        text = type == SalesforceType.Date ? date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : XmlConvert.ToString(date, XmlDateTimeSerializationMode.RoundtripKind);
      else if (value is IFormattable formattable)
        text = formattable.ToString(null, CultureInfo.InvariantCulture);
      else
        text = value.ToString();
      return quote ? "\"" + text.Replace("\"", "\"\"") + "\"" : text;
    }
  }
}
