namespace Devart.Data.Internal.PartnerService
{
	using System.CodeDom.Compiler;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.ServiceModel;

	[MessageContract(WrapperName = "login", WrapperNamespace = "urn:partner.soap.sforce.com", IsWrapped = true)]
	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public class loginRequest
	{
		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public LoginScopeHeader LoginScopeHeader;

		[MessageHeader(Namespace = "urn:partner.soap.sforce.com")]
		public CallOptions CallOptions;

		[MessageBodyMember(Namespace = "urn:partner.soap.sforce.com", Order = 0)]
		public string username;

		[MessageBodyMember(Namespace = "urn:partner.soap.sforce.com", Order = 1)]
		public string password;

		public loginRequest()
		{
		}

		public loginRequest(LoginScopeHeader LoginScopeHeader, CallOptions CallOptions, string username, string password)
		{
			this.LoginScopeHeader = LoginScopeHeader;
			this.CallOptions = CallOptions;
			this.username = username;
			this.password = password;
		}
	}
}
