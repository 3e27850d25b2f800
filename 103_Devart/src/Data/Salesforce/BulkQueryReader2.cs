/*
 * Streams the rows of a Salesforce bulk query as a data reader. Construction creates a query job,
 * submits the query as a batch, waits for the batch to reach a final state, closes the job and
 * fetches the list of result ids, throwing if the batch did not succeed. Each NextResult call
 * moves to the next 'records' element of the current XML result, opening the next result stream
 * once one is used up, and ReadCurrent copies that record's fields into a dictionary keyed by
 * element name. The typed getters look up values by schema column name and pass them through a
 * converter chosen per column from its DbType.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Xml;

using Devart.Data;
using Devart.Data.Salesforce.Bulk;

namespace Devart.Data.Salesforce
{
  internal sealed class BulkQueryReader2 : RecordReaderBase
  {
    private bool isClosed;
    private ISalesforceClient connection;
    private Batch batch;
    private string[] resultIds;
    /// <summary>
    /// Starts at -1 so that the first increment in NextResult selects result id 0.
    /// </summary>
    private int resultIndex;
    private XmlReader reader;
    private ValueConverter[] converters;
    /// <summary>
    /// Holds the current record's field text keyed by element local name, where null marks a nil
    /// field or one reset for this record.
    /// </summary>
    private Dictionary<string, object> values;

    internal BulkQueryReader2(ISalesforceClient connection, ColumnInfoCollection initCommand, string objectName, string query)
      : base(initCommand, 0)
    {
      this.connection = connection;
      this.resultIndex = -1;
      this.values = new Dictionary<string, object>();
      this.Initialize(connection, objectName, query);
    }

    /// <summary>
    /// Each typed getter reads the raw text for column i through GetValueWoHierarchy, which yields
    /// DBNull.Value for nil or missing fields, and then lets the converter built in Initialize for
    /// the same ordinal produce the requested type.
    /// </summary>
    public override bool GetBoolean(int i)
    {
      return this.converters[i].ToBoolean(this.GetValueWoHierarchy(i));
    }

    public override byte GetByte(int i)
    {
      return this.converters[i].ToByte(this.GetValueWoHierarchy(i));
    }

    public override char GetChar(int i)
    {
      return this.converters[i].ToChar(this.GetValueWoHierarchy(i));
    }

    public override DateTime GetDateTime(int i)
    {
      return this.converters[i].ToDateTime(this.GetValueWoHierarchy(i));
    }

    public override decimal GetDecimal(int i)
    {
      return this.converters[i].ToDecimal(this.GetValueWoHierarchy(i));
    }

    public override double GetDouble(int i)
    {
      return this.converters[i].ToDouble(this.GetValueWoHierarchy(i));
    }

    public override float GetFloat(int i)
    {
      return this.converters[i].ToSingle(this.GetValueWoHierarchy(i));
    }

    public override Guid GetGuid(int i)
    {
      return this.converters[i].ToGuid(this.GetValueWoHierarchy(i));
    }

    public override short GetInt16(int i)
    {
      return this.converters[i].ToInt16(this.GetValueWoHierarchy(i));
    }

    public override int GetInt32(int i)
    {
      return this.converters[i].ToInt32(this.GetValueWoHierarchy(i));
    }

    public override long GetInt64(int i)
    {
      return this.converters[i].ToInt64(this.GetValueWoHierarchy(i));
    }

    public override string GetString(int i)
    {
      return this.converters[i].ToText(this.GetValueWoHierarchy(i));
    }

    public override object GetValue(int i)
    {
      return this.converters[i].ConvertValue(this.GetValueWoHierarchy(i));
    }

    public override bool IsDBNull(int i)
    {
      string name = this.Schema[i].Name;

      object value = null;
      // A column also counts as null when no record read so far has held an element with that
      // name.
      if (this.values.TryGetValue(name, out value))
        return value == null;

      return true;
    }

    private object GetValueWoHierarchy(int i)
    {
      string name = this.Schema[i].Name;

      object value = null;
      if (!this.values.TryGetValue(name, out value) || value == null)
        return DBNull.Value;

      return value;
    }

    /// <summary>
    /// Skips current node and advance to the next
    /// </summary>
    public override bool NextResult()
    {
      if (this.isClosed)
        return false;

      // If current xml result is empty or already read, moves to next xml result
      if (this.reader == null || this.reader.EOF || !this.reader.ReadToNextSibling("records"))
      {
        if (this.reader != null)
        {
          this.reader.Close();
          this.reader = null;
        }

        // Results whose queryResult has no records element are closed and skipped, and the loop
        // moves on to the next id.
        while (true)
        {
          this.resultIndex++;
          if (this.resultIds == null || this.resultIndex >= this.resultIds.Length)
          {
            // The closed flag makes every later call return false at the top without touching the
            // connection.
            this.isClosed = true;
            return false;
          }

          Stream responseStream = this.connection.GetBatchStream(this.batch, this.resultIds[this.resultIndex]);
          // CloseInput makes closing the XmlReader also close the batch response stream, so each
          // Close here releases that stream.
          this.reader = XmlReader.Create(responseStream, new XmlReaderSettings() { CloseInput = true, IgnoreComments = true, IgnoreWhitespace = true });
          this.reader.MoveToContent();
          if (this.reader.LocalName != "queryResult")
          {
            this.isClosed = true;
            throw new InvalidOperationException("Malformed XML response. 'queryResult' element was expected.");
          }

          if (this.reader.ReadToDescendant("records"))
            break;

          this.reader.Close();
          this.reader = null;
        }
      }
      this.ReadCurrent();

      return true;
    }

    protected override void DisposeCore(bool disposing)
    {
      if (disposing)
      {
        this.connection = null;
        this.converters = null;
        if (this.reader != null)
        {
          this.reader.Close();
          this.reader = null;
        }
      }

      base.DisposeCore(disposing);
    }

    public override bool IsClosed
    {
      get
      {
        if (this.resultIds != null)
          return this.resultIds.Length > 0;

        return false;
      }
    }

    public override bool HasRows
    {
      get { return this.isClosed; }
    }

    /// <summary>
    /// Reads the fields of the current "records" element and puts their values to the fields
    /// </summary>
    private void ReadCurrent()
    {
      // Each record must start with a type element followed by an Id sibling, and reading of the
      // remaining fields continues from that Id element.
      if (!this.reader.ReadToDescendant("type"))
      {
        this.isClosed = true;
        throw new InvalidOperationException("Malformed XML response. 'type' element was expected.");
      }
      if (!this.reader.ReadToNextSibling("Id"))
      {
        this.isClosed = true;
        throw new InvalidOperationException("Malformed XML response. 'Id' element was expected.");
      }

      // Fields already seen are reset so that a value from an earlier record does not show through
      // when the current record omits that element.
      foreach (ColumnInfo qc in this.Schema)
      {
        if (this.values.ContainsKey(qc.Name))
          this.values[qc.Name] = null;
      }

      // Read walks every node nested in the record until its closing tag, so nested elements are
      // stored under their own local names as well.
      while (this.reader.Read())
      {
        // If found the end of current record
        if (this.reader.NodeType == XmlNodeType.EndElement && this.reader.LocalName == "records")
          return;

        if (this.reader.NodeType != XmlNodeType.Element)
          continue;

        // Parse single node
        string name = this.reader.LocalName;
        // its attributes
        if (this.reader.MoveToAttribute("xsi:nil"))
        {
          this.values[name] = null;
          continue;
        }
        // and its content
        this.values[name] = this.reader.ReadString();
      }
    }

    #region Initialization
    private void Initialize(ISalesforceClient connection, string objectName, string query)
    {
      // The job is closed in the finally block even if submitting the batch or polling its state
      // throws.
      BulkJob queryJob = connection.CreateJob(objectName, BulkAction.Value5, null, true, null, false);
      try
      {
        this.batch = connection.GetBatch(queryJob, query);

        // wait for batch in progress
        while (this.batch.GetState() != ResultType.Value2 &&
          this.batch.GetState() != ResultType.Value3 &&
          this.batch.GetState() != ResultType.Value4)
        {
          connection.CloseBatch(this.batch);
        }
      }
      finally
      {
        connection.CloseJob(queryJob);
      }

      // Only state Value2 lets construction continue, and the other two final states throw with
      // the server's message or a generic text naming the object.
      if (this.batch.GetState() != ResultType.Value2)
      {
        string error = this.batch.GetStateMessage();
        if (String.IsNullOrEmpty(error))
          error = String.Format(CultureInfo.InvariantCulture, "Bulk query of '{0}' was failed with unknown error.", objectName);
        throw new InvalidOperationException(error);
      }

      this.resultIds = connection.GetBatchResults(this.batch);

      // Converters follow Schema order so that the getters can index them by the same ordinal.
      this.converters = new ValueConverter[Schema.Count];
      for (int k = 0; k < Schema.Count; k++)
      {
        ColumnInfo column = Schema[k];
        this.converters[k] = ConverterRegistry.GetConverter(column.DbType);
      }
    }
    #endregion
  }
}
