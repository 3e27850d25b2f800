/*
 * Presents Salesforce connection settings as an SSIS connection manager. Non-secret settings are
 * read and written by keyword on one shared connection string builder. The five secrets live in
 * separate fields instead, so the public ConnectionString never contains them. PrepareSecurity
 * copies the secrets back into the builder only when AcquireConnection creates a connection.
 * Saving writes the stripped connection string plus each non-empty secret as its own element
 * marked Sensitive, and loading reads the connection string first and the secrets after. The
 * constructor also widens the process-wide TLS protocol setting.
 */
using System;
using System.Xml;
using System.Data;
using Microsoft.SqlServer.Dts.Runtime;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Net;
using System.Collections.Generic;
using Devart.Data.Salesforce;
using Devart.SSIS.Salesforce.Design;


namespace Devart.SSIS.Salesforce
{
	[DtsConnection(ConnectionType = "QuadeNiaalesforce",
		DisplayName = "Devart Salesforce Connection Manager",
		Description = "Devart Connection manager for Salesforce connections",
		IconResource = "Devart.SSIS.Salesforce.Images.Sforce.ConnManager.ico",
		UITypeName = "Devart.SSIS.Salesforce.Design.SalesforceConnectionManagerUI"
		+ ",Devart.SSIS.Salesforce.130, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701",
		LocalizationType = typeof(Devart.SSIS.Salesforce.SalesforceConnectionManager),
		ConnectionContact = "Devart")]

	[EditorBrowsable(EditorBrowsableState.Never)]
	public class SalesforceConnectionManager : ConnectionManagerBase, IDTSComponentPersist
	{
		private const string ClassName = "SalesforceConnectionManager"; //#LOC# Do not localize


		private const string strConnectionString = "ConnectionString";
		private const string strPassword = "Password";
		private const string strSecurityToken = "SecurityToken";
		private const string strProxyPassword = "ProxyPassword";
		private const string strClientSecret = "ClientSecret";
		private const string strRefreshToken = "RefreshToken";

		/// <summary>
		/// Holds every setting. Its secret entries can be stale or empty until PrepareSecurity
		/// overwrites them from the fields below.
		/// </summary>
		private SalesforceConnectionStringBuilder builder = new SalesforceConnectionStringBuilder();
		/// <summary>
		/// Secret fields start as empty strings, so an unset secret is skipped by SavePassword and
		/// counts as missing in Validate.
		/// </summary>
		private string _Password = "";
		private string _securityToken = "";
		private string _proxyPassword = "";
		private string _clientSecret = "";
		private string _refreshToken = "";

		public SalesforceConnectionManager() {
			InitServicePointManager();
		}

		
		[Category("Login Information")]
		[Devart.SSIS.Salesforce.Attributes.ResDescription("Login_User")]
		[RefreshProperties(RefreshProperties.All)]
		public string User {
			// Kept in the builder under its keyword, so unlike the secrets it appears in
			// ConnectionString and is persisted there.
			get { return (string)GetValue("UserId"); }
			set { SetValue("UserId", value); }
		}

		
		[Devart.SSIS.Salesforce.Attributes.ResDescription("Login_Password")]
		[RefreshProperties(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		[Category("Login Information")]
		public string Password {
			// Setting this changes only the field; the builder's password is updated later, by
			// PrepareSecurity.
			get { return _Password; }
			set { _Password = value; }
		}


		[Category("Login Information")]
		[Devart.SSIS.Salesforce.Attributes.ResDescription("Login_SecurityToken")]
		[PasswordPropertyText(true)]
		[RefreshProperties(RefreshProperties.All)]
		public string SecurityToken {
			get { return _securityToken; }
			set { _securityToken = value; }
		}


		[Category("Login Information")]
		[Devart.SSIS.Salesforce.Attributes.ResDescription("SalesforceConnectionString_AuthenticationType")]
		[RefreshProperties(RefreshProperties.All)]
		public AuthenticationType Authentication {
			// Validate branches on this value. Login requires User and Password; any other value
			// requires ClientId and ClientSecret.
			get { return (AuthenticationType)GetValue("Authentication Type"); }
			set { SetValue("Authentication Type", value); }
		}


		[Category("Login Information")]
		[Devart.SSIS.Salesforce.Attributes.ResDescription("SalesforceConnectionString_ClientId")]
		[RefreshProperties(RefreshProperties.All)]
		public string ClientId {
			get { return (string)GetValue("Client Id"); }
			set { SetValue("Client Id", value); }
		}


		[Category("Login Information")]
		[Devart.SSIS.Salesforce.Attributes.ResDescription("SalesforceConnectionString_ClientSecret")]
		[RefreshProperties(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		public string ClientSecret {
			get { return _clientSecret; }
			set { _clientSecret = value; }
		}


		[Category("Login Information")]
		[Devart.SSIS.Salesforce.Attributes.ResDescription("SalesforceConnectionString_RefreshToken")]
		[RefreshProperties(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		public string RefreshToken {
			get { return _refreshToken; }
			set { _refreshToken = value; }
		}


		[Category("Proxy Information")]
		[Devart.SSIS.Salesforce.Attributes.ResDescription("Proxy_Host")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyHost {
			get { return (string)GetValue("Proxy Host"); }
			set { SetValue("Proxy Host", value); }
		}


		[Category("Proxy Information")]
		[Devart.SSIS.Salesforce.Attributes.ResDescription("Proxy_Port")]
		[RefreshProperties(RefreshProperties.All)]
		public int ProxyPort {
			get { return (int)GetValue("Proxy Port"); }
			set { SetValue("Proxy Port", value); }
		}


		[Category("Proxy Information")]
		[Devart.SSIS.Salesforce.Attributes.ResDescription("Proxy_User")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyUser {
			get { return (string)GetValue("Proxy User"); }
			set { SetValue("Proxy User", value); }
		}



		[Category("Proxy Information")]
		[Devart.SSIS.Salesforce.Attributes.ResDescription("Proxy_Password")]
		[PasswordPropertyText(true)]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyPassword {
			get { return _proxyPassword; }
			set { _proxyPassword = value; }
		}


		[RefreshProperties(RefreshProperties.All)]
		public override string ConnectionString {
			get {
				return GetConnectionString();
			}
			set {
				SetConnectionString(value);
			}
		}

		[Browsable(false)]
		public bool Direct {
			get {
				// Returns false when the builder has no Direct entry; otherwise the stored value
				// is cast to bool.
				if (builder != null && builder.ContainsKey("Direct"))
					return (bool)builder["Direct"];
				return false;
			}
		}

		/// <summary>
		/// Checks only that the values are present and reports the first missing one. For example,
		/// Login with an empty User fails without Password being checked.
		/// </summary>
		public override DTSExecResult Validate(IDTSInfoEvents infoEvents) {
			if (Authentication == AuthenticationType.Login) {
				if (string.IsNullOrEmpty(User)) {
					infoEvents.FireError(0, ClassName, "No user name specified.", string.Empty, 0);
					return DTSExecResult.Failure;
				}
				if (string.IsNullOrEmpty(Password)) {
					infoEvents.FireError(0, ClassName, "No login password specified.", string.Empty, 0);
					return DTSExecResult.Failure;
				}
			}
			else {
				if (string.IsNullOrEmpty(ClientId)) {
					infoEvents.FireError(0, ClassName, "No client id specified.", string.Empty, 0);
					return DTSExecResult.Failure;
				}
				if (string.IsNullOrEmpty(ClientSecret)) {
					infoEvents.FireError(0, ClassName, "No client secret specified.", string.Empty, 0);
					return DTSExecResult.Failure;
				}
			}

			return DTSExecResult.Success;
		}

		public override object AcquireConnection(object txn) {
			// The secrets must be in the builder before its ConnectionString is read; otherwise
			// the connection would get missing or outdated secrets.
			PrepareSecurity();
			
			// Returns a new connection object on each call and does not open it.
			return (object)new SalesforceConnection(builder.ConnectionString);
		}

		public override void ReleaseConnection(object connection) {
			// A null argument passes the cast and is skipped; any other type throws
			// InvalidCastException. An open connection is closed before release.
			SalesforceConnection myConn = (SalesforceConnection)connection;
			if (myConn != null) {
				if (myConn.State != ConnectionState.Closed)
					myConn.Close();
				myConn = null;
			}
		}

		public void LoadFromXML(System.Xml.XmlElement root, IDTSInfoEvents infoEvents) {
			// Only an element named like the one SaveToXML writes is accepted.
			if (root.Name != ClassName)
				throw new Exception(string.Format("Persisted element is not of type {0}.", ClassName));

			XmlNode node = root.SelectSingleNode(strConnectionString);
			if (node != null)
				ConnectionString = node.InnerText;

			// Secrets are loaded after the connection string, so secret elements override any
			// secrets that setting ConnectionString copied into the fields.
			LoadPassword(root);
		}

		public void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents) {
			XmlElement root = doc.CreateElement(string.Empty, ClassName, string.Empty);

			XmlNode node = doc.CreateNode(XmlNodeType.Element, strConnectionString, string.Empty);
			// Written through the getter, so the text holds no secrets; those go into separate
			// Sensitive elements.
			node.InnerText = ConnectionString;
			root.AppendChild(node);

			SavePassword(doc, root);

			doc.AppendChild(root);
		}

		private void SetConnectionString(string connectionString) {
			builder.ConnectionString = connectionString;
			// An empty secret in the new string keeps the current field value. For example,
			// setting a string with no password after loading a password from XML leaves that
			// password in place.
			if (builder.Password != "")
				Password = builder.Password;
			if (builder.SecurityToken != "")
				SecurityToken = builder.SecurityToken;
			if (builder.ProxyPassword != "")
				ProxyPassword = builder.ProxyPassword;
			if (builder.ClientSecret != "")
				ClientSecret = builder.ClientSecret;
			if (builder.RefreshToken != "")
				RefreshToken = builder.RefreshToken;
		}

		private string GetConnectionString() {
			// Works on a copy, so removing the secret keywords leaves them in the shared builder
			// for connections to use.
			SalesforceConnectionStringBuilder clearBuilder = new SalesforceConnectionStringBuilder(builder.ConnectionString);

			clearBuilder.Remove("Password");
			clearBuilder.Remove("Proxy Password");
			clearBuilder.Remove("Security Token");
			clearBuilder.Remove("Client Secret");
			clearBuilder.Remove("Refresh Token");

			return clearBuilder.ConnectionString;
		}

		/// <summary>
		/// Puts the field-held secrets back into the builder before a connection is created. The
		/// field value replaces any secret already present in the builder.
		/// </summary>
		private void PrepareSecurity() {
			// An empty field also replaces a non-empty secret in the builder, so the connection
			// always uses exactly the field values.
			if (builder.Password != Password)
				builder.Password = Password;
			if (builder.SecurityToken != SecurityToken)
				builder.SecurityToken = SecurityToken;
			if (builder.ProxyPassword != ProxyPassword)
				builder.ProxyPassword = ProxyPassword;
			if (builder.ClientSecret != ClientSecret)
				builder.ClientSecret = ClientSecret;
			if (builder.RefreshToken != RefreshToken)
				builder.RefreshToken = RefreshToken;
		}

		private void SetValue(string keyword, object value) {
			// Writes through the builder's keyword indexer with no checks here. The keywords
			// include spaces, unlike the XML element names.
			builder[keyword] = value;
		}

		private object GetValue(string keyword) {
			return builder[keyword];
		}

		private void LoadPassword(XmlElement root) {
			// A missing element leaves that secret unchanged; an element present but empty sets it
			// to empty.
			XmlNode node = root.SelectSingleNode(strPassword);
			if (node != null)
				Password = node.InnerText;

			node = root.SelectSingleNode(strSecurityToken);
			if (node != null)
				SecurityToken = node.InnerText;

			node = root.SelectSingleNode(strProxyPassword);
			if (node != null)
				this.ProxyPassword = node.InnerText;

			node = root.SelectSingleNode(strClientSecret);
			if (node != null)
				ClientSecret = node.InnerText;

			node = root.SelectSingleNode(strRefreshToken);
			if (node != null)
				RefreshToken = node.InnerText;
		}

		private void SavePassword(XmlDocument doc, XmlElement root) {
			XmlNode node = null;
			// Empty secrets are not written, so after a reload the field keeps whatever value the
			// connection string or default gave it.
			if (!string.IsNullOrEmpty(Password)) {
				node = CreateSensitiveElement(doc, strPassword, Password);
				root.AppendChild(node);
			}

			if (!string.IsNullOrEmpty(SecurityToken)) {
				node = CreateSensitiveElement(doc, strSecurityToken, SecurityToken);
				root.AppendChild(node);
			}

			if (!string.IsNullOrEmpty(ProxyPassword)) {
				node = CreateSensitiveElement(doc, strProxyPassword, ProxyPassword);
				root.AppendChild(node);
			}

			if (!string.IsNullOrEmpty(ClientSecret)) {
				node = CreateSensitiveElement(doc, strClientSecret, ClientSecret);
				root.AppendChild(node);
			}

			if (!string.IsNullOrEmpty(RefreshToken)) {
				node = CreateSensitiveElement(doc, strRefreshToken, RefreshToken);
				root.AppendChild(node);
			}
		}

		private XmlNode CreateSensitiveElement(XmlDocument doc, string name, string value) {
			// Sensitive="1" is the marker that the SSIS runtime uses to protect an element
			// according to the package protection level.
			XmlAttribute attr = doc.CreateAttribute("Sensitive");
			attr.Value = "1";
			XmlNode el = doc.CreateNode(XmlNodeType.Element, name, string.Empty);
			el.Attributes.Append(attr);
			el.InnerText = value;
			return el;
		}

		private void InitServicePointManager() {
			try {
				// Acts only when the setting is exactly Ssl3|Tls, Tls alone or Ssl3 alone. Any
				// other value, including one that already has Tls12, is left alone.
				if (System.Net.ServicePointManager.SecurityProtocol == (SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls) ||
					System.Net.ServicePointManager.SecurityProtocol == (SecurityProtocolType.Tls) ||
					System.Net.ServicePointManager.SecurityProtocol == (SecurityProtocolType.Ssl3)) {
					// The new value starts from Tls alone, so Ssl3 is dropped.
					SecurityProtocolType protocol = SecurityProtocolType.Tls;
					Type type = typeof(SecurityProtocolType);
					// Tls11 (768) and Tls12 (3072) are added only if the runtime's enum lists
					// them. When both are defined, the result is Tls|Tls11|Tls12.
					Array values = type.GetEnumValues();
					foreach (object enumValue in values) {
						int val = (int)enumValue;
						if (val == 768)
							protocol |= (SecurityProtocolType.Tls11);
						else if (val == 3072)
							protocol |= (SecurityProtocolType.Tls12);
					}
					System.Net.ServicePointManager.SecurityProtocol = protocol;
				}
			} catch {
			}
		}
	}
}
