namespace Devart.Data.Magento
{
  /// <summary>
  /// A store field's native type, kept in the column's NativeType as its number. The REST request builder and
  /// reader read 1 and 2 as the enumerations (whose values are lists), 9 as a JSON object and 10 as a JSON array, and the SOAP writer 8 as a string array;
  /// the other values are only compared by name. Int, Double and ArrayOfString are the SOAP API's types, Binary the REST API's.
  /// </summary>
  internal enum MagentoNativeType
  {
    String = 0,
    Enum = 1,
    MultiEnum = 2,
    Boolean = 3,
    Integer = 4,
    Decimal = 5,
    Date = 6,
    DateTime = 7,
    ArrayOfString = 8,
    JsonObject = 9,
    JsonArray = 10,
    Int = 11,
    Double = 12,
    Binary = 13
  }
}
