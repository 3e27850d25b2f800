// The partner service's reply message (generated-proxy form, as the other message contracts of 103 PartnerService): its headers and body, as SoapClient fills and reads them.
namespace Devart.Data.Internal.PartnerService
{
	using System.ServiceModel;

	[MessageContract(WrapperName = "deleteResponse", WrapperNamespace = "urn:partner.soap.sforce.com", IsWrapped = true)]
	public class deleteResponse
	{
		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public LimitInfo[] LimitInfoHeader;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public DebuggingInfo DebuggingInfo;

		[MessageBodyMember(Namespace = "urn:partner.soap.sforce.com", Order = 0)]
		[System.Xml.Serialization.XmlElement("result")]
		public DeleteResult[] result;
	}
}
