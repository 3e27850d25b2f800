/*
 * Abstract Zoho reader base whose subclasses supply a field label and an expected value; two
 * private predicates test a record's "val" entry.
 */
using Newtonsoft.Json.Linq;

namespace Devart.Data.Zoho.APIVersion1
{
	internal abstract class RecordValueFilter : ZohoDataReader
	{
		protected abstract string FieldLabel { get; }
		protected abstract string ExpectedValue { get; }

		internal RecordValueFilter(string entitySetName, string resultName, ZohoProvider provider, ColumnInfoCollection connectionInfo) : base(entitySetName, resultName, provider, connectionInfo)
		{
		}

		/// <summary>
		/// Matches only the exact, case-sensitive text Product Details, whatever ExpectedValue
		/// holds.
		/// </summary>
		private static bool FieldViewProcessor(JToken rec) => (string)(rec["val"]) == "Product Details";

		private bool FieldProcessor(JToken rec) => (string)(rec["val"]) == ExpectedValue;
	}
}
