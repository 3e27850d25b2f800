// The partner service's request message (generated-proxy form, as the other message contracts of 103 PartnerService): its headers and body, as SoapClient fills and reads them.
namespace Devart.Data.Internal.PartnerService
{
	using System.ServiceModel;

	[MessageContract(WrapperName = "describeSObjectListViews", WrapperNamespace = "urn:partner.soap.sforce.com", IsWrapped = true)]
	public class describeSObjectListViewsRequest
	{
		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public SessionHeader SessionHeader;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public CallOptions CallOptions;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public PackageVersion[] PackageVersionHeader;

		[MessageBodyMember(Namespace = "urn:partner.soap.sforce.com", Order = 0)]
		public string sObjectType;

		[MessageBodyMember(Namespace = "urn:partner.soap.sforce.com", Order = 1)]
		public bool recentsOnly;

		[MessageBodyMember(Namespace = "urn:partner.soap.sforce.com", Order = 2)]
		public listViewIsSoqlCompatible isSoqlCompatible;

		[MessageBodyMember(Namespace = "urn:partner.soap.sforce.com", Order = 3)]
		public int limit;

		[MessageBodyMember(Namespace = "urn:partner.soap.sforce.com", Order = 4)]
		public int offset;
	}
}
