namespace Devart.Data.Internal.PartnerService
{
	using System.CodeDom.Compiler;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.ServiceModel;
	using System.Xml.Serialization;

	[MessageContract(WrapperName = "describeSObjectResponse", WrapperNamespace = "urn:partner.soap.sforce.com", IsWrapped = true)]
	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public class describeSObjectResponse
	{
		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		[XmlArrayItem("limitInfo", IsNullable = false)]
		public LimitInfo[] LimitInfoHeader;

		[XmlElement(IsNullable = true)]
		[MessageBodyMember(Namespace = "urn:partner.soap.sforce.com", Order = 0)]
		public DescribeSObjectResult result;

		public describeSObjectResponse()
		{
		}

		public describeSObjectResponse(LimitInfo[] LimitInfoHeader, DescribeSObjectResult result)
		{
			this.LimitInfoHeader = LimitInfoHeader;
			this.result = result;
		}
	}
}
