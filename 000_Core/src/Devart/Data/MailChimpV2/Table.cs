namespace Devart.Data.MailChimpV2
{
  /// <summary>
  /// A MailChimp (API 2.0) table as MailChimpSchemaBuilder creates and fills it: a table definition
  /// with the flag the schema sets on it (AddTable, GetTableAndSetFlag).
  /// </summary>
  internal class Table : EntityDefinition
  {
    internal Table(SchemaObjectCache schema)
      : base(schema)
    {
    }

    internal bool Flag { get; set; }
  }
}
