namespace Devart.Data
{
  /// <summary>
  /// A relation from a field of one object to a field of another (ForeignKeyInfo implements it).
  /// </summary>
  internal interface IKey : ISerializable
  {
    string Name { get; }

    ISchemaProvider Object { get; }

    ColumnMetadata Field { get; }

    string RelatedObject { get; }

    string RelatedField { get; }

    string ForeignKeyName { get; }

    bool Polymorphic { get; }

    bool CascadeDelete { get; }

    string[] ReferenceTo { get; }
  }
}
