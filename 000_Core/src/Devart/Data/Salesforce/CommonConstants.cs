// The proxy settings of a Salesforce connection as its ProxySettings property hands them out: host, port, user and password, telling the connection of each change so that it writes them into its connection string (written from SalesforceConnection2's calls).
namespace Devart.Data.Salesforce
{
	internal sealed class CommonConstants
	{
		private string host = string.Empty;
		private int port = 3128;
		private string userId = string.Empty;
		private string password = string.Empty;
		private ProxyChangeHandler changed;

		public CommonConstants()
		{
		}

		public CommonConstants(string host, int port, string userId, string password)
		{
			this.host = host ?? string.Empty;
			this.port = port;
			this.userId = userId ?? string.Empty;
			this.password = password ?? string.Empty;
		}

		public string Host
		{
			get { return host; }
			set { host = value ?? string.Empty; OnChanged(); }
		}

		public int Port
		{
			get { return port; }
			set { port = value; OnChanged(); }
		}

		public string UserId
		{
			get { return userId; }
			set { userId = value ?? string.Empty; OnChanged(); }
		}

		public string Password
		{
			get { return password; }
			set { password = value ?? string.Empty; OnChanged(); }
		}

		/// <summary>
		/// Settings name a proxy only with a host and a port in range.
		/// </summary>
		public bool IsValid
		{
			get { return host.Length > 0 && port > 0 && port <= 65535; }
		}

		internal void AddChangeHandler(ProxyChangeHandler handler)
		{
			changed += handler;
		}

		internal void RemoveChangeHandler(ProxyChangeHandler handler)
		{
			changed -= handler;
		}

		private void OnChanged()
		{
			if (changed != null)
				changed();
		}
	}
}
