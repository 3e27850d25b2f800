namespace Devart.Data.MailChimp
{
  /// <summary>
  /// A MailChimp field's native type, kept in the column's NativeType as its number. The readers and
  /// request builders read 1 as the enumeration (its text is mapped to the enumeration's names), 2 and 8
  /// as a JSON object, 9 as a JSON array and 4 as the number whose default is -1; the other values are
  /// only compared by name.
  /// </summary>
  internal enum MailChimpNativeType
  {
    String = 0,
    Enum = 1,
    Address = 2,
    Boolean = 3,
    Long = 4,
    Double = 5,
    Date = 6,
    DateTime = 7,
    JsonObject = 8,
    JsonArray = 9,
    Json = 10
  }
}
