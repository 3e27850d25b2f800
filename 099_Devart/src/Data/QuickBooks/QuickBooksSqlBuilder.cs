using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Data.Expressions;

namespace Devart.Data.QuickBooks
{
    /// <summary>
    /// Static entry points that turn parsed SELECT, INSERT, UPDATE and DELETE trees into command
    /// text or structured request bodies for one entity described by a ColumnInfo.
    /// </summary>
    internal static class QuickBooksSqlBuilder
    {
        /// <summary>
        /// Builds the query text for one SELECT. An instance writes into its own ParameterBase, so
        /// use one instance per statement.
        /// </summary>
        private class SelectSqlBuilder
        {
            private ParameterBase sq;

            private ColumnInfo meta;
            private IParameterCollection con;

            internal SelectSqlBuilder(IParameterCollection connection, ColumnInfo _meta)
            {
                sq = new ParameterBase();
                // The service's query language takes string values in single quotes.
                sq.SetStringFormat("'{0}'");
                meta = _meta;
                con = connection;
            }

            internal ParameterCollection2 GetResult() => sq;

            internal void WriteSelect(SqlSelect source)
            {
                // When the entity is not sortable, the statement's columns, WHERE and ORDER BY are
                // ignored and every field is selected by the entity caption. Paging is still
                // appended below.
                if (!meta.Sortable)
                {
                    sq.AppendText("SELECT ");
                    string colSql = "";
                    for (int i = 0; i < source.Columns.Count; i++)
                    {
                        // Any computed column collapses the whole list to count(*), so a mix such
                        // as "Name, COUNT(*)" yields only the count.
                        if (source.Columns[i].IsExpression)
                        {
                            colSql = "count(*)";
                            break;
                        }
                        string colName = GetFieldName(meta, source.Columns[i].Name, true);
                        if (!String.IsNullOrEmpty(colName))
                        {
                            // A custom field maps to "*", which widens the select list to every
                            // field. Earlier names collected in colSql are discarded.
                            if (colName == "*")
                            {
                                colSql = "*";
                                break;
                            }
                            // The comma depends on the position in the source list, not on how
                            // many names were written. If the first column maps to an empty name,
                            // the list starts with ",".
                            if (i > 0)
                                colSql += ",";
                            colSql += colName;
                        }
                    }
                    sq.AppendText(colSql);
                    string queryName = ((SqlTable)source.From).Name;
                    sq.AppendText(" FROM " + queryName);
                    if (source.Where != null)
                    {
                        sq.AppendText(" WHERE ");
                        ProcessPredicate(source.Where, sq);
                    }
                    if (source.OrderBy != null && source.OrderBy.Count > 0)
                    {
                        sq.AppendText(" ORDER BY ");
                        for (int i = 0; i < source.OrderBy.Count; i++)
                        {
                            // Only plain column references may appear in ORDER BY. The cast throws
                            // for expressions. isSelect is false, so nested fields are written in
                            // their dotted form.
                            sq.AppendText(GetFieldName(meta, ((SqlColumn)source.OrderBy[i].Argument).Name, false) + " " + (source.OrderBy[i].Ascending ? "ASC" : "DESC"));
                            if (i < source.OrderBy.Count - 1)
                                sq.AppendText(",");
                        }
                    }
                }
                else
                {
                    sq.AppendText("SELECT * FROM " + meta.Caption);
                }

                // -1 in either parameter means no STARTPOSITION or MAXRESULTS value was given.
                // Both parameters are always added, even without a LIMIT clause.
                int offset = -1;
                int limit = -1;
                if (source.Limit != null)
                {
                    // LIMIT and OFFSET must be literal integers. A parameter or expression fails
                    // the cast, and a non-numeric value fails int.Parse.
                    limit = int.Parse(((SqlConstant)source.Limit.Count).Value.ToString());
                    if (source.Limit.Offset != null)
                    {
                        offset = int.Parse(((SqlConstant)source.Limit.Offset).Value.ToString());
                    }
                }
                // Parameters are added by fixed name, so one IParameterCollection can hold only one
                // SELECT built this way.
                con.Add(":offset", DbType.Int32, offset);
                con.Add(":limit", DbType.Int32, limit);
                sq.AppendText(" STARTPOSITION ");
                sq.AddPlaceholder(con.IndexOf(":offset"), null, null);
                sq.AppendText(" MAXRESULTS ");
                sq.AddPlaceholder(con.IndexOf(":limit"), null, null);
                // The writer is told the primary key of the entity being read.
#if QUICKBOOKS_WRITER_CONTAINER
                sq.Container(meta.Primary);
#endif
            }

            /// <summary>
            /// Writes a WHERE tree. AND is the only logical connective handled. A binary OR reaches
            /// the Binary branch and fails, either on the column cast or in ConvertToString.
            /// </summary>
            private void ProcessPredicate(SqlNode node, ParameterBase command)
            {
                if (IsLogical(node))
                {
                    ProcessPredicate(((SqlBinary)node).Left, command);
                    command.AppendText(" AND ");
                    ProcessPredicate(((SqlBinary)node).Right, command);
                }
                else
                if (node.Type == SqlNodeType.Unary)
                {
                    var subNode = (SqlUnary)node;
                    // IS NULL and IS NOT NULL become comparisons with a quoted space. For example,
                    // "Memo IS NULL" is written as Memo=' '.
                    command.AppendText(GetFieldName(meta, ((SqlColumn)subNode.Argument).Name));
                    if (subNode.Operation == UnaryOperation.IsNull)
                        command.AppendText(ConvertToString(BinaryOperation.Equals));
                    else if (subNode.Operation == UnaryOperation.IsNotNull)
                        command.AppendText(ConvertToString(BinaryOperation.NotEquals));
                    else
                        throw new InvalidOperationException(string.Format("Unsupported UnaryOperation '{0}'.", subNode.Operation)); command.AppendText("' '");
                }
                else
                if (node.Type == SqlNodeType.Binary)
                {
                    var binaryNode = (SqlBinary)node;
                    // Comparisons need the column on the left and a parameter or constant on the
                    // right. "5 < Amount" throws on the cast.
                    command.AppendText(GetFieldName(meta, ((SqlColumn)binaryNode.Left).Name) + ConvertToString(binaryNode.Operation));
                    ProcessPredicate(binaryNode.Right, (SqlColumn)binaryNode.Left, command);

                }
                else
                if (node.Type == SqlNodeType.Like)
                {
                    SqlLike sqlLike = (SqlLike)node;
                    command.AppendText(GetFieldName(meta, ((SqlColumn)sqlLike.Argument).Name) + " LIKE ");
                    ProcessPredicate(sqlLike.Pattern, (SqlColumn)sqlLike.Argument, command);
                }
                else if (node.Type == SqlNodeType.In)
                {
                    SqlIn sqlIn = (SqlIn)node;
                    command.AppendText(GetFieldName(meta, ((SqlColumn)sqlIn.Argument).Name) + " IN (");
                    for (int i = 0; i < sqlIn.Expressions.Count; i++)
                    {
                        if (i > 0)
                            command.AppendText(",");
                        // Each IN element is formatted with the metadata of the tested column, so
                        // literals get that column's type and quoting.
                        ProcessPredicate(sqlIn.Expressions[i], (SqlColumn)sqlIn.Argument, command);
                    }

                    command.AppendText(")");
                }
            }

            private static bool IsLogical(SqlNode node)
            {
                if (node.Type == SqlNodeType.Binary &&
                    ((SqlBinary)node).Operation == BinaryOperation.And)
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Maps comparison operators to the service's query syntax. Any other operator throws
            /// NotSupportedException.
            /// </summary>
            private static string ConvertToString(BinaryOperation op)
            {
                switch (op)
                {
                    case BinaryOperation.NotEquals:
                        return "!=";
                    case BinaryOperation.Equals:
                        return "=";
                    case BinaryOperation.LessThan:
                        return "<";
                    case BinaryOperation.LessThanOrEquals:
                        return "<=";
                    case BinaryOperation.GreaterThan:
                        return ">";
                    case BinaryOperation.GreaterThanOrEquals:
                        return ">=";
                    default:
                        throw new NotSupportedException(op.ToString());
                }
            }

            /// <summary>
            /// Writes one right-hand operand using the metadata of the column it is compared with.
            /// Anything that is not a parameter must be a SqlConstant, or the cast throws.
            /// </summary>
            private void ProcessPredicate(SqlNode node, SqlColumn col, ParameterBase command)
            {
                var meta = this.meta.GetTable(col.Name);
                if (node.Type == SqlNodeType.Parameter)
                {
                    command.AddPlaceholder(con.IndexOf(((SqlParameter)node).Name), meta, null);
                }
                else
                {
                    command.AppendValue(((SqlConstant)node).Value, meta.DbType, meta);
                }
            }
        }

        internal static ParameterCollection2 BuildSelectCommand(ColumnInfo metadata, SqlSelect source, IParameterCollection con)
        {
            SelectSqlBuilder sc = new SelectSqlBuilder(con, metadata);
            sc.WriteSelect(source);

            return sc.GetResult();
        }

        /// <summary>
        /// Resolves a SQL column name to the field name used in query text. In a select list, every
        /// custom field maps to "*".
        /// </summary>
        private static string GetFieldName(ColumnInfo metadata, string clmName, bool isSelect = false)
        {
            var curMetadata = (ApiField)metadata.GetTable(clmName);
            if (isSelect)
            {
                if (curMetadata.IsCustomField)
                    return "*";
                return curMetadata.ApiName;
            }
            // A nested field is written as Parent.Child. Type code 7 uses only the parent name.
            if (curMetadata.IsComplexType)
            {
                if (curMetadata.Ordinal == 7)
                    return curMetadata.ParentFieldName;
                return curMetadata.ParentFieldName + "." + curMetadata.ChildFieldName;
            }
            // "*" as an API name stands in for the field's own service name.
            if (curMetadata.ApiName == "*")
                return curMetadata.Name;
            else
                return curMetadata.ApiName;
        }

        /// <summary>
        /// Builds the structured request body for insert, sparse update and delete. The Command
        /// property stays null until one Translate method has run.
        /// </summary>
        private class TranslatorInsert
        {
            private JsonPayloadWriter sq;

            private ColumnInfo meta;
            private IParameterCollection con;

            internal TranslatorInsert(IParameterCollection connection, ColumnInfo _meta)
            {
                meta = _meta;
                con = connection;
            }

            internal ParameterCollection2 Command => sq;

            internal void TranslateUpd(SqlUpdate source)
            {
                QuickBooksValueConverter writer = new QuickBooksValueConverter();
                sq = writer;
                writer.WriteStartObject();
                // Writes sparse=true, so the service changes only the fields sent. The WHERE pairs
                // go next, so the key fields precede the changed values.
                writer.WritePropertyName("sparse");
                writer.WriteValue("true", DbType.String, null);
                TranslatePr(writer, source.Where);
                IEnumerable<KeyValuePair<ApiField, int>> columns = source.Columns.Select((c, i) => new KeyValuePair<ApiField, int>((ApiField)meta.GetTable(c.Name), i));
                // Spec must run before the grouping queries, because it narrows columns by ref.
                // Those queries are lazy and read the narrowed sequence.
                IEnumerable<KeyValuePair<ApiField, int>> sp = Spec(meta, source, ref columns);
                IEnumerable<KeyValuePair<ApiField, int>> fl = columns
                    .Where(p => !p.Key.IsComplexType && !p.Key.IsCustomField);
                IEnumerable<KeyValuePair<ApiField, int>> cl = columns
                    .Where(p => p.Key.IsComplexType);
                IEnumerable<KeyValuePair<ApiField, int>> cust = columns
                    .Where(p => p.Key.IsCustomField);
                // Write order is plain fields, then nested groups, then one CustomField array,
                // then entity-specific references.
                TranslateUpdateSimple(writer, source, fl);
                TranslateUpdateComplex(writer, source, cl, 0);
                TranslateUpdateCustom(writer, source, cust);
                TranslateUpdateSpecial(meta, writer, source, sp);
                writer.WriteEndObject();
            }

            internal void TranslateInsert(SqlInsert source)
            {
                QuickBooksValueConverter writer = new QuickBooksValueConverter();
                sq = writer;
                writer.WriteStartObject();
                IEnumerable<KeyValuePair<ApiField, int>> columns = source.Columns.Select((c, i) => new KeyValuePair<ApiField, int>((ApiField)meta.GetTable(c.Name), i));
                IEnumerable<KeyValuePair<ApiField, int>> sp = Spec(meta, source, ref columns);
                IEnumerable<KeyValuePair<ApiField, int>> fl = columns
                    .Where(p => !p.Key.IsComplexType && !p.Key.IsCustomField);
                IEnumerable<KeyValuePair<ApiField, int>> cl = columns
                    .Where(p => p.Key.IsComplexType);
                IEnumerable<KeyValuePair<ApiField, int>> cust = columns
                    .Where(p => p.Key.IsCustomField);
                TranslateUpdateSimple(writer, source, fl);
                TranslateUpdateComplex(writer, source, cl, 0);
                TranslateUpdateCustom(writer, source, cust);
                TranslateUpdateSpecial(meta, writer, source, sp);
                writer.WriteEndObject();
            }

            /// <summary>
            /// Only TimeActivity and Attachable send just their key. Other entities get a marker
            /// body with a Line entry whose Id is 1, or, when filterable, a sparse update that sets
            /// Active to false.
            /// </summary>
            internal void TranslateDelete(SqlDelete source)
            {
                sq = new JsonPayloadWriter();
                sq.WriteStartObject();
                TranslatePr(sq, source.Where);
                bool filterable = meta.Filterable;
                if (meta.Name != "TimeActivity" && meta.Name != "Attachable")
                {
                    if (!filterable)
                    {
                        sq.WritePropertyName("Line");
                        sq.WriteStartArray();
                        sq.WriteStartObject();
                        sq.WritePropertyName("Id");
                        sq.WriteValue("1", DbType.String, null);
                        sq.WriteEndObject();
                        sq.WriteEndArray();
                    }
                    else
                    {
                        sq.WritePropertyName("sparse");
                        sq.WriteValue("true", DbType.String, null);
                        sq.WritePropertyName("Active");
                        sq.WriteValue("false", DbType.String, null);
                    }
                }

                sq.WriteEndObject();
            }

            /// <summary>
            /// Type code 9 fields are written through Def with their ArrayObject. All others are
            /// written as plain parameters. Each value must be a SqlParameter, and literal values
            /// fail the cast.
            /// </summary>
            private void TranslateUpdateSimple(QuickBooksValueConverter command, SqlUpdateStatementBase update, IEnumerable<KeyValuePair<ApiField, int>> fields)
            {
                if (fields == null)
                    return;
                foreach (var col in fields)
                {
                    command.WritePropertyName(col.Key.Name);
                    if (col.Key.Ordinal == 9)
                        command.AddArrayPlaceholder(con.IndexOf(((SqlParameter)update.Values[col.Value]).Name), col.Key, col.Key.ArrayObject);
                    else
                        command.AddPlaceholder(con.IndexOf(((SqlParameter)update.Values[col.Value]).Name), col.Key, null);
                }
            }

            /// <summary>
            /// Groups nested fields by their parent path, one level per call. For example, fields
            /// with parents [Addr] and [Addr, Geo] give Addr{ ... Geo{ ... } }. Leaves at this
            /// level are written before deeper groups.
            /// </summary>
            private void TranslateUpdateComplex(QuickBooksValueConverter command, SqlUpdateStatementBase update, IEnumerable<KeyValuePair<ApiField, int>> fields, int lvl)
            {
                foreach (var grp in fields.GroupBy(p => p.Key.ParentNodes[lvl]))
                {
                    command.WritePropertyName(grp.Key);
                    command.WriteStartObject();
                    IEnumerable<KeyValuePair<ApiField, int>> cfields = grp.Where(p => p.Key.ParentNodes.Length == lvl + 1);
                    IEnumerable<KeyValuePair<ApiField, int>> cs = grp.Where(p => p.Key.ParentNodes.Length > lvl + 1);
                    foreach (var col in cfields)
                    {
                        command.WritePropertyName(col.Key.ChildFieldName);
                        if (col.Key.Ordinal == 9)
                            command.AddArrayPlaceholder(con.IndexOf(((SqlParameter)update.Values[col.Value]).Name), col.Key, col.Key.ArrayObject);
                        else
                            command.AddPlaceholder(con.IndexOf(((SqlParameter)update.Values[col.Value]).Name), col.Key, null);
                    }

                    // Recursion stops once no field in the group has a parent deeper than this
                    // level.
                    if (cs.Count() > 0)
                    {
                        TranslateUpdateComplex(command, update, cs, lvl + 1);
                    }

                    command.WriteEndObject();
                }
            }

            /// <summary>
            /// Always writes a CustomField array, even an empty one when no custom column was set.
            /// Every entry is sent as StringType, whatever the column's type.
            /// </summary>
            private void TranslateUpdateCustom(QuickBooksValueConverter command, SqlUpdateStatementBase update, IEnumerable<KeyValuePair<ApiField, int>> fields)
            {
                command.WritePropertyName("CustomField");
                command.WriteStartArray();
                foreach (var col in fields)
                {
                    command.WriteStartObject();
                    command.WritePropertyName("DefinitionId");
                    command.WriteValue(col.Key.CustomFieldId, DbType.String, null);
                    command.WritePropertyName("Name");
                    command.WriteValue(col.Key.ApiName, DbType.String, null);
                    command.WritePropertyName("Type");
                    command.WriteValue("StringType", DbType.String, null);
                    command.WritePropertyName("StringValue");
                    command.AddPlaceholder(con.IndexOf(((SqlParameter)update.Values[col.Value]).Name), col.Key, null);
                    command.WriteEndObject();
                }

                command.WriteEndArray();
            }

            /// <summary>
            /// Removes the fields that need paired handling from the general lists and returns
            /// them. It returns null when none apply. If several entity checks matched, the last
            /// match would win, but EntityName can equal only one of them.
            /// </summary>
            private IEnumerable<KeyValuePair<ApiField, int>> Spec(ColumnInfo m, SqlUpdateStatementBase update, ref IEnumerable<KeyValuePair<ApiField, int>> columns)
            {
                IEnumerable<KeyValuePair<ApiField, int>> spec = null;
                if (m.Name == "Item")
                {
                    if (update.Columns.Exists(c => c.Name.Equals("SubItem", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        // SubItem and ParentRefId are kept together because the parent reference
                        // is written according to the SubItem value.
                        spec = columns.Where(p => p.Key.Name == "SubItem" || p.Key.Name == "ParentRefId");
                        columns = columns.Where(p => p.Key.Name != "SubItem" && p.Key.Name != "ParentRefId");
                    }
                }

                if (m.Name == "TimeActivity")
                {
                    if (update.Columns.Exists(c => c.Name.Equals("NameOf", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        // NameOf chooses whether the employee reference or the vendor reference
                        // applies, so all three are taken out together.
                        spec = columns.Where(p => p.Key.Name == "NameOf" || p.Key.Name == "EmployeeRefId" || p.Key.Name == "VendorRefId");
                        columns = columns.Where(p => p.Key.Name != "NameOf" && p.Key.Name != "EmployeeRefId" && p.Key.Name != "VendorRefId");
                    }
                }

                if (m.Name == "Customer")
                {
                    if (update.Columns.Exists(c => c.Name.Equals("ParentRefId", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        spec = columns.Where(p => p.Key.Name == "ParentRefId");
                        columns = columns.Where(p => p.Key.Name != "ParentRefId");
                    }
                }

                if (m.Name == "Department")
                {
                    if (update.Columns.Exists(c => c.Name.Equals("ParentRefId", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        spec = columns.Where(p => p.Key.Name == "ParentRefId");
                        columns = columns.Where(p => p.Key.Name != "ParentRefId");
                    }
                }

                return spec;
            }

            /// <summary>
            /// Writes the paired fields taken out by Spec. It does nothing when Spec returned null.
            /// </summary>
            private void TranslateUpdateSpecial(ColumnInfo m, QuickBooksValueConverter command, SqlUpdateStatementBase update, IEnumerable<KeyValuePair<ApiField, int>> spec)
            {
                if (spec == null)
                    return;
                if (m.Name == "Item")
                {
                    if (update.Columns.Exists(c => c.Name.Equals("SubItem", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        // FirstOrDefault returns a default pair when ParentRefId is absent, so Key
                        // is null and the next line throws. SubItem must be set together with
                        // ParentRefId. The same holds for NameOf with both the employee and vendor
                        // references.
                        var tmp_subItem = spec.FirstOrDefault(p => p.Key.Name == "SubItem");
                        var tmp_parentRef = spec.FirstOrDefault(p => p.Key.Name == "ParentRefId");
                        command.WritePropertyName(tmp_subItem.Key.Name);
                        var typeSql = command.AddPlaceholder(con.IndexOf(((SqlParameter)update.Values[tmp_subItem.Value]).Name), tmp_subItem.Key, null);
                        // The parent reference is emitted as {"value":...} based on the type
                        // produced for SubItem, with true as the argument that enables it.
                        var parent = command.AddDependentFieldPlaceholderTyped(con.IndexOf(((SqlParameter)update.Values[tmp_parentRef.Value]).Name), (ColumnMetadata)tmp_parentRef.Key, tmp_parentRef.Key.ParentNodes[0], typeSql.GetPosition(), System.Data.DbType.Boolean, true);
                        parent.BeforeValue = "{\"value\":";
                        parent.AfterValue = "}";
                    }
                }

                if (m.Name == "TimeActivity")
                {
                    if (update.Columns.Exists(c => c.Name.Equals("NameOf", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        var nameOf = spec.FirstOrDefault(p => p.Key.Name == "NameOf");
                        var employeeRef = spec.FirstOrDefault(p => p.Key.Name == "EmployeeRefId");
                        var vendorRef = spec.FirstOrDefault(p => p.Key.Name == "VendorRefId");
                        command.WritePropertyName(nameOf.Key.Name);
                        var typeSql = command.AddPlaceholder(con.IndexOf(((SqlParameter)update.Values[nameOf.Value]).Name), nameOf.Key, null);
                        // Both references are written. The "Employee" or "Vendor" argument ties
                        // each one to the matching NameOf value.
                        var employee = command.AddDependentFieldPlaceholderTyped(con.IndexOf(((SqlParameter)update.Values[employeeRef.Value]).Name), (ColumnMetadata)employeeRef.Key, employeeRef.Key.ParentNodes[0], typeSql.GetPosition(), System.Data.DbType.String, "Employee");
                        employee.BeforeValue = "{\"value\":";
                        employee.AfterValue = "}";
                        var vendor = command.AddDependentFieldPlaceholderTyped(con.IndexOf(((SqlParameter)update.Values[vendorRef.Value]).Name), (ColumnMetadata)vendorRef.Key, vendorRef.Key.ParentNodes[0], typeSql.GetPosition(), System.Data.DbType.String, "Vendor");
                        vendor.BeforeValue = "{\"value\":";
                        vendor.AfterValue = "}";
                    }
                }

                if (m.Name == "Customer")
                {
                    if (update.Columns.Exists(c => c.Name.Equals("ParentRefId", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        var parent = spec.FirstOrDefault(p => p.Key.Name == "ParentRefId");
                        // Customer and Department parents are written through ParentRefFormatter
                        // rather than as a plain field.
                        var QBparent = new QuickBooksValueConverter.ParentRefFormatter(con.IndexOf(((SqlParameter)update.Values[parent.Value]).Name), parent.Key);
                        command.WriteComputedPlaceholder(QBparent);
                    }
                }

                if (m.Name == "Department")
                {
                    if (update.Columns.Exists(c => c.Name.Equals("ParentRefId", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        var parent = spec.FirstOrDefault(p => p.Key.Name == "ParentRefId");
                        var QBparent = new QuickBooksValueConverter.ParentRefFormatter(con.IndexOf(((SqlParameter)update.Values[parent.Value]).Name), parent.Key);
                        command.WriteComputedPlaceholder(QBparent);
                    }
                }
            }

            /// <summary>
            /// Writes WHERE key pairs as field name and parameter. Only AND trees of "column =
            /// parameter" are handled, and the comparison operator is not checked. The cast fails
            /// if node is null, so an UPDATE or DELETE without a WHERE throws.
            /// </summary>
            internal void TranslatePr(JsonPayloadWriter command, SqlNode node)
            {
                SqlNode left = ((SqlBinary)node).Left;
                SqlNode right = ((SqlBinary)node).Right;
                if (((SqlBinary)node).Operation == BinaryOperation.And)
                {
                    TranslatePr(command, left);
                    TranslatePr(command, right);
                }
                else
                {
                    command.WritePropertyName(meta.GetTable(((SqlColumn)left).Name).Name);
                    command.AddPlaceholder(con.IndexOf(((SqlParameter)right).Name), null, null);
                }
            }
        }

        internal static ParameterCollection2 BuildUpdateCommand(ColumnInfo metadata, SqlUpdate source, IParameterCollection con)
        {
            TranslatorInsert sc = new TranslatorInsert(con, metadata);
            sc.TranslateUpd(source);


            return sc.Command;
        }

        internal static ParameterCollection2 BuildInsertCommand(ColumnInfo metadata, SqlInsert source, IParameterCollection con)
        {
            TranslatorInsert sc = new TranslatorInsert(con, metadata);
            sc.TranslateInsert(source);

            return sc.Command;
        }

        internal static ParameterCollection2 BuildDeleteCommand(ISchemaProvider metadata, SqlDelete source, IParameterCollection con)
        {
            TranslatorInsert sc = new TranslatorInsert(con, (ColumnInfo)metadata);
            sc.TranslateDelete(source);

            return sc.Command;
        }
    }
}
