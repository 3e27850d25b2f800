/*
 * Runs SELECT statements against Zoho by turning each select into a request URL and reading the
 * reply. RewriteSelect and RewriteTempSelect adjust the statement through SqlSelectRewriter, and
 * BuildSelectCommand wraps it in a ZohoSelectCommand. That command builds the URL once in
 * CreateResult, with parameters left as numbered placeholders. ReadResult fills the placeholders
 * on each execution and then calls ExecuteSelect.
 */
using Devart.Data;
using Devart.Data.Expressions;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Zoho.APIVersion1
{
	internal sealed class ZohoSelectQuery : TempTableReaderBase<ZohoProvider, XmlRowWriter>
	{
		protected override SqlSelect RewriteSelect(SqlSelect select)
		{
			return SqlSelectRewriter.Rewrite(this.GetMetadataSource(), select);
		}

		/// <summary>
		/// Works on a clone, so the caller's select is untouched. When ordering is present, a
		/// rewrite without it is tried first. If that rewrite returns null, the clone keeps its
		/// cleared OrderBy and also loses grouping, having, distinct, limit and filter.
		/// </summary>
		protected override SqlSelect RewriteTempSelect(SqlSelect select)
		{
			SqlSelect sqlSelect = (SqlSelect)select.Clone();
			if (sqlSelect.OrderBy != null)
			{
				sqlSelect.OrderBy = null;
				SqlSelect rewritten = SqlSelectRewriter.Rewrite(this.GetMetadataSource(), sqlSelect);
				if (rewritten != null)
				{
					return rewritten;
				}
			}
			sqlSelect.GroupBy = null;
			sqlSelect.Having = null;
			sqlSelect.IsDistinct = false;
			sqlSelect.Limit = null;
			sqlSelect.Where = null;
			return sqlSelect;
		}

		protected override IDataReaderCore BuildSelectCommand(SqlSelect select)
		{
			return new ZohoSelectQuery.ZohoSelectCommand(this.GetConnection(), select);
		}

		internal ZohoSelectQuery(ZohoProvider provider, SqlUnion union, bool isScalar) : base(provider, union, isScalar, null)
		{
		}

		internal ZohoSelectQuery(ZohoProvider provider, SqlSelect select, bool isScalar) : base(provider, select, isScalar, null)
		{
		}

		private sealed class ZohoSelectCommand : TempTableReaderBase<ZohoProvider, XmlRowWriter>.SelectSourceBase
		{
			internal ZohoSelectCommand(ZohoProvider provider, SqlSelect select) : base(provider, select)
			{
			}

			/// <summary>
			/// Must run before ReadResult, which reads requestUrl; the writer is passed to
			/// BuildRequestUrl as the formatter that maps parameter names to placeholder positions.
			/// </summary>
			protected override XmlRowWriter CreateResult(SqlSelect select, IParameterCollection parameters)
			{
				XmlRowWriter writer = new XmlRowWriter(this.GetConnection().TimeZone, parameters);
				this.requestUrl = ZohoUrlBuilder.BuildRequestUrl(((ZohoConnectionOptions)this.GetConnection()).BaseUrl, this.TargetTable, select, writer);
				return writer;
			}

			protected override IDataRecordReader ReadResult(IParameterCollection parameters)
			{
				string text = this.requestUrl;
				// Placeholders appear only when the select has parameters, so without any the URL
				// is used as built; with parameters, id={0} and a first built value of 123 become
				// id=123.
				if (parameters.Count > 0)
				{
					text = string.Format(text, this.Result.BuildValues(parameters));
				}
				return this.GetConnection().ExecuteSelect(((ModuleInfo)this.TargetTable).ModuleName, text, this.ResultMapping);
			}

			private string requestUrl;
		}
	}
}
