// The partner service's request message (generated-proxy form, as the other message contracts of 103 PartnerService): its headers and body, as SoapClient fills and reads them.
namespace Devart.Data.Internal.PartnerService
{
	using System.ServiceModel;

	[MessageContract(WrapperName = "describeTabs", WrapperNamespace = "urn:partner.soap.sforce.com", IsWrapped = true)]
	public class describeTabsRequest
	{
		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public SessionHeader SessionHeader;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public CallOptions CallOptions;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public PackageVersion[] PackageVersionHeader;
	}
}
