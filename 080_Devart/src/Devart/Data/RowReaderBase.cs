/*
 * Forward-only reader over rows of XML elements that turns each column's raw string into typed
 * values. The constructor picks one converter per column from ConverterRegistry by the schema's
 * DbType; each typed getter fetches the raw string through the derived class's GetRawValue and
 * passes it to that column's converter. Row movement goes through ReadNextRow over the Rows
 * enumerator, and HasMoreRows lets a derived class supply further rows once the enumerator is
 * exhausted.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Xml.Linq;

namespace Devart.Data
{
  internal abstract class RowReaderBase : RecordReaderBase
  {
    #region Fields

    protected ValueConverter[] Converters;
    protected IEnumerator<XElement> Rows;
    protected int RowsRead;

    protected bool EndOfData;
    protected bool CanFetchMore;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Reads a forward-only stream of rows. 
    /// </summary>
    /// <param name="columns">The columns of the rows to read.</param>
    internal RowReaderBase(ColumnInfoCollection columns, int rowsAffected)
      : base(columns, rowsAffected)
    {
      // The base constructor has already run, so FieldCount and Schema are available; an override
      // of InitializeConverters runs before the derived constructor body, so it cannot rely on
      // fields set there.
      InitializeConverters();
    }
    #endregion Constructors

    #region Properties

    #region DbDataReader members

    /// <summary>
    /// Gets a value indicating whether the data reader is closed.
    /// </summary>
    public override bool IsClosed
    {
      get { return RowsRead > 0; }
    }

    public override bool HasRows
    {
      get { return EndOfData; }
    }

    #endregion DbDataReader members
    #endregion Properties

    #region Methods

    protected abstract bool HasMoreRows();

    protected abstract string GetRawValue(int i);

    /// <summary>
    /// Once EndOfData is set, every later call returns false at once. Otherwise the current
    /// enumerator is tried first; only when it is exhausted and CanFetchMore is true are
    /// HasMoreRows and ReadNextRow tried once more before the end is marked.
    /// </summary>
    public override bool NextResult()
    {
      if (EndOfData)
        return false;
      if (ReadNextRow())
        return true;
      if (CanFetchMore && HasMoreRows() && ReadNextRow())
        return true;
      EndOfData = true;
      return false;
    }

    protected virtual bool ReadNextRow()
    {
      return Rows.MoveNext();
    }

    #region DbDataReader members

    public override bool GetBoolean(int i)
    {
      return Converters[i].ToBoolean(GetRawValue(i));
    }
    
    public override byte GetByte(int i)
    {
      return Converters[i].ToByte(GetRawValue(i));
    }

    public override char GetChar(int i)
    {
      return Converters[i].ToChar(GetRawValue(i));
    }

    public override DateTime GetDateTime(int i)
    {
      return Converters[i].ToDateTime(GetRawValue(i));
    }

    public override decimal GetDecimal(int i)
    {
      return Converters[i].ToDecimal(GetRawValue(i));
    }

    public override double GetDouble(int i)
    {
      return Converters[i].ToDouble(GetRawValue(i));
    }

    public override float GetFloat(int i)
    {
      return Converters[i].ToSingle(GetRawValue(i));
    }

    public override Guid GetGuid(int i)
    {
      return Converters[i].ToGuid(GetRawValue(i));
    }

    public override short GetInt16(int i)
    {
      return Converters[i].ToInt16(GetRawValue(i));
    }

    public override int GetInt32(int i)
    {
      return Converters[i].ToInt32(GetRawValue(i));
    }

    public override long GetInt64(int i)
    {
      return Converters[i].ToInt64(GetRawValue(i));
    }

    public override string GetString(int i)
    {
      return Converters[i].ToText(GetRawValue(i));
    }

    public override object GetValue(int i)
    {
      return Converters[i].ConvertValue(GetRawValue(i));
    }

    public override bool IsDBNull(int i)
    {
       // A null raw string marks a database null; GetValue returns null for the same case through
       // ConvertValue.
       string rawValue = this.GetRawValue(i);
       return rawValue == null;
    }
     
    #endregion DbDataReader members

    protected virtual void InitializeConverters()
    {
      this.Converters = new ValueConverter[this.FieldCount];
      for (int i = 0; i < this.FieldCount; i++)
      {
        // Throws InvalidOperationException during construction if any column's DbType has no
        // registered converter.
        this.Converters[i] = ConverterRegistry.GetConverter(this.Schema[i].DbType);
      }
    }

    #endregion Methods

  }

}
