namespace Devart.Data.Internal.PartnerService
{
	using System.CodeDom.Compiler;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.ServiceModel;
	using System.Xml.Serialization;

	[MessageContract(WrapperName = "describeDataCategoryGroupsResponse", WrapperNamespace = "urn:partner.soap.sforce.com", IsWrapped = true)]
	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public class describeDataCategoryGroupsResponse
	{
		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		[XmlArrayItem("limitInfo", IsNullable = false)]
		public LimitInfo[] LimitInfoHeader;

		[XmlElement("result")]
		[MessageBodyMember(Namespace = "urn:partner.soap.sforce.com", Order = 0)]
		public DescribeDataCategoryGroupResult[] result;

		public describeDataCategoryGroupsResponse()
		{
		}

		public describeDataCategoryGroupsResponse(LimitInfo[] LimitInfoHeader, DescribeDataCategoryGroupResult[] result)
		{
			this.LimitInfoHeader = LimitInfoHeader;
			this.result = result;
		}
	}
}
