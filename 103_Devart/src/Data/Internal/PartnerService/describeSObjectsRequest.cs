namespace Devart.Data.Internal.PartnerService
{
	using System.CodeDom.Compiler;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.ServiceModel;
	using System.Xml.Serialization;

	[MessageContract(WrapperName = "describeSObjects", WrapperNamespace = "urn:partner.soap.sforce.com", IsWrapped = true)]
	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public class describeSObjectsRequest
	{
		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public SessionHeader SessionHeader;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public CallOptions CallOptions;

		[XmlArrayItem("packageVersions", IsNullable = false)]
		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public PackageVersion[] PackageVersionHeader;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public LocaleOptions LocaleOptions;

		[XmlElement("sObjectType")]
		[MessageBodyMember(Namespace = "urn:partner.soap.sforce.com", Order = 0)]
		public string[] sObjectType;

		public describeSObjectsRequest()
		{
		}

		public describeSObjectsRequest(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, LocaleOptions LocaleOptions, string[] sObjectType)
		{
			this.SessionHeader = SessionHeader;
			this.CallOptions = CallOptions;
			this.PackageVersionHeader = PackageVersionHeader;
			this.LocaleOptions = LocaleOptions;
			this.sObjectType = sObjectType;
		}
	}
}
