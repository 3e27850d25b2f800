/*
 * Presents a table destination restricted to one schema. Existing objects get a name only when
 * their schema matches Schema, and new table names are built from the database, schema and table
 * parts, each validated with quoting.
 */
using Devart.SytaTor;
using Devart.SytaTor.UI.Presenters;
using Devart.Shell;

namespace Devart.SytaTor.SqlServer
{
  public class TableDestinationWithSchemaPresenter : TableDestinationPresenter, ITableDestinationWithSchemaPresenter
  {
    public string Schema { get; set; }

    public TableDestinationWithSchemaPresenter(IIocContainer container) : base(container)
    {
    }

    protected override string GetObjectName(IDbObject dbObject)
    {
      // The comparison is ordinal and case-sensitive, so "Sales" and "sales" differ and objects in
      // the other schema get null.
      if (string.CompareOrdinal(dbObject.SchemaName, Schema) == 0)
        return dbObject.Name;

      return null;
    }

    public override string GetNewObjectName(string tableName)
    {
      return NameConverter.Build(NameConverter.Validate(DatabaseName, ValidateOptions.UseQuotedString),
        NameConverter.Validate(Schema, ValidateOptions.UseQuotedString), NameConverter.Validate(tableName, ValidateOptions.UseQuotedString));
    }
  }
}
