/*
 * Holds authentication settings for TFS and Visual Studio Online and converts them to and from a
 * serializable model. The model constructor keeps only the fields the chosen type needs: user,
 * save flag and encoded password for basic types, or an encoded token for token types.
 * CopyToAuthenticationInfo reverses this and treats a missing type like basic; the Windows and web
 * types carry no credentials either way.
 */
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.VersionControl
{
	public enum TfsAuthenticationType
	{
		/// <summary>
		/// TFS basic authentication
		/// </summary>
		TfsBase,

		/// <summary>
		/// TFS authentication with token
		/// </summary>
		TfsToken,

		/// <summary>
		/// TFS authentication using windows credentials (NTLM)
		/// </summary>
		TfsWindows,

		/// <summary>
		/// VisualStudio Online basic authentication
		/// </summary>
		VsOnlineBase,

		/// <summary>
		/// VisualStudio Online authentication with token
		/// </summary>
		VsOnlineToken,

		/// <summary>
		/// VisualStudio Online interactive authenication
		/// </summary>
		VsOnlineWeb
	}

	[System.Serializable]
	public class TfsAuthenticationInfo : AuthenticationInfo
	{
		private TfsAuthenticationType _authenticationType;

		private string _token;

		public TfsAuthenticationInfo()
		{
			// Windows credentials are the default, so a new instance needs no user, password or
			// token.
			AuthenticationType = TfsAuthenticationType.TfsWindows;
		}

		public TfsAuthenticationType AuthenticationType
		{
			get { return _authenticationType; }
			set { _authenticationType = value; }
		}

		/// <summary>
		/// OAuth token.
		/// </summary>
		public string Token
		{
			get { return _token; }
			set { _token = value; }
		}

		public override string ToString()
		{
			string result = string.Format("Authentication Type = {0};",  AuthenticationType.ToString());
			// Only basic types append the base details; the token never appears in the text.
			if (AuthenticationType == TfsAuthenticationType.TfsBase || AuthenticationType == TfsAuthenticationType.VsOnlineBase)
			{
				result += " " + base.ToString();
			}

			return result;
		}
	}

	[System.Serializable]
	public class TfsAuthenticationInfoSerializationModel : AuthenticationInfoSerializationModel
	{
		public TfsAuthenticationInfoSerializationModel()
		{
		}

		public TfsAuthenticationInfoSerializationModel(TfsAuthenticationInfo authenticationInfo)
		{
			AuthenticationType = authenticationInfo.AuthenticationType;

			switch (AuthenticationType)
			{
				case TfsAuthenticationType.TfsBase:
				case TfsAuthenticationType.VsOnlineBase:
					User = authenticationInfo.User;
					SavePassword = authenticationInfo.SavePassword;
					// An unsaved or empty password is stored as null, so it is never encoded.
					Password = !authenticationInfo.SavePassword || string.IsNullOrEmpty(authenticationInfo.Password) ? null : MiscUtils.EncodeString(authenticationInfo.Password, DesKey, DesIV);
					return;

				case TfsAuthenticationType.TfsToken:
				case TfsAuthenticationType.VsOnlineToken:
					// A null or empty token is stored as null rather than encoded.
					Token = string.IsNullOrEmpty(authenticationInfo.Token) ? null : MiscUtils.EncodeString(authenticationInfo.Token, DesKey, DesIV);
					return;
			}
		}

		public TfsAuthenticationType? AuthenticationType
		{
			get;
			set;
		}

		public byte[] Token
		{
			get;
			set;
		}

		public override void CopyToAuthenticationInfo(AuthenticationInfo target)
		{
			// The cast throws InvalidCastException if the target is any other AuthenticationInfo.
			TfsAuthenticationInfo localTarget = (TfsAuthenticationInfo) target;

			// When the model has no type, the target keeps its current type.
			if (AuthenticationType.HasValue)
				localTarget.AuthenticationType = AuthenticationType.Value;
			
			switch (AuthenticationType)
			{
				// A model without a type is read as basic authentication.
				case null:
				case TfsAuthenticationType.TfsBase:
				case TfsAuthenticationType.VsOnlineBase:
					target.User = User;
					if (SavePassword.HasValue)
						target.SavePassword = SavePassword.Value;
					// This reads target.SavePassword after the update, so if the model's flag is
					// null, the target's existing flag decides whether the password is decoded.
					target.Password = !target.SavePassword || Password == null ? null : MiscUtils.DecodeString(Password, DesKey, DesIV);
					return;

				case TfsAuthenticationType.TfsToken:
				case TfsAuthenticationType.VsOnlineToken:
					localTarget.Token = Token == null ? null : MiscUtils.DecodeString(Token, DesKey, DesIV);
					return;
			}
		}
	}
}
