// A value list of the partner service's schema (generated-proxy form, as 103 PartnerService's other types): no caller names a value, but the XML serializer reflects no enum without members: the service's SOAP types of a field.
namespace Devart.Data.Internal.PartnerService
{
	[System.Xml.Serialization.XmlType(Namespace = "urn:partner.soap.sforce.com")]
	public enum soapType
	{
		[System.Xml.Serialization.XmlEnum("tns:ID")]
		tnsID,
		[System.Xml.Serialization.XmlEnum("xsd:base64Binary")]
		xsdbase64Binary,
		[System.Xml.Serialization.XmlEnum("xsd:boolean")]
		xsdboolean,
		[System.Xml.Serialization.XmlEnum("xsd:double")]
		xsddouble,
		[System.Xml.Serialization.XmlEnum("xsd:int")]
		xsdint,
		[System.Xml.Serialization.XmlEnum("xsd:string")]
		xsdstring,
		[System.Xml.Serialization.XmlEnum("xsd:date")]
		xsddate,
		[System.Xml.Serialization.XmlEnum("xsd:dateTime")]
		xsddateTime,
		[System.Xml.Serialization.XmlEnum("xsd:time")]
		xsdtime,
		[System.Xml.Serialization.XmlEnum("xsd:anyType")]
		xsdanyType
	}
}
