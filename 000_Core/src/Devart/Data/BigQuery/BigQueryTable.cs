using System.IO;

namespace Devart.Data.BigQuery
{
  /// <summary>
  /// A warehouse table as the BigQuery schema provider, the information schema builder and the column lookup
  /// read it (no file holds the class): 080's EntityDefinition with the project, dataset and table it names,
  /// its columns NestedColumnSchema; the names are kept with the cached definition.
  /// </summary>
  internal class BigQueryTable : EntityDefinition
  {
    internal BigQueryTable(SchemaObjectCache cache)
      : base(cache)
    {
    }

    internal string Project { get; set; }

    internal string DataSet { get; set; }

    internal string Table { get; set; }

    /// <summary>"dataset.table", the name a query gives the table.</summary>
    internal string GetQualifiedName()
    {
      return DataSet + "." + Table;
    }

    /// <summary>Adds a column read back from the cache (NestedColumnSchema.Read) under its own name.</summary>
    internal void AddColumn(ColumnDefinition column)
    {
      column.a(this);
      fields.Add(column.Name.ToUpper(), column);
    }

    protected override ColumnDefinition CreateField()
    {
      return new NestedColumnSchema();
    }

    public override void Read(BinaryReader reader)
    {
      base.Read(reader);
      Project = reader.ReadString();
      DataSet = reader.ReadString();
      Table = reader.ReadString();
    }

    public override void Write(BinaryWriter writer)
    {
      base.Write(writer);
      writer.Write(Project ?? "");
      writer.Write(DataSet ?? "");
      writer.Write(Table ?? "");
    }
  }
}
