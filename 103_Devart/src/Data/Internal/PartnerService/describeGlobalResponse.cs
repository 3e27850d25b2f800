namespace Devart.Data.Internal.PartnerService
{
	using System.CodeDom.Compiler;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.ServiceModel;
	using System.Xml.Serialization;

	[MessageContract(WrapperName = "describeGlobalResponse", WrapperNamespace = "urn:partner.soap.sforce.com", IsWrapped = true)]
	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public class describeGlobalResponse
	{
		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		[XmlArrayItem("limitInfo", IsNullable = false)]
		public LimitInfo[] LimitInfoHeader;

		[MessageBodyMember(Namespace = "urn:partner.soap.sforce.com", Order = 0)]
		public DescribeGlobalResult result;

		public describeGlobalResponse()
		{
		}

		public describeGlobalResponse(LimitInfo[] LimitInfoHeader, DescribeGlobalResult result)
		{
			this.LimitInfoHeader = LimitInfoHeader;
			this.result = result;
		}
	}
}
