namespace Devart.Data.Marketo
{
  /// <summary>
  /// A field's type as the service names it in a describe answer ("dataType", read by name with
  /// case ignored), with the two content kinds that the provider's own tables use.
  /// </summary>
  internal enum MarketoNativeType
  {
    Boolean,
    Currency,
    Date,
    DateTime,
    Email,
    Float,
    Integer,
    Phone,
    String,
    Text,
    Url,
    Reference,
    Array,
    Formula,
    Percent,
    Textarea,
    Score,
    BinaryContent,
    StringContent
  }
}
