using Devart.Data.Expressions;

namespace Devart.Data.FreshBooksClassic
{
	internal sealed class SelectQueryBuilder : TempTableReaderBase<ClassicConnection, RequestSource>
	{
        internal SelectQueryBuilder(ClassicConnection connection, SqlUnion queryExpression, bool prepare)
            : base(connection, queryExpression, prepare, null)
        {
        }

        internal SelectQueryBuilder(ClassicConnection connection, SqlSelect queryExpression, bool prepare)
            : base(connection, queryExpression, prepare, null)
        {
        }

        /// <summary>
        /// Top-level and nested selects use the same rewrite; the flag tells it whether the select
        /// is nested.
        /// </summary>
        protected override SqlSelect PrepareSelect(SqlSelect source)
        {
            return SelectRewriteHelper.RewriteSelectWithFallback((FreshBooksModel)this.Model, source, false);
        }

        protected override SqlSelect PrepareSelectNested(SqlSelect source)
        {
            return SelectRewriteHelper.RewriteSelectWithFallback((FreshBooksModel)this.Model, source, true);
        }

        protected override IDataReaderCore CreateRowSource(SqlSelect source)
        {
            return new RowSource(this.Connection, source);
        }

        private sealed class RowSource : TempTableReaderBase<ClassicConnection, RequestSource>.RowSourceBase
        {
            internal RowSource(ClassicConnection connection, SqlSelect source) 
                : base(connection, source)
            {
            }

            protected override RequestSource CreateStatement(SqlSelect queryExpression, IParameterCollection command)
            {
                // The connection's time zone is passed on so dates in the request follow the
                // account's zone.
                return SqlRequestBuilder.BuildSelect((XmlTableInfo)this.Table, queryExpression, command, this.Connection.TimeZone);
            }

            protected override ExecutionResult CreateReader(IParameterCollection command)
            {
                // Auto-bill tables carry nested card data, so they need the nested reader; all
                // other tables use the flat reader.
                if (((XmlTableInfo)this.Table).IsAutoBill)
                    return new NestedXmlDataReader(this.CommandId, command, (XmlTableInfo)this.Table, this.Connection, this.CommandTimeout);
                return new XmlDataReader(this.CommandId, command, (XmlTableInfo)this.Table, this.Connection, this.CommandTimeout);
            }
        }
	}
}
