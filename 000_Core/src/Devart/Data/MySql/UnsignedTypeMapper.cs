namespace Devart.Data.MySql
{
  /// <summary>
  /// The parameter type of a routine parameter declared UNSIGNED: the next wider signed type
  /// that holds every value of it (TINYINT UNSIGNED is SmallInt, SMALLINT and MEDIUMINT UNSIGNED
  /// are Int, INT UNSIGNED is BigInt, BIGINT UNSIGNED is Decimal); other types stay as they are.
  /// </summary>
  internal static class UnsignedTypeMapper
  {
    public static MySqlType ToUnsigned(MySqlType type, string typeName)
    {
      switch (type)
      {
        case MySqlType.TinyInt:
          return typeName == "BOOL" || typeName == "BOOLEAN" ? type : MySqlType.SmallInt;
        case MySqlType.SmallInt:
          return MySqlType.Int;
        case MySqlType.Int:
          return typeName == "MEDIUMINT" ? MySqlType.Int : MySqlType.BigInt;
        case MySqlType.BigInt:
          return MySqlType.Decimal;
        default:
          return type;
      }
    }
  }
}
