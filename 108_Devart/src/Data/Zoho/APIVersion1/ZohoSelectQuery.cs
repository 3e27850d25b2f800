using Devart.Data;
using Devart.Data.Expressions;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Zoho.APIVersion1
{
	internal sealed class ZohoSelectQuery : SelectQueryBuilder<ZohoProvider, XmlRowWriter>
	{
		protected override SqlSelect RewriteSelect(SqlSelect select)
		{
			return SqlSelectRewriter.Rewrite(this.h(), select);
		}

		/// <summary>
		/// First tries the query without ORDER BY; if the rewriter accepts that, it is used as is.
		/// Otherwise every clause except the column list is stripped.
		/// </summary>
		protected override SqlSelect SimplifySelect(SqlSelect select)
		{
			SqlSelect sqlSelect = (SqlSelect)select.Clone();
			if (sqlSelect.OrderBy != null)
			{
				sqlSelect.OrderBy = null;
				SqlSelect rewritten = SqlSelectRewriter.Rewrite(this.h(), sqlSelect);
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

		protected override IDataReaderCore CreateSelectCommand(SqlSelect select)
		{
			return new ZohoSelectQuery.ZohoSelectCommand(this.g(), select);
		}

		internal ZohoSelectQuery(ZohoProvider provider, SqlUnion union, bool isScalar) : base(provider, union, isScalar, null)
		{
		}

		internal ZohoSelectQuery(ZohoProvider provider, SqlSelect select, bool isScalar) : base(provider, select, isScalar, null)
		{
		}

		private sealed class ZohoSelectCommand : SelectQueryBuilder<ZohoProvider, XmlRowWriter>.SelectCommandBase
		{
			internal ZohoSelectCommand(ZohoProvider provider, SqlSelect select) : base(provider, select)
			{
			}

			protected override XmlRowWriter CreateResultSet(SqlSelect select, IParameterCollection parameters)
			{
				XmlRowWriter writer = new XmlRowWriter(this.g().h2(), parameters);
				// The address is built once per result set and may contain "{n}" placeholders for
				// parameters.
				this.requestUrl = ZohoUrlBuilder.BuildRequestUrl(((ZohoConnectionOptions)this.g()).g(), this.d(), select, writer);
				return writer;
			}

			protected override IDataRecordReader ExecuteReader(IParameterCollection parameters)
			{
				string text = this.requestUrl;
				// Placeholders are filled only when parameters exist. Without parameters, any
				// braces in the address are left untouched by string.Format.
				if (parameters.fl() > 0)
				{
					text = string.Format(text, this.f().ToValueArray(parameters));
				}
				return this.g().h3(((ModuleInfo)this.d()).ModuleName(), text, this.e());
			}

			private string requestUrl;
		}
	}
}
