using System;
using System.Data;
using Devart.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The provider's parameter, which no file holds; written from 097's callers (OracleQueue, the row
  /// updating handler in Oracle.cs, OracleProviderFactory): a name and an OracleDbType, Direction, Size,
  /// Value, ArrayLength for a PL/SQL table, ObjectTypeName for an object. Its DbType follows the Oracle type
  /// and the other way round; without either it is taken from the value.
  /// </summary>
  internal class OracleParameter : Devart.Common.DbParameterBase, ICloneable
  {
    private OracleDbType oracleDbType = OracleDbType.VarChar;
    private bool typeSet;

    public OracleParameter()
    {
    }

    public OracleParameter(string name, OracleDbType type)
    {
      ParameterName = name;
      OracleDbType = type;
    }

    public OracleParameter(string name, object value)
    {
      ParameterName = name;
      Value = value;
    }

    /// <summary>A bound value's text (a string, or an interval's text), which the value writers parse.</summary>
    internal static string ValueToString(object value)
    {
      return value as string ?? Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>A slot's long-value callback (ColumnInfo2.Converter): its context is the LobChunk, whose next piece it opens.</summary>
    internal static int BindLob(object context, IntPtr index, int row, out LobChunk chunk)
    {
      chunk = context as LobChunk;
      if (chunk != null)
        chunk.a();
      return -24200;
    }

    public OracleDbType OracleDbType
    {
      get { return typeSet ? oracleDbType : FromValue(Value); }
      set
      {
        oracleDbType = value;
        typeSet = true;
        SetCollectionModified();
      }
    }

    public override DbType DbType
    {
      get
      {
        switch (OracleDbType)
        {
          case OracleDbType.Integer: return DbType.Int32;
          case OracleDbType.Number: return DbType.Decimal;
          case OracleDbType.Float: return DbType.Single;
          case OracleDbType.Double: return DbType.Double;
          case OracleDbType.Date: return DbType.DateTime;
          case OracleDbType.TimeStamp: case OracleDbType.TimeStampLTZ: return DbType.DateTime;
          case OracleDbType.TimeStampTZ: return DbType.DateTimeOffset;
          case OracleDbType.Raw: case OracleDbType.LongRaw: case OracleDbType.Blob: case OracleDbType.BFile: return DbType.Binary;
          case OracleDbType.Boolean: return DbType.Boolean;
          case OracleDbType.NVarChar: case OracleDbType.NChar: case OracleDbType.NClob: return DbType.String;
          case OracleDbType.VarChar: case OracleDbType.Char: case OracleDbType.Long: case OracleDbType.Clob: case OracleDbType.RowId: return DbType.AnsiString;
          default: return DbType.Object;
        }
      }
      set
      {
        switch (value)
        {
          case DbType.Byte: case DbType.SByte: case DbType.Int16: case DbType.Int32: case DbType.UInt16: OracleDbType = OracleDbType.Integer; break;
          case DbType.Int64: case DbType.UInt32: case DbType.UInt64: case DbType.Decimal: case DbType.Currency: case DbType.VarNumeric: OracleDbType = OracleDbType.Number; break;
          case DbType.Single: OracleDbType = OracleDbType.Float; break;
          case DbType.Double: OracleDbType = OracleDbType.Double; break;
          case DbType.Date: OracleDbType = OracleDbType.Date; break;
          case DbType.DateTime: case DbType.DateTime2: case DbType.Time: OracleDbType = OracleDbType.TimeStamp; break;
          case DbType.DateTimeOffset: OracleDbType = OracleDbType.TimeStampTZ; break;
          case DbType.Binary: OracleDbType = OracleDbType.Blob; break;
          case DbType.Guid: OracleDbType = OracleDbType.Raw; break;
          case DbType.Boolean: OracleDbType = OracleDbType.Boolean; break;
          case DbType.String: case DbType.StringFixedLength: OracleDbType = OracleDbType.NVarChar; break;
          case DbType.AnsiString: case DbType.AnsiStringFixedLength: OracleDbType = OracleDbType.VarChar; break;
          case DbType.Xml: OracleDbType = OracleDbType.Xml; break;
          default: OracleDbType = OracleDbType.Object; break;
        }
      }
    }

    private static OracleDbType FromValue(object value)
    {
      if (value is int || value is short || value is byte) return OracleDbType.Integer;
      if (value is long || value is decimal) return OracleDbType.Number;
      if (value is float) return OracleDbType.Float;
      if (value is double) return OracleDbType.Double;
      if (value is DateTime) return OracleDbType.TimeStamp;
      if (value is DateTimeOffset) return OracleDbType.TimeStampTZ;
      if (value is byte[] || value is Guid) return OracleDbType.Raw;
      if (value is bool) return OracleDbType.Boolean;
      return OracleDbType.VarChar;
    }

    public override void ResetDbType()
    {
      typeSet = false;
    }

    /// <summary>The elements of a PL/SQL table bound to this parameter (0: a single value).</summary>
    public int ArrayLength { get; set; }

    /// <summary>The name of the object type an Object parameter holds.</summary>
    public string ObjectTypeName { get; set; }

    public object Clone()
    {
      OracleParameter copy = new OracleParameter(ParameterName, Value);
      copy.typeSet = typeSet;
      copy.oracleDbType = oracleDbType;
      copy.Direction = Direction;
      copy.Size = Size;
      copy.IsNullable = IsNullable;
      copy.SourceColumn = SourceColumn;
      copy.SourceVersion = SourceVersion;
      copy.ArrayLength = ArrayLength;
      copy.ObjectTypeName = ObjectTypeName;
      return copy;
    }
  }
}
