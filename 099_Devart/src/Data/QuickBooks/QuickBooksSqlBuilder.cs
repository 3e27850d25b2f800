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
        /// Builds the query text for one SELECT. An instance writes into its own SqlTextWriter, so
        /// use one instance per statement.
        /// </summary>
        private class SelectSqlBuilder
        {
            private SqlTextWriter sq;

            private ColumnInfo meta;
            private CompiledQuery con;

            internal SelectSqlBuilder(CompiledQuery connection, ColumnInfo _meta)
            {
                sq = new SqlTextWriter();
                meta = _meta;
                con = connection;
            }

            internal CommandResult GetResult() => sq;

            internal void WriteSelect(SqlSelect source)
            {
                // When the entity is not sortable, the statement's columns, WHERE and ORDER BY are
                // ignored and every field is selected by the entity caption. Paging is still
                // appended below.
                if (!meta.Sortable())
                {
                    sq.Sql("SELECT ");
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
                    sq.Sql(colSql);
                    string queryName = ((SqlTable)source.From).Name;
                    sq.Sql(" FROM " + queryName);
                    if (source.Where != null)
                    {
                        sq.Sql(" WHERE ");
                        ProcessPredicate(source.Where, sq);
                    }
                    if (source.OrderBy != null && source.OrderBy.Count > 0)
                    {
                        sq.Sql(" ORDER BY ");
                        for (int i = 0; i < source.OrderBy.Count; i++)
                        {
                            // Only plain column references may appear in ORDER BY. The cast throws
                            // for expressions. isSelect is false, so nested fields are written in
                            // their dotted form.
                            sq.Sql(GetFieldName(meta, ((SqlColumn)source.OrderBy[i].Argument).Name, false) + " " + (source.OrderBy[i].Ascending ? "ASC" : "DESC"));
                            if (i < source.OrderBy.Count - 1)
                                sq.Sql(",");
                        }
                    }
                }
                else
                {
                    sq.Sql("SELECT * FROM " + meta.Caption());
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
                // Parameters are added by fixed name, so one CompiledQuery can hold only one
                // SELECT built this way.
                con.AddParameter(":offset", DbType.Int32, offset);
                con.AddParameter(":limit", DbType.Int32, limit);
                sq.Sql(" STARTPOSITION ");
                sq.Param(con.GetParameterByName(":offset"), null, null);
                sq.Sql(" MAXRESULTS ");
                sq.Param(con.GetParameterByName(":limit"), null, null);
                // The writer is told the primary key of the entity being read.
                sq.Container(meta.Primary());
            }

            /// <summary>
            /// Writes a WHERE tree. AND is the only logical connective handled. A binary OR reaches
            /// the Binary branch and fails, either on the column cast or in ConvertToString.
            /// </summary>
            private void ProcessPredicate(SqlNode node, SqlTextWriter command)
            {
                if (IsLogical(node))
                {
                    ProcessPredicate(((SqlBinary)node).Left, command);
                    command.Sql(" AND ");
                    ProcessPredicate(((SqlBinary)node).Right, command);
                }
                else
                if (node.Type == SqlNodeType.Unary)
                {
                    var subNode = (SqlUnary)node;
                    // IS NULL and IS NOT NULL become comparisons with a quoted space. For example,
                    // "Memo IS NULL" is written as Memo=' '.
                    command.Sql(GetFieldName(meta, ((SqlColumn)subNode.Argument).Name));
                    if (subNode.Operation == UnaryOperation.IsNull)
                        command.Sql(ConvertToString(BinaryOperation.Equals));
                    else if (subNode.Operation == UnaryOperation.IsNotNull)
                        command.Sql(ConvertToString(BinaryOperation.NotEquals));
                    else
                        throw new InvalidOperationException(string.Format("Unsupported UnaryOperation '{0}'.", subNode.Operation)); command.Sql("' '");
                }
                else
                if (node.Type == SqlNodeType.Binary)
                {
                    var binaryNode = (SqlBinary)node;
                    // Comparisons need the column on the left and a parameter or constant on the
                    // right. "5 < Amount" throws on the cast.
                    command.Sql(GetFieldName(meta, ((SqlColumn)binaryNode.Left).Name) + ConvertToString(binaryNode.Operation));
                    ProcessPredicate(binaryNode.Right, (SqlColumn)binaryNode.Left, command);

                }
                else
                if (node.Type == SqlNodeType.Like)
                {
                    SqlLike sqlLike = (SqlLike)node;
                    command.Sql(GetFieldName(meta, ((SqlColumn)sqlLike.Argument).Name) + " LIKE ");
                    ProcessPredicate(sqlLike.Pattern, (SqlColumn)sqlLike.Argument, command);
                }
                else if (node.Type == SqlNodeType.In)
                {
                    SqlIn sqlIn = (SqlIn)node;
                    command.Sql(GetFieldName(meta, ((SqlColumn)sqlIn.Argument).Name) + " IN (");
                    for (int i = 0; i < sqlIn.Expressions.Count; i++)
                    {
                        if (i > 0)
                            command.Sql(",");
                        // Each IN element is formatted with the metadata of the tested column, so
                        // literals get that column's type and quoting.
                        ProcessPredicate(sqlIn.Expressions[i], (SqlColumn)sqlIn.Argument, command);
                    }

                    command.Sql(")");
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
            private void ProcessPredicate(SqlNode node, SqlColumn col, SqlTextWriter command)
            {
                var meta = this.meta.GetField(col.Name);
                if (node.Type == SqlNodeType.Parameter)
                {
                    command.Param(con.GetParameterByName(((SqlParameter)node).Name), meta, null);
                }
                else
                {
                    command.Const(((SqlConstant)node).Value, meta.DbType, meta);
                }
            }
        }

        internal static CommandResult BuildSelectCommand(ColumnInfo metadata, SqlSelect source, CompiledQuery con)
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
            var curMetadata = (ApiField)metadata.GetField(clmName);
            if (isSelect)
            {
                if (curMetadata.IsCustomField)
                    return "*";
                return curMetadata.ApiName;
            }
            // A nested field is written as Parent.Child. Type code 7 uses only the parent name.
            if (curMetadata.IsComplexType)
            {
                if (curMetadata.DataType() == 7)
                    return curMetadata.ParentFieldName;
                return curMetadata.ParentFieldName + "." + curMetadata.ChildFieldName;
            }
            // "*" as an API name stands in for the field's own service name.
            if (curMetadata.ApiName == "*")
                return curMetadata.QuickBooksName();
            else
                return curMetadata.ApiName;
        }

        /// <summary>
        /// Builds the structured request body for insert, sparse update and delete. The Command
        /// property stays null until one Translate method has run.
        /// </summary>
        private class TranslatorInsert
        {
            private CommandWriter sq;

            private ColumnInfo meta;
            private CompiledQuery con;

            internal TranslatorInsert(CompiledQuery connection, ColumnInfo _meta)
            {
                meta = _meta;
                con = connection;
            }

            internal CommandResult Command => sq;

            internal void TranslateUpd(SqlUpdate source)
            {
                QuickBooksValueConverter writer = new QuickBooksValueConverter();
                sq = writer;
                writer.BeginCommand();
                // Writes sparse=true, so the service changes only the fields sent. The WHERE pairs
                // go next, so the key fields precede the changed values.
                writer.Sql("sparse");
                writer.Attr("true", DbType.String, null);
                TranslatePr(writer, source.Where);
                IEnumerable<KeyValuePair<ApiField, int>> columns = source.Columns.Select((c, i) => new KeyValuePair<ApiField, int>((ApiField)meta.GetField(c.Name), i));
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
                writer.EndCommand();
            }

            internal void TranslateInsert(SqlInsert source)
            {
                QuickBooksValueConverter writer = new QuickBooksValueConverter();
                sq = writer;
                writer.BeginCommand();
                IEnumerable<KeyValuePair<ApiField, int>> columns = source.Columns.Select((c, i) => new KeyValuePair<ApiField, int>((ApiField)meta.GetField(c.Name), i));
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
                writer.EndCommand();
            }

            /// <summary>
            /// Only TimeActivity and Attachable send just their key. Other entities get a marker
            /// body with a Line entry whose Id is 1, or, when filterable, a sparse update that sets
            /// Active to false.
            /// </summary>
            internal void TranslateDelete(SqlDelete source)
            {
                sq = new CommandWriter();
                sq.BeginCommand();
                TranslatePr(sq, source.Where);
                bool filterable = meta.Filterable();
                if (meta.Name != "TimeActivity" && meta.Name != "Attachable")
                {
                    if (!filterable)
                    {
                        sq.Sql("Line");
                        sq.Obj();
                        sq.BeginCommand();
                        sq.Sql("Id");
                        sq.Attr("1", DbType.String, null);
                        sq.EndCommand();
                        sq.EndObj();
                    }
                    else
                    {
                        sq.Sql("sparse");
                        sq.Attr("true", DbType.String, null);
                        sq.Sql("Active");
                        sq.Attr("false", DbType.String, null);
                    }
                }

                sq.EndCommand();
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
                    command.Sql(col.Key.QuickBooksName());
                    if (col.Key.DataType() == 9)
                        command.Def(con.GetParameterByName(((SqlParameter)update.Values[col.Value]).Name), col.Key, col.Key.ArrayObject);
                    else
                        command.Param(con.GetParameterByName(((SqlParameter)update.Values[col.Value]).Name), col.Key, null);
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
                    command.Sql(grp.Key);
                    command.BeginCommand();
                    IEnumerable<KeyValuePair<ApiField, int>> cfields = grp.Where(p => p.Key.ParentNodes.Length == lvl + 1);
                    IEnumerable<KeyValuePair<ApiField, int>> cs = grp.Where(p => p.Key.ParentNodes.Length > lvl + 1);
                    foreach (var col in cfields)
                    {
                        command.Sql(col.Key.ChildFieldName);
                        if (col.Key.DataType() == 9)
                            command.Def(con.GetParameterByName(((SqlParameter)update.Values[col.Value]).Name), col.Key, col.Key.ArrayObject);
                        else
                            command.Param(con.GetParameterByName(((SqlParameter)update.Values[col.Value]).Name), col.Key, null);
                    }

                    // Recursion stops once no field in the group has a parent deeper than this
                    // level.
                    if (cs.Count() > 0)
                    {
                        TranslateUpdateComplex(command, update, cs, lvl + 1);
                    }

                    command.EndCommand();
                }
            }

            /// <summary>
            /// Always writes a CustomField array, even an empty one when no custom column was set.
            /// Every entry is sent as StringType, whatever the column's type.
            /// </summary>
            private void TranslateUpdateCustom(QuickBooksValueConverter command, SqlUpdateStatementBase update, IEnumerable<KeyValuePair<ApiField, int>> fields)
            {
                command.Sql("CustomField");
                command.Obj();
                foreach (var col in fields)
                {
                    command.BeginCommand();
                    command.Sql("DefinitionId");
                    command.Attr(col.Key.CustomFieldId, DbType.String, null);
                    command.Sql("Name");
                    command.Attr(col.Key.ApiName, DbType.String, null);
                    command.Sql("Type");
                    command.Attr("StringType", DbType.String, null);
                    command.Sql("StringValue");
                    command.Param(con.GetParameterByName(((SqlParameter)update.Values[col.Value]).Name), col.Key, null);
                    command.EndCommand();
                }

                command.EndObj();
            }

            /// <summary>
            /// Removes the fields that need paired handling from the general lists and returns
            /// them. It returns null when none apply. If several entity checks matched, the last
            /// match would win, but EntityName can equal only one of them.
            /// </summary>
            private IEnumerable<KeyValuePair<ApiField, int>> Spec(ColumnInfo m, SqlUpdateStatementBase update, ref IEnumerable<KeyValuePair<ApiField, int>> columns)
            {
                IEnumerable<KeyValuePair<ApiField, int>> spec = null;
                if (m.EntityName() == "Item")
                {
                    if (update.Columns.Exists(c => c.Name.Equals("SubItem", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        // SubItem and ParentRefId are kept together because the parent reference
                        // is written according to the SubItem value.
                        spec = columns.Where(p => p.Key.QuickBooksName() == "SubItem" || p.Key.QuickBooksName() == "ParentRefId");
                        columns = columns.Where(p => p.Key.QuickBooksName() != "SubItem" && p.Key.QuickBooksName() != "ParentRefId");
                    }
                }

                if (m.EntityName() == "TimeActivity")
                {
                    if (update.Columns.Exists(c => c.Name.Equals("NameOf", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        // NameOf chooses whether the employee reference or the vendor reference
                        // applies, so all three are taken out together.
                        spec = columns.Where(p => p.Key.QuickBooksName() == "NameOf" || p.Key.QuickBooksName() == "EmployeeRefId" || p.Key.QuickBooksName() == "VendorRefId");
                        columns = columns.Where(p => p.Key.QuickBooksName() != "NameOf" && p.Key.QuickBooksName() != "EmployeeRefId" && p.Key.QuickBooksName() != "VendorRefId");
                    }
                }

                if (m.EntityName() == "Customer")
                {
                    if (update.Columns.Exists(c => c.Name.Equals("ParentRefId", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        spec = columns.Where(p => p.Key.QuickBooksName() == "ParentRefId");
                        columns = columns.Where(p => p.Key.QuickBooksName() != "ParentRefId");
                    }
                }

                if (m.EntityName() == "Department")
                {
                    if (update.Columns.Exists(c => c.Name.Equals("ParentRefId", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        spec = columns.Where(p => p.Key.QuickBooksName() == "ParentRefId");
                        columns = columns.Where(p => p.Key.QuickBooksName() != "ParentRefId");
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
                if (m.EntityName() == "Item")
                {
                    if (update.Columns.Exists(c => c.Name.Equals("SubItem", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        // FirstOrDefault returns a default pair when ParentRefId is absent, so Key
                        // is null and the next line throws. SubItem must be set together with
                        // ParentRefId. The same holds for NameOf with both the employee and vendor
                        // references.
                        var tmp_subItem = spec.FirstOrDefault(p => p.Key.QuickBooksName() == "SubItem");
                        var tmp_parentRef = spec.FirstOrDefault(p => p.Key.QuickBooksName() == "ParentRefId");
                        command.Sql(tmp_subItem.Key.QuickBooksName());
                        var typeSql = command.Param(con.GetParameterByName(((SqlParameter)update.Values[tmp_subItem.Value]).Name), tmp_subItem.Key, null);
                        // The parent reference is emitted as {"value":...} based on the type
                        // produced for SubItem, with true as the argument that enables it.
                        var parent = command.QuickBooksObj(con.GetParameterByName(((SqlParameter)update.Values[tmp_parentRef.Value]).Name), (Devart.Data.ColumnInfo)tmp_parentRef.Key, tmp_parentRef.Key.ParentNodes[0], typeSql.QuickBooksObjName(), System.Data.DbType.Boolean, true);
                        parent.Sql("{\"value\":");
                        parent.EndSpec("}");
                    }
                }

                if (m.EntityName() == "TimeActivity")
                {
                    if (update.Columns.Exists(c => c.Name.Equals("NameOf", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        var nameOf = spec.FirstOrDefault(p => p.Key.QuickBooksName() == "NameOf");
                        var employeeRef = spec.FirstOrDefault(p => p.Key.QuickBooksName() == "EmployeeRefId");
                        var vendorRef = spec.FirstOrDefault(p => p.Key.QuickBooksName() == "VendorRefId");
                        command.Sql(nameOf.Key.QuickBooksName());
                        var typeSql = command.Param(con.GetParameterByName(((SqlParameter)update.Values[nameOf.Value]).Name), nameOf.Key, null);
                        // Both references are written. The "Employee" or "Vendor" argument ties
                        // each one to the matching NameOf value.
                        var employee = command.QuickBooksObj(con.GetParameterByName(((SqlParameter)update.Values[employeeRef.Value]).Name), (Devart.Data.ColumnInfo)employeeRef.Key, employeeRef.Key.ParentNodes[0], typeSql.QuickBooksObjName(), System.Data.DbType.String, "Employee");
                        employee.Sql("{\"value\":");
                        employee.EndSpec("}");
                        var vendor = command.QuickBooksObj(con.GetParameterByName(((SqlParameter)update.Values[vendorRef.Value]).Name), (Devart.Data.ColumnInfo)vendorRef.Key, vendorRef.Key.ParentNodes[0], typeSql.QuickBooksObjName(), System.Data.DbType.String, "Vendor");
                        vendor.Sql("{\"value\":");
                        vendor.EndSpec("}");
                    }
                }

                if (m.EntityName() == "Customer")
                {
                    if (update.Columns.Exists(c => c.Name.Equals("ParentRefId", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        var parent = spec.FirstOrDefault(p => p.Key.QuickBooksName() == "ParentRefId");
                        // Customer and Department parents are written through ParentRefFormatter
                        // rather than as a plain field.
                        var QBparent = new QuickBooksValueConverter.ParentRefFormatter(con.GetParameterByName(((SqlParameter)update.Values[parent.Value]).Name), parent.Key);
                        command.Spec(QBparent);
                    }
                }

                if (m.EntityName() == "Department")
                {
                    if (update.Columns.Exists(c => c.Name.Equals("ParentRefId", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        var parent = spec.FirstOrDefault(p => p.Key.QuickBooksName() == "ParentRefId");
                        var QBparent = new QuickBooksValueConverter.ParentRefFormatter(con.GetParameterByName(((SqlParameter)update.Values[parent.Value]).Name), parent.Key);
                        command.Spec(QBparent);
                    }
                }
            }

            /// <summary>
            /// Writes WHERE key pairs as field name and parameter. Only AND trees of "column =
            /// parameter" are handled, and the comparison operator is not checked. The cast fails
            /// if node is null, so an UPDATE or DELETE without a WHERE throws.
            /// </summary>
            internal void TranslatePr(CommandWriter command, SqlNode node)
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
                    command.Sql(meta.GetField(((SqlColumn)left).Name).Name);
                    command.Param(con.GetParameterByName(((SqlParameter)right).Name), null, null);
                }
            }
        }

        internal static CommandResult BuildUpdateCommand(ColumnInfo metadata, SqlUpdate source, CompiledQuery con)
        {
            TranslatorInsert sc = new TranslatorInsert(con, metadata);
            sc.TranslateUpd(source);


            return sc.Command;
        }

        internal static CommandResult BuildInsertCommand(ColumnInfo metadata, SqlInsert source, CompiledQuery con)
        {
            TranslatorInsert sc = new TranslatorInsert(con, metadata);
            sc.TranslateInsert(source);

            return sc.Command;
        }

        internal static CommandResult BuildDeleteCommand(DataObject metadata, SqlDelete source, CompiledQuery con)
        {
            TranslatorInsert sc = new TranslatorInsert(con, (ColumnInfo)metadata);
            sc.TranslateDelete(source);

            return sc.Command;
        }
    }
}
