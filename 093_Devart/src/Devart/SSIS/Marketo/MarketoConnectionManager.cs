/*
 * Exposes the provider's connection settings to SSIS as a connection manager. Every value lives in
 * a provider connection-string builder held by the base class. Credentials are also persisted
 * apart from the connection string, as sensitive XML elements, and UpdateConnectionString keeps
 * earlier credentials when a new string omits them. GetConnectionString returns a copy after the
 * component helper has applied its credential handling. Validation requires client id, client
 * secret and domain.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Xml;
using Devart.Data.Marketo;
using Devart.SSIS.Attributes;
using Devart.SSIS.SqlShim;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.Marketo
{
  /// <summary>
  /// Provides configuration of connections to Marketo.
  /// </summary>
  [DtsConnection(ConnectionType = MarketoConnectionManager.ConnectionTypeName, DisplayName = MarketoConnectionManager.DisplayName, Description = "Devart Connection Manager for Marketo connections", IconResource = MarketoConnectionManager.IconResourceName, UITypeName = "Devart.SSIS.Marketo.Design.MarketoConnectionManagerUI, Devart.SSIS.Marketo.100, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701", LocalizationType = typeof(MarketoConnectionManager), ConnectionContact = "Devart")]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class MarketoConnectionManager : Devart.SSIS.SqlShim.CommonConnectionManager
  {
    internal const string ConnectionManagerElementName = "MarketoConnectionManager";
    internal const string ConnectionTypeName = "DevartMarketo";
    internal const string DisplayName = "Devart Marketo Connection Manager";
    internal const string Description = "Devart Connection Manager for Marketo connections";
    internal const string IconResourceName = "Devart.SSIS.Marketo.Images.ConnectionManager.ico";

    /// <summary>
    /// Used both as builder keys and as the XML element names for the persisted credentials.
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
      get { return (string)GetPropertyValue(ClientIdKey); }
      set { UpdateProperty(ClientIdKey, value); }
    }

    [ResDescription("MarketoConnectionString_ClientSecret")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    [Category("Login")]
    [DisplayName("Client Secret")]
    public string ClientSecret
    {
      get { return (string)GetPropertyValue(ClientSecretKey); }
      set { UpdateProperty(ClientSecretKey, value); }
    }

    [RefreshProperties(RefreshProperties.All)]
    [Category("Login")]
    [ResDescription("MarketoConnectionString_Domain")]
    [DisplayName("Domain")]
    public string Domain
    {
      get { return (string)GetPropertyValue("Domain"); }
      set { UpdateProperty("Domain", value); }
    }
    [Category("Behavior")]
    [ResDescription("MarketoConnectionString_UseBulkExtract")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("UseBulkExtract")]
    public bool UseBulkExtract
    {
      get { return (bool)GetPropertyValue("UseBulkExtract"); }
      set { UpdateProperty("UseBulkExtract", value); }
    }

    protected override string PersistElementName
    {
      get { return ConnectionManagerElementName; }
    }

    protected override string ValidateConnectionString(DbConnectionStringBuilder builder)
    {
      // Checks run in order and only the first missing value is reported, while null means valid.
      // The builder argument is not consulted; the properties are read instead.
      if (string.IsNullOrEmpty(ClientId))
        return "No consumer key specified.";
      if (string.IsNullOrEmpty(ClientSecret))
        return "No consumer secret specified.";
      if (string.IsNullOrEmpty(Domain))
        return "No Server URL (Host) specified.";
      return null;
    }

    protected override IDbConnection CreateConnection(string connectionString)
    {
      return new MarketoConnection(connectionString);
    }

    protected override void UpdateConnectionString(string value)
    {
      // Captures the current credentials before the new string is assigned, then restores each one
      // the new builder holds as empty. For example, assigning "Domain=x" after a client id was
      // set keeps that id. UseBulkExtract is reassigned from the builder's parsed value.
      var clientId = ClientId;
      var clientSecret = ClientSecret;
      var domain = Domain;
      ConnectionStringBuilder.ConnectionString = value;

      if (ConnectionStringBuilder.ClientId == string.Empty)
        ClientId = clientId;

      if (ConnectionStringBuilder.ClientSecret == string.Empty)
        ClientSecret = clientSecret;

      if (ConnectionStringBuilder.Domain == string.Empty)
        Domain = domain;

      UseBulkExtract = ConnectionStringBuilder.UseBulkExtract;
    }

    protected override string GetConnectionString()
    {
      // Works on a separate builder made from the stored string, so the helper's changes never
      // reach the manager's own builder.
      MarketoConnectionStringBuilder sbld = new MarketoConnectionStringBuilder(ConnectionStringBuilder.ConnectionString);
      Helper.ApplyConnectionOptions(sbld, false);
      return sbld.ConnectionString;
    }

    protected override void AddSecurityInfoToConnectionStringBuilder()
    {
      // Runs from AcquireConnection before the builder's string is read, copying each credential
      // property into the builder field when that field is empty.
      if (ConnectionStringBuilder.ClientId == string.Empty)
        ConnectionStringBuilder.ClientId = ClientId;
      if (ConnectionStringBuilder.ClientSecret == string.Empty)
        ConnectionStringBuilder.ClientSecret = ClientSecret;
    }

    protected override void LoadSecurityInfoFromXml(XmlElement root)
    {
      // Missing elements leave the current credentials unchanged. LoadFromXML calls this after
      // loading the connection string, so stored credentials override values taken from it.
      XmlNode xn = root.SelectSingleNode(ClientIdKey);
      if (xn != null)
        ClientId = xn.InnerText;

      xn = root.SelectSingleNode(ClientSecretKey);
      if (xn != null)
        ClientSecret = xn.InnerText;
    }

    protected override void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root)
    {
      XmlNode node = null;
      // Empty credentials write no element, and each element that is written carries the Sensitive
      // attribute set by CreateSecurityXmlNode.
      if (!string.IsNullOrEmpty(ClientId))
      {
        node = CreateSecurityXmlNode(doc, ClientIdKey, ClientId);
        root.AppendChild(node);
      }

      if (!string.IsNullOrEmpty(ClientSecret))
      {
        node = CreateSecurityXmlNode(doc, ClientSecretKey, ClientSecret);
        root.AppendChild(node);
      }
    }

    internal MarketoConnectionStringBuilder ConnectionStringBuilder
    {
      // The cast holds because the constructor passes a MarketoConnectionStringBuilder to the
      // base.
      get { return (MarketoConnectionStringBuilder)builder; }
    }

    internal override Common.ComponentBase Helper
    {
      get { return MarketoComponentInfo.Instance; }
    }
  }
}
