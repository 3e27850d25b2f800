/*
 * Runs SELECT statements against Salesforce. SalesforceSelectCommand holds three flags fixed at
 * construction and fills the hooks of its generic temp-table base: rewriting selects through
 * SelectRewriter, deciding which tables can be queried, and building a default reader from a
 * QueryBuilder. For each select it creates a nested PagedSelectCommand. That class builds the
 * query text in CreateResult, describes the result columns in BuildReturning and, in ReadResult,
 * chooses a bulk reader, an Id-paged reader or the parent's default reader. ReadResult depends on
 * fields that CreateResult sets, so CreateResult has to run first.
 */
namespace Devart.Data.Salesforce
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    using Devart.Data.Expressions;
    using Devart.Data.Internal.PartnerService;

    internal sealed class SalesforceSelectCommand : TempTableReaderBase<ISalesforceClient, ExpressionBase>
    {
        /// <summary>
        /// _protocol switches every query from QueryAll to QueryMore and rules out the bulk reader;
        /// _batchQuery allows the Id-paged reader; _includeFieldNames allows the bulk reader for
        /// simple selects.
        /// </summary>
        private readonly bool _protocol;
        private readonly bool _batchQuery;
        private readonly bool _includeFieldNames;

        /// <summary>
        /// The two overloads take a union or a single select; both pass null as the last base
        /// argument and store the same three flags.
        /// </summary>
        internal SalesforceSelectCommand(ISalesforceClient connection, SqlUnion input, bool cached, bool protocol, bool batchQuery, bool includeFieldNames)
            : base(connection, input, cached, null)
        {
            _protocol = protocol;
            _batchQuery = batchQuery;
            _includeFieldNames = includeFieldNames;
        }

        internal SalesforceSelectCommand(ISalesforceClient connection, SqlSelect input, bool cached, bool protocol, bool batchQuery, bool includeFieldNames)
            : base(connection, input, cached, null)
        {
            _protocol = protocol;
            _batchQuery = batchQuery;
            _includeFieldNames = includeFieldNames;
        }

        /// <summary>
        /// Both rewrites use the same metadata source; the last SelectRewriter argument is false
        /// for the main select and true for the temp-table select.
        /// </summary>
        protected override SqlSelect RewriteSelect(SqlSelect select)
        {
            return SelectRewriter.RewriteSelect(GetMetadataSource(), select, false);
        }

        protected override SqlSelect RewriteTempSelect(SqlSelect select)
        {
            return SelectRewriter.RewriteSelect(GetMetadataSource(), select, true);
        }

        protected override IDataReaderCore BuildSelectCommand(SqlSelect select)
        {
            return new PagedSelectCommand(this, select);
        }

        /// <summary>
        /// Queryable tables always pass. A table flagged as not queryable passes only if its name
        /// is exactly "Name", compared ordinally and case-sensitively.
        /// </summary>
        protected override bool CanQueryTable(ISchemaProvider table)
        {
            if (!table.Queryable)
                return "Name".Equals(table.Name);

            return true;
        }

        /// <summary>
        /// The parameter must be a QueryBuilder. Its text is resolved against the current
        /// parameters and sent through Execute. For a relation query, the reader gets a single
        /// string Id pseudo column instead of the requested columns.
        /// </summary>
        protected override RecordReaderBase CreateDefaultReader(ISalesforceClient connection, ISchemaProvider th, ColumnInfoCollection columns, ExpressionBase parameter, IParameterCollection parameters)
        {
            QueryBuilder soql = (QueryBuilder)parameter;
            string query = (string)soql.GetQueryText(parameters);
            QueryResult q = Execute(connection, query);

            ColumnInfoCollection row = !soql.GetIsRelation() ? columns : CreatePseudoColumns();

            return new SalesforceDataReader(connection, row, soql.GetItems(), q);
        }

        private QueryResult Execute(ISalesforceClient connection, string query)
        {
            if (_protocol)
                return connection.QueryMore(query);
            else
                return connection.QueryAll(query);
        }

        #region #Utilities

        private ColumnInfoCollection CreatePseudoColumns()
        {
            ColumnInfoCollection columns = new ColumnInfoCollection();
            columns.Add(new ColumnInfo() { Name = "Id", DbType = DbType.String });
            return columns;
        }

        /// <summary>
        /// Per-select source that turns one SqlSelect into a QueryBuilder and a reader; it reaches
        /// the parent's flags and reader factory through _parent.
        /// </summary>
        private sealed class PagedSelectCommand : TempTableReaderBase<ISalesforceClient, ExpressionBase>.SelectSourceBase
        {
            private readonly SalesforceSelectCommand _parent;

            private QueryBuilder _selectByIds;
            private QueryBuilder _getno;
            private bool _executeLast;
            private bool _simpleSelect;

            public PagedSelectCommand(SalesforceSelectCommand parent, SqlSelect select) : base(parent.GetConnection(), select)
            {
                _parent = parent;

                // A target table named "Name" cannot be read through this source and raises the
                // exception built by CreateTableNotSupportedException.
                if ("Name".Equals(base.TargetTable.Name))
                    throw CreateTableNotSupportedException(base.TargetTable.Name);
            }


            protected override ExpressionBase CreateResult(SqlSelect select, IParameterCollection parameters)
            {
                // Both flags are kept for ReadResult; _executeLast also decides whether the two
                // paging queries are built.
                _simpleSelect = SelectAnalyzer.IsSimpleSelect(select, base.TargetTable);
                _executeLast = IsExecuteLast(select, base.TargetTable);

                // Both paging queries cap their rows with :limit, set to 100000, and sort by Id
                // ascending. They are built from a clone, so the caller's select, which is used
                // for the main query below, gets no limit, ordering or extra filter.
                if (_executeLast)
                {
                    parameters.Add(":limit", DbType.Int32, null);
                    parameters[":limit"].Value = 100000;

                    SqlSelect copySelect = (SqlSelect)select.Clone();
                    copySelect.Limit = new SqlLimit(new SqlParameter(":limit", SqlDataType.Int32), null);
                    copySelect.OrderBy = new List<OrderItem> { new OrderItem(new SqlColumn() { TableName = base.TargetTable.Name, Name = "Id" }, true) };

                    // _selectByIds is built from copySelect while its Where is still the caller's
                    // filter; copySelect.Where is replaced only after this line.
                    _selectByIds = (QueryBuilder)ContentDocumentLinkQueries.BuildQuery(this.TargetTable, copySelect, parameters);

                    // :lastId is registered here without a value. The condition Id > :lastId is
                    // put first, so a filter F becomes (Id > :lastId) AND F; with no filter, the
                    // Id condition stands alone.
                    parameters.Add(":lastId", DbType.String, null);
                    SqlBinary where = new SqlBinary(BinaryOperation.GreaterThan,
                        new SqlColumn() { TableName = TargetTable.Name, Name = "Id" },
                        new SqlParameter(":lastId", SqlDataType.String)
                    );

                    if (copySelect.Where != null)
                    {
                        copySelect.Where = new SqlBinary(BinaryOperation.And, where, copySelect.Where);
                    }
                    else
                    {
                        copySelect.Where = where;
                    }

                    // _getno is the query with the Id lower bound; ReadResult passes it to
                    // PagedQueryReader.
                    _getno = (QueryBuilder)ContentDocumentLinkQueries.BuildQuery(this.TargetTable, copySelect, parameters);
                }

                // The main query text is always built from the unmodified select, whether or not
                // the paging queries were made.
                return ContentDocumentLinkQueries.BuildQuery(this.TargetTable, select, parameters);
            }

            /// <summary>
            /// The first matching case wins. The bulk reader is used when field names are
            /// requested, the select is simple and _protocol is off. The Id-paged reader is used
            /// when batch queries are on and IsExecuteLast held. Otherwise the parent's
            /// CreateReader is used.
            /// </summary>
            protected override IDataRecordReader ReadResult(IParameterCollection parameters)
            {
                try
                {
                    if (_parent._includeFieldNames && _simpleSelect && !_parent._protocol)
                        return new BulkQueryReader2(GetConnection(), this.ResultMapping, this.TargetTable.Name, (string)((QueryBuilder)this.Result).GetQueryText(parameters));
                    else if (_parent._batchQuery && _executeLast)
                    {
                        ISalesforceClient connection = GetConnection();
                        // The first result comes from _selectByIds through QueryWithRetry.
                        // PagedQueryReader receives that result together with _getno, the shared
                        // parameters (including :lastId) and the protocol flag.
                        QueryResult result = PagedQueryReader.QueryWithRetry(connection, _selectByIds, _parent._protocol, parameters);
                        return new PagedQueryReader(connection, ResultMapping, ((QueryBuilder)this.Result).GetItems(), parameters, result, _getno, _parent._protocol);
                    }
                    else
                        return _parent.CreateReader(GetConnection(), this.TargetTable, this.ResultMapping, this.Result, parameters);
                }
                catch (Exception)
                {
                    throw;
                }
            }

            /// <summary>
            /// Builds one ColumnInfo per select column, in order; select.Columns must be non-null.
            /// Constant columns are also removed from the select, so the select is left without
            /// them while the returned collection still holds them with their values.
            /// </summary>
            protected override ColumnInfoCollection BuildReturning(ISchemaProvider th, SqlSelect select)
            {
                ColumnInfoCollection columns = new ColumnInfoCollection();

                for (int i = 0; i < select.Columns.Count; i++)
                {
                    SqlColumn column = select.Columns[i];

                    // Expression columns are read-only. Their DbType comes from the constant's
                    // value type, the aggregate, or the date function name, and any other
                    // expression type throws InvalidOperationException.
                    if (column.IsExpression)
                    {
                        ColumnInfo value = new ColumnInfo();
                        value.IsExpression = true;
                        value.IsReadOnly = true;

                        if (column.Expression.Type == SqlNodeType.Constant)
                        {
                            SqlConstant constant = (SqlConstant)column.Expression;
                            value.IsConstant = true;
                            value.DbType = TypeMapper.ToDbType(constant.ValueType);
                            value.Value = constant.Value;
                            // RemoveAt with i-- keeps the loop on the element that slid into slot
                            // i. Example: with columns Id, 1, Name, the constant at i = 1 is
                            // removed, i drops to 0, the loop increments it to 1, and Name is read
                            // next.
                            select.Columns.RemoveAt(i--);
                        }
                        else if (column.Expression.Type == SqlNodeType.AggregateFunction)
                        {
                            SqlAggregateFunction function = (SqlAggregateFunction)column.Expression;
                            value.DbType = GetAggregateDbType(GetMetadataSource(), function);
                        }
                        else if (column.Expression.Type == SqlNodeType.CoreFunction)
                        {
                            SqlCoreFunction function = (SqlCoreFunction)column.Expression;
                            value.DbType = DateFunctions.GetDbType(function.Name);
                        }
                        else
                            throw new InvalidOperationException(string.Format("[DescribeFields] unsupported SqlNodeType '{0}'", column.Expression.Type));

                        value.Alias = column.Alias;
                        columns.Add(value);
                    }
                    else
                    {
                        // A plain column copies its metadata from the source found by
                        // column.TableName, looked up by column.Name, and keeps the select's
                        // alias.
                        ISchemaProvider handler = GetMetadataSource().GetColumn(column.TableName);
                        ColumnMetadata src = handler.GetTable(column.Name);
                        ColumnInfo dst = new ColumnInfo(src);
                        dst.Alias = column.Alias;
                        columns.Add(dst);
                    }
                }

                return columns;
            }

            #region #Helpers

            /// <summary>
            /// True only when there is no limit, ordering, grouping or aggregate column and the
            /// table is not ContentDocumentLink. Only null is tested, so an empty but non-null
            /// OrderBy or GroupBy list still gives false. A limit or ordering would be overwritten
            /// by the paging copy, which sets its own.
            /// </summary>
            private static bool IsExecuteLast(SqlSelect select, ISchemaProvider th)
            {
                if (select.Limit != null)
                    return false;

                if (select.OrderBy != null)
                    return false;

                if (select.GroupBy != null)
                    return false;

                foreach (SqlColumn column in select.Columns)
                    if (column.IsExpression && column.Expression.Type == SqlNodeType.AggregateFunction)
                        return false;

                if ("ContentDocumentLink".Equals(th.Name))
                    return false;

                return true;
            }

            /// <summary>
            /// Count maps to Int64, and Avg and Sum map to Double. Any other aggregation takes its
            /// column argument's DbType from metadata, and falls back to String for a star column
            /// or a non-column argument.
            /// </summary>
            private static DbType GetAggregateResultType(IColumnCollection description, SqlAggregateFunction aggregate)
            {
                switch (aggregate.AggregationType)
                {
                    case SqlAggregationType.Count:
                        return DbType.Int64;
                    case SqlAggregationType.Avg:
                    case SqlAggregationType.Sum:
                        return DbType.Double;
                    default:
                        if (aggregate.Argument.Type == SqlNodeType.Column)
                        {
                            SqlColumn column = (SqlColumn)aggregate.Argument;
                            if (!column.IsStar)
                            {
                                ISchemaProvider table = description.GetColumn(column.TableName);
                                ColumnMetadata handler = table.GetTable(column.Name);
                                return handler.DbType;
                            }
                        }
                        return DbType.String;
                }
            }

            #endregion
        }

        #endregion

    }
}
