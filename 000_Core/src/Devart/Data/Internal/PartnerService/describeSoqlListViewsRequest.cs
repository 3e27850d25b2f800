// The partner service's request message (generated-proxy form, as the other message contracts of 103 PartnerService): its headers and body, as SoapClient fills and reads them.
namespace Devart.Data.Internal.PartnerService
{
	using System.ServiceModel;

	[MessageContract(WrapperName = "describeSoqlListViews", WrapperNamespace = "urn:partner.soap.sforce.com", IsWrapped = true)]
	public class describeSoqlListViewsRequest
	{
		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public SessionHeader SessionHeader;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public CallOptions CallOptions;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public PackageVersion[] PackageVersionHeader;

		[MessageBodyMember(Namespace = "urn:partner.soap.sforce.com", Order = 0)]
		public DescribeSoqlListViewParams[] request;
	}
}
