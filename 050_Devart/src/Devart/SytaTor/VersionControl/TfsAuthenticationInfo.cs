/*
 * Authentication details for TFS, adding an authentication type that defaults to TfsWindows and a
 * token.
 */
using System;

namespace Devart.SytaTor.VersionControl
{
	[Serializable]
	public class TfsAuthenticationInfo : AuthenticationInfo
	{
		public TfsAuthenticationInfo()
		{
			this.AuthenticationType = TfsAuthenticationType.TfsWindows;
		}
		
		public TfsAuthenticationType AuthenticationType
		{
			get;
			set;
		}

		public string Token
		{
			get;
			set;
		}

		public override string ToString()
		{
			string result = "Authentication Type = " + this.AuthenticationType.ToString() + ";";
			// Base details are added only for TfsWindows and VsOnlineBase. This method never
			// writes Token itself.
			if (this.AuthenticationType == TfsAuthenticationType.TfsWindows || this.AuthenticationType == TfsAuthenticationType.VsOnlineBase)
			{
				result += " " + base.ToString();
			}
			return result;
		}
	}
}
