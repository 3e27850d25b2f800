namespace Devart.Data
{
  /// <summary>
  /// One allowed value of an enumerated column (ColumnDefinition.Columns, ColumnInfo.EnumValues):
  /// Name is what is shown and matched, Value what is stored. NamedValue implements it; it is
  /// stored with the column through ISerializable.
  /// </summary>
  internal interface EnumValueInfo : ISerializable
  {
    string Name { get; }

    string Value { get; }
  }
}
