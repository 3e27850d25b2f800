// The body of one bulk batch upload: the open request to the batch's address and its request stream (written from SalesforceConnection's CreateBatches and AddBatch),
// and the loader's rows written to it as CSV, a header of the fields first (written from SalesforceLoader's calls).
namespace Devart.Data.Salesforce
{
  using System;
  using System.Globalization;
  using System.IO;
  using System.Linq;
  using System.Net;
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
    public void Close() => stream?.Close();

    // The bytes written so far.
    public long GetSize() => size;

    // One CSV line of the row's values; the header line of the field names (a lookup as relation.field) comes first.
    public void AddRow(BulkFieldValue[] values)
    {
      if (size == 0)
        Write(Fields.Select(f => f.RelationName != null ? f.RelationName + "." + f.LookupField : f.Name));
      Write(values.Select((v, i) => !v.IsSet ? string.Empty : v.Value == null || v.Value == DBNull.Value ? "#N/A" : FormatValue(v.Value, Fields[i].DataType, true)));
    }

    private void Write(System.Collections.Generic.IEnumerable<string> cells)
    {
      byte[] line = Encoding.UTF8.GetBytes(string.Join(",", cells) + "\n");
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
