/*
 * Configures a RecordValueFilter named "SalesOrderProductDetails" for the given name, connection
 * and metadata, returning "SalesOrders" as field label and "SALESORDERID" as expected value.
 */
using System.Data.Common;
using System.Security.Permissions;

using Devart.Data.Zoho;

namespace Devart.Data.Zoho.APIVersion1
{
	internal class SalesOrderProductDetails : RecordValueFilter
	{
    internal SalesOrderProductDetails(string name, ZohoProvider connection, ColumnInfoCollection metaData)
      : base("SalesOrderProductDetails", name, connection, metaData)
		{
		}

    protected override string FieldLabel { get { return "SalesOrders"; } }

    protected override string ExpectedValue { get { return "SALESORDERID"; } }
	}
}
