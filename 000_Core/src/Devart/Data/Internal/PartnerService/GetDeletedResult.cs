// A record of the partner service's schema (generated-proxy form, as 103 PartnerService's other types): the members its callers use.
namespace Devart.Data.Internal.PartnerService
{
	[System.Xml.Serialization.XmlType(Namespace = "urn:partner.soap.sforce.com")]
	public class GetDeletedResult
	{
		[System.Xml.Serialization.XmlElement("deletedRecords")]
		public DeletedRecord[] deletedRecords;
		public System.DateTime latestDateCovered;
	}
}
