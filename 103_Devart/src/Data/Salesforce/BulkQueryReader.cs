/*
 * Runs a Salesforce bulk query and serves its CSV results through the data reader interface. The
 * constructor calls StartQuery, which submits the query as a batch, waits for it to finish, queues
 * it and picks one converter per column. NextResult then moves row by row through each result
 * stream of each queued batch. The typed getters convert the current row's text with the column's
 * converter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;
using Devart.Data;
using Devart.Data.Salesforce;
using Devart.Data.Salesforce.Bulk;
namespace Devart.Data.Salesforce
{
internal sealed class BulkQueryReader : RecordReaderBase
{
  private bool exhausted;
  private ISalesforceClient client;
  private Queue<Batch> pendingBatches;
  private Batch currentBatch;
  private string[] resultIds;
  /// <summary>
  /// Starts at -1; NextResult pre-increments it before each use, and resets it to 0 whenever a new
  /// batch's ids are loaded.
  /// </summary>
  private int resultIndex;
  private BulkQueryReader.CsvResultReader csvReader;
  private ValueConverter[] converters;

  internal BulkQueryReader(ISalesforceClient client, ColumnInfoCollection context, string objectName, string query)
    : base(context, 0)
  {
    this.client = client;
    this.resultIndex = -1;
    this.pendingBatches = new Queue<Batch>();
    this.StartQuery(client, objectName, query);
  }

  public override bool IsClosed
  {
    get
    {
    if (this.pendingBatches.Count <= 0)
      return this.currentBatch != null;
    return true;
    }
  }

  public override bool HasRows
  {
    get { return this.exhausted; }
  }

  /// <summary>
  /// Advances one row, not one result set: it returns true while the open CSV stream yields a row,
  /// and otherwise opens further result streams until one does. Once no batch is left it sets
  /// exhausted, and every later call returns false.
  /// </summary>
  public override bool NextResult()
  {
    if (this.exhausted)
      return false;
    if (this.csvReader == null || !this.csvReader.HasNextRow())
    {
      if (this.csvReader != null)
      {
        this.csvReader.Dispose();
        this.csvReader = null;
      }
      while (true)
      {
        ++this.resultIndex;
        // Ids used up or not loaded yet, so the next batch is taken. Example: ids [a, b] give
        // streams for a and b, then the index reaches 2 and the next batch is dequeued. A batch
        // with null or empty ids is skipped by continue.
        if (this.resultIds == null || this.resultIndex >= this.resultIds.Length)
        {
          this.resultIndex = 0;
          this.resultIds = null;
          this.currentBatch = null;
          if (this.pendingBatches.Count == 0)
          {
            this.exhausted = true;
            return false;
          }
          this.currentBatch = this.pendingBatches.Dequeue();
          this.resultIds = this.client.GetBatchResults(this.currentBatch);
          if (this.resultIds == null || this.resultIds.Length == 0)
            continue;
        }
        System.IO.Stream stream = this.client.GetBatchStream(this.currentBatch, this.resultIds[this.resultIndex]);
        this.csvReader = new BulkQueryReader.CsvResultReader(stream, this.FieldCount);
        // The first HasNextRow consumes the first CSV row and the second loads the next one as the
        // current row, so a stream with fewer than two rows is dropped and the loop moves on.
        if (!this.csvReader.HasNextRow() || !this.csvReader.HasNextRow())
        {
          this.csvReader.Dispose();
          this.csvReader = null;
        }
        else
          break;
      }
    }
    return true;
  }

  protected override void DisposeCore(bool disposing)
  {
    if (disposing)
    {
      this.client = null;
      this.converters = null;
      if (this.csvReader != null)
      {
        this.csvReader.Dispose();
        this.csvReader = null;
      }
    }
    base.DisposeCore(disposing);
  }

  public override bool GetBoolean(int i)
  {
    return this.converters[i].ToBoolean(this.GetRawValue(i));
  }

  public override byte GetByte(int i)
  {
    return this.converters[i].ToByte(this.GetRawValue(i));
  }

  public override long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
  {
    throw new NotSupportedException();
  }

  public override char GetChar(int i)
  {
    return this.converters[i].ToChar(this.GetRawValue(i));
  }

  public override long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
  {
    throw new NotSupportedException();
  }

  public override DateTime GetDateTime(int i)
  {
    return this.converters[i].ToDateTime(this.GetRawValue(i));
  }

  public override Decimal GetDecimal(int i)
  {
    return this.converters[i].ToDecimal(this.GetRawValue(i));
  }

  public override double GetDouble(int i)
  {
    return this.converters[i].ToDouble(this.GetRawValue(i));
  }

  public override float GetFloat(int i)
  {
    return this.converters[i].ToSingle(this.GetRawValue(i));
  }

  public override Guid GetGuid(int i)
  {
    return this.converters[i].ToGuid(this.GetRawValue(i));
  }

  public override short GetInt16(int i)
  {
    return this.converters[i].ToInt16(this.GetRawValue(i));
  }

  public override int GetInt32(int i)
  {
    return this.converters[i].ToInt32(this.GetRawValue(i));
  }

  public override long GetInt64(int i)
  {
    return this.converters[i].ToInt64(this.GetRawValue(i));
  }

  public override string GetString(int i)
  {
    return this.converters[i].ToText(this.GetRawValue(i));
  }

  public override object GetValue(int i)
  {
    return this.converters[i].ConvertValue(this.GetRawValue(i));
  }

  /// <summary>
  /// Only nullable columns report null, and only for an empty field, so an empty quoted value reads
  /// as null there; in a non-nullable column the same field is an empty string.
  /// </summary>
  public override bool IsDBNull(int i)
  {
    string str = this.csvReader.GetField(i);
    if (this.Schema[i].AllowDBNull)
      return string.IsNullOrEmpty(str);
    return false;
  }

  /// <summary>
  /// Same rule as IsDBNull, returning DBNull.Value so the converter receives it in place of an
  /// empty string; any other text reaches the converter unchanged.
  /// </summary>
  private object GetRawValue(int ordinal)
  {
    string str = this.csvReader.GetField(ordinal);
    if (this.Schema[ordinal].AllowDBNull && string.IsNullOrEmpty(str))
      return DBNull.Value;
    return str;
  }

  private void StartQuery(ISalesforceClient client, string objectName, string query)
  {
    BulkJob job = client.CreateJob(objectName, BulkAction.Value5, null, true, null, false);
    Batch batch;
    try
    {
      batch = client.GetBatch(job, query);
      // Calls CloseBatch until the batch reaches one of three states, reading the state afresh on
      // each test.
      while (batch.GetState() != ResultType.Value2 && batch.GetState() != ResultType.Value3 && batch.GetState() != ResultType.Value4)
        client.CloseBatch(batch);
    }
    finally
    {
      client.CloseJob(job);
    }
    // Of the three end states only Value2 lets the query go on. The others raise
    // InvalidOperationException with the batch's own message, or with a text naming the object
    // when that message is empty.
    if (batch.GetState() != ResultType.Value2)
    {
      string str = batch.GetStateMessage();
      if (string.IsNullOrEmpty(str))
        str = string.Format("Bulk query of '{0}' was failed with unknown error.", objectName);
      throw new InvalidOperationException(str);
    }
    List<Batch> batchList = new List<Batch>();
    batchList.Add(batch);
    List<Batch> batches = batchList;
    this.pendingBatches.Enqueue(batch);
    // The list only holds the first batch, which is queued directly, so the loop skips it by id.
    if (batches.Count > 0)
    {
      foreach (Batch otherBatch in batches)
      {
        if (otherBatch.GetId() != batch.GetId() && otherBatch.GetRecordCount() > 0)
          this.pendingBatches.Enqueue(otherBatch);
      }
    }
    // One converter per schema column, chosen by its DbType; every typed getter indexes this array
    // by ordinal.
    this.converters = new ValueConverter[this.Schema.Count];
    for (int index = 0; index < this.Schema.Count; ++index)
    {
      ColumnInfo column = this.Schema[index];
      this.converters[index] = ConverterRegistry.GetConverter(column.DbType);
    }
  }

  /// <summary>
  /// Parses a CSV stream in 4096-character reads, one row per HasNextRow call, into a field array
  /// sized to the column count. Fields are read only inside double quotes and are separated by
  /// commas. A doubled quote inside a field stands for one quote, and LF, CR or CRLF ends a row.
  /// </summary>
  private sealed class CsvResultReader : IDisposable
  {
    private System.IO.StreamReader reader;
    private char[] buffer;
    private int position;
    private int length;
    private string[] fields;
    private StringBuilder builder;
    private bool endOfStream;
    private bool skipLineFeed;

    public CsvResultReader(System.IO.Stream stream, int fieldCount)
    {
      this.reader = new System.IO.StreamReader(stream);
      this.buffer = new char[4096];
      this.fields = new string[fieldCount];
      this.builder = new StringBuilder();
    }

    public void Dispose()
    {
      if (this.reader == null)
        return;
      this.reader.Dispose();
      this.reader = null;
      this.fields = null;
      this.buffer = null;
      this.builder = null;
    }

    public bool HasNextRow()
    {
      if (this.endOfStream)
        return false;
      return this.ReadRow();
    }

    public string GetField(int ordinal)
    {
      return this.fields[ordinal];
    }

    private static Exception CreateMalformedException()
    {
      return new Exception("Malformed CSV result.");
    }

    private bool ReadRow()
    {
      bool rowEnded = false;
      int fieldIndex = 0;
      bool inQuotes = false;
      bool afterQuotes = false;
      // Every field starts each row as string.Empty, so an empty quoted field keeps that value.
      for (int index = 0; index < this.fields.Length; ++index)
        this.fields[index] = string.Empty;
      while (!rowEnded)
      {
        if (this.length == 0 || this.position >= this.length)
        {
          this.position = 0;
          this.length = this.reader.Read(this.buffer, 0, this.buffer.Length);
          // The line feed of a CRLF whose carriage return ended the previous read.
          if (this.skipLineFeed && this.length > 0 && this.buffer[0] == '\n')
            this.position = 1;
          this.skipLineFeed = false;
          if (this.length == 0)
          {
            this.endOfStream = true;
            break;
          }
        }
        while (this.position < this.length && !rowEnded)
        {
          char ch = this.buffer[this.position];
          if (!inQuotes && (ch == '\n' || ch == '\r'))
          {
            ++this.position;
            // A CR that is the last character of the buffer can't be checked for a following LF
            // yet, so that check is left to the next refill.
            if (ch == '\r' && this.position >= this.length)
              this.skipLineFeed = true;
            else if (ch == '\r' && this.buffer[this.position] == '\n')
              ++this.position;
            rowEnded = true;
          }
          else if (inQuotes)
          {
            // A quote closes the field unless it is followed by another quote; at the end of the
            // buffer the next read is joined behind it first, so a doubled quote split across two
            // reads is kept.
            if (ch == '"' && this.position == this.length - 1)
            {
              this.buffer[0] = ch;
              this.position = 0;
              this.length = this.reader.Read(this.buffer, 1, this.buffer.Length - 1) + 1;
            }
            if (ch == '"' && (this.position >= this.length - 1 || this.buffer[this.position + 1] != '"'))
            {
              if (this.builder.Length > 0)
              {
                this.fields[fieldIndex] = this.builder.ToString();
                this.builder = new StringBuilder();
              }
              ++fieldIndex;
              inQuotes = false;
              afterQuotes = true;
            }
            else
            {
              // Doubled quote: the first is skipped and the second appended, so two quotes in a
              // row yield one.
              if (ch == '"')
                ++this.position;
              this.builder.Append(ch);
            }
            ++this.position;
          }
          else if (afterQuotes)
          {
            // After a closing quote, a comma opens the next field; any other character ends the
            // row without being consumed, since line breaks were already handled above.
            if (ch != ',')
            {
              rowEnded = true;
            }
            else
            {
              afterQuotes = false;
              ++this.position;
            }
          }
          else if (ch != '"')
          {
            // Outside quotes, anything but an opening quote ends the row unconsumed, and the check
            // after the loop decides whether that is malformed.
            rowEnded = true;
          }
          else
          {
            inQuotes = true;
            ++this.position;
          }
        }
      }
      // Malformed means the row ended inside quotes, filled some but not all fields, or ended
      // before the stream did without filling them all. With three columns, two quoted fields
      // followed by a line break throw, and so does a blank line in mid-stream.
      if (inQuotes || fieldIndex > 0 && fieldIndex < this.fields.Length || !this.endOfStream && fieldIndex < this.fields.Length)
        throw BulkQueryReader.CsvResultReader.CreateMalformedException();
      // A row counts when the stream has not ended, or when at least one field was read before it
      // did. So a final row without a line break is returned, and an empty tail gives false.
      bool hasRow = !this.endOfStream || fieldIndex > 0;
      this.builder = new StringBuilder();
      return hasRow;
    }
  }
}
}
