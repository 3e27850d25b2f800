/*
 * Exposes a Salesforce query result as a forward-only record whose values arrive as strings and
 * are parsed on demand with the invariant culture. The constructor builds the column list from
 * column names alone and, in InitReaderIndex, maps each column ordinal to a FieldAccessor. Every
 * getter goes through that map to the record at qrOffset in the current page. NextResult advances
 * the row and, when a page is used up and the result is not done, fetches the next page with the
 * query locator. The offset starts at -1, so NextResult must be called before any value is read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Devart.Data;
using Devart.Data.Internal.PartnerService;

namespace Devart.Data.Salesforce
{
  internal sealed class QueryResultReader : RecordReaderBase, IDataRecord
  {
    /// <summary>
    /// An empty or null TableName marks a plain column; a set one groups the column under that name
    /// in InitReaderIndex.
    /// </summary>
    internal struct ColumnBinding
    {
      internal string ColumnName;
      internal string TableName;
    }

    /// <summary>
    /// Only ColumnName is kept, so same-named columns from different tables share one name, and
    /// name lookup finds the first of them.
    /// </summary>
    private static ColumnInfoCollection CreateFieldList(ColumnBinding[] columns)
    {
      ColumnInfoCollection list = new ColumnInfoCollection();
      for (int i = 0; i < columns.Length; i++)
        list.Add(new ColumnInfo() { Name = columns[i].ColumnName });
      return list.Seal();
    }

    ISalesforceClient client;
    ColumnBinding[] columns;
    QueryResult qr;
    int qrOffset;
    int qrCount;
    FieldAccessor[] readerIndex;
    DateTimeStyles dateTimeStyles;

    internal QueryResultReader(ISalesforceClient client, ColumnBinding[] columns, QueryResult queryResult)
      : base(CreateFieldList(columns), 0)
    {
      this.client = client;
      this.columns = columns;
      this.qr = queryResult;

      // Times without an offset are read as UTC and times with one are converted to UTC; a value
      // carrying +02:00 comes back two hours earlier.
      this.dateTimeStyles = DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal;

      this.qrOffset = -1;
      // A page with no records array counts as empty here rather than failing.
      this.qrCount = queryResult.records?.Length ?? 0;
      InitReaderIndex();
    }

    protected override void DisposeCore(bool disposing)
    {
      client = null;
      columns = null;
      qr = null;
      readerIndex = null;
      base.DisposeCore(disposing);
    }

    public override bool IsClosed => qr.records != null && qr.records.Length > 0;

    public override bool HasRows => qrOffset >= qrCount && qr.done;

    /// <summary>
    /// Moves to the next row. In a 2-record page with done false, successive calls set the offset
    /// to 0, then 1, then at 2 load the next page and reset it to 0. A loaded page with zero
    /// records returns false.
    /// </summary>
    public override bool NextResult()
    {
      qrOffset++;

      if (qrOffset >= qrCount && !qr.done)
      {
        qr = client.QueryNext(qr.queryLocator);
        qrCount = qr.records.Length;
        qrOffset = 0;
      }

      return qrOffset < qrCount;
    }

    public override bool GetBoolean(int i)
    {
      string s = GetSubValue(i);
      // bool.Parse accepts only true or false, in any case and with surrounding whitespace; other
      // text throws FormatException.
      return bool.Parse(s);
    }

    public override byte GetByte(int i)
    {
      string s = GetSubValue(i);
      return byte.Parse(s, CultureInfo.InvariantCulture);
    }

    public override long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
    {
      throw new NotSupportedException();
    }

    public override char GetChar(int i)
    {
      throw new NotSupportedException();
    }

    public override long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
    {
      throw new NotSupportedException();
    }

    public override DateTime GetDateTime(int i)
    {
      string s = GetSubValue(i);
      return DateTime.Parse(s, CultureInfo.InvariantCulture, this.dateTimeStyles);
    }

    public override decimal GetDecimal(int i)
    {
      string s = GetSubValue(i);
      return decimal.Parse(s, CultureInfo.InvariantCulture);
    }

    public override double GetDouble(int i)
    {
      string s = GetSubValue(i);
      return double.Parse(s, CultureInfo.InvariantCulture);
    }

    public override float GetFloat(int i)
    {
      string s = GetSubValue(i);
      return float.Parse(s, CultureInfo.InvariantCulture);
    }

    public override Guid GetGuid(int i)
    {
      throw new NotSupportedException();
    }

    public override short GetInt16(int i)
    {
      string s = GetSubValue(i);
      return short.Parse(s, CultureInfo.InvariantCulture);
    }

    public override int GetInt32(int i)
    {
      string s = GetSubValue(i);
      return int.Parse(s, CultureInfo.InvariantCulture);
    }

    public override long GetInt64(int i)
    {
      string s = GetSubValue(i);
      return long.Parse(s, CultureInfo.InvariantCulture);
    }

    public override string GetString(int i) => GetSubValue(i);

    /// <summary>
    /// Returns the raw string even for numeric or date columns; the typed getters are what parse
    /// it.
    /// </summary>
    public override object GetValue(int i) => GetSubValue(i);

    public override bool IsDBNull(int i)
    {
      // Reads the current row, so like every getter here it needs a prior NextResult that returned
      // true.
      FieldAccessor r = readerIndex[i];

      return r.IsNull(qr.records[qrOffset]);
    }

    private string GetSubValue(int ordinal)
    {
      FieldAccessor subReaderIndex = readerIndex[ordinal];
      return (string)subReaderIndex.GetValue(qr.records[qrOffset]);
    }

    /// <summary>
    /// Builds one accessor per column ordinal. ri counts top-level slots in the record: each plain
    /// column takes the next slot, and each distinct table name takes one slot for all of its
    /// columns. For table columns, the alias map packs the slot into bits 16 and up and a running
    /// sub-counter into the low bits. On reading back, parentIdx and subIdx keep 8 bits each.
    /// </summary>
    private void InitReaderIndex()
    {
      readerIndex = new FieldAccessor[columns.Length];
      Dictionary<string, int> alias = new Dictionary<string, int>();
      Dictionary<string, FieldAccessor> unqiueCol = new Dictionary<string, FieldAccessor>();
      // Example with Id, Account.Name, Account.Industry, Name: Id gets slot 0, Account.Name gets
      // (1, 2), Account.Industry gets (1, 3), and Name gets slot 2.
      for (int i = 0, ri = -1; i < columns.Length; i++)
      {
        ColumnBinding c = columns[i];
        string qName = ((c.TableName ?? "") + "." + c.ColumnName).ToUpper();
        FieldAccessor ri2;

        // A repeat of the same table and column, compared in upper case, reuses the first accessor
        // and takes no slot.
        if (unqiueCol.TryGetValue(qName, out ri2))
        {
          readerIndex[i] = ri2;
          continue;
        }

        if (string.IsNullOrEmpty(c.TableName))
        {
          // simple
          ri2 = new FieldAccessor(++ri);
        }
        else
        {
          // object
          int ridx;
          if (!alias.TryGetValue(c.TableName.ToUpper(), out ridx))
          {
            // For the first column of a new table, this claims a slot and seeds the counter at 1,
            // so that column gets sub-index 2.
            ridx = ++ri << 16;
            ridx |= 1;
          }
          int parentIdx = (ridx >> 16) & 0xFF;
          int subIdx = (ridx & 0xFF) + 1;
          // Stores the advanced counter so the next column of this table gets the following
          // sub-index.
          alias[c.TableName.ToUpper()] = ((parentIdx << 16) | subIdx);
          ri2 = new RelatedFieldAccessor(parentIdx, subIdx);
        }
        readerIndex[i] = ri2;
        unqiueCol[qName] = ri2;
      }
    }
  }
}
