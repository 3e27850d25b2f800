// A value list of the partner service's schema (generated-proxy form, as 103 PartnerService's other types): the members its callers use, and string, the type of most fields the service describes.
namespace Devart.Data.Internal.PartnerService
{
	[System.Xml.Serialization.XmlType(Namespace = "urn:partner.soap.sforce.com")]
	public enum fieldType
	{
		@string,
		picklist,
		multipicklist,
		combobox,
		reference,
		base64,
		boolean,
		currency,
		@int,
		@double,
		percent,
		id,
		date,
		datetime,
		time,
		encryptedstring,
		location,
		address,
		anyType
	}
}
