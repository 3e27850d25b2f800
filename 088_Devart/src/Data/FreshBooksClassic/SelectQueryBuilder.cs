/*
 * Runs SELECT queries through a temp-table reader base. The outer select and the temp-table select
 * are both rewritten against the model by SelectRewriteHelper, and BuildSelectCommand wraps each
 * select in a RowSource. RowSource gets a JsonToXmlConverter request from SqlRequestBuilder using
 * the target table and the connection's time zone. It then reads the response with a reader chosen
 * by the table's auto-bill flag.
 */
using Devart.Data.Expressions;

namespace Devart.Data.FreshBooksClassic
{
	internal sealed class SelectQueryBuilder : TempTableReaderBase<ClassicConnection, JsonToXmlConverter>
	{
        internal SelectQueryBuilder(ClassicConnection connection, SqlUnion queryExpression, bool prepare)
            : base(connection, queryExpression, prepare, null)
        {
        }

        internal SelectQueryBuilder(ClassicConnection connection, SqlSelect queryExpression, bool prepare)
            : base(connection, queryExpression, prepare, null)
        {
        }

        protected override SqlSelect RewriteSelect(SqlSelect source)
        {
            return SelectRewriteHelper.RewriteSelectWithFallback((FreshBooksModel)this.GetMetadataSource(), source, false);
        }

        /// <summary>
        /// Same rewrite as RewriteSelect, except that the final flag is true for temp-table
        /// selects.
        /// </summary>
        protected override SqlSelect RewriteTempSelect(SqlSelect source)
        {
            return SelectRewriteHelper.RewriteSelectWithFallback((FreshBooksModel)this.GetMetadataSource(), source, true);
        }

        protected override IDataReaderCore BuildSelectCommand(SqlSelect source)
        {
            return new RowSource(this.GetConnection(), source);
        }

        private sealed class RowSource : TempTableReaderBase<ClassicConnection, JsonToXmlConverter>.SelectSourceBase
        {
            internal RowSource(ClassicConnection connection, SqlSelect source) 
                : base(connection, source)
            {
            }

            protected override JsonToXmlConverter CreateResult(SqlSelect queryExpression, IParameterCollection command)
            {
                return SqlRequestBuilder.BuildSelect((XmlTableInfo)this.TargetTable, queryExpression, command, this.GetConnection().TimeZone);
            }

            protected override IDataRecordReader ReadResult(IParameterCollection command)
            {
                // Auto-bill tables get NestedXmlDataReader; every other table gets XmlDataReader
                // with the same arguments.
                if (((XmlTableInfo)this.TargetTable).IsAutoBill)
                    return new NestedXmlDataReader(this.Result, command, (XmlTableInfo)this.TargetTable, this.GetConnection(), this.ResultMapping);
                return new XmlDataReader(this.Result, command, (XmlTableInfo)this.TargetTable, this.GetConnection(), this.ResultMapping);
            }
        }
	}
}
