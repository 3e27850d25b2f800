namespace Devart.Data.MailChimpV2
{
  /// <summary>
  /// A MailChimp (API 2.0) table as MailChimpSchemaBuilder creates and fills it: a table definition
  /// with the flag the schema sets on it (AddTable, GetTableAndSetFlag): the tables that page their
  /// results, so a LIMIT is sent to the service (CheckLimit).
  /// </summary>
  internal class Table : EntityDefinition
  {
    internal Table(SchemaObjectCache schema)
      : base(schema)
    {
    }

    internal bool Flag { get; set; }

    internal bool CheckLimit() { return Flag; }

    // Its columns are MailChimpFields (the schema's AddColumn casts them), as ApiTableInfo's are ApiFieldInfos.
    protected override ColumnDefinition CreateField()
    {
      return new MailChimpField();
    }
  }
}
