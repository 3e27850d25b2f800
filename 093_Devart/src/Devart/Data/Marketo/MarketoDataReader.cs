/*
 * Reads records from a CSV stream and exposes them through the RecordReaderBase typed-getter
 * surface. The constructor clamps the requested creation-date window and picks one value converter
 * per schema column by DbType. It also builds a JSON request body whose field list follows schema
 * order, so CSV column i lines up with Schema[i] and dataConverters[i]. The nested CsvResultReader
 * parses the stream one record at a time into a fixed array of string fields. Every typed getter
 * reads one of those fields through GetRawValue and converts it with that column's converter.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Marketo
{
  // Represents a reader that provides fast access to the Marketo data in CSV format.
  internal sealed class MarketoDataReader : RecordReaderBase
  {
    #region Nested classes

    /// <summary>
    /// Parses CSV in 4096-character chunks into one reusable string array sized to the column
    /// count. The buffer position and the skip flag carry over between ReadRecord calls, so a
    /// record may span chunk boundaries.
    /// </summary>
    private sealed class CsvResultReader: IDisposable
    {
      public CsvResultReader(Stream stream, int maxFieldCount)
      {
        streamReader = new StreamReader(stream);
        buffer = new char[4096];
        fields = new string[maxFieldCount];
        sb = new StringBuilder();
      }

      /// <summary>
      /// Opens an existing file and remembers its name, so Dispose deletes the file afterwards.
      /// </summary>
      public CsvResultReader(string fileName, int maxFieldCount)
        : this(new FileStream(fileName, FileMode.Open), maxFieldCount)
      {
        this.fileName = fileName;
      }

      /// <summary>
      /// Cleanup runs once, because streamReader is set to null on the first call. Errors while
      /// deleting the file are swallowed, so disposal itself does not throw.
      /// </summary>
      public void Dispose()
      {
        if (streamReader != null)
        {
          streamReader.Dispose();
          streamReader = null;
          fields = null;
          buffer = null;
          sb = null;

          try
          {
            if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
              File.Delete(fileName);
          }
          catch
          {
          }
        }
      }

      public bool ReadNextRecord()
      {
        if (eof) return false;

        return ReadRecord();
      }

      public string GetField(int i)
      {
        return fields[i];
      }

      private static Exception BadCsv()
      {
        return new Exception("Malformed CSV result.");
      }

      /// <summary>
      /// A quote toggles the in-quotes flag and is never copied into the value, so commas and line
      /// breaks between quotes stay in the field. A comma or line break outside quotes ends a
      /// field, and an empty field or the text null is stored as null. Example with three fields:
      /// a,"x,y",null followed by CR LF gives "a", "x,y" and null, and the LF after the CR is
      /// consumed.
      /// </summary>
      private bool ReadRecord()
      {
        bool finishedRead = false;
        int field = 0;
        bool read = false;

        for (int i = 0; i < fields.Length; i++)
          fields[i] = null;

        for (; ; )
        {
          // Refills the buffer when it is used up. A record cut by a chunk boundary continues in
          // the new chunk, because field and sb survive the refill.
          if (readerValid == 0 || readerIndex >= readerValid)
          {
            readerIndex = 0;
            readerValid = streamReader.Read(buffer, 0, buffer.Length);
            // Completes a CR LF pair whose CR was the last character of the previous chunk.
            if (skipLeadingLf && readerValid > 0 && buffer[0] == '\n')
              readerIndex = 1;
            skipLeadingLf = false;

            if (readerValid == 0)
            {
              // At end of stream, any text still in sb becomes the last field, and the partial
              // record is kept.
              eof = true;
              if (sb.Length > 0)
                fields[field++] = sb.ToString() != "null" ? sb.ToString() : null;
              break;
            }
          }

          while (readerIndex < readerValid && !finishedRead)
          {
            char c = buffer[readerIndex];

            if (c == '\"')
              read = !read;
            else if (!read && (c == '\n' || c == '\r'))
            {
              ++readerIndex;

              // Skip '\n' when last field in record ends with "\r\n"
              if (c == '\r' && readerIndex >= readerValid)
                skipLeadingLf = true;
              else if (c == '\r' && buffer[readerIndex] == '\n')
                ++readerIndex;

              if (sb.Length > 0 && sb.ToString() != "null")
                fields[field++] = sb.ToString();
              else
                fields[field++] = null;
              finishedRead = true;
              continue;
            }
            else if (c == ',' && !read)
            {
              if (sb.Length > 0 && sb.ToString() != "null")
                fields[field++] = sb.ToString();
              else
                fields[field++] = null;

              sb = new StringBuilder();
            }
            else
              sb.Append(c);

            ++readerIndex;
          }
          if (finishedRead) break;
        }

        // Before end of stream, a record must fill the field array exactly or the CSV is rejected;
        // only the final record may be short.
        if (field != fields.Length && !eof)
          throw BadCsv();

        // At end of stream this is true only if this call collected at least one field, so the
        // call after the final record returns false.
        bool hasData = !eof || field > 0;
        field = 0;
        sb = new StringBuilder();
        return hasData;
      }

      private bool eof;
      private bool skipLeadingLf;
      private int readerValid;
      private int readerIndex;
      private StreamReader streamReader;
      private char[] buffer;
      private string[] fields;
      private StringBuilder sb;
      private string fileName;
    }

    #endregion

    internal MarketoDataReader(IMarketoClient dataStore, ISchemaProvider viewManager,
      DateRangeReader metaView, ColumnInfoCollection command, IParameterCollection excludeColumn) :
      base(command, 0)
    {
      this.dataStore = dataStore;
      this.view = metaView;
      this.view.Render(excludeColumn); // the date range rows take the parameters' values
      this.viewManager = viewManager;

      // The start is raised to the client's last activity date when it is earlier. The end is
      // capped at the current UTC time and then one second is added, so an end of 10:00:00 becomes
      // 10:00:01.
      fromDate = metaView.GetStartCreatedAt();
      DateTime minDate = dataStore.GetLastActivityDate();
      if (fromDate < minDate)
        fromDate = minDate;
      DateTime now = DateTime.UtcNow;
      toDate = metaView.GetEndCreatedAt();
      if (toDate > now)
        toDate = now;
      toDate = toDate.AddSeconds(1);

      // One converter per schema column, chosen by its DbType. The getters index this array with
      // the same ordinal as the CSV field.
      dataConverters = new ValueConverter[Schema.Count];

      int i;
      ColumnInfo col;
      for (i = 0; i < Schema.Count; ++i)
      {
        col = Schema[i];
        dataConverters[i] = ConverterRegistry.GetConverter(col.DbType);
      }

      jsonDataSource = new JObject();
      jsonDataSource.Add("format", new JValue("CSV"));

      JArray fields = new JArray();
      JObject columnHeaderNames = new JObject();
      jsonDataSource.Add("fields", fields);
      jsonDataSource.Add("columnHeaderNames", columnHeaderNames);
      jsonDataSource.Add("filter", new JObject());

      // Each schema column is looked up through viewManager and must be a MarketoFieldMetadata, or
      // the cast throws. Its API name goes into fields and maps to its display name in
      // columnHeaderNames, where JObject.Add throws if two columns share an API name.
      foreach (ColumnInfo column in Schema)
      {
        MarketoFieldMetadata mktColumn = (MarketoFieldMetadata)viewManager.GetTable(column.Name);
        fields.Add(new JValue(mktColumn.ApiName));
        columnHeaderNames.Add(mktColumn.ApiName, new JValue(mktColumn.Name));
      }
    }

    /// <summary>
    /// Only a disposing call releases the CSV reader, which also deletes its file when it was
    /// opened by name. The base cleanup runs in both cases.
    /// </summary>
    protected override void DisposeCore(bool disposing)
    {
      if (disposing)
      {
        dataStore = null;
        dataConverters = null;

        if (csvReader != null)
        {
          csvReader.Dispose();
          csvReader = null;
        }
      }
      base.DisposeCore(disposing);
    }

    public override bool IsClosed
    { get {
      return csvReader != null;
    } }

    public override bool HasRows
    { get {
      return eof;
    } }

    public override bool GetBoolean(int i)
    {
      return dataConverters[i].ToBoolean(GetRawValue(i));
    }

    public override byte GetByte(int i)
    {
      return dataConverters[i].ToByte(GetRawValue(i));
    }

    public override char GetChar(int i)
    {
      return dataConverters[i].ToChar(GetRawValue(i));
    }

    public override DateTime GetDateTime(int i)
    {
      return dataConverters[i].ToDateTime(GetRawValue(i));
    }

    public override decimal GetDecimal(int i)
    {
      return dataConverters[i].ToDecimal(GetRawValue(i));
    }

    public override double GetDouble(int i)
    {
      return dataConverters[i].ToDouble(GetRawValue(i));
    }

    public override float GetFloat(int i)
    {
      return dataConverters[i].ToSingle(GetRawValue(i));
    }

    public override Guid GetGuid(int i)
    {
      return dataConverters[i].ToGuid(GetRawValue(i));
    }

    public override short GetInt16(int i)
    {
      return dataConverters[i].ToInt16(GetRawValue(i));
    }

    public override int GetInt32(int i)
    {
      return dataConverters[i].ToInt32(GetRawValue(i));
    }

    public override long GetInt64(int i)
    {
      return dataConverters[i].ToInt64(GetRawValue(i));
    }

    public override string GetString(int i)
    {
      return dataConverters[i].ToText(GetRawValue(i));
    }

    public override object GetValue(int i)
    {
      return dataConverters[i].ConvertValue(GetRawValue(i));
    }

    /// <summary>
    /// Follows the same rule as GetRawValue, so a non-nullable column never reports DBNull even
    /// when its field is empty.
    /// </summary>
    public override bool IsDBNull(int i)
    {
      string value = csvReader.GetField(i);
      if (Schema[i].AllowDBNull)
        return string.IsNullOrEmpty(value);
      else
        return false;
    }

    /// <summary>
    /// In nullable columns, a null or empty field becomes DBNull. In non-nullable columns the raw
    /// string, possibly null, goes to the converter unchanged.
    /// </summary>
    private object GetRawValue(int i)
    {
      string value = csvReader.GetField(i);
      if (Schema[i].AllowDBNull && string.IsNullOrEmpty(value))
        return DBNull.Value;

      return value;
    }

    private bool eof;
    private IMarketoClient dataStore;
    private CsvResultReader csvReader;
    private ValueConverter[] dataConverters;
    private DateRangeReader view;
    private DateTime fromDate;
    private DateTime toDate;
    private ISchemaProvider viewManager;
    private JObject jsonDataSource;
  }
}
