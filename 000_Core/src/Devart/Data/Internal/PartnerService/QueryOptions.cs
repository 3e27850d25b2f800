// A header of the partner service's schema (generated-proxy form, as 103 PartnerService's other types): the members its callers use.
namespace Devart.Data.Internal.PartnerService
{
	[System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "urn:partner.soap.sforce.com")]
	public class QueryOptions
	{
		public int batchSize;
		[System.Xml.Serialization.XmlIgnore]
		public bool batchSizeSpecified;
	}
}
