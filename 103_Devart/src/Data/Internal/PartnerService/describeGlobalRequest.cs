namespace Devart.Data.Internal.PartnerService
{
	using System.CodeDom.Compiler;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.ServiceModel;
	using System.Xml.Serialization;

	[MessageContract(WrapperName = "describeGlobal", WrapperNamespace = "urn:partner.soap.sforce.com", IsWrapped = true)]
	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public class describeGlobalRequest
	{
		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public SessionHeader SessionHeader;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public CallOptions CallOptions;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		[XmlArrayItem("packageVersions", IsNullable = false)]
		public PackageVersion[] PackageVersionHeader;

		public describeGlobalRequest()
		{
		}

		public describeGlobalRequest(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader)
		{
			this.SessionHeader = SessionHeader;
			this.CallOptions = CallOptions;
			this.PackageVersionHeader = PackageVersionHeader;
		}
	}
}
