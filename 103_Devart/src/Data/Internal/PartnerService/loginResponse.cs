namespace Devart.Data.Internal.PartnerService
{
	using System.CodeDom.Compiler;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.ServiceModel;

	[MessageContract(WrapperName = "loginResponse", WrapperNamespace = "urn:partner.soap.sforce.com", IsWrapped = true)]
	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public class loginResponse
	{
		[MessageBodyMember(Namespace = "urn:partner.soap.sforce.com", Order = 0)]
		public LoginResult result;

		public loginResponse()
		{
		}

		public loginResponse(LoginResult result)
		{
			this.result = result;
		}
	}
}
