namespace Devart.Data.Oracle
{
  /// <summary>
  /// One bind or column slot of a statement, which no file holds; written from its users. Its callers
  /// name the same slot fields in several ways: the bind name is Name, ParameterName (TypeShapeLoader) and
  /// dqk; the Oracle type code is DataType, TypeCode and c; the indicator, value offset and value length in
  /// the data buffer are IndicatorOffset/IndOffset/o, ValueOffset/Offset/m and ValueLength/BufferSize/n; the
  /// object type's statement is ObjectType and t (matched from the statements that RefDereferencer,
  /// OracleLobLocator and Data bind the same way). Each such name reads and writes the one field.
  /// </summary>
  internal struct ColumnInfo2
  {
    public string Name;
    public short DataType;
    public int IndicatorOffset;
    public int ValueOffset;
    public int ValueLength;
    public object ObjectType;
    public int Size;
    public byte Direction;
    public byte Flags;
    public int CharsetForm;
    public int Precision;
    public int Scale;
    public bool HasDefault;
    public bool IsNullable;
    public int CollectionKind;
    public string ObjectTypeName;
    public string RecordTypeName;
    public int MaxLength;
    public int RowSize;
    public int RowStride;
    public int LengthOffset;
    public int LengthSize;
    public int IndSize;
    public int TypeMode;
    public int Length;

    public ColumnInfo2(string name)
      : this()
    {
      Name = name;
    }

    public string ParameterName { get { return Name; } set { Name = value; } }

    public string dqk { get { return Name; } set { Name = value; } }

    public short TypeCode { get { return DataType; } set { DataType = value; } }

    public short c { get { return DataType; } set { DataType = value; } }

    public int IndOffset { get { return IndicatorOffset; } set { IndicatorOffset = value; } }

    public int o { get { return IndicatorOffset; } set { IndicatorOffset = value; } }

    public int Offset { get { return ValueOffset; } set { ValueOffset = value; } }

    public int m { get { return ValueOffset; } set { ValueOffset = value; } }

    public int BufferSize { get { return ValueLength; } set { ValueLength = value; } }

    public int n { get { return ValueLength; } set { ValueLength = value; } }

    public object t { get { return ObjectType; } set { ObjectType = value; } }
  }
}
