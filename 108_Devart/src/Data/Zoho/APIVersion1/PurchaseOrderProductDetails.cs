/*
 * Sets up a RecordValueFilter named "PurchaseOrderProductDetails" for the given name, connection
 * and metadata, with "PurchaseOrders" as field label and "PURCHASEORDERID" as expected value.
 */
using System.Data.Common;
using System.Security.Permissions;

using Devart.Data.Zoho;

namespace Devart.Data.Zoho.APIVersion1
{
	internal class PurchaseOrderProductDetails : RecordValueFilter
	{
    internal PurchaseOrderProductDetails(string name, ZohoProvider connection, ColumnInfoCollection metaData)
      : base("PurchaseOrderProductDetails", name, connection, metaData)
		{
		}

    protected override string FieldLabel { get { return "PurchaseOrders"; } }

    protected override string ExpectedValue { get { return "PURCHASEORDERID"; } }
	}
}
