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
		/// <summary>
		/// Sets isSingleResult only after the base constructor returns, so the first page fetched
		/// inside that constructor still sees it false.
		/// </summary>
		internal SingleResultPager(IApiConnection A_0, ISchemaProvider A_1, ColumnInfoCollection A_2, ApiRequestSettings A_3, IParameterCollection A_4) : base(A_0, A_1, A_2, A_3, A_4)
		{
			isSingleResult = A_3.SingleResult;
		}

		/// <summary>
		/// Wraps an array already in memory; no request is sent.
		/// </summary>
		internal SingleResultPager(IApiConnection A_0, ISchemaProvider A_1, ColumnInfoCollection A_2, JArray A_3) : base(A_0, A_1, A_2, A_3)
		{
		}
	}
}
