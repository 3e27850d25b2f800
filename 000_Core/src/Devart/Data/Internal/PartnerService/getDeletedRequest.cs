// The partner service's request message (generated-proxy form, as the other message contracts of 103 PartnerService): its headers and body, as SoapClient fills and reads them.
namespace Devart.Data.Internal.PartnerService
{
	using System.ServiceModel;

	[MessageContract(WrapperName = "getDeleted", WrapperNamespace = "urn:partner.soap.sforce.com", IsWrapped = true)]
	public class getDeletedRequest
	{
		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public SessionHeader SessionHeader;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public CallOptions CallOptions;

		[MessageBodyMember(Namespace = "urn:partner.soap.sforce.com", Order = 0)]
		public string sObjectType;

		[MessageBodyMember(Namespace = "urn:partner.soap.sforce.com", Order = 1)]
		public System.DateTime startDate;

		[MessageBodyMember(Namespace = "urn:partner.soap.sforce.com", Order = 2)]
		public System.DateTime endDate;
	}
}
