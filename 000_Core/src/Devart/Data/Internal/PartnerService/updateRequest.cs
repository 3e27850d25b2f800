// The partner service's request message (generated-proxy form, as the other message contracts of 103 PartnerService): its headers and body, as SoapClient fills and reads them.
namespace Devart.Data.Internal.PartnerService
{
	using System.ServiceModel;

	[MessageContract(WrapperName = "update", WrapperNamespace = "urn:partner.soap.sforce.com", IsWrapped = true)]
	public class updateRequest
	{
		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public SessionHeader SessionHeader;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public CallOptions CallOptions;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public AssignmentRuleHeader AssignmentRuleHeader;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public MruHeader MruHeader;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public AllowFieldTruncationHeader AllowFieldTruncationHeader;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public DisableFeedTrackingHeader DisableFeedTrackingHeader;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public StreamingEnabledHeader StreamingEnabledHeader;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public AllOrNoneHeader AllOrNoneHeader;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public DuplicateRuleHeader DuplicateRuleHeader;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public LocaleOptions LocaleOptions;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public DebuggingHeader DebuggingHeader;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public PackageVersion[] PackageVersionHeader;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public EmailHeader EmailHeader;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public OwnerChangeOption[] OwnerChangeOptions;

		[MessageBodyMember(Namespace = "urn:partner.soap.sforce.com", Order = 0)]
		[System.Xml.Serialization.XmlElement("sObjects")]
		public sObject[] sObjects;
	}
}
