/*
 * An SSIS connection manager for Marketo that keeps its settings in a
 * MarketoConnectionStringBuilder handed to the shared base class. The login properties read and
 * write that builder by keyword. Reading ConnectionString returns a copy with sensitive fields
 * stripped by MarketoConnectionInfo. Assigning it reparses the builder while keeping earlier login
 * values that the new string leaves empty. Client id and secret are also persisted as separate XML
 * nodes marked sensitive. Validation requires client id, secret and domain before a connection can
 * be used.
 */
using System;
using System.ComponentModel;
using System.Xml;
using Devart.Common;
using Devart.Data.Marketo;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.Marketo
{
	using Devart.SSIS.Attributes;
  using Devart.SSIS.Common;
  using Devart.SSIS.SqlShim;

	/// <summary>
	/// UITypeName names the design-time UI by its full strong assembly name, so it loads only if
	/// the deployed assembly matches that name, version and public key token.
	/// </summary>
	[DtsConnectionAttribute(
		ConnectionType = MarketoConnectionManager.ConnectionTypeName,
		DisplayName = MarketoConnectionManager.DisplayNameText,
		Description = MarketoConnectionManager.DescriptionText,
		IconResource = MarketoConnectionManager.IconResourceName,
		UITypeName = "Devart.SSIS.Marketo.Design.MarketoConnectionManagerUI, Devart.SSIS.Marketo.110, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701",
		LocalizationType = typeof(MarketoConnectionManager),
    ConnectionContact = "Devart")]

	[EditorBrowsable(EditorBrowsableState.Never)]
	public class MarketoConnectionManager : CommonConnectionManager
	{
		internal const string ManagerElementName = "MarketoConnectionManager";
		internal const string ConnectionTypeName = "DevartMarketo";
		internal const string DisplayNameText = "Devart Marketo Connection Manager";
		internal const string DescriptionText = "Devart Connection Manager for Marketo connections";
		internal const string IconResourceName = "Devart.SSIS.Marketo.Images.ConnectionManager.ico";
		/// <summary>
		/// Used both as builder keywords (the builder accepts these spellings without spaces) and
		/// as XML element names for the persisted secrets.
		/// </summary>
		internal const string ClientIdKey = "ClientId";
		internal const string ClientSecretKey = "ClientSecret";
		
		public MarketoConnectionManager()
			: base(new MarketoConnectionStringBuilder())
		{
		}

    [ResDescription("MarketoConnectionString_ClientId")]
    [DisplayName("Client Id")]
    [Category("Login")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    public string ClientId
		{
      // The builder's GetAt returns the stored string for this key, so the cast holds. The same
      // applies to the secret and domain.
      get { return (string)GetPropertyValue(ClientIdKey); }
      set { UpdateProperty(ClientIdKey, value); }
    }
    
    [ResDescription("MarketoConnectionString_ClientSecret")]
    [DisplayName("Client Secret")]
    [Category("Login")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    public string ClientSecret
    {
      get { return (string)GetPropertyValue(ClientSecretKey); }
      set { UpdateProperty(ClientSecretKey, value); }
    }
    
    [ResDescription("MarketoConnectionString_Domain")]
    [DisplayName("Domain")]
    [Category("Login")]
    [RefreshProperties(RefreshProperties.All)]
    public string Domain
		{
			get { return (string)GetPropertyValue("Domain"); }
      set { UpdateProperty("Domain", value); }
    }

    [ResDescription("MarketoConnectionString_UseBulkExtract")]
    [DisplayName("UseBulkExtract")]
    [Category("Behavior")]
    [RefreshProperties(RefreshProperties.All)]
    public bool UseBulkExtract
    {
      // GetAt returns a boxed bool for this slot, which is the exact type the unboxing cast needs.
      get { return (bool)GetPropertyValue("UseBulkExtract"); }
      set { UpdateProperty("UseBulkExtract", value); }
    }

    protected override string PersistElementName
    {
			get { return MarketoConnectionManager.ManagerElementName; }
		}

		#region Override ConnectionManager

		/// <summary>
		/// Reads the manager's own properties, which are backed by the same builder that is passed
		/// in. Returns null when all three are set, and the base Validate treats that as success.
		/// </summary>
		protected override string ValidateConnectionString(System.Data.Common.DbConnectionStringBuilder builder)
		{
      if (string.IsNullOrEmpty(this.ClientId))
        return "No consumer key specified.";
      if (string.IsNullOrEmpty(this.ClientSecret))
        return "No consumer secret specified.";
			if (string.IsNullOrEmpty(this.Domain))
				return "No Server URL (Host) specified.";

			return null;
		}

    protected override System.Data.IDbConnection CreateConnection(string connectionString)
    {
			return new MarketoConnection(connectionString);
    }

    /// <summary>
    /// Login values are saved before the string is replaced, and one is written back only where the
    /// new string leaves it empty. For example, if the client id was X and the new text has no
    /// Client Id, the builder reads empty and X is restored. A string that carries its own client
    /// id keeps that value.
    /// </summary>
    protected override void UpdateConnectionString(string value)
		{
			string clientId = this.ClientId;
			string clientSecret = this.ClientSecret;
			string domain = this.Domain;
			this.ConnectionStringBuilder.ConnectionString = value;
			if (this.ConnectionStringBuilder.ClientId == string.Empty && !string.IsNullOrEmpty(clientId))
				this.ClientId = clientId;
			if (this.ConnectionStringBuilder.ClientSecret == string.Empty && !string.IsNullOrEmpty(clientSecret))
				this.ClientSecret = clientSecret;
			if (this.ConnectionStringBuilder.Domain == string.Empty && !string.IsNullOrEmpty(domain))
				this.Domain = domain;

			this.UseBulkExtract = this.ConnectionStringBuilder.UseBulkExtract;
		}
		
		/// <summary>
		/// A separate builder is made from the full string, so stripping secrets never touches
		/// ConnectionStringBuilder. The result is what ConnectionString returns and what SaveToXML
		/// writes.
		/// </summary>
		protected override string GetConnectionString()
		{
			MarketoConnectionStringBuilder b = new MarketoConnectionStringBuilder(this.ConnectionStringBuilder.ConnectionString);
			MarketoConnectionInfo.Instance.RemoveSensitiveFields(b, false);
			return b.ConnectionString;
		}

		/// <summary>
		/// AcquireConnection calls this before it reads the builder's full string. Only a client id
		/// or secret that is empty in the builder gets written.
		/// </summary>
		protected override void AddSecurityInfoToConnectionStringBuilder()
		{
			if (this.ConnectionStringBuilder.ClientId == string.Empty)
				this.ConnectionStringBuilder.ClientId = this.ClientId;
			if (this.ConnectionStringBuilder.ClientSecret == string.Empty)
				this.ConnectionStringBuilder.ClientSecret = this.ClientSecret;
		}

		/// <summary>
		/// A missing node leaves the current value as it is. LoadFromXML calls this after applying
		/// the stored ConnectionString, so node values replace anything that string provided.
		/// </summary>
		protected override void LoadSecurityInfoFromXml(XmlElement root)
		{
			XmlNode node = root.SelectSingleNode(ClientIdKey);
			if (node != null)
				this.ClientId = node.InnerText;
			node = root.SelectSingleNode(ClientSecretKey);
			if (node != null)
				this.ClientSecret = node.InnerText;
		}

		/// <summary>
		/// An empty value writes no node, so a later load keeps whatever the connection string
		/// supplied. Each node gets the Sensitive attribute from CreateSecurityXmlNode.
		/// </summary>
		protected override void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root)
		{
			XmlNode node = null;
			if (!string.IsNullOrEmpty(this.ClientId))
			{
        node = CreateSecurityXmlNode(doc, ClientIdKey, this.ClientId);
				root.AppendChild(node);
			}
      if (!string.IsNullOrEmpty(this.ClientSecret))
      {
        node = CreateSecurityXmlNode(doc, ClientSecretKey, this.ClientSecret);
        root.AppendChild(node);
      }
    }

		#endregion

		/// <summary>
		/// The builder field holds the MarketoConnectionStringBuilder passed to the base
		/// constructor, so this cast holds.
		/// </summary>
		internal MarketoConnectionStringBuilder ConnectionStringBuilder
  	{
			get { return (MarketoConnectionStringBuilder)this.builder; }
		}

    internal override ComponentHelper Helper
    {
			get { return MarketoConnectionInfo.Instance; }
		}
	}
}
