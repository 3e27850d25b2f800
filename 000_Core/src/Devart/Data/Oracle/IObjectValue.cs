namespace Devart.Data.Oracle
{
  /// <summary>
  /// An Oracle object instance, which no file declares. The OCI object (ObjectValue) and the object
  /// wrapper (OracleRecordWrapper) implement it; the wrapper reads and writes its inner value through
  /// these members, and the value readers hand object columns back as this type.
  /// </summary>
  internal interface IObjectValue
  {
    object GetAt(ObjectAttribute attribute);

    void SetAt(ObjectAttribute attribute, object value);

    object GetField(ObjectAttribute attribute);

    void RemoveAt(ObjectAttribute attribute);
  }
}
