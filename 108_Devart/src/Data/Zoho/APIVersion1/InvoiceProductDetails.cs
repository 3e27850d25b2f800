/*
 * Specializes RecordValueFilter under the name "InvoiceProductDetails" for the given name,
 * connection and metadata, supplying "Invoices" as field label and "INVOICEID" as expected value.
 */
using System.Data.Common;
using System.Security.Permissions;

using Devart.Data.Zoho;

namespace Devart.Data.Zoho.APIVersion1
{
	internal class InvoiceProductDetails : RecordValueFilter
	{
    internal InvoiceProductDetails(string name, ZohoProvider connection, ColumnInfoCollection metaData)
      : base("InvoiceProductDetails", name, connection, metaData)
		{
		}

    protected override string FieldLabel { get { return "Invoices"; } }

    protected override string ExpectedValue { get { return "INVOICEID"; } }
	}
}
