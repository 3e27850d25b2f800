namespace Devart.Data.ExactTarget
{
  /// <summary>
  /// The ExactTarget field types that MetadataLoader reads from the service's descriptions (the
  /// WSDL's scalar types, a data extension field's type name) and maps to DbTypes.
  /// </summary>
  internal enum ExactTargetNativeType
  {
    String,
    Int16,
    Int32,
    Int64,
    Boolean,
    Double,
    Decimal,
    DateTime,
    Date,
    Time,
    Guid,
    ByteA,
    Object,
    Enum
  }
}
