using System;
using System.Collections.Generic;

namespace Devart.SytaTor.VersionControl
{
	/// <summary>Represents a structure holding credentials for authentication over TCP connection.</summary>
	[System.Serializable]
	public class AuthenticationInfo
	{
		/// <summary>Gets or sets a user name.</summary>
		/// <returns>The user name.</returns>
		public string User { get; set; }

		/// <summary>Gets or sets a password.</summary>
		/// <returns>The password.</returns>
		public string Password { get; set; }

		/// <summary>Gets or sets a flag that indicates whether or not a password should be saved with other connection information.</summary>
		/// <returns>true if password should be saved with other connection information; false otherwise.</returns>
		public bool SavePassword
		{
			// Always reports true; assignments are ignored, so passwords are always kept.
			get
			{
				return true;
			}
			set
			{
			}
		}

		/// <summary>Returns a string that represents the authentication.</summary>
		/// <returns>A string that represents the authentication.</returns>
		public override string ToString()
		{
			// InvariantCulture keeps the text the same in every locale. Password is deliberately
			// left out.
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "Auth User={0}; Auth Save Password={1};", this.User, this.SavePassword);
		}

		/// <summary>Copies the authentication information to a specified object.</summary>
		/// <param name="other">An object where authentication information needs to be copied.</param>
		public virtual void CopyTo(AuthenticationInfo other)
		{
			// Copies User and Password only; SavePassword has no state to copy.
			other.User = this.User;
			other.Password = this.Password;
		}

		/// <summary>Clones the <see cref="Devart.SytaTor.VersionControl.AuthenticationInfo">authentication information for authentication over TCP connection.</see></summary>
		/// <returns>An object containing the cloned authentication information.</returns>
		public virtual AuthenticationInfo Clone()
		{
			// Subclasses override Clone to create their own type, since this base version always
			// creates a plain AuthenticationInfo.
			AuthenticationInfo info = new AuthenticationInfo();
			this.CopyTo(info);
			return info;
		}
	}
}
