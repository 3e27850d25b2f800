// The bulk service's error body (the "error" element of its dataload namespace), read by SalesforceConnection when a bulk request fails; written from those reads.
namespace Devart.Data.Salesforce.Bulk.Api
{
	using System.Xml.Serialization;

	[XmlRoot("error", Namespace = "http://www.force.com/2009/06/asyncapi/dataload", IsNullable = false)]
	public class Error
	{
		public string exceptionCode { get; set; }

		public string exceptionMessage { get; set; }
	}
}
