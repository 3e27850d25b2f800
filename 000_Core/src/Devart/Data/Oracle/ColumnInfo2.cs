namespace Devart.Data.Oracle
{
  /// <summary>
  /// One bind or column slot of a statement, which no file holds; written from its users. Its callers
  /// name the same slot fields in several ways: the bind name is Name, ParameterName (TypeShapeLoader) and
  /// dqk; the Oracle type code is DataType, TypeCode and c; the indicator, value offset and value length in
  /// the data buffer are IndicatorOffset/IndOffset/o, ValueOffset/Offset/m and ValueLength/BufferSize/n; the
  /// object type's statement is ObjectType and t (matched from the statements that RefDereferencer,
  /// OracleLobLocator and Data bind the same way). Each such name reads and writes the one field.
  /// The row reader and the bind describe name more of them: the strides of a row in the buffer
  /// (value RowStride/q, indicator IndSize/RowSize/r, length LengthSize/s; the length's offset
  /// LengthOffset/p), the declared size Size/d, the charset form CharsetForm/h, the precision and
  /// scale e and f, and the object type's qualified name ObjectTypeName/v.
  /// </summary>
  internal partial struct ColumnInfo2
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

    public int q { get { return RowStride; } set { RowStride = value; } }

    public int r { get { return IndSize; } set { IndSize = value; } }

    public int RowSize { get { return IndSize; } set { IndSize = value; } }

    public int s { get { return LengthSize; } set { LengthSize = value; } }

    public int p { get { return LengthOffset; } set { LengthOffset = value; } }

    public int d { get { return Size; } set { Size = value; } }

    public int h { get { return CharsetForm; } set { CharsetForm = value; } }

    public int e { get { return Precision; } set { Precision = value; } }

    public int f { get { return Scale; } set { Scale = value; } }

    public string v { get { return ObjectTypeName; } set { ObjectTypeName = value; } }

    /// <summary>An array bind's element count (sent before its elements), its largest count, and
    /// where in the row buffer a read count is kept (0: nowhere).</summary>
    public int aa;
    public int ab;
    public int ac;

    /// <summary>The bind describe's remaining slots: a byte the reply leaves 0, the largest character
    /// length, and the flag read before the bind's name.</summary>
    public byte g;
    public int i;
    public bool j;
  }
}
