using System;

namespace Devart.SytaTor.VersionControl
{
	/// <summary>Represents a structure holding credentials for authentication over HTTP connection.</summary>
	[System.Serializable]
	public class HttpAuthenticationInfo : AuthenticationInfo
	{
		/// <summary>Gets or sets a path to client certificate.</summary>
		/// <returns>The path to client certificate.</returns>
		public string ClientCertificate { get; set; }

		/// <summary>Returns a string that represents the authentication.</summary>
		/// <returns>A string that represents the authentication.</returns>
		public override string ToString()
		{
			// Password is not included; only the user, the save flag and the certificate path
			// appear.
			return base.ToString() + string.Format(" Auth ClientCertificate={0};", this.ClientCertificate ?? "");
		}

		/// <summary>Copies the authentication information to a specified object.</summary>
		/// <param name="other">The object where authentication information needs to be copied.</param>
		public override void CopyTo(AuthenticationInfo other)
		{
			// Throws InvalidCastException if other is not an HttpAuthenticationInfo.
			base.CopyTo(other);
			((HttpAuthenticationInfo)other).ClientCertificate = ClientCertificate;
		}

		/// <summary>Clones the <see cref="Devart.SytaTor.VersionControl.HttpAuthenticationInfo">authentication information for authentication over HTTP connection.</see></summary>
		/// <returns>An object containing the cloned authentication information.</returns>
		public override Devart.SytaTor.VersionControl.AuthenticationInfo Clone()
		{
			HttpAuthenticationInfo info = new HttpAuthenticationInfo();
			this.CopyTo(info);
			return info;
		}
	}
}
