using System;

namespace Devart.SytaTor.VersionControl
{
	/// <summary>Represents a structure holding proxy server connection data.</summary>
	[System.Serializable]
	public class ProxyInfo : ICloneable
	{
		/// <summary>Gets or sets an Internet URL.</summary>
		/// <returns>The Internet URL.</returns>
		public string Address { get; set; }

		/// <summary>Gets or sets a port.</summary>
		/// <returns>The port.</returns>
		public int Port { get; set; } = -1;

		/// <summary>Gets or sets an object holding credentials for authentication.</summary>
		/// <returns>An object holding credentials for authentication.</returns>
		public AuthenticationInfo AuthenticationInfo { get; set; } = new AuthenticationInfo();

		/// <summary>Clones the structure.</summary>
		/// <returns>The cloned structure.</returns>
		public ProxyInfo Clone()
		{
			// Authentication is cloned, not shared, so edits to the copy leave this instance
			// unchanged. A null AuthenticationInfo throws here.
			return new ProxyInfo() { Address = this.Address, Port = this.Port, AuthenticationInfo = this.AuthenticationInfo.Clone() };
		}

		object ICloneable.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// Returns a string that represents the <see cref="ProxyInfo">proxy server connection.</see>
		/// </summary>
		/// <returns>A string that represents the proxy server connection.</returns>
		public override string ToString()
		{
			// The doubled braces give literal braces around the nested authentication text.
			return string.Format("Proxy Url={0}; Proxy Port={1}; Proxy Authentication={{{2}}};", this.Address, this.Port, this.AuthenticationInfo);
		}
	}
}
