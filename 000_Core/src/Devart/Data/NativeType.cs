namespace Devart.Data
{
  /// <summary>
  /// The FreshBooks services' field types, as both FreshBooks models declare their columns with
  /// them and map them onto DbType (Enum and Array are carried as strings).
  /// </summary>
  internal enum NativeType
  {
    String = 1,
    Boolean,
    Integer,
    Decimal,
    Date,
    Datetime,
    Enum,
    Array
  }
}
