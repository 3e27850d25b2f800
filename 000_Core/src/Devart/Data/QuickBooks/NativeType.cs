namespace Devart.Data.QuickBooks
{
  /// <summary>
  /// The QuickBooks service's field types, as the schema declares its columns with them and maps
  /// them onto DbType (references, their name attributes, arrays and enums are carried as strings).
  /// Columns keep it as their NativeType number.
  /// </summary>
  internal enum NativeType
  {
    String = 1,
    Boolean,
    Date,
    Datetime,
    Integer,
    Double,
    Reference,
    Attr,
    Array,
    Enum
  }
}
