/*
 * Builds ADO.NET-style schema collections as in-memory DataTables for a BigQuery connection.
 * GetSchemaTable is the entry point: it lowercases the requested collection name, removes an
 * optional "testmode_" prefix and dispatches to one builder per collection. Fixed collections such
 * as data types, restrictions and reserved words come from constants or enums. Table, column, enum
 * and key collections read table metadata from the collection object reached through the pooled
 * connection, drop hidden entries, and apply up to three positional restrictions. Every builder
 * sets the invariant culture, loads rows between BeginLoadData and EndLoadData, and calls
 * AcceptChanges so that callers receive tables with no pending row changes.
 */
namespace Devart.Data.BigQuery
{
    using Devart;
    using Devart.Common;
    using Devart.Data;
    using Devart.Data.BigQuery;
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Globalization;
    using System.Linq;
    using Devart.Common.Devart.Data.SqlShim1294312;

    /// <summary>
    /// Produces schema tables on demand and holds no per-call state. The constructor passes null
    /// and two empty strings to the base class, and only productName is kept.
    /// </summary>
    internal class BigQuerySchemaProvider : Devart.Common.Devart.Data.SqlShim1294312.ConnectionOwner
    {
        /// <summary>
        /// Reported as DataSourceProductName. It is set only in the constructor.
        /// </summary>
        private string productName;

        public BigQuerySchemaProvider(string productName) : base(null, string.Empty, string.Empty)
        {
            this.productName = productName;
        }

        public override DataTable GetSchemaTable(DbConnection connection, PooledConnection host, string collectionName, string[] restrictions)
        {
            // The host must be a WrappedConnection, otherwise the cast throws
            // InvalidCastException. This happens before the collection name is checked, so even
            // requests for fixed collections need such a host.
            IDataCommand odbcConnection = ((WrappedConnection) host).GetInnerConnection();
            // The Parameters member of the inner connection serves as the metadata source passed
            // to every builder that reads tables or columns.
            IColumnCollection sqlService = odbcConnection.Parameters;
            // A null or empty name returns the list of collections, the same result as asking for
            // "MetaDataCollections".
            if (string.IsNullOrEmpty(collectionName))
            {
                return this.GetMetaDataCollections();
            }
            bool flag = false;
            // Lowercasing makes matching case-insensitive, so "Tables", "TABLES" and "tables" all
            // reach the same case.
            string str = collectionName.ToLowerInvariant();
            // The prefix is 9 characters long. For example, "TestMode_Columns" becomes "columns"
            // with flag set to true. Only the columns case reads the flag.
            if (str.StartsWith("testmode_", StringComparison.InvariantCulture))
            {
                str = str.Substring(9);
                flag = true;
            }
            switch (str)
            {
                case "datasourceinformation":
                    return this.GetDataSourceInformation(connection);

                case "datatypes":
                    return this.GetDataTypes();

                case "metadatacollections":
                    return this.GetMetaDataCollections();

                case "reservedwords":
                    return this.GetReservedWords();

                case "restrictions":
                    return this.GetRestrictions();

                case "parentrelations":
                    return this.GetParentRelations(restrictions, sqlService);

                case "childrelations":
                    return this.GetChildRelations(restrictions, sqlService);

                case "enums":
                    return this.GetEnums(restrictions, sqlService);

                case "tables":
                    return this.GetTables(restrictions, sqlService);

                case "columns":
                    return this.GetColumns(restrictions, sqlService, flag);

                case "primarykeys":
                    return this.GetPrimaryKeys(restrictions, sqlService);

                case "primarykeycolumns":
                    return this.GetPrimaryKeyColumns(restrictions, sqlService);
            }
            // Any name not handled above, including a prefixed unknown name, ends here with an
            // ArgumentException built from a resource message.
            throw new ArgumentException(Devart.Common.Devart.Data.SqlShim1294312.ResourceMessages.GetString("RequestedCollectionNotDefined", collectionName));
        }

        /// <summary>
        /// Lists collection names with their restriction counts. The counts of 2 for Tables and 3
        /// for Columns match the rows that GetRestrictions returns for those collections.
        /// </summary>
        public DataTable GetMetaDataCollections()
        {
            DataTable table = new DataTable("MetaDataCollections");
            table.Locale = CultureInfo.InvariantCulture;
            table.Columns.Add("CollectionName", typeof(string));
            table.Columns.Add("NumberOfRestrictions", typeof(int));
            table.BeginLoadData();
            table.Rows.Add(new object[] { "DataSourceInformation", 0 });
            table.Rows.Add(new object[] { "DataTypes", 0 });
            table.Rows.Add(new object[] { "MetaDataCollections", 0 });
            table.Rows.Add(new object[] { "Restrictions", 0 });
            table.Rows.Add(new object[] { "ReservedWords", 0 });
            table.Rows.Add(new object[] { "Tables", 2 });
            table.Rows.Add(new object[] { "Columns", 3 });
            table.AcceptChanges();
            table.EndLoadData();
            return table;
        }

        /// <summary>
        /// Returns a single row that describes SQL syntax rules for the data source, using the
        /// product name given to the constructor and the server version of the connection.
        /// </summary>
        public DataTable GetDataSourceInformation(DbConnection connection)
        {
            DataTable table = new DataTable("DataSourceInformation");
            table.Locale = CultureInfo.InvariantCulture;
            table.Columns.Add("DataSourceProductName", typeof(string));
            table.Columns.Add("DataSourceProductVersion", typeof(string));
            table.Columns.Add("DataSourceProductVersionNormalized", typeof(string));
            table.Columns.Add("ParameterMarkerFormat", typeof(string));
            table.Columns.Add("ParameterMarkerPattern", typeof(string));
            table.Columns.Add("ParameterNameMaxLength", typeof(int));
            table.Columns.Add("ParameterNamePattern", typeof(string));
            table.Columns.Add("StatementSeparatorPattern", typeof(string));
            table.Columns.Add("StringLiteralPattern", typeof(string));
            table.Columns.Add("NumberOfIdentifierParts", typeof(int));
            table.Columns.Add("QuotedIdentifierPattern", typeof(string));
            table.Columns.Add("QuotedIdentifierCase", typeof(IdentifierCase));
            table.Columns.Add("CompositeIdentifierSeparatorPattern", typeof(string));
            table.Columns.Add("IdentifierPattern", typeof(string));
            table.Columns.Add("IdentifierCase", typeof(IdentifierCase));
            table.Columns.Add("GroupByBehavior", typeof(int));
            table.Columns.Add("OrderByColumnsInSelect", typeof(bool));
            table.Columns.Add("SupportedJoinOperators", typeof(int));
            table.BeginLoadData();
            DataRow row = table.NewRow();
            row["DataSourceProductName"] = this.productName;
            row["DataSourceProductVersion"] = connection.ServerVersion;
            // The connection must be a DataConnection for this cast to succeed. The plain
            // ServerVersion above works with any DbConnection.
            row["DataSourceProductVersionNormalized"] = ((DataConnection) connection).OpenConnection().GetVersionString();
            // The format is the bare parameter name, so a parameter name that already includes its
            // "@" is used as written.
            row["ParameterMarkerFormat"] = "{0}";
            row["ParameterMarkerPattern"] = @"@[\p{Lo}\p{Lu}\p{Ll}\p{Lm}_@#][\p{Lo}\p{Lu}\p{Ll}\p{Lm}\p{Nd}\uff3f_@#\$]*(?=\s+|$)";
            // 0xff is 255.
            row["ParameterNameMaxLength"] = 0xff;
            row["ParameterNamePattern"] = @"^[\p{Lo}\p{Lu}\p{Ll}\p{Lm}_@#][\p{Lo}\p{Lu}\p{Ll}\p{Lm}\p{Nd}\uff3f_@#\$]*(?=\s+|$)";
            row["StatementSeparatorPattern"] = ";";
            // Matches single-quoted literals in which an embedded quote is doubled. For example,
            // 'it''s' captures it''s.
            row["StringLiteralPattern"] = @"'(([^']|'')*)'";
            // Two parts, dataset and table, joined by a literal dot: the separator pattern below
            // escapes the dot so the regex does not treat it as a wildcard.
            row["NumberOfIdentifierParts"] = 2;
            // Backtick-quoted identifiers with doubled backticks as escapes. Quoted names are
            // case-sensitive, while unquoted names below are case-insensitive.
            row["QuotedIdentifierPattern"] = "(([^`]|``)*)";
            row["QuotedIdentifierCase"] = IdentifierCase.Sensitive;
            row["CompositeIdentifierSeparatorPattern"] = "\\.";
            row["IdentifierPattern"] = @"(^\`\p{Lo}\p{Lu}\p{Ll}_@#][\p{Lo}\p{Lu}\p{Ll}\p{Nd}@$#_]*$)|(^\`[^\`\0]|\`\`+\`$)|(^\"" + [^\""\0]|\""\""+\""$)";
            row["IdentifierCase"] = IdentifierCase.Insensitive;
            // GroupByBehavior and SupportedJoinOperators are stored as plain ints because their
            // columns are typed int and not as enums.
            row["GroupByBehavior"] = 3;
            row["OrderByColumnsInSelect"] = false;
            row["SupportedJoinOperators"] = 15;
            table.Rows.Add(row);
            table.AcceptChanges();
            table.EndLoadData();
            return table;
        }

        /// <summary>
        /// Writes one row per keyword returned by DataUtilities.GetReservedKeywords, in the order
        /// they are returned.
        /// </summary>
        public DataTable GetReservedWords()
        {
            DataTable table = new DataTable("ReservedWords");
            table.Locale = CultureInfo.InvariantCulture;
            table.Columns.Add("ReservedWord", typeof(string));
            table.BeginLoadData();
            foreach (string str in DataUtilities.GetReservedKeywords())
            {
                DataRow row = table.NewRow();
                row[0] = str;
                table.Rows.Add(row);
            }
            table.AcceptChanges();
            table.EndLoadData();
            return table;
        }

        /// <summary>
        /// Writes one row for every value of the System.Data.DbType enum. TypeName and DataType
        /// come from DbTypeMapper, and ProviderDbType is the numeric enum value.
        /// </summary>
        public DataTable GetDataTypes()
        {
            DataTable table = new DataTable("DataTypes");
            table.Locale = CultureInfo.InvariantCulture;
            table.Columns.Add("TypeName", typeof(string));
            table.Columns.Add("ProviderDbType", typeof(int));
            table.Columns.Add("DataType", typeof(string));
            table.Columns.Add("IsConcurrencyType", typeof(bool));
            table.BeginLoadData();
            Array values = Enum.GetValues(typeof(DbType));
            foreach (DbType type in values)
            {
                DataRow row = table.NewRow();
                string str = DbTypeMapper.ToString(type);
                row["TypeName"] = str;
                row["ProviderDbType"] = (int) type;
                // Time is forced to TimeSpan regardless of what DbTypeMapper.ToSystemType returns
                // for it. DataType stores the Type object in a string column, so the type name is
                // what is kept.
                row["DataType"] = (type == DbType.Time) ? typeof(TimeSpan) : DbTypeMapper.ToSystemType(type);
                row["IsConcurrencyType"] = false;
                table.Rows.Add(row);
            }
            table.AcceptChanges();
            table.EndLoadData();
            return table;
        }

        /// <summary>
        /// RestrictionNumber is the index into the restrictions array used by GetTables and
        /// GetColumns, for example 2 selects the column name. The int values are converted to
        /// strings because the column is typed string.
        /// </summary>
        public DataTable GetRestrictions()
        {
            DataTable table = new DataTable("Restrictions");
            table.Locale = CultureInfo.InvariantCulture;
            table.Columns.Add("CollectionName", typeof(string));
            table.Columns.Add("RestrictionName", typeof(string));
            table.Columns.Add("RestrictionDefault", typeof(string));
            table.Columns.Add("RestrictionNumber", typeof(string));
            table.BeginLoadData();
            table.Rows.Add(new object[] { "Tables", "DataSet", "'%'", 0 });
            table.Rows.Add(new object[] { "Tables", "TableName", "'%'", 1 });
            table.Rows.Add(new object[] { "Columns", "DataSet", "'%'", 0 });
            table.Rows.Add(new object[] { "Columns", "TableName", "'%'", 1 });
            table.Rows.Add(new object[] { "Columns", "ColumnName", "'%'", 2 });
            table.AcceptChanges();
            table.EndLoadData();
            return table;
        }

        /// <summary>
        /// Lists non-hidden BigQueryTable entries sorted by qualified name. restrictions[0] filters
        /// on dataset and restrictions[1] on table name.
        /// </summary>
        public DataTable GetTables(string[] restrictions, IColumnCollection schemaSource)
        {
            DataTable table = new DataTable("Tables");
            table.Locale = CultureInfo.InvariantCulture;
            table.Columns.Add("DataSet", typeof(string));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Createable", typeof(bool));
            table.Columns.Add("Updateable", typeof(bool));
            table.Columns.Add("Deletable", typeof(bool));
            table.Columns.Add("Queryable", typeof(bool));
            table.Columns.Add("Custom", typeof(bool));
            table.Columns.Add("Schema", typeof(string));
            table.BeginLoadData();
            // OfType keeps only BigQueryTable entries, so other kinds of entries from the source
            // never appear.
            var enumerable = from t in schemaSource.GetNames().Where(j => !j.Hidden).OfType<BigQueryTable>() select t;
            // Each restriction applies only when the array is long enough and the entry is not
            // null or empty. A null array or a shorter one, for example { "ds" }, filters on
            // dataset alone. Matching uses exact ordinal equality, so no wildcard matching is done
            // on the '%' defaults listed by GetRestrictions.
            if (((restrictions != null) && (restrictions.Length > 0)) && !string.IsNullOrEmpty(restrictions[0]))
            {
                enumerable = from o in enumerable where o.DataSet == restrictions[0] select o;
            }
            if (((restrictions != null) && (restrictions.Length > 1)) && !string.IsNullOrEmpty(restrictions[1]))
            {
                enumerable = from o in enumerable where o.Table == restrictions[1] select o;
            }

            // The query is deferred and runs here, so the filters added above are all applied in a
            // single pass.
            foreach (BigQueryTable sqlTable in enumerable.OrderBy<BigQueryTable, string>(t => t.GetQualifiedName()))
            {
                DataRow row = table.NewRow();
                row["DataSet"] = sqlTable.DataSet;
                row["Name"] = sqlTable.Table;
                row["Createable"] = sqlTable.IsUpdatable;
                row["Updateable"] = sqlTable.IsInsertable;
                row["Deletable"] = sqlTable.IsDeletable;
                row["Queryable"] = sqlTable.IsSortable;
                row["Custom"] = sqlTable.IsHidden;
                // Schema repeats the dataset name.
                row["Schema"] = sqlTable.DataSet;
                table.Rows.Add(row);
            }
            table.AcceptChanges();
            table.EndLoadData();
            return table;
        }

        /// <summary>
        /// Lists the fields of non-hidden tables. Restrictions filter by dataset, table and column
        /// name in that order. When testMode is false, every column is reported as sortable and
        /// filterable. When it is true, the column's own values are used.
        /// </summary>
        public DataTable GetColumns(string[] restrictions, IColumnCollection schemaSource, bool testMode = false)
        {
            DataTable table = new DataTable("Columns");
            table.Locale = CultureInfo.InvariantCulture;
            table.Columns.Add("DataSet", typeof(string));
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
            table.BeginLoadData();
            // Entries are sorted by Name before the type filter, so the tables, and with them the
            // column groups below, come out in name order.
            var enumerable = from j in schemaSource.GetNames() where !j.Hidden select j into o orderby o.Name select o;
            var enumerable2 = from t in enumerable.OfType<BigQueryTable>() select t;
            if (((restrictions != null) && (restrictions.Length > 0)) && !string.IsNullOrEmpty(restrictions[0]))
            {
                enumerable2 = from o in enumerable2 where o.DataSet == restrictions[0] select o;
            }
            if (((restrictions != null) && (restrictions.Length > 1)) && !string.IsNullOrEmpty(restrictions[1]))
            {
                enumerable2 = from o in enumerable2 where o.Table == restrictions[1] select o;
            }
            // Flattens every matching table into its fields, keeping each table's field order.
            var enumerable3 = from u in enumerable2 from c in u.Fields select c;
            // The third restriction matches the column name exactly, unlike the key builders,
            // where the third restriction matches the key name.
            if (((restrictions != null) && (restrictions.Length > 2)) && !string.IsNullOrEmpty(restrictions[2]))
            {
                enumerable3 = from c in enumerable3 where c.Name == restrictions[2] select c;
            }
            if (enumerable3 != null)
            {
                // Groups by the parent's Name, so Position restarts at 0 for each table. For
                // example, fields a, b and c get positions 0, 1 and 2. Position counts only the
                // fields left after filtering, so restricting to column "c" gives it Position 0.
                foreach (var grouping in from o in enumerable3 group o by o.Parent.Name)
                {
                    int num = 0;
                    foreach (ColumnMetadata column in grouping)
                    {
                        DataRow row = table.NewRow();
                        // The casts hold because every field here came from a BigQueryTable
                        // through the OfType filter above.
                        row["DataSet"] = ((BigQueryTable) column.Parent).DataSet;
                        row["Table"] = ((BigQueryTable) column.Parent).Table;
                        row["Name"] = column.Name;
                        row["Position"] = num++;
                        row["DataType"] = DbTypeMapper.ToString(column.DbType);
                        // Stores the DbType value in an int column, so the numeric value of the
                        // enum is what is kept.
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
                        row["Queryable"] = column.Parent.Queryable;
                        // Without test mode this is true for all columns. In test mode it is the
                        // column's Sortable flag. The Filterable line below follows the same rule.
                        row["Sortable"] = (!testMode || column.Sortable) ? true : false;
                        row["Filterable"] = (!testMode || column.Filterable) ? true : false;
                        row["Custom"] = column.Custom;
                        // A column counts as an enum only when it has at least one value, so both
                        // a null array and an empty array give false.
                        row["IsEnum"] = (column.EnumValues != null) && (column.EnumValues.Length > 0);
                        row["IsMultiEnum"] = column.MultiEnum;
                        row["Flags"] = column.ProviderFlags;
                        row["Unsigned"] = column.Unsigned;
                        row["RequiredDMLKey"] = column.RequiredDMLKey;
                        row["DMLKey"] = column.DMLKey;
                        table.Rows.Add(row);
                    }
                }
            }
            table.AcceptChanges();
            table.EndLoadData();
            return table;
        }

        /// <summary>
        /// Callers receive an empty table that has only the relation columns below.
        /// </summary>
        private DataTable GetChildRelations(string[] restrictions, IColumnCollection schemaSource)
        {
            DataTable table = new DataTable("ChildRelations");
            table.Locale = CultureInfo.InvariantCulture;
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("DataSet", typeof(string));
            table.Columns.Add("Table", typeof(string));
            table.Columns.Add("Column", typeof(string));
            table.Columns.Add("RelatedDataSet", typeof(string));
            table.Columns.Add("RelatedTable", typeof(string));
            table.Columns.Add("RelatedColumn", typeof(string));
            table.Columns.Add("Polymorphic", typeof(bool));
            table.Columns.Add("ReferenceTo", typeof(string[]));
            return table;
        }

        /// <summary>
        /// Has the same layout as ChildRelations and also returns no rows.
        /// </summary>
        private DataTable GetParentRelations(string[] restrictions, IColumnCollection schemaSource)
        {
            DataTable table = new DataTable("ParentRelations");
            table.Locale = CultureInfo.InvariantCulture;
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("DataSet", typeof(string));
            table.Columns.Add("Table", typeof(string));
            table.Columns.Add("Column", typeof(string));
            table.Columns.Add("RelatedDataSet", typeof(string));
            table.Columns.Add("RelatedTable", typeof(string));
            table.Columns.Add("RelatedColumn", typeof(string));
            table.Columns.Add("Polymorphic", typeof(bool));
            table.Columns.Add("ReferenceTo", typeof(string[]));
            return table;
        }

        /// <summary>
        /// Lists one row per enum value of each matching column. It uses the same dataset, table
        /// and column-name restrictions as GetColumns.
        /// </summary>
        private DataTable GetEnums(string[] restrictions, IColumnCollection schemaSource)
        {
            DataTable table = new DataTable("Enums");
            table.Locale = CultureInfo.InvariantCulture;
            table.Columns.Add("Column", typeof(string));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Value", typeof(string));
            table.Columns.Add("IsDefault", typeof(bool));
            table.BeginLoadData();
            var enumerable = from t in schemaSource.GetNames().Where(j => !j.Hidden).OfType<BigQueryTable>() select t;
            if (((restrictions != null) && (restrictions.Length > 0)) && !string.IsNullOrEmpty(restrictions[0]))
            {
                enumerable = from o in enumerable where o.DataSet == restrictions[0] select o;
            }
            if (((restrictions != null) && (restrictions.Length > 1)) && !string.IsNullOrEmpty(restrictions[1]))
            {
                enumerable = from o in enumerable where o.Table == restrictions[1] select o;
            }
            var enumerable2 = from u in enumerable from c in u.Fields select c;
            if (((restrictions != null) && (restrictions.Length > 2)) && !string.IsNullOrEmpty(restrictions[2]))
            {
                enumerable2 = from c in enumerable2 where c.Name == restrictions[2] select c;
            }
            foreach (ColumnMetadata column in enumerable2)
            {
                // Columns without enum values are skipped. An empty array also adds no rows.
                if (column.EnumValues != null)
                {
                    foreach (EnumValueInfo n in column.EnumValues)
                    {
                        DataRow row = table.NewRow();
                        // Only the column name is written, not its table, so columns with the same
                        // name in different tables cannot be told apart in this table.
                        row["Column"] = column.Name;
                        row["Name"] = string.Empty;
                        row["Value"] = n.Name;
                        // IsDefault comes from the Flag of the value seen as a NamedValue, so this
                        // cast throws if a value is not a NamedValue.
                        row["IsDefault"] = ((NamedValue)n).Flag;
                        table.Rows.Add(row);
                    }
                }
            }
            table.AcceptChanges();
            table.EndLoadData();
            return table;
        }

        /// <summary>
        /// Combines primary-key and unique-key rows in one table that has the PrimaryKey and Unique
        /// flag columns.
        /// </summary>
        public DataTable GetIndexes(string[] restrictions, IColumnCollection schemaSource)
        {
            return this.GetIndexTable("Indexes", restrictions, false, schemaSource);
        }

        /// <summary>
        /// Has the same content as GetIndexes but with one row per key column and no flag columns.
        /// </summary>
        public DataTable GetIndexColumns(string[] restrictions, IColumnCollection schemaSource)
        {
            return this.GetIndexTable("IndexColumns", restrictions, true, schemaSource);
        }

        /// <summary>
        /// The flag columns are filled through DefaultValue, not set per row, so the order of steps
        /// matters. Rows created by FillPrimaryKeys get PrimaryKey true and Unique false. The
        /// defaults are then switched before FillUniqueKeys, so its rows get PrimaryKey false and
        /// Unique true. Swapping the two fill calls, or moving the switch, would mislabel every
        /// row.
        /// </summary>
        private DataTable GetIndexTable(string tableName, string[] restrictions, bool includeColumns, IColumnCollection schemaSource)
        {
            DataTable table = this.CreateKeyTable(tableName, includeColumns);
            if (!includeColumns)
            {
                table.Columns.Add("PrimaryKey", typeof(bool)).DefaultValue = true;
                table.Columns.Add("Unique", typeof(bool)).DefaultValue = false;
            }
            this.FillPrimaryKeys(restrictions, includeColumns, table, schemaSource);
            if (!includeColumns)
            {
                table.Columns["PrimaryKey"].DefaultValue = false;
                table.Columns["Unique"].DefaultValue = true;
            }
            this.FillUniqueKeys(restrictions, includeColumns, table, schemaSource);
            return table;
        }

        /// <summary>
        /// Creates the common key layout: Name, DataSet and Table. The per-column variants also get
        /// Constraint, the key name, and Position.
        /// </summary>
        private DataTable CreateKeyTable(string tableName, bool includeColumns)
        {
            DataTable table = new DataTable(tableName);
            table.Locale = CultureInfo.InvariantCulture;
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("DataSet", typeof(string));
            table.Columns.Add("Table", typeof(string));
            if (includeColumns)
            {
                table.Columns.Add("Constraint", typeof(string));
                table.Columns.Add("Position", typeof(int));
            }
            return table;
        }

        public DataTable GetPrimaryKeys(string[] restrictions, IColumnCollection schemaSource)
        {
            return this.GetPrimaryKeyTable("PrimaryKeys", restrictions, false, schemaSource);
        }

        public DataTable GetPrimaryKeyColumns(string[] restrictions, IColumnCollection schemaSource)
        {
            return this.GetPrimaryKeyTable("PrimaryKeyColumns", restrictions, true, schemaSource);
        }

        /// <summary>
        /// A table of primary keys only, with no unique-key rows and no flag columns.
        /// </summary>
        private DataTable GetPrimaryKeyTable(string tableName, string[] restrictions, bool includeColumns, IColumnCollection schemaSource)
        {
            DataTable table = this.CreateKeyTable(tableName, includeColumns);
            this.FillPrimaryKeys(restrictions, includeColumns, table, schemaSource);
            return table;
        }

        /// <summary>
        /// Appends rows for the primary columns of non-hidden tables to a table the caller
        /// supplies, and can be called on a table that already has rows.
        /// </summary>
        private void FillPrimaryKeys(string[] restrictions, bool includeColumns, DataTable table, IColumnCollection schemaSource)
        {
            table.BeginLoadData();
            var enumerable = from t in schemaSource.GetNames().Where(j => (!j.Hidden)).OfType<BigQueryTable>() select t;
            if (((restrictions != null) && (restrictions.Length > 0)) && !string.IsNullOrEmpty(restrictions[0]))
            {
                enumerable = from o in enumerable where o.DataSet == restrictions[0] select o;
            }
            if (((restrictions != null) && (restrictions.Length > 1)) && !string.IsNullOrEmpty(restrictions[1]))
            {
                enumerable = from o in enumerable where o.Table == restrictions[1] select o;
            }
            // Only columns marked Primary pass. restrictions[2], checked next, matches the key
            // name, not the column name.
            var enumerable2 = from u in enumerable from c in u.Fields where c.Primary select c;
            if (((restrictions != null) && (restrictions.Length > 2)) && !string.IsNullOrEmpty(restrictions[2]))
            {
                enumerable2 = from n in enumerable2 where n.UniqueKeyName == restrictions[2] select n;
            }
            // Rows are not grouped by key. A table with two primary columns yields two rows, even
            // when includeColumns is false, and both rows carry the same key name.
            foreach (ColumnMetadata column in enumerable2)
            {
                DataRow row = table.NewRow();
                row["DataSet"] = ((BigQueryTable) column.Parent).DataSet;
                row["Table"] = ((BigQueryTable) column.Parent).Table;
                if (includeColumns)
                {
                    row["Name"] = column.Name;
                    row["Constraint"] = column.UniqueKeyName;
                    // Position is written as 0 for every primary-key column.
                    row["Position"] = 0;
                }
                else
                {
                    row["Name"] = column.UniqueKeyName;
                }
                table.Rows.Add(row);
            }
            table.AcceptChanges();
            table.EndLoadData();
        }

        public DataTable GetUniqueKeys(string[] restrictions, IColumnCollection schemaSource)
        {
            return this.GetUniqueKeyTable("UniqueKeys", restrictions, false, schemaSource);
        }

        public DataTable GetUniqueKeyColumns(string[] restrictions, IColumnCollection schemaSource)
        {
            return this.GetUniqueKeyTable("UniqueKeyColumns", restrictions, true, schemaSource);
        }

        /// <summary>
        /// Builds a table of unique keys only, excluding primary keys.
        /// </summary>
        private DataTable GetUniqueKeyTable(string tableName, string[] restrictions, bool includeColumns, IColumnCollection schemaSource)
        {
            DataTable table = this.CreateKeyTable(tableName, includeColumns);
            this.FillUniqueKeys(restrictions, includeColumns, table, schemaSource);
            return table;
        }

        /// <summary>
        /// Appends rows for unique keys that are not primary keys. Unlike FillPrimaryKeys, it
        /// groups columns by key so each key is listed once.
        /// </summary>
        private void FillUniqueKeys(string[] restrictions, bool includeColumns, DataTable table, IColumnCollection schemaSource)
        {
            table.BeginLoadData();
            var source = from t in schemaSource.GetNames().Where(j => (!j.Hidden)).OfType<BigQueryTable>() select t;
            if (((restrictions != null) && (restrictions.Length > 0)) && !string.IsNullOrEmpty(restrictions[0]))
            {
                source = from o in source where o.DataSet == restrictions[0] select o;
            }
            if (((restrictions != null) && (restrictions.Length > 1)) && !string.IsNullOrEmpty(restrictions[1]))
            {
                source = from o in source where o.Table == restrictions[1] select o;
            }
            // A column counts toward a unique key only when it is not primary and has a non-empty
            // key name.
            var enumerable2 = (from u in source from c in u.Fields select c).Where<ColumnMetadata>(c => !c.Primary && !string.IsNullOrEmpty(c.UniqueKeyName));
            if (((restrictions != null) && (restrictions.Length > 2)) && !string.IsNullOrEmpty(restrictions[2]))
            {
                enumerable2 = from b in enumerable2 where b.UniqueKeyName == restrictions[2] select b;
            }
            // Groups by parent name and key name, so two tables can reuse a key name without their
            // columns merging. ToList materializes each group for the loops below.
            var enumerable3 = from o in enumerable2 group o by new { TableName = o.Parent.Name, KeyName = o.UniqueKeyName } into i select new { i.Key.TableName, i.Key.KeyName, Fields = i.ToList<ColumnMetadata>() };
            if (includeColumns)
            {
                // For example, key "uk1" over columns a and b gives two rows, with Position 0 for
                // a and 1 for b. Numbering restarts for each key.
                foreach (var type in enumerable3)
                {
                    int num = 0;
                    foreach (ColumnMetadata column in type.Fields)
                    {
                        DataRow row = table.NewRow();
                        row["DataSet"] = ((BigQueryTable) column.Parent).DataSet;
                        row["Table"] = ((BigQueryTable) column.Parent).Table;
                        row["Name"] = column.Name;
                        row["Constraint"] = type.KeyName;
                        row["Position"] = num;
                        table.Rows.Add(row);
                        num++;
                    }
                }
            }
            else
            {
                // Writes one row per key. Every group has at least one field, so First always
                // finds the table the dataset and table names come from.
                foreach (var type2 in enumerable3)
                {
                    DataRow row2 = table.NewRow();
                    row2["DataSet"] = ((BigQueryTable) type2.Fields.First<ColumnMetadata>().Parent).DataSet;
                    row2["Table"] = ((BigQueryTable) type2.Fields.First<ColumnMetadata>().Parent).Table;
                    row2["Name"] = type2.KeyName;
                    table.Rows.Add(row2);
                }
            }
            table.AcceptChanges();
            table.EndLoadData();
        }
    }
}
