/*
 * Turns a parsed SELECT or UNION into ExactTarget retrieve requests, built on the generic
 * temp-table query support. RewriteSelect asks SelectRewriter for a fully native statement.
 * RewriteTempSelect produces the per-table statement whose rows are copied locally.
 * BuildSelectCommand wraps a statement in a QueryCursor, which builds an XmlPropertyFormatter
 * request from the statement and its parameter values, keeps it, and later hands it to the owner's
 * CreateReader.
 */
using Devart.Data;
using Devart.Data.Expressions;

namespace Devart.Data.ExactTarget
{
    internal sealed class ExactTargetSelectQuery : TempTableReaderBase<IExactTargetConnection, XmlPropertyFormatter>
    {
        internal ExactTargetSelectQuery(IExactTargetConnection connection, SqlSelect selectStatement, bool allowNativeQuery)
			: base(connection, selectStatement, allowNativeQuery, null)
        {
        }

		internal ExactTargetSelectQuery(IExactTargetConnection connection, SqlUnion unionStatement, bool allowNativeQuery)
			: base(connection, unionStatement, allowNativeQuery, null)
        {
        }

        protected override SqlSelect RewriteSelect(SqlSelect statement)
        {
            // The result comes straight from SelectRewriter, run against this connection's
            // metadata; nothing else is tried here.
            return SelectRewriter.Rewrite(this.GetMetadataSource(), statement);
        }

        protected override SqlSelect RewriteTempSelect(SqlSelect statement)
        {
            // Works on a clone, so the clauses nulled below change only the copy and the caller's
            // statement keeps them.
            SqlSelect stmt = (SqlSelect)statement.Clone();
            // When there is an ORDER BY, first try the statement without that clause and the row
            // limit as a native query; if that rewrite succeeds, filtering and grouping stay on the
            // service side.
            if (stmt.OrderBy != null)
            {
                stmt.OrderBy = null;
                stmt.Limit = null;
                SqlSelect newStatement = SelectRewriter.Rewrite(this.GetMetadataSource(), stmt);
                if (newStatement != null)
                    return newStatement;
            }
            // Keeps only the column list and FROM source, so no row is filtered out at the
            // service. ORDER BY is already null here on either path.
            stmt.GroupBy = null;
            stmt.Having = null;
            stmt.IsDistinct = false;
            stmt.Limit = null;
            stmt.Where = null;
            return stmt;
        }

        /// <summary>
        /// The result must be an XmlPropertyFormatter here; any other ExpressionBase type makes the
        /// cast throw InvalidCastException.
        /// </summary>
        protected override RecordReaderBase CreateDefaultReader(IExactTargetConnection connection, ISchemaProvider table, ColumnInfoCollection columns, ExpressionBase result, IParameterCollection parameters)
        {
            XmlPropertyFormatter request = (XmlPropertyFormatter)result;
            // The connection is also cast to the concrete ExactTargetConnection, so any other
            // IExactTargetConnection implementation throws InvalidCastException here.
            return new ExactTargetDataReader((ExactTargetConnection)connection, table, columns, request, parameters);
        }

		protected override IDataReaderCore BuildSelectCommand(SqlSelect statement)
        {
            return new QueryCursor(this, statement);
        }

        private sealed class QueryCursor : TempTableReaderBase<IExactTargetConnection, XmlPropertyFormatter>.SelectSourceBase
        {
            /// <summary>
            /// Set by CreateResult and read by ReadResult, so CreateResult has to run first;
            /// otherwise a null request is passed on.
            /// </summary>
            private XmlPropertyFormatter request;
            private TempTableReaderBase<IExactTargetConnection, XmlPropertyFormatter> owner;

            internal QueryCursor(TempTableReaderBase<IExactTargetConnection, XmlPropertyFormatter> owner, SqlSelect sqlSelect)
                : base(owner.GetConnection(), sqlSelect)
            {
                this.owner = owner;
            }

            protected override XmlPropertyFormatter CreateResult(SqlSelect statement, IParameterCollection parameters)
            {
                // Built from the target table, the statement, the parameter values and the
                // connection's DataSourceName, then cached for ReadResult.
                request = ExactTargetRequestBuilder.BuildRetrieveRequest(this.TargetTable, statement, parameters, ((ExactTargetConnection)this.GetConnection()).DataSourceName);
                return request;
            }

            protected override IDataRecordReader ReadResult(IParameterCollection parameters)
            {
                return owner.CreateReader(this.GetConnection(), this.TargetTable, this.ResultMapping, (ExpressionBase)request, parameters);
            }
        }
    }
}
