using System;
using System.Data;
using System.Data.Common;

namespace Devart.Data.MySql
{
  /// <summary>
  /// A parameter of a MySQL command (MySqlCommand.NewParameter, CreateDbParameter): its name,
  /// value, direction and MySQL type. A type that was not set follows the value (a string is
  /// VarChar, an int Int, a DateTime DateTime...), and the DbType and the MySQL type follow each
  /// other. The statement preparer reads the value as f(), the type as c() and a copy as a().
  /// </summary>
  internal class CommandParameter : DbParameter, ICloneable
  {
    private string parameterName = string.Empty;
    private object value;
    private ParameterDirection direction = ParameterDirection.Input;
    private MySqlType mySqlType;
    private bool typeSet;
    private int size;
    private bool isNullable;
    private string sourceColumn = string.Empty;
    private bool sourceColumnNullMapping;
    private DataRowVersion sourceVersion = DataRowVersion.Current;

    public CommandParameter()
    {
    }

    public CommandParameter(string parameterName, object value)
    {
      ParameterName = parameterName;
      this.value = value;
    }

    public override string ParameterName
    {
      get { return parameterName; }
      set { parameterName = value ?? string.Empty; }
    }

    public override object Value
    {
      get { return value; }
      set { this.value = value; }
    }

    public override ParameterDirection Direction
    {
      get { return direction; }
      set { direction = value; }
    }

    public MySqlType MySqlType
    {
      get { return typeSet ? mySqlType : TypeOfValue(value); }
      set
      {
        mySqlType = value;
        typeSet = true;
      }
    }

    public MySqlType GetMySqlType()
    {
      return MySqlType;
    }

    public void SetMySqlType(MySqlType value)
    {
      MySqlType = value;
    }

    public override DbType DbType
    {
      get { return ToDbType(MySqlType); }
      set { MySqlType = FromDbType(value); }
    }

    public override void ResetDbType()
    {
      typeSet = false;
    }

    public override int Size
    {
      get { return size; }
      set { size = value; }
    }

    public override bool IsNullable
    {
      get { return isNullable; }
      set { isNullable = value; }
    }

    public override string SourceColumn
    {
      get { return sourceColumn; }
      set { sourceColumn = value ?? string.Empty; }
    }

    public override bool SourceColumnNullMapping
    {
      get { return sourceColumnNullMapping; }
      set { sourceColumnNullMapping = value; }
    }

    public override DataRowVersion SourceVersion
    {
      get { return sourceVersion; }
      set { sourceVersion = value; }
    }

    public CommandParameter Clone()
    {
      CommandParameter copy = (CommandParameter)MemberwiseClone();
      ICloneable cloneable = value as ICloneable;
      if (cloneable != null)
        copy.value = cloneable.Clone();
      return copy;
    }

    object ICloneable.Clone()
    {
      return Clone();
    }

    public object f()
    {
      return Value;
    }

    public MySqlType c()
    {
      return MySqlType;
    }

    public CommandParameter a()
    {
      return Clone();
    }

    public override string ToString()
    {
      return parameterName;
    }

    /// <summary>The MySQL type that a value is sent as when no type was set (VarChar for a value it does not know).</summary>
    public static MySqlType TypeOfValue(object value)
    {
      if (value == null || value is DBNull || value is string || value is char[] || value is char || value is MySqlString)
        return MySqlType.VarChar;
      if (value is byte[] || value is MySqlBinary)
        return MySqlType.VarBinary;
      if (value is bool || value is byte || value is sbyte)
        return MySqlType.TinyInt;
      if (value is short || value is ushort)
        return MySqlType.SmallInt;
      if (value is int || value is uint)
        return MySqlType.Int;
      if (value is long || value is ulong)
        return MySqlType.BigInt;
      if (value is float)
        return MySqlType.Float;
      if (value is double)
        return MySqlType.Double;
      if (value is decimal || value is MySqlDecimal)
        return MySqlType.Decimal;
      if (value is DateTime || value is DateTimeOffset || value is MySqlDateTime)
        return MySqlType.DateTime;
      if (value is TimeSpan)
        return MySqlType.Time;
      if (value is Guid || value is MySqlGuid)
        return MySqlType.Guid;
      return MySqlType.VarChar;
    }

    public static DbType ToDbType(MySqlType type)
    {
      switch (type)
      {
        case MySqlType.BigInt: return DbType.Int64;
        case MySqlType.Binary:
        case MySqlType.VarBinary:
        case MySqlType.Blob:
        case MySqlType.Geometry: return DbType.Binary;
        case MySqlType.Bit: return DbType.UInt64;
        case MySqlType.Char: return DbType.StringFixedLength;
        case MySqlType.Date: return DbType.Date;
        case MySqlType.DateTime:
        case MySqlType.TimeStamp: return DbType.DateTime;
        case MySqlType.Decimal: return DbType.Decimal;
        case MySqlType.Double: return DbType.Double;
        case MySqlType.Float: return DbType.Single;
        case MySqlType.Int: return DbType.Int32;
        case MySqlType.SmallInt:
        case MySqlType.Year: return DbType.Int16;
        case MySqlType.Time: return DbType.Time;
        case MySqlType.TinyInt: return DbType.SByte;
        case MySqlType.Guid: return DbType.Guid;
        default: return DbType.String;
      }
    }

    public static MySqlType FromDbType(DbType type)
    {
      switch (type)
      {
        case DbType.AnsiStringFixedLength:
        case DbType.StringFixedLength: return MySqlType.Char;
        case DbType.Binary: return MySqlType.VarBinary;
        case DbType.Boolean:
        case DbType.Byte:
        case DbType.SByte: return MySqlType.TinyInt;
        case DbType.Int16:
        case DbType.UInt16: return MySqlType.SmallInt;
        case DbType.Int32:
        case DbType.UInt32: return MySqlType.Int;
        case DbType.Int64: return MySqlType.BigInt;
        case DbType.UInt64: return MySqlType.Bit;
        case DbType.Single: return MySqlType.Float;
        case DbType.Double: return MySqlType.Double;
        case DbType.Currency:
        case DbType.Decimal:
        case DbType.VarNumeric: return MySqlType.Decimal;
        case DbType.Date: return MySqlType.Date;
        case DbType.Time: return MySqlType.Time;
        case DbType.DateTime:
        case DbType.DateTime2:
        case DbType.DateTimeOffset: return MySqlType.DateTime;
        case DbType.Guid: return MySqlType.Guid;
        case DbType.Object: return MySqlType.Blob;
        default: return MySqlType.VarChar;
      }
    }
  }
}
