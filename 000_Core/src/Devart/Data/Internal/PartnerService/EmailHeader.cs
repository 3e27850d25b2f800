// A header of the partner service's schema (generated-proxy form, as 103 PartnerService's other types): the members its callers use; the data contract names the service's namespace for Mono, whose client writes message headers with the DataContractSerializer.
namespace Devart.Data.Internal.PartnerService
{
	[System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "urn:partner.soap.sforce.com")]
	[System.Runtime.Serialization.DataContract(Namespace = "urn:partner.soap.sforce.com")]
	public class EmailHeader
	{
		[System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
		public bool triggerAutoResponseEmail;
		[System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
		public bool triggerOtherEmail;
		[System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
		public bool triggerUserEmail;
	}
}
