/*
 * PagedDataReader variant that carries over the request's SingleResult flag into isSingleResult.
 * Preloaded rows are passed straight to the base constructor, which already marks them as
 * single-result.
 */
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1294312;
using Devart.Data;
using Devart.Data.Rest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimp
{
	internal class SingleResultPager : PagedDataReader
	{
		internal SingleResultPager(IApiConnection apiConnection, ISchemaProvider schema, ColumnInfoCollection columns, ApiRequestSettings requestSettings, IParameterCollection parameters) : base(apiConnection, schema, columns, requestSettings, parameters)
		{
			// The base constructor has already loaded the first page by this point, so this flag
			// is set only after that first request.
			isSingleResult = requestSettings.SingleResult;
		}

		internal SingleResultPager(IApiConnection apiConnection, ISchemaProvider schema, ColumnInfoCollection columns, JArray rows) : base(apiConnection, schema, columns, rows)
		{
		}
	}
}
