// The partner service's request message (generated-proxy form, as the other message contracts of 103 PartnerService): its headers and body, as SoapClient fills and reads them.
namespace Devart.Data.Internal.PartnerService
{
	using System.ServiceModel;

	[MessageContract(WrapperName = "process", WrapperNamespace = "urn:partner.soap.sforce.com", IsWrapped = true)]
	public class processRequest1
	{
		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public SessionHeader SessionHeader;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public CallOptions CallOptions;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public AllowFieldTruncationHeader AllowFieldTruncationHeader;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public DisableFeedTrackingHeader DisableFeedTrackingHeader;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public StreamingEnabledHeader StreamingEnabledHeader;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public DuplicateRuleHeader DuplicateRuleHeader;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public LocaleOptions LocaleOptions;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public DebuggingHeader DebuggingHeader;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public PackageVersion[] PackageVersionHeader;

		[MessageBodyMember(Namespace = "urn:partner.soap.sforce.com", Order = 0)]
		public ProcessRequest[] actions;
	}
}
