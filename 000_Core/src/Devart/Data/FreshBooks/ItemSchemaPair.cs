namespace Devart.Data.FreshBooks
{
  /// <summary>
  /// The body of a FreshBooks write request (088 DateFormatSettings, a JSON text with placeholders, and
  /// RecordJsonExporter, a record read back and rewritten): its JSON for a row's parameters, and the id of the
  /// row it writes, taken from the parameter set with SetIdColumnIndex.
  /// </summary>
  internal interface ItemSchemaPair : IValueProvider
  {
    void SetIdColumnIndex(int index);

    T GetId<T>(IParameterCollection command);
  }
}
