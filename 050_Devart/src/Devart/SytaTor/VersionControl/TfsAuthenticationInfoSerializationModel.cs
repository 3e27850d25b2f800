/*
 * Converts TFS authentication settings into a serializable model and back, keeping only the fields
 * that the chosen authentication type uses. The constructor copies the type plus either user, save
 * flag and formatted password, or a formatted token. CopyToAuthenticationInfo reverses this into a
 * target that must be a TfsAuthenticationInfo, or the cast throws.
 */
namespace Devart.SytaTor.VersionControl;

using Devart.ComponentModel;
using Devart.Shell.Core;

using System;

[Serializable]
public class TfsAuthenticationInfoSerializationModel : AuthenticationInfoSerializationModel
{
	#region Constructors

	public TfsAuthenticationInfoSerializationModel()
	{
	}

	public TfsAuthenticationInfoSerializationModel(TfsAuthenticationInfo authenticationInfo)
	{
		AuthenticationType = authenticationInfo.AuthenticationType;
		switch (AuthenticationType)
		{
			case TfsAuthenticationType.TfsWindows:
				// Windows authentication keeps only the type, so no credentials are serialized.
				break;
			case TfsAuthenticationType.TfsBase:
			case TfsAuthenticationType.VsOnlineBase:
				User = authenticationInfo.User;
				SavePassword = authenticationInfo.SavePassword;
				// The password is kept only when saving is allowed and it is non-empty; otherwise
				// null is written.
				Password = !authenticationInfo.SavePassword || string.IsNullOrEmpty(authenticationInfo.Password) ? null : (byte[])StoredOption.Format(authenticationInfo.Password);
				break;
			case TfsAuthenticationType.TfsToken:
			case TfsAuthenticationType.VsOnlineToken:
				Token = string.IsNullOrEmpty(authenticationInfo.Token) ? null : (byte[])StoredOption.Format(authenticationInfo.Token);
				break;
		}
	}

	#endregion

	#region Properties

	public TfsAuthenticationType? AuthenticationType    { get; set; }
	public byte[]                 Token                 { get; set; }
	#endregion

	public override void CopyToAuthenticationInfo(AuthenticationInfo target)
	{
		var tfsTarget = (TfsAuthenticationInfo)target;
		if (AuthenticationType != null)
			tfsTarget.AuthenticationType = AuthenticationType.Value;
		switch (AuthenticationType)
		{
			// A model without a type is restored like basic authentication, and the target keeps
			// its own type.
			case null:
			case TfsAuthenticationType.TfsBase:
			case TfsAuthenticationType.VsOnlineBase:
				target.User = User;
				if (SavePassword != null)
				{
					target.SavePassword = SavePassword.Value;
				}
				// If SavePassword was not serialized, the target's existing flag decides whether
				// the password is restored.
				target.Password = !target.SavePassword || Password == null ? null : (string)StoredOption.Parse(Password, null, LegacyFormatter);
				break;
			case TfsAuthenticationType.TfsToken:
			case TfsAuthenticationType.VsOnlineToken:
				tfsTarget.Token = Token == null ? null : (string)StoredOption.Parse(Token, null, LegacyFormatter);
				break;
		}
	}
}
