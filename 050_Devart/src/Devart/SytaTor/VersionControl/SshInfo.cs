namespace Devart.SytaTor.VersionControl
{
	/// <summary>Represents a structure holding authentication information for secured connection.</summary>
	public class SshInfo
	{
		private string keyFile;

		private string passPhrase;
		
		private string login;
		
		private string password;

		/// <summary>Gets or sets a file path where SSH key is located.</summary>
		/// <returns>The file path where SSH key is located.</returns>
		public string KeyFile
		{
			get
			{
				return this.keyFile;
			}
			set
			{
				this.keyFile = value;
			}
		}

		/// <summary>Gets or sets the SSH key passphrase.</summary>
		/// <returns>The SSH key passphrase.</returns>
		public string Passphrase
		{
			get
			{
				return this.passPhrase;
			}
			set
			{
				this.passPhrase = value;
			}
		}

		/// <summary>Gets or sets a flag that indicates whether or not SSH key passphrase should be saved with other connection information.</summary>
		/// <returns>true if SSH key passphrase should be saved with other connection information; false otherwise.</returns>
		public bool SavePassphrase
		{
			// Always true; the setter discards values, so the passphrase is always treated as
			// saved.
			get
			{
				return true;
			}
			set
			{
			}
		}

		/// <summary>Gets or sets a user name.</summary>
		/// <returns>The user name.</returns>
		public string Login
		{
			get
			{
				return this.login;
			}
			set
			{
				this.login = value;
			}
		}

		/// <summary>Gets or sets a password.</summary>
		/// <returns>The password.</returns>
		public string Password
		{
			get
			{
				return this.password;
			}
			set
			{
				this.password = value;
			}
		}

		/// <summary>Gets or sets a flag that specifies whether password is saved in settings or not.</summary>
		/// <returns>The flag that specifies whether password is saved in settings or not.</returns>
		public bool SavePassword
		{
			// Always true; the setter discards values.
			get
			{
				return true;
			}
			set
			{
			}
		}

		/// <summary>Returns a string representation of the SSH info.</summary>
		/// <returns>The string representation of the SSH info.</returns>
		public override string ToString()
		{
			// The passphrase and password are left out of the text. InvariantCulture keeps the
			// boolean format stable.
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "SSH Key file={0}; SSH Save passphrase={1}; SSH Login={2}; SSH Save password={3};", this.KeyFile, this.SavePassphrase, this.Login, this.SavePassword);
		}
	}
}
