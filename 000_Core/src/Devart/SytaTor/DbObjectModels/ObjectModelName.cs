namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>
  /// The name a reader gives a new object model: empty until the reader sets the model's Name, read through the
  /// provider's name converter.
  /// </summary>
  public class ObjectModelName
  {
    public ObjectModelName(ISchemaObjectNameConverter nameConverter)
    {
      NameConverter = nameConverter;
    }

    public ISchemaObjectNameConverter NameConverter { get; }

    public string Value { get; set; } = string.Empty;

    public static implicit operator string(ObjectModelName name) => name?.Value;
  }
}
