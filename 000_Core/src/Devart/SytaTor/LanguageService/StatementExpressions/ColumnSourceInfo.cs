using System;
using System.Collections.Generic;

namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>
  /// A column that a statement offers its clause editors (select list, values, criteria): its name, its alias and
  /// the source it comes from (database, schema, table and the table's alias). Written from 004's editors, which list
  /// these by table and show each with the shortest name of its source that suffices.
  /// </summary>
  public class ColumnSourceInfo
  {
    private readonly SchemaObjectNameConverter nameConverter;
    private readonly string database;
    private readonly string schema;
    private readonly string table;
    private readonly string tableAlias;
    private readonly bool fromSubquery;

    public ColumnSourceInfo(SchemaObjectNameConverter nameConverter, string database, string schema, string table, string columnName,
      string columnAlias, string tableAlias, ColumnSourceType sourceType, bool fromSubquery)
    {
      this.nameConverter = nameConverter;
      this.database = database;
      this.schema = schema;
      this.table = table;
      ColumnName = columnName;
      ColumnAlias = columnAlias;
      this.tableAlias = tableAlias;
      SourceType = sourceType;
      this.fromSubquery = fromSubquery;
    }

    public string ColumnName { get; private set; }

    public string ColumnAlias { get; private set; }

    public ColumnSourceType SourceType { get; private set; }

    /// <summary>The column's name as the provider writes it (quoted where it must be).</summary>
    public string ValidatedName
    {
      get { return nameConverter != null ? nameConverter.Validate(ColumnName) : ColumnName; }
    }

    /// <summary>The column's name qualified by its source (its alias, else its table), as the provider writes it.</summary>
    public string FullValidatedName
    {
      get
      {
        string source = GetSufficientSourceName(null, false);
        return string.IsNullOrEmpty(source) ? ValidatedName : source + "." + ValidatedName;
      }
    }

    /// <summary>
    /// The source's name as a reader needs it: the table's alias where it has one (unless the full name is asked
    /// for), else schema and table, with the database before them where it is not the current one.
    /// </summary>
    /// <summary>The column's name after the least of its source that names it in the current database.</summary>
    public string GetSufficientName(string currentDatabase, bool fullName)
    {
      string source = GetSufficientSourceName(currentDatabase, fullName);
      return string.IsNullOrEmpty(source) ? ValidatedName : source + "." + ValidatedName;
    }

    public string GetSufficientSourceName(string currentDatabase, bool fullName)
    {
      if (!fullName && (!string.IsNullOrEmpty(tableAlias) || fromSubquery))
        return tableAlias ?? string.Empty;
      var parts = new List<string>();
      if (!string.IsNullOrEmpty(database) && (fullName || !string.Equals(database, currentDatabase, StringComparison.OrdinalIgnoreCase)))
        parts.Add(database);
      if (!string.IsNullOrEmpty(schema))
        parts.Add(schema);
      if (!string.IsNullOrEmpty(table))
        parts.Add(table);
      return nameConverter != null ? nameConverter.Build(parts.ToArray()) : string.Join(".", parts);
    }
  }
}
