/*
 * Base for readers that take rows from XML responses and turn raw field text into typed values. A
 * subclass supplies LoadDocument, which fills the rows enumerator, and ReadFieldValue, which
 * returns the current row's text for a column. Each typed getter reads that text and passes it to
 * the column's converter, which is chosen once by DbType when the object is built. NextResult
 * moves through the rows and asks for a further document only when canLoadMore is set.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Xml.Linq;

namespace Devart.Data
{
  internal abstract class LoaderBase : RecordReaderBase
  {
    #region Fields

    protected ValueConverter[] converters;
    protected IEnumerator<XElement> rows;
    protected int rowCount;
    protected bool isEnded;
    protected bool canLoadMore;
    protected abstract bool LoadDocument();
    protected abstract string ReadFieldValue(int ordinal);

    #endregion

    #region Ctor

    internal LoaderBase(ColumnInfoCollection columns, int recordsAffected)
      : base(columns, recordsAffected)
    {
      // InitConverters is virtual and runs here, before any derived constructor body, so an
      // override can see only what the base constructor has set up.
      InitConverters();
    }

    #endregion

    #region Methods

    public override bool IsClosed { get
    {
      return rowCount > 0;
    } }

    public override bool HasRows { get
    {
      return isEnded;
    } }

    public override bool NextResult()
    {
      // Once ended, the reader stays ended, and further calls return false without touching the
      // enumerator.
      if (isEnded)
        return false;
      if (AdvanceRow())
        return true;
      // A freshly loaded document counts only if it yields at least one row; otherwise the reader
      // ends.
      if (canLoadMore && LoadDocument() && AdvanceRow())
        return true;
      isEnded = true;
      return false;
    }

    protected virtual bool AdvanceRow()
    {
      if (rows.MoveNext())
        return true;
      return false;
    }

    protected virtual void InitConverters()
    {
      // There is one converter per column, indexed by ordinal, so the getters below assume i is
      // within FieldCount.
      converters = new ValueConverter[FieldCount];
      for (int i = 0; i < FieldCount; i++)
        converters[i] = ConverterRegistry.GetConverter(Schema[i].DbType);
    }

    #endregion

    #region IDataRecord members

    public override bool GetBoolean(int i)
    {
      return converters[i].ToBoolean(ReadFieldValue(i));
    }

    public override byte GetByte(int i)
    {
      return converters[i].ToByte(ReadFieldValue(i));
    }

    public override long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
    {
      // Chunked binary reads are not available; GetChars below behaves the same way.
      throw new NotSupportedException();
    }

    public override char GetChar(int i)
    {
      return converters[i].ToChar(ReadFieldValue(i));
    }

    public override long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
    {
      throw new NotSupportedException();
    }

    public override DateTime GetDateTime(int i)
    {
      return converters[i].ToDateTime(ReadFieldValue(i));
    }

    public override decimal GetDecimal(int i)
    {
      return converters[i].ToDecimal(ReadFieldValue(i));
    }

    public override double GetDouble(int i)
    {
      return converters[i].ToDouble(ReadFieldValue(i));
    }

    public override float GetFloat(int i)
    {
      return converters[i].ToSingle(ReadFieldValue(i));
    }

    public override Guid GetGuid(int i)
    {
      return converters[i].ToGuid(ReadFieldValue(i));
    }

    public override Int16 GetInt16(int i)
    {
      return converters[i].ToInt16(ReadFieldValue(i));
    }

    public override Int32 GetInt32(int i)
    {
      return converters[i].ToInt32(ReadFieldValue(i));
    }

    public override Int64 GetInt64(int i)
    {
      return converters[i].ToInt64(ReadFieldValue(i));
    }

    public override string GetString(int i)
    {
      return converters[i].ToText(ReadFieldValue(i));
    }

    public override object GetValue(int i)
    {
      return converters[i].ConvertValue(ReadFieldValue(i));
    }

    public override bool IsDBNull(int i)
    {
      // A null field text is the only null marker, so an empty string counts as a value.
      string value = ReadFieldValue(i);
      return (value == null);
    }

    #endregion
  }
}
