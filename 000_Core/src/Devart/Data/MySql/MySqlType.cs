namespace Devart.Data.MySql
{
  /// <summary>
  /// Server type of a parameter or column. No value is 0: a type name that the keyword tables do
  /// not know leaves default(MySqlType), which Enum.IsDefined then rejects (MySqlCommand's
  /// routine parameters); a routine's JSON result is given as 13, Text.
  /// </summary>
  internal enum MySqlType
  {
    BigInt = 1,
    Binary = 2,
    Bit = 3,
    Blob = 4,
    Char = 5,
    Date = 6,
    DateTime = 7,
    Decimal = 8,
    Double = 9,
    Float = 10,
    Int = 11,
    SmallInt = 12,
    Text = 13,
    Time = 14,
    TimeStamp = 15,
    TinyInt = 16,
    VarBinary = 17,
    VarChar = 18,
    Year = 19,
    Guid = 20,
    Geometry = 21,
    Json = 22
  }
}
