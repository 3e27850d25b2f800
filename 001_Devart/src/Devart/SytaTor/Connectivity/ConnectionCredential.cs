/*
 * Holds a named secret as a SecureString, converting it to and from plain text through
 * NetworkCredential; Clone reads the value back into a separate credential, and Dispose releases
 * the secure copy.
 */
using System.Net;
using System.Security;
using Devart.SytaTor;
namespace Devart.SytaTor.Connectivity
{
	internal sealed class ConnectionCredential : IConnectionCredential
	{
		private SecureString password;
		private readonly string name;
		public ConnectionCredential(string name, string value)
		{
			this.name = name;
			password = new NetworkCredential(string.Empty, value).SecurePassword;
		}
		public void Dispose()
		{
			password?.Dispose();
			password = null;
		}
		public string Name
		{
			get
			{
				return name;
			}
		}
		public string GetValue()
		{
			return new NetworkCredential(string.Empty, password).Password;
		}
		public object Clone()
		{
			return new ConnectionCredential(Name, GetValue());
		}
	}
}
