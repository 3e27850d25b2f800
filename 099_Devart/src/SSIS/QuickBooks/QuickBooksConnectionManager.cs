/*
 * Exposes QuickBooks credentials as an SSIS connection manager whose state lives in a
 * QuickBooksConnectionStringBuilder held by the base class. The properties read and write that
 * builder by keyword name. The base calls back into these overrides to validate, to build the live
 * connection and to persist to XML. The four secrets are saved twice: in the connection string and
 * as separate XML nodes marked Sensitive. Loading restores the string first and then the secret
 * nodes. GetConnectionString returns a copy passed through
 * QuickBooksHelper.ApplyConnectionOptions.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml;
using System.Data.Common;
using Microsoft.SqlServer.Dts.Runtime;
using Devart.SSIS.Attributes;
using Devart.SSIS.QuickBooks;
using DbWrapper = Devart.Data.QuickBooks;
using RuntimeWrapper = Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Devart.SSIS.QuickBooks
{
  [DtsConnection(
    ConnectionType = QuickBooksConnectionManager.ConnectionTypeName,
    DisplayName = QuickBooksConnectionManager.DisplayTitle,
    Description = QuickBooksConnectionManager.DescriptionText,
    IconResource = "Devart.SSIS.QuickBooks.Images.ConnectionManager.ico",
    UITypeName = "Devart.SSIS.QuickBooks.Design.QuickBooksConnectionManagerUI, Devart.SSIS.QuickBooks.100, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701",
    LocalizationType = typeof(Devart.SSIS.QuickBooks.QuickBooksConnectionManager),
    ConnectionContact = "Devart")]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class QuickBooksConnectionManager : Devart.SSIS.SqlShim.CommonConnectionManager
  {
    /// <summary>
    /// Name of the root XML element; LoadFromXML rejects any element with another name.
    /// </summary>
    internal const string ConnectionManagerName = "QuickBooksConnectionManager";

    internal const string ConnectionTypeName = "DevartQuickBooks";
    internal const string DisplayTitle = "Devart QuickBooks Connection Manager";
    internal const string DescriptionText = "Devart Connection Manager for QuickBooks connections";
    internal const string IconResourceName = "Devart.SSIS.QuickBooks.Images.ConnectionManager.ico";

    /// <summary>
    /// Child element names for the secrets in saved XML. QuickBooksHelper passes the same names
    /// when it copies settings into a builder.
    /// </summary>
    internal const string AccessTokenNodeName = "AccessToken";
    internal const string AccessTokenSecretNodeName = "AccessTokenSecret";
    internal const string ConsumerKeyNodeName = "ConsumerKey";
    internal const string ConsumerSecretNodeName = "ConsumerSecret";

    public QuickBooksConnectionManager()
      : base(new Devart.Data.QuickBooks.QuickBooksConnectionStringBuilder())
    {
      // Adds TLS 1.2 to the ServicePointManager protocol set, which is shared by all HTTPS calls
      // in the AppDomain.
      this.EnableTls12();
    }

    #region Properties

    [ResDescription("QuickBooksConnectionString_CompanyId")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Login")]
    [DisplayName("Company Id")]
    public string CompanyId
    {
      // Company Id is not among the secrets saved as separate XML nodes, so it is persisted only
      // inside the connection string.
      get { return (string)GetPropertyValue("Company Id"); }
      set { UpdateProperty("Company Id", value); }
    }

    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    [DisplayName("Access Token")]
    [ResDescription("QuickBooksConnectionString_AccessToken")]
    [Category("Login")]
    public string AccessToken
    {
      get { return (string)GetPropertyValue("Access Token"); }
      set { UpdateProperty("Access Token", value); }
    }

    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Access Token Secret")]
    [ResDescription("QuickBooksConnectionString_AccessTokenSecret")]
    [Category("Login")]
    [PasswordPropertyText(true)]
    public string AccessTokenSecret
    {
      get { return (string)GetPropertyValue("Access Token Secret"); }
      set { UpdateProperty("Access Token Secret", value); }
    }

    [ResDescription("QuickBooksConnectionString_ConsumerKey")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Consumer Key")]
    [Category("Login")]
    [PasswordPropertyText(true)]
    public string ConsumerKey
    {
      get { return (string)GetPropertyValue("Consumer Key"); }
      set { UpdateProperty("Consumer Key", value); }
    }

    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("QuickBooksConnectionString_ConsumerSecret")]
    [DisplayName("Consumer Secret")]
    [Category("Login")]
    [PasswordPropertyText(true)]
    public string ConsumerSecret
    {
      get { return (string)GetPropertyValue("Consumer Secret"); }
      set { UpdateProperty("Consumer Secret", value); }
    }
    #endregion

    #region Overrides of CommonConnectionManager
    protected override string PersistElementName
    {
      get { return ConnectionManagerName; }
    }

    /// <summary>
    /// Checks the five required values in order and returns the message for the first one missing;
    /// Sandbox is not checked. Null means valid, which Validate turns into Success.
    /// </summary>
    protected override string ValidateConnectionString(DbConnectionStringBuilder builder)
    {
      if (string.IsNullOrEmpty(this.CompanyId))
        return "No company id specified.";
      if (string.IsNullOrEmpty(this.AccessToken))
        return "No access token specified.";
      if (string.IsNullOrEmpty(this.AccessTokenSecret))
        return "No access token secret specified.";
      if (string.IsNullOrEmpty(this.ConsumerKey))
        return "No consumer key specified.";
      if (string.IsNullOrEmpty(this.ConsumerSecret))
        return "No consumer secret specified.";
      return null;
    }

    protected override System.Data.IDbConnection CreateConnection(string connectionString)
    {
      // The connection is not opened here; AcquireConnection opens it and disposes it if opening
      // fails.
      return new DbWrapper.QuickBooksConnection2(connectionString);
    }

    /// <summary>
    /// The four secrets are read before the new string is assigned, and each is written back only
    /// where the builder then holds an empty value. Example: if the new string holds only Company
    /// Id, the old access token survives; if it carries a new token, that one is kept.
    /// </summary>
    protected override void UpdateConnectionString(string value)
    {
      var accessToken = this.AccessToken;
      var accessTokenSecret = this.AccessTokenSecret;
      var consumerKey = this.ConsumerKey;
      var consumerSecret = this.ConsumerSecret;
      this.ConnectionStringBuilder.ConnectionString = value;
      if (this.ConnectionStringBuilder.AccessToken == string.Empty)
        this.AccessToken = accessToken;
      if (this.ConnectionStringBuilder.AccessTokenSecret == string.Empty)
        this.AccessTokenSecret = accessTokenSecret;
      if (this.ConnectionStringBuilder.ConsumerKey == string.Empty)
        this.ConsumerKey = consumerKey;
      if (this.ConnectionStringBuilder.ConsumerSecret == string.Empty)
        this.ConsumerSecret = consumerSecret;
    }

    protected override string GetConnectionString()
    {
      // Works on a copy parsed from the current string, so ApplyConnectionOptions, called with
      // ignoreStateAndPassword false, changes only the returned text and not the stored builder.
      Devart.Data.QuickBooks.QuickBooksConnectionStringBuilder builder = new Devart.Data.QuickBooks.QuickBooksConnectionStringBuilder(this.ConnectionStringBuilder.ConnectionString);
      QuickBooksHelper.Instance.ApplyConnectionOptions(builder, false);
      return builder.ConnectionString;
    }

    protected override void AddSecurityInfoToConnectionStringBuilder()
    {
      if (this.ConnectionStringBuilder.AccessToken == string.Empty)
        this.ConnectionStringBuilder.AccessToken = this.AccessToken;
      if (this.ConnectionStringBuilder.AccessTokenSecret == string.Empty)
        this.ConnectionStringBuilder.AccessTokenSecret = this.AccessTokenSecret;
      if (this.ConnectionStringBuilder.ConsumerKey == string.Empty)
        this.ConnectionStringBuilder.ConsumerKey = this.ConsumerKey;
      if (this.ConnectionStringBuilder.ConsumerSecret == string.Empty)
        this.ConnectionStringBuilder.ConsumerSecret = this.ConsumerSecret;
    }

    protected override void LoadSecurityInfoFromXml(System.Xml.XmlElement root)
    {
      // Each secret is set only when its node exists, so a missing node leaves the value from the
      // connection string loaded just before.
      XmlNode node = root.SelectSingleNode(AccessTokenNodeName);
      if (null != node)
      {
        this.AccessToken = node.InnerText;
      }

      node = root.SelectSingleNode(AccessTokenSecretNodeName);
      if (null != node)
      {
        this.AccessTokenSecret = node.InnerText;
      }

      node = root.SelectSingleNode(ConsumerKeyNodeName);
      if (null != node)
      {
        this.ConsumerKey = node.InnerText;
      }

      node = root.SelectSingleNode(ConsumerSecretNodeName);
      if (null != node)
      {
        this.ConsumerSecret = node.InnerText;
      }
    }

    protected override void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root)
    {
      XmlNode securityNode = null;

      // Empty secrets get no node, so loading such XML keeps whatever the connection string
      // supplied.
      if (!string.IsNullOrEmpty(AccessToken))
      {
        securityNode = CreateSecurityXmlNode(doc, AccessTokenNodeName, AccessToken);
        root.AppendChild(securityNode);
      }
      if (!string.IsNullOrEmpty(AccessTokenSecret))
      {
        securityNode = CreateSecurityXmlNode(doc, AccessTokenSecretNodeName, AccessTokenSecret);
        root.AppendChild(securityNode);
      }
      if (!string.IsNullOrEmpty(ConsumerKey))
      {
        securityNode = CreateSecurityXmlNode(doc, ConsumerKeyNodeName, ConsumerKey);
        root.AppendChild(securityNode);
      }
      if (!string.IsNullOrEmpty(ConsumerSecret))
      {
        securityNode = CreateSecurityXmlNode(doc, ConsumerSecretNodeName, ConsumerSecret);
        root.AppendChild(securityNode);
      }
    }
    #endregion

    internal Devart.Data.QuickBooks.QuickBooksConnectionStringBuilder ConnectionStringBuilder
    {
      // Throws InvalidCastException if the base builder is of another type; the constructor here
      // passes a QuickBooksConnectionStringBuilder.
      get { return (Devart.Data.QuickBooks.QuickBooksConnectionStringBuilder)this.builder; }
    }

    internal override Devart.SSIS.Common.ComponentBase Helper
    {
      // The shared QuickBooksHelper instance, which the base uses for licensing and for product
      // names in its error messages.
      get { return Devart.SSIS.QuickBooks.QuickBooksHelper.Instance; }
    }

  }
}
