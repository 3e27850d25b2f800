namespace Devart.Data.MySql
{
  /// <summary>
  /// Type of a result column: the MySQL protocol's field type codes (0-16, 245-255), then the
  /// provider's own refinements that ColumnMetadata gives a column from its flags and length
  /// (unsigned, boolean, text, binary, GUID) and that prepared results give their temporal
  /// columns (binary encoded).
  /// </summary>
  internal enum MySqlFieldType
  {
    Decimal = 0,
    Tiny = 1,
    Short = 2,
    Long = 3,
    Float = 4,
    Double = 5,
    Null = 6,
    TimeStamp = 7,
    LongLong = 8,
    Int24 = 9,
    Date = 10,
    Time = 11,
    DateTime = 12,
    Year = 13,
    NewDate = 14,
    Varchar = 15,
    Bit = 16,
    Json = 245,
    NewDecimal = 246,
    Enum = 247,
    Set = 248,
    TinyBlob = 249,
    MediumBlob = 250,
    LongBlob = 251,
    Blob = 252,
    VarString = 253,
    String = 254,
    Geometry = 255,
    UTiny = 257,
    UShort = 258,
    ULong = 259,
    ULongLong = 264,
    UInt24 = 265,
    Boolean = 300,
    TinyBoolean = 301,
    Text = 302,
    Binary = 303,
    VarBinary = 304,
    Guid = 305,
    PreparedDate = 310,
    PreparedTime = 311,
    PreparedDateTime = 312,
    PreparedTimeStamp = 313
  }
}
