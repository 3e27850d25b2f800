/*
 * Answers ADO.NET GetSchema requests by building DataTables that describe the data source, its
 * types, and the objects, columns, keys and relations held in a column collection. GetSchemaTable
 * is the single entry point. It takes the schema collection from the wrapped pooled connection,
 * normalizes the requested collection name and dispatches to one builder per collection. The fixed
 * collections (data source information, data types, reserved words, restrictions and the
 * collection list) come from constants or library enums. The others walk the non-hidden objects
 * and fields of that schema and filter them by the caller's restriction values. Index tables reuse
 * the primary-key and unique-key fillers, and every builder returns a table with invariant locale
 * and accepted changes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using Devart.Common.Devart.Data.SqlShim1294312;
using Devart.Data.SqlShim;

namespace Devart.Data
{
  // Class provides metadata information.
  internal class SqlMetaDataProvider : ConnectionOwner
  {
    /// <summary>
    /// Product name supplied by the constructor; it is written unchanged into the
    /// DataSourceProductName cell and is not read anywhere else here.
    /// </summary>
    private string productName;

    /// <summary>
    /// Only the product name is kept; the base owner is created with a null first argument and two
    /// empty strings.
    /// </summary>
    public SqlMetaDataProvider(string productName)
      : base(null, string.Empty, string.Empty)
    {
      this.productName = productName;
    }

    /// <summary>
    /// Restriction arrays are passed through untouched to the builders. They read position 0 as a
    /// table name, position 1 as a column or key name and, for foreign keys, position 2 as the
    /// referenced table; null or empty entries mean no filter.
    /// </summary>
    public override DataTable GetSchemaTable(DbConnection connection, PooledConnection pooledConnection, string collectionName, string[] restrictions)
    {
      // The inner connection's Parameters collection serves as the schema source for every
      // object-level collection. The cast runs before the name is checked, so the pooled
      // connection has to be a WrappedConnection even when only the collection list is requested.
      var command = ((WrappedConnection)pooledConnection).GetInnerConnection();
      var schema = command.Parameters;
      // A null or empty collection name returns the collection list, the same as asking for
      // MetaDataCollections.
      if (string.IsNullOrEmpty(collectionName)) return MetaDataCollections();
      bool testMode = false;
      // Lower-casing with the invariant culture makes the switch below case-insensitive, so
      // Columns and COLUMNS reach the same builder.
      string name = collectionName.ToLowerInvariant();
      // The nine-character prefix testmode_ is stripped and remembered; for example
      // TestMode_Columns becomes columns with testMode set. Only the Columns builder reads the
      // flag, and every other collection ignores it.
      if (name.StartsWith("testmode_", StringComparison.InvariantCulture))
      {
        name = name.Substring(9);
        testMode = true;
      }

      // Names that match no case, including a testmode_ prefix on an unknown collection, fall
      // through to the ArgumentException, whose message carries the name as the caller passed it.
      switch (name)
      {
        case "datasourceinformation":
          return this.DataSourceInformation(connection);
        case "datatypes":
          return this.DataTypes();
        case "metadatacollections":
          return this.MetaDataCollections();
        case "reservedwords":
          return this.ReservedWords();
        case "restrictions":
          return this.Restrictions();
        case "parentrelations":
          return this.ParentRelations(restrictions, schema);
        case "childrelations":
          return this.ChildRelations(restrictions, schema);
        case "enums":
          return this.Enums(restrictions, schema);
        case "tables":
          return this.Tables(restrictions, schema);
        case "columns":
          return this.Columns(restrictions, schema, testMode);
        case "indexes":
          return this.Indexes(restrictions, schema);
        case "indexcolumns":
          return this.IndexColumns(restrictions, schema);
        case "primarykeys":
          return this.PrimaryKeys(restrictions, schema);
        case "primarykeycolumns":
          return this.PrimaryKeyColumns(restrictions, schema);
        case "uniquekeys":
          return this.UniqueKeys(restrictions, schema);
        case "uniquekeycolumns":
          return this.UniqueKeyColumns(restrictions, schema);
        case "foreignkeys":
          return this.ForeignKeys(restrictions, schema);
        case "foreignkeycolumns":
          return this.ForeignKeyColumns(restrictions, schema);
      }

      throw new ArgumentException(ResourceMessages.GetString("RequestedCollectionNotDefined", collectionName));
    }

    /// <summary>
    /// Lists the advertised collections with their restriction counts. The counts line up with the
    /// rows Restrictions emits per collection; for example ForeignKeys has 3, matching its
    /// TableName, ForeignKeyName and ReferencedTable rows, so changing either method means changing
    /// the other.
    /// </summary>
    public DataTable MetaDataCollections()
    {
      DataTable table = new DataTable(DbMetaDataCollectionNames.MetaDataCollections);
      table.Locale = CultureInfo.InvariantCulture;

      // Create Columns
      table.Columns.Add(DbMetaDataColumnNames.CollectionName, typeof(string));
      table.Columns.Add(DbMetaDataColumnNames.NumberOfRestrictions, typeof(int));
      // Load mode suspends notifications and index maintenance while rows are added; AcceptChanges
      // then marks every row Unchanged so consumers see no pending edits.
      table.BeginLoadData();

      //Add rows
      table.Rows.Add(DbMetaDataCollectionNames.DataSourceInformation, 0);
      table.Rows.Add(DbMetaDataCollectionNames.DataTypes, 0);
      table.Rows.Add(DbMetaDataCollectionNames.MetaDataCollections, 0);
      table.Rows.Add(DbMetaDataCollectionNames.Restrictions, 0);
      table.Rows.Add(DbMetaDataCollectionNames.ReservedWords, 0);
      table.Rows.Add("Tables", 1);
      table.Rows.Add("Columns", 2);
      table.Rows.Add("Indexes", 2);
      table.Rows.Add("IndexColumns", 2);
      table.Rows.Add("PrimaryKeys", 2);
      table.Rows.Add("PrimaryKeyColumns", 2);
      table.Rows.Add("UniqueKeys", 2);
      table.Rows.Add("UniqueKeyColumns", 2);
      table.Rows.Add("ForeignKeys", 3);
      table.Rows.Add("ForeignKeyColumns", 3);

      // Finish with it
      table.AcceptChanges();
      table.EndLoadData();

      return table;
    }

    /// <summary>
    /// Returns a single row describing the server and the SQL dialect the command text uses. The
    /// connection is used twice: ServerVersion gives the raw version, and a cast to DataConnection
    /// whose OpenConnection result supplies the normalized version string, so the connection must
    /// be of that type at call time.
    /// </summary>
    public DataTable DataSourceInformation(DbConnection connection)
    {
      DataTable table = new DataTable(DbMetaDataCollectionNames.DataSourceInformation);
      table.Locale = CultureInfo.InvariantCulture;

      // Create Columns
      table.Columns.Add(DbMetaDataColumnNames.DataSourceProductName, typeof(string));
      table.Columns.Add(DbMetaDataColumnNames.DataSourceProductVersion, typeof(string));
      table.Columns.Add(DbMetaDataColumnNames.DataSourceProductVersionNormalized, typeof(string));
      table.Columns.Add(DbMetaDataColumnNames.ParameterMarkerFormat, typeof(string));
      table.Columns.Add(DbMetaDataColumnNames.ParameterMarkerPattern, typeof(string));
      table.Columns.Add(DbMetaDataColumnNames.ParameterNameMaxLength, typeof(int));
      table.Columns.Add(DbMetaDataColumnNames.ParameterNamePattern, typeof(string));
      table.Columns.Add(DbMetaDataColumnNames.StatementSeparatorPattern, typeof(string));
      table.Columns.Add(DbMetaDataColumnNames.StringLiteralPattern, typeof(string));
      table.Columns.Add(DbMetaDataColumnNames.NumberOfIdentifierParts, typeof(int));
      table.Columns.Add(DbMetaDataColumnNames.QuotedIdentifierPattern, typeof(string));

      // Populate
      table.BeginLoadData();
      DataRow row = table.NewRow();
      row[DbMetaDataColumnNames.DataSourceProductName] = this.productName;
      row[DbMetaDataColumnNames.DataSourceProductVersion] = connection.ServerVersion;
      row[DbMetaDataColumnNames.DataSourceProductVersionNormalized] = ((DataConnection) connection).OpenConnection().GetVersionString();
      // Parameters are written with a colon prefix, so a parameter named id appears as :id.
      row[DbMetaDataColumnNames.ParameterMarkerFormat] = ":{0}";
      // The marker pattern accepts either a colon or an at sign as prefix, then a letter,
      // underscore, at sign or hash, then further letters, digits and a few symbols; the lookahead
      // requires whitespace or end of text after the name.
      row[DbMetaDataColumnNames.ParameterMarkerPattern] = @"[:@][\p{Lo}\p{Lu}\p{Ll}\p{Lm}_@#][\p{Lo}\p{Lu}\p{Ll}\p{Lm}\p{Nd}\uff3f_@#\$]*(?=\s+|$)";
      row[DbMetaDataColumnNames.ParameterNameMaxLength] = 255;
      // The name pattern is the marker pattern without the prefix and anchored at the start, so it
      // validates a bare name such as id.
      row[DbMetaDataColumnNames.ParameterNamePattern] = @"^[\p{Lo}\p{Lu}\p{Ll}\p{Lm}_@#][\p{Lo}\p{Lu}\p{Ll}\p{Lm}\p{Nd}\uff3f_@#\$]*(?=\s+|$)";
      row[DbMetaDataColumnNames.StatementSeparatorPattern] = @";";
      // String literals are single-quoted with an embedded quote written twice, e.g. 'it''s'; the
      // quoted identifier pattern below uses the same doubling rule with double quotes.
      row[DbMetaDataColumnNames.StringLiteralPattern] = @"'(([^']|'')*)'";
      // One identifier part means names are single-part, with no schema or catalog qualifier
      // expected.
      row[DbMetaDataColumnNames.NumberOfIdentifierParts] = 1;
      row[DbMetaDataColumnNames.QuotedIdentifierPattern] = @"(([^""]|"""")*)";
      table.Rows.Add(row);

      // Finish with it
      table.AcceptChanges();
      table.EndLoadData();

      return table;
    }

    /// <summary>
    /// Emits one row per keyword in the order GetReservedKeywords returns them; the table has no
    /// key, so any repeated word would appear twice.
    /// </summary>
    public DataTable ReservedWords()
    {
      DataTable table = new DataTable(DbMetaDataCollectionNames.ReservedWords);
      table.Locale = CultureInfo.InvariantCulture;

      // Create Columns
      table.Columns.Add(DbMetaDataColumnNames.ReservedWord, typeof(string));

      // Populate
      table.BeginLoadData();
      foreach (string word in DataUtilities.GetReservedKeywords())
      {
        var row = table.NewRow();
        row[0] = word;
        table.Rows.Add(row);
      }

      // Finish with it
      table.AcceptChanges();
      table.EndLoadData();

      return table;
    }

    /// <summary>
    /// Builds one row per member of the System.Data.DbType enum, so the list follows the framework
    /// enum rather than the server's own types. TypeName and DataType come from DbTypeMapper,
    /// ProviderDbType is the enum's integer value, and no type is marked as a concurrency type.
    /// </summary>
    public DataTable DataTypes()
    {
      DataTable table = new DataTable(DbMetaDataCollectionNames.DataTypes);
      table.Locale = CultureInfo.InvariantCulture;

      // Create columns
      table.Columns.Add(DbMetaDataColumnNames.TypeName, typeof(string));
      table.Columns.Add(DbMetaDataColumnNames.ProviderDbType, typeof(int));
      table.Columns.Add(DbMetaDataColumnNames.DataType, typeof(string));
      table.Columns.Add(DbMetaDataColumnNames.IsConcurrencyType, typeof(bool));

      // Populate
      table.BeginLoadData();
      // Enum.GetValues returns the members sorted by their underlying values, so rows follow
      // DbType's numeric order.
      Array dbTypes = Enum.GetValues(typeof(DbType));
      foreach (DbType dbType in dbTypes)
      {
        var row = table.NewRow();
        string typeName = DbTypeMapper.ToString(dbType);
        row[DbMetaDataColumnNames.TypeName] = typeName;
        row[DbMetaDataColumnNames.ProviderDbType] = (int) dbType;
        row[DbMetaDataColumnNames.DataType] = DbTypeMapper.ToSystemType(dbType).FullName;
        row[DbMetaDataColumnNames.IsConcurrencyType] = false;
        table.Rows.Add(row);
      }

      // Finish with it
      table.AcceptChanges();
      table.EndLoadData();

      return table;
    }

    /// <summary>
    /// Describes, per collection, which positional restriction each builder reads.
    /// RestrictionNumber is the index into the restrictions array; for example a Columns request
    /// with { "Account", "Id" } filters table Account and column Id. The defaults are stored only
    /// as text, and the builders treat a missing or empty entry as no filter.
    /// </summary>
    public DataTable Restrictions()
    {
      DataTable result = new DataTable(DbMetaDataCollectionNames.Restrictions);
      result.Locale = CultureInfo.InvariantCulture;

      // Create columns
      result.Columns.Add(DbMetaDataColumnNames.CollectionName, typeof(string));
      result.Columns.Add("RestrictionName", typeof(string));
      result.Columns.Add("RestrictionDefault", typeof(string));
      // The column is typed string, so the integers added below are converted by the DataTable and
      // stored as text such as 0.
      result.Columns.Add("RestrictionNumber", typeof(string));

      // Populate
      result.BeginLoadData();

      // Rows
      result.Rows.Add("Tables", "TableName", "'%'", 0);
      result.Rows.Add("Columns", "TableName", "'%'", 0);
      result.Rows.Add("Columns", "ColumnName", "'%'", 1);
      result.Rows.Add("Indexes", "TableName", "'%'", 0);
      result.Rows.Add("Indexes", "IndexName", "'%'", 1);
      result.Rows.Add("IndexColumns", "TableName", "'%'", 0);
      result.Rows.Add("IndexColumns", "IndexName", "'%'", 1);
      result.Rows.Add("PrimaryKeys", "TableName", "'%'", 0);
      result.Rows.Add("PrimaryKeys", "PrimaryKeyName", "'%'", 1);
      result.Rows.Add("PrimaryKeyColumns", "TableName", "'%'", 0);
      result.Rows.Add("PrimaryKeyColumns", "PrimaryKeyName", "'%'", 1);
      result.Rows.Add("UniqueKeys", "TableName", "'%'", 0);
      result.Rows.Add("UniqueKeys", "UniqueKeyName", "'%'", 1);
      result.Rows.Add("UniqueKeyColumns", "TableName", "'%'", 0);
      result.Rows.Add("UniqueKeyColumns", "UniqueKeyName", "'%'", 1);
      result.Rows.Add("ForeignKeys", "TableName", "'%'", 0);
      result.Rows.Add("ForeignKeys", "ForeignKeyName", "'%'", 1);
      result.Rows.Add("ForeignKeys", "ReferencedTable", "'%'", 2);
      result.Rows.Add("ForeignKeyColumns", "TableName", "'%'", 0);
      result.Rows.Add("ForeignKeyColumns", "ForeignKeyName", "'%'", 1);
      result.Rows.Add("ForeignKeyColumns", "ReferencedTable", "'%'", 2);

      // Finish with it
      result.AcceptChanges();
      result.EndLoadData();

      return result;
    }

    /// <summary>
    /// Lists the non-hidden objects of the schema sorted by name, each with its capability flags. A
    /// non-empty restrictions[0] keeps only the object whose name equals it exactly (ordinal,
    /// case-sensitive), so a miss yields an empty table rather than an error.
    /// </summary>
    public DataTable Tables(string[] restrictions, IColumnCollection schema)
    {
      // Create the result table
      DataTable table = new DataTable("Tables");
      table.Locale = CultureInfo.InvariantCulture;
      table.Columns.Add("Name", typeof(string));
      table.Columns.Add("Createable", typeof(bool));
      table.Columns.Add("Updateable", typeof(bool));
      table.Columns.Add("Deletable", typeof(bool));
      table.Columns.Add("Queryable", typeof(bool));
      table.Columns.Add("Custom", typeof(bool));

      // Populate
      table.BeginLoadData();

      IEnumerable<ISchemaProvider> objects =
        from item in schema.GetNames()
        where !item.Hidden
        orderby item.Name
        select item;

      // The query is deferred, so the filter and the sort run only when the loop below enumerates
      // it; the lambda reads restrictions[0] at that time.
      if (restrictions != null && restrictions.Length >= 1 && !string.IsNullOrEmpty(restrictions[0]))
      {
        objects = objects.Where(item => item.Name == restrictions[0]);
      }

      var selected = objects;
      foreach (ISchemaProvider item in selected)
      {
        DataRow row = table.NewRow();
        row["Name"] = item.Name;
        row["Createable"] = item.Createable;
        row["Updateable"] = item.Updateable;
        row["Deletable"] = item.Deletable;
        row["Queryable"] = item.Queryable;
        row["Custom"] = item.Custom;
        table.Rows.Add(row);
      }

      // Finish with it
      table.AcceptChanges();
      table.EndLoadData();

      return table;
    }

    /// <summary>
    /// Produces one row per non-hidden field of the non-hidden objects, filtered by table name in
    /// restrictions[0] and field name in restrictions[1]. Objects are sorted by name before their
    /// fields are flattened, and testMode only changes the Sortable and Filterable cells.
    /// </summary>
    public DataTable Columns(string[] restrictions, IColumnCollection schema, bool testMode = false)
    {
      // Create the result table
      DataTable table = new DataTable("Columns");
      table.Locale = CultureInfo.InvariantCulture;
      table.Columns.Add("Table", typeof(string));
      table.Columns.Add("Name", typeof(string));
      table.Columns.Add("Position", typeof(int));
      table.Columns.Add("DataType", typeof(string));
      table.Columns.Add(SchemaTableColumn.ProviderType, typeof(int));
      table.Columns.Add("NativeProviderType", typeof(int));
      table.Columns.Add("Length", typeof(long));
      table.Columns.Add("Precision", typeof(int));
      table.Columns.Add("Scale", typeof(int));
      table.Columns.Add("HasDefaultValue", typeof(bool));
      table.Columns.Add("DefaultValue", typeof(string));
      table.Columns.Add("Nullable", typeof(bool));
      table.Columns.Add("IsUnique", typeof(bool));
      table.Columns.Add("IsPrimaryKey", typeof(bool));
      table.Columns.Add("KeyName", typeof(string));
      table.Columns.Add("Required", typeof(bool));
      table.Columns.Add("Queryable", typeof(bool));
      table.Columns.Add("Createable", typeof(bool));
      table.Columns.Add("Updateable", typeof(bool));
      table.Columns.Add("Sortable", typeof(bool));
      table.Columns.Add("Filterable", typeof(bool));
      table.Columns.Add("Custom", typeof(bool));
      table.Columns.Add("IsEnum", typeof(bool));
      table.Columns.Add("IsMultiEnum", typeof(bool));
      table.Columns.Add("Flags", typeof(int));
      table.Columns.Add("Unsigned", typeof(bool));
      table.Columns.Add("RequiredDMLKey", typeof(bool));
      table.Columns.Add("DMLKey", typeof(bool));

      // Populate
      table.BeginLoadData();

      IEnumerable<ISchemaProvider> objects =
        from item in schema.GetNames()
        where !item.Hidden
        orderby item.Name
        select item;

      if (restrictions != null && restrictions.Length >= 1 && !string.IsNullOrEmpty(restrictions[0]))
      {
        objects = objects.Where(item => item.Name == restrictions[0]);
      }

      // Fields are flattened in object order and, within an object, in the order of its Fields
      // collection; hidden fields are dropped here but still count when positions are computed
      // below.
      var fields =
          (from item in objects
           from field in item.Fields
           where !field.Hidden
           select field)
       ;

      if (restrictions != null && restrictions.Length >= 2 && !string.IsNullOrEmpty(restrictions[1]))
      {
        fields = fields.Where(field => field.Name == restrictions[1]);
      }

      if (fields != null)
      {
        // GroupBy keeps groups in order of first appearance. Because the objects are already
        // sorted, this only changes the order when two objects share a name, and then it brings
        // their fields together.
        var selected =
          from fieldGroup in fields.GroupBy(field => field.Parent.Name)
          from field in fieldGroup
          select field;

        // The foreach casts each selected field to ColumnMetadata, so a field of another type
        // raises InvalidCastException.
        foreach (ColumnMetadata column in selected)
        {
          DataRow row = table.NewRow();
          row["Table"] = column.Parent.Name;
          row["Name"] = column.Name;

          // Position
          int position = 1;
          // Position is the 1-based index of the field among all of its parent's fields, hidden
          // ones included, matched by reference. With fields A (hidden), B and C, field C gets 3;
          // if no sibling matches, the cell stays DBNull.
          foreach (var sibling in column.Parent.Fields)
          {
            if (ReferenceEquals(sibling, column))
            {
              row["Position"] = position;
              break;
            }

            position++;
          }

          row["DataType"] = DbTypeMapper.ToString(column.DbType);
          // ProviderType holds the DbType value itself while DataType holds its mapped name, so
          // both describe the same type in two forms.
          row[SchemaTableColumn.ProviderType] = column.DbType;
          row["NativeProviderType"] = column.NativeType;
          row["Length"] = column.Length;
          row["Precision"] = column.Precision;
          row["Scale"] = column.Scale;
          row["HasDefaultValue"] = column.HasDefault;
          row["DefaultValue"] = column.DefaultValue;
          row["Nullable"] = column.Nullable;
          row["IsUnique"] = column.Unique;
          row["IsPrimaryKey"] = column.Primary;
          row["KeyName"] = column.UniqueKeyName;
          row["Required"] = column.Required;
          row["Createable"] = column.Createable;
          row["Updateable"] = column.Updateable;
          row["Queryable"] = column.Parent.Queryable; // Queryable is set for all columns in the table
          // Outside test mode every column reports Sortable and Filterable as true; only in test
          // mode are the field's own flags used.
          row["Sortable"] = !testMode || column.Sortable;
          row["Filterable"] = !testMode || column.Filterable;
          row["Custom"] = column.Custom;
          // An enum column needs at least one value; a null or empty EnumValues array gives false.
          row["IsEnum"] = column.EnumValues != null && column.EnumValues.Length > 0;
          row["IsMultiEnum"] = column.MultiEnum;
          row["Flags"] = column.ProviderFlags;
          row["Unsigned"] = column.Unsigned;
          row["RequiredDMLKey"] = column.RequiredDMLKey;
          row["DMLKey"] = column.DMLKey;
          table.Rows.Add(row);
        }
      }

      // Finish with it
      table.AcceptChanges();
      table.EndLoadData();

      return table;
    }

    /// <summary>
    /// Lists child relations of the non-hidden objects, optionally limited to one object by
    /// restrictions[0]. Unlike Tables and Columns, no sort is applied, so rows follow the order
    /// GetNames returns.
    /// </summary>
    private DataTable ChildRelations(string[] restrictions, IColumnCollection schema)
    {
      // Create the result table
      DataTable table = new DataTable("ChildRelations");
      table.Locale = CultureInfo.InvariantCulture;
      table.Columns.Add("Name", typeof(string));
      table.Columns.Add("Table", typeof(string));
      table.Columns.Add("Column", typeof(string));
      table.Columns.Add("RelatedTable", typeof(string));
      table.Columns.Add("RelatedColumn", typeof(string));
      table.Columns.Add("Polymorphic", typeof(bool));
      table.Columns.Add("ReferenceTo", typeof(string[]));

      table.BeginLoadData();

      var objects =
        from item in schema.GetNames()
        where !item.Hidden
        select item;

      if (restrictions != null && restrictions.Length >= 1 && !string.IsNullOrEmpty(restrictions[0]))
      {
        objects = objects.Where(item => item.Name == restrictions[0]);
      }

      foreach (var item in objects)
      {
        this.AddRelationRows(item.ChildRelations, table);
      }

      // Finish with it
      table.EndLoadData();
      // Here load mode ends before changes are accepted, the reverse of the other builders; both
      // orders leave every row Unchanged.
      table.AcceptChanges();

      return table;
    }

    /// <summary>
    /// Mirrors ChildRelations over each object's ParentRelations and fills the same seven columns,
    /// so both tables can be read by the same code.
    /// </summary>
    private DataTable ParentRelations(string[] restrictions, IColumnCollection schema)
    {
      // Create the result table
      DataTable table = new DataTable("ParentRelations");
      table.Locale = CultureInfo.InvariantCulture;
      table.Columns.Add("Name", typeof(string));
      table.Columns.Add("Table", typeof(string));
      table.Columns.Add("Column", typeof(string));
      table.Columns.Add("RelatedTable", typeof(string));
      table.Columns.Add("RelatedColumn", typeof(string));
      table.Columns.Add("Polymorphic", typeof(bool));
      table.Columns.Add("ReferenceTo", typeof(string[]));

      table.BeginLoadData();

      var objects =
        from item in schema.GetNames()
        where !item.Hidden
        select item;

      if (restrictions != null && restrictions.Length >= 1 && !string.IsNullOrEmpty(restrictions[0]))
      {
        objects = objects.Where(item => item.Name == restrictions[0]);
      }

      foreach (var item in objects)
      {
        this.AddRelationRows(item.ParentRelations, table);
      }

      // Finish with it
      table.EndLoadData();
      table.AcceptChanges();

      return table;
    }

    /// <summary>
    /// Shared by both relation builders, and the target table must already have the seven relation
    /// columns. Each key gives one row: Table and Column come from the key's own object and field,
    /// RelatedTable and RelatedColumn are copied as given, and ReferenceTo is stored as a string
    /// array.
    /// </summary>
    private void AddRelationRows(ICollection<IKey> relations, DataTable table)
    {
      foreach (var relation in relations)
      {
        var row = table.NewRow();
        row["Name"] = relation.Name;
        row["Column"] = relation.Field.Name;
        row["Table"] = relation.Object.Name;
        row["RelatedTable"] = relation.RelatedObject;
        row["RelatedColumn"] = relation.RelatedField;
        row["Polymorphic"] = relation.Polymorphic;
        row["ReferenceTo"] = relation.ReferenceTo;
        table.Rows.Add(row);
      }
    }

    /// <summary>
    /// Lists the allowed values of every non-hidden field, narrowed by table name in
    /// restrictions[0] and field name in restrictions[1]. Fields with null EnumValues add nothing.
    /// Each value becomes one row whose Column cell holds only the field name, with no table name.
    /// </summary>
    private DataTable Enums(string[] restrictions, IColumnCollection schema)
    {
      var objects =
          from item in schema.GetNames()
          where !item.Hidden
          select item;

      if (restrictions != null && restrictions.Length >= 1 && !string.IsNullOrEmpty(restrictions[0]))
      {
        objects = objects.Where(item => item.Name == restrictions[0]);
      }

      var fields =
          from item in objects
          from field in item.Fields
          where !field.Hidden
          select field;

      if (restrictions != null && restrictions.Length >= 2 && !string.IsNullOrEmpty(restrictions[1]))
      {
        fields = fields.Where(field => field.Name == restrictions[1]);
      }

      // Create the result table
      DataTable table = new DataTable("Enums");
      table.Locale = CultureInfo.InvariantCulture;
      table.Columns.Add("Column", typeof(string));
      table.Columns.Add("Name", typeof(string));
      table.Columns.Add("Value", typeof(string));
      table.Columns.Add("IsDefault", typeof(bool));

      table.BeginLoadData();

      foreach (var field in fields)
      {
        if (field.EnumValues != null)
        {
          foreach (var value in field.EnumValues)
          {
            DataRow row = table.NewRow();
            row["Column"] = field.Name;
            // Name is always the empty string.
            row["Name"] = string.Empty;
            row["Value"] = value.Name;
            // IsDefault is read from the value's Flag after a cast to NamedValue, so each enum
            // value must be a NamedValue or the cast throws InvalidCastException.
            row["IsDefault"] = ((NamedValue)value).Flag;
            table.Rows.Add(row);
          }
        }
      }

      // Finish with it
      table.AcceptChanges();
      table.EndLoadData();

      return table;
    }

    /// <summary>
    /// Indexes are not queried separately; both index collections are built from the primary and
    /// unique keys through GetIndexes.
    /// </summary>
    public DataTable Indexes(string[] restrictions, IColumnCollection schema)
    {
      return this.GetIndexes("Indexes", restrictions, false, schema);
    }

    public DataTable IndexColumns(string[] restrictions, IColumnCollection schema)
    {
      return this.GetIndexes("IndexColumns", restrictions, true, schema);
    }

    /// <summary>
    /// Fills one table with primary keys first and unique keys second. In the Indexes form the
    /// fillers never set PrimaryKey or Unique, so each new row takes the column defaults instead.
    /// Switching the defaults between the two fill calls labels the rows: primary key rows get
    /// PrimaryKey true and Unique false, and unique key rows get the opposite.
    /// </summary>
    private DataTable GetIndexes(string tableName, string[] restrictions, bool columns, IColumnCollection schema)
    {
      // Create table
      DataTable table = CreateKeyTable(tableName, columns);

      if (!columns)
      {
        // provide Primary & Unique columns for indexes only
        table.Columns.Add("PrimaryKey", typeof(bool)).DefaultValue = true;
        table.Columns.Add("Unique", typeof(bool)).DefaultValue = false;
      }

      // Populate primary keys
      FillPrimaryKeys(restrictions, columns, table, schema);

      if (!columns)
      {
        // This switch must sit after FillPrimaryKeys and before FillUniqueKeys because defaults
        // are applied when NewRow is called; moving a fill call across it would mislabel that
        // call's rows.
        table.Columns["PrimaryKey"].DefaultValue = false;
        table.Columns["Unique"].DefaultValue = true;
      }

      // Populate unique keys
      FillUniqueKeys(restrictions, columns, table, schema);

      // Finish
      return table;
    }

    /// <summary>
    /// Creates the common shape for key tables: Name and Table always, plus Constraint and Position
    /// for the per-column forms. In the key forms Name holds the key name; in the column forms it
    /// holds the field name and Constraint holds the key name.
    /// </summary>
    private DataTable CreateKeyTable(string tableName, bool columns)
    {
      DataTable table = new DataTable(tableName);
      table.Locale = CultureInfo.InvariantCulture;
      table.Columns.Add("Name", typeof(string));
      table.Columns.Add("Table", typeof(string));
      if (columns)
      {
        table.Columns.Add("Constraint", typeof(string));
        table.Columns.Add("Position", typeof(int));
      }

      return table;
    }

    /// <summary>
    /// PrimaryKeys and PrimaryKeyColumns differ only in the columns flag, which picks the
    /// key-per-row or field-per-row shape.
    /// </summary>
    public DataTable PrimaryKeys(string[] restrictions, IColumnCollection schema)
    {
      return this.GetPrimaryKeys("PrimaryKeys", restrictions, false, schema);
    }

    public DataTable PrimaryKeyColumns(string[] restrictions, IColumnCollection schema)
    {
      return this.GetPrimaryKeys("PrimaryKeyColumns", restrictions, true, schema);
    }

    private DataTable GetPrimaryKeys(string tableName, string[] restrictions, bool columns, IColumnCollection schema)
    {
      DataTable table = CreateKeyTable(tableName, columns);
      this.FillPrimaryKeys(restrictions, columns, table, schema);
      return table;
    }

    /// <summary>
    /// Emits one row per non-hidden field marked Primary, with no grouping, so Position is always 1
    /// and the key name is read from UniqueKeyName. restrictions[1] matches that key name, not the
    /// field name. The caller supplies the table, which may already hold rows or extra columns.
    /// </summary>
    private void FillPrimaryKeys(string[] restrictions, bool columns, DataTable table, IColumnCollection schema)
    {
      table.BeginLoadData();

      var objects =
        from item in schema.GetNames()
        where !item.Hidden
        select item;

      if (restrictions != null && restrictions.Length >= 1 && !string.IsNullOrEmpty(restrictions[0]))
      {
        objects = objects.Where(item => item.Name == restrictions[0]);
      }

      var fields =
          (from item in objects
           from field in item.Fields
           where !field.Hidden
           where field.Primary
           select field)
       ;

      if (restrictions != null && restrictions.Length >= 2 && !string.IsNullOrEmpty(restrictions[1]))
      {
        fields = fields.Where(field => field.UniqueKeyName == restrictions[1]);
      }

      var selected = fields;
      foreach (ColumnMetadata field in selected)
      {
        DataRow row = table.NewRow();
        row["Table"] = field.Parent.Name;
        if (columns)
        {
          row["Name"] = field.Name;
          row["Constraint"] = field.UniqueKeyName;
          row["Position"] = 1;
        }
        else
          row["Name"] = field.UniqueKeyName;

        table.Rows.Add(row);
      }

      table.AcceptChanges();
      table.EndLoadData();
    }

    /// <summary>
    /// UniqueKeys and UniqueKeyColumns differ only in the columns flag passed on to FillUniqueKeys.
    /// </summary>
    public DataTable UniqueKeys(string[] restrictions, IColumnCollection schema)
    {
      return this.GetUniqueKeys("UniqueKeys", restrictions, false, schema);
    }

    public DataTable UniqueKeyColumns(string[] restrictions, IColumnCollection schema)
    {
      return this.GetUniqueKeys("UniqueKeyColumns", restrictions, true, schema);
    }

    private DataTable GetUniqueKeys(string tableName, string[] restrictions, bool columns, IColumnCollection schema)
    {
      DataTable table = CreateKeyTable(tableName, columns);
      this.FillUniqueKeys(restrictions, columns, table, schema);
      return table;
    }

    /// <summary>
    /// Collects non-hidden, non-primary fields that carry a unique key name, then groups them by
    /// table and key name. A key spanning several fields becomes one key row, or one row per field
    /// in the column form.
    /// </summary>
    private void FillUniqueKeys(string[] restrictions, bool columns, DataTable table, IColumnCollection schema)
    {
      table.BeginLoadData();

      var objects =
        from item in schema.GetNames()
        where !item.Hidden
        select item;

      if (restrictions != null && restrictions.Length >= 1 && !string.IsNullOrEmpty(restrictions[0]))
      {
        objects = objects.Where(item => item.Name == restrictions[0]);
      }

      var fields =
          (from item in objects
           from field in item.Fields
           where !field.Hidden
           where !field.Primary & !string.IsNullOrEmpty(field.UniqueKeyName)
           select field)
       ;

      if (restrictions != null && restrictions.Length >= 2 && !string.IsNullOrEmpty(restrictions[1]))
      {
        fields = fields.Where(field => field.UniqueKeyName == restrictions[1]);
      }

      // Grouping uses a NamePair of parent name and key name, so the same key name on two tables
      // yields two keys; the pair's Name and UniqueKeyName supply the table and key names below.
      var keys =
          from field in fields
          group field by new NamePair<string, string>(field.Parent.Name, field.UniqueKeyName) into keyGroup
          select new
          {
            ParentName = keyGroup.Key.Name,
            UniqueKeyName = keyGroup.Key.UniqueKeyName,
            Fields = keyGroup.ToList()
          };

      if (columns)
      {
        foreach (var key in keys)
        {
          // Positions restart at 1 for each key and follow field order within the group; for
          // example table T with fields X and Y in key UK gives rows (X, UK, 1) and (Y, UK, 2).
          int position = 1;
          foreach (var field in key.Fields)
          {
            DataRow row = table.NewRow();
            row["Table"] = key.ParentName;
            row["Name"] = field.Name;
            row["Constraint"] = key.UniqueKeyName;
            row["Position"] = position;
            table.Rows.Add(row);
            position++;
          }
        }
      }
      else
      {
        foreach (var key in keys)
        {
          DataRow row = table.NewRow();
          row["Table"] = key.ParentName;
          row["Name"] = key.UniqueKeyName;
          table.Rows.Add(row);
        }
      }

      table.AcceptChanges();
      table.EndLoadData();
    }

    public DataTable ForeignKeys(string[] restrictions, IColumnCollection schema)
    {
      return this.GetForeignKeys("ForeignKeys", restrictions, false, schema);
    }

    public DataTable ForeignKeyColumns(string[] restrictions, IColumnCollection schema)
    {
      return this.GetForeignKeys("ForeignKeyColumns", restrictions, true, schema);
    }

    /// <summary>
    /// Builds foreign keys from each non-hidden object's ParentRelations, one row per relation.
    /// restrictions[0] filters the owning table, restrictions[1] the foreign key name and
    /// restrictions[2] the referenced table, each by exact match. The column form adds Position,
    /// ReferencedColumn and Constraint, and CascadeDelete comes last in both forms.
    /// </summary>
    private DataTable GetForeignKeys(string tableName, string[] restrictions, bool columns, IColumnCollection schema)
    {
      // Create table
      DataTable table = new DataTable(tableName);
      table.Locale = CultureInfo.InvariantCulture;
      table.Columns.Add("Name", typeof(string));
      table.Columns.Add("Table", typeof(string));
      table.Columns.Add("ReferencedTable", typeof(string));
      table.Columns.Add("ReferencedConstraint", typeof(string));
      if (columns)
      {
        table.Columns.Add("Position", typeof(int));
        table.Columns.Add("ReferencedColumn", typeof(string));
        table.Columns.Add("Constraint", typeof(string));
      }

      table.Columns.Add("CascadeDelete", typeof(string));

      // Populate
      table.BeginLoadData();

      var objects =
        from item in schema.GetNames()
        where !item.Hidden
        select item;

      if (restrictions != null && restrictions.Length >= 1 && !string.IsNullOrEmpty(restrictions[0]))
      {
        objects = objects.Where(item => item.Name == restrictions[0]);
      }

      var relations =
          from item in objects
          from relation in item.ParentRelations
          select relation;

      if (restrictions != null && restrictions.Length >= 2 && !string.IsNullOrEmpty(restrictions[1]))
      {
        relations = relations.Where(relation => relation.ForeignKeyName == restrictions[1]);
      }

      if (restrictions != null && restrictions.Length >= 3 && !string.IsNullOrEmpty(restrictions[2]))
      {
        relations = relations.Where(relation => relation.RelatedObject == restrictions[2]);
      }

      foreach (var relation in relations)
      {
        DataRow dataRow = table.NewRow();
        dataRow["Table"] = relation.Object.Name;
        dataRow["ReferencedTable"] = relation.RelatedObject;
        // The referenced constraint is found by name: GetColumn with the related object, then
        // GetTable with the related field, reading that result's UniqueKeyName.
        dataRow["ReferencedConstraint"] = schema.GetColumn(relation.RelatedObject).GetTable(relation.RelatedField).UniqueKeyName;
        if (columns)
        {
          dataRow["Name"] = relation.Field.Name;
          // Each row describes one field of one relation, so Position is fixed at 1.
          dataRow["Position"] = 1;
          dataRow["ReferencedColumn"] = relation.RelatedField;
          dataRow["Constraint"] = relation.ForeignKeyName;
        }
        else
          dataRow["Name"] = relation.ForeignKeyName;

        // The cascade flag becomes the referential action text CASCADE or NO ACTION.
        dataRow["CascadeDelete"] = relation.CascadeDelete ? "CASCADE" : "NO ACTION";
        table.Rows.Add(dataRow);
      }

      // Finish with it
      table.AcceptChanges();
      table.EndLoadData();

      return table;
    }
  }
}
