/*
 * Specializes RecordValueFilter as "QuoteProductDetails" for the given name, connection and
 * metadata, with field label "Quotes" and expected value "QUOTEID".
 */
using System.Data.Common;
using System.Security.Permissions;

using Devart.Data.Zoho;

namespace Devart.Data.Zoho.APIVersion1
{
	internal class QuoteProductDetails : RecordValueFilter
	{
    internal QuoteProductDetails(string name, ZohoProvider connection, ColumnInfoCollection metaData)
      : base("QuoteProductDetails", name, connection, metaData)
		{
		}

    protected override string FieldLabel { get { return "Quotes"; } }

    protected override string ExpectedValue { get { return "QUOTEID"; } }
	}
}
