/*
 * Connects SSIS packages to BigCommerce through a BigcommerceConnectionStringBuilder held by the
 * shared CommonConnectionManager. Designer properties read and write the builder's keys by name.
 * The three secrets (authentication token, client id and access token) are set-only from outside
 * and are read through private properties. The connection string handed out is a copy whose secret
 * keys go through the helper. The secrets are saved and restored as separate XML nodes and are put
 * back into the builder just before a BigcommerceConnection2 is created and opened.
 */
using Devart.Data.Bigcommerce;
using Devart.SSIS.Attributes;
using Devart.SSIS.Bigcommerce;
using Devart.SSIS.Common;
using Devart.SSIS.SqlShim;
using Microsoft.SqlServer.Dts.Runtime;
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Xml;

namespace Devart.SSIS.Bigcommerce
{
	[DtsConnection(
		ConnectionType = "DevartBigCommerce",
		DisplayName = "Devart BigCommerce Connection Manager",
		Description = "Devart Connection Manager for BigCommerce connections",
		IconResource = "Devart.SSIS.Bigcommerce.Images.ConnectionManager.ico",
		UITypeName = "Devart.SSIS.Bigcommerce.Design.BigcommerceConnectionManagerUI, Devart.SSIS.Bigcommerce.140, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701",
		LocalizationType = typeof(BigcommerceConnectionManager),
		ConnectionContact = "Devart")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class BigcommerceConnectionManager : Devart.SSIS.SqlShim.CommonConnectionManager
	{
		/// <summary>
		/// Name of the root XML element. LoadFromXML rejects an element with any other name, so
		/// changing this breaks loading of XML written under the old name.
		/// </summary>
		internal const string PersistName = "BigCommerceConnectionManager";
		internal const string ConnectionTypeName = "DevartBigCommerce";
		internal const string DisplayName = "Devart BigCommerce Connection Manager";
		internal const string ConnectionDescription = "Devart Connection Manager for BigCommerce connections";

		internal const string IconResourceName = "Devart.SSIS.Bigcommerce.Images.ConnectionManager.ico";

		/// <summary>
		/// Child element names under which the secrets are saved; loading and saving must use the
		/// same names.
		/// </summary>
		internal const string AuthenticationTokenNodeName = "AuthenticationToken";
		internal const string ClientIdNodeName = "ClientId";
		internal const string AccessTokenNodeName = "AccessToken";

		/// <summary>
		/// Sets TLS 1.0, 1.1 and 1.2 process-wide whenever a manager is created.
		/// </summary>
		public BigcommerceConnectionManager()
			: base(new BigcommerceConnectionStringBuilder())
		{
			EnableTls11And12();
		}

		[DisplayName("Authentication Type")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Login")]
		[ResDescription("BigcommerceConnectionString_AuthenticationType")]
		public AuthenticationType AuthenticationType
		{
			get => (AuthenticationType)(GetPropertyValue("Authentication Type"));
			set => UpdateProperty("Authentication Type", value);
		}

		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Server")]
		[ResDescription("BigcommerceConnectionString_AccountUrl")]
		[Category("Login")]
		public string Server
		{
			get => (string)GetPropertyValue("Server");
			set => UpdateProperty("Server", value);
		}

		[ResDescription("BigcommerceConnectionString_CompanyId")]
		[Category("Login")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("User Id")]
		public string UserId
		{
			get => (string)GetPropertyValue("User Id");
			set => UpdateProperty("User Id", value);
		}

		/// <summary>
		/// Set-only, like ClientId and AccessToken. Their values are read back through the private
		/// Local properties below.
		/// </summary>
		[ResDescription("BigcommerceConnectionString_AuthenticationToken")]
		[PasswordPropertyText(true)]
		[DisplayName("Authentication Token")]
		[Category("Login")]
		[RefreshProperties(RefreshProperties.All)]
		public string AuthenticationToken
		{
			set => UpdateProperty("Authentication Token", value);
		}

		[RefreshProperties(RefreshProperties.All)]
		[ResDescription("BigcommerceConnectionString_StoreId")]
		[DisplayName("Store Id")]
		[Category("Login")]
		public string StoreId
		{
			get => (string)GetPropertyValue("Store Id");
			set => UpdateProperty("Store Id", value);
		}

		[ResDescription("BigcommerceConnectionString_ClientId")]
		[Category("Login")]
		[PasswordPropertyText(true)]
		[DisplayName("Client Id")]
		[RefreshProperties(RefreshProperties.All)]
		public string ClientId
		{
			set => UpdateProperty("Client Id", value);
		}

		[RefreshProperties(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		[Category("Login")]
		[ResDescription("BigcommerceConnectionString_AccessToken")]
		[DisplayName("Access Token")]
		public string AccessToken
		{
			set => UpdateProperty("Access Token", value);
		}

		protected override string PersistElementName => PersistName;

		/// <summary>
		/// These read the secrets straight from the builder by keyword.
		/// </summary>
		private string LocalAuthenticationToken => (string)GetPropertyValue("Authentication Token");
		private string LocalAccessToken => (string)GetPropertyValue("Access Token");
		private string LocalClientId => (string)GetPropertyValue("Client Id");

		/// <summary>
		/// Returns the first missing setting as a message, or null when everything the chosen
		/// authentication type needs is present. Basic needs Server, UserId and the authentication
		/// token. Any other type needs the client id, the access token and StoreId, checked in that
		/// order.
		/// </summary>
		protected override string ValidateConnectionString(DbConnectionStringBuilder builder)
		{
			if (AuthenticationType == AuthenticationType.Basic)
			{
				if (String.IsNullOrEmpty(Server))
					return "No Server URL (Host) specified.";
				if (String.IsNullOrEmpty(UserId))
					return "No user name specified.";
				if (String.IsNullOrEmpty(LocalAuthenticationToken))
					return "No authentication token specified.";
			}
			else
			{
				if (String.IsNullOrEmpty(LocalClientId))
					return "No client id specified.";
				if (String.IsNullOrEmpty(LocalAccessToken))
					return "No access token specified.";
				if (String.IsNullOrEmpty(StoreId))
					return "No Store id specified.";
			}
			return null;
		}

		/// <summary>
		/// The shared AcquireConnection calls this with the builder's full string.
		/// </summary>
		protected override IDbConnection CreateConnection(string connectionString) => new BigcommerceConnection2(connectionString);

		/// <summary>
		/// Replacing the connection string may leave empty any secrets the new string does not
		/// carry. They are therefore read first and put back wherever the parsed string left them
		/// empty. For example, with the token "abc" stored and a new string that has no
		/// Authentication Token, the token is empty after parsing and is set back to "abc".
		/// </summary>
		protected override void UpdateConnectionString(string value)
		{
			var authenticationToken = LocalAuthenticationToken;
			var clientId = LocalClientId;
			var accessToken = LocalAccessToken;
			ConnectionStringBuilder.ConnectionString = value;
			if (ConnectionStringBuilder.AuthenticationToken == String.Empty)
				AuthenticationToken = authenticationToken;
			if (ConnectionStringBuilder.ClientId == String.Empty)
				ClientId = clientId;
			if (ConnectionStringBuilder.AccessToken == String.Empty)
				AccessToken = accessToken;
		}

		/// <summary>
		/// Works on a copy, so the live builder keeps its secrets. ApplyConnectionOptions, with
		/// mask false, handles the copy's secret keys before the copy is returned as
		/// ConnectionString.
		/// </summary>
		protected override string GetConnectionString()
		{
			var connectionStringBuilder = new BigcommerceConnectionStringBuilder(ConnectionStringBuilder.ConnectionString);
			Helper.ApplyConnectionOptions(connectionStringBuilder, false);
			return connectionStringBuilder.ConnectionString;
		}

		/// <summary>
		/// Called just before a connection is created. Each typed secret property that is empty is
		/// filled from the value the builder holds under that keyword.
		/// </summary>
		protected override void AddSecurityInfoToConnectionStringBuilder()
		{
			if (ConnectionStringBuilder.AuthenticationToken == String.Empty)
				ConnectionStringBuilder.AuthenticationToken = LocalAuthenticationToken;
			if (ConnectionStringBuilder.ClientId == String.Empty)
				ConnectionStringBuilder.ClientId = LocalClientId;
			if (ConnectionStringBuilder.AccessToken == String.Empty)
				ConnectionStringBuilder.AccessToken = LocalAccessToken;
		}

		/// <summary>
		/// Each secret node is optional, and a missing one leaves the current value. This runs
		/// after the connection string is loaded, so the string does not overwrite these values.
		/// </summary>
		protected override void LoadSecurityInfoFromXml(XmlElement root)
		{
			var node = root.SelectSingleNode(AuthenticationTokenNodeName);
			if (node != null)
				AuthenticationToken = node.InnerText;
			node = root.SelectSingleNode(ClientIdNodeName);
			if (node != null)
				ClientId = node.InnerText;
			node = root.SelectSingleNode(AccessTokenNodeName);
			if (node != null)
				AccessToken = node.InnerText;
		}

		/// <summary>
		/// Writes only the non-empty secrets, each as its own node marked Sensitive by
		/// CreateSecurityXmlNode.
		/// </summary>
		protected override void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root)
		{
			XmlNode node = null;
			if (!String.IsNullOrEmpty(LocalAuthenticationToken))
			{
				node = CreateSecurityXmlNode(doc, AuthenticationTokenNodeName, LocalAuthenticationToken);
				root.AppendChild(node);
			}
			if (!String.IsNullOrEmpty(LocalClientId))
			{
				node = CreateSecurityXmlNode(doc, ClientIdNodeName, LocalClientId);
				root.AppendChild(node);
			}
			if (!String.IsNullOrEmpty(LocalAccessToken))
			{
				node = CreateSecurityXmlNode(doc, AccessTokenNodeName, LocalAccessToken);
				root.AppendChild(node);
			}
		}

		/// <summary>
		/// The cast holds because the constructor passes a BigcommerceConnectionStringBuilder to
		/// the base.
		/// </summary>
		internal BigcommerceConnectionStringBuilder ConnectionStringBuilder => (BigcommerceConnectionStringBuilder)builder;
		internal override ComponentBase Helper => BigcommerceSsisHelper.Instance;
	}
}
