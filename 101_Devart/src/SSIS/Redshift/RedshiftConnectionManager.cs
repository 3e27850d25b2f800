using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Xml.Serialization;
using Devart.Data.PostgreSql;
using Devart.SSIS.Common;
using Devart.SSIS.Attributes;
#if SSIS_DESIGNER // the Redshift editors are left out
using Devart.SSIS.Redshift.Design;
#endif
using Microsoft.SqlServer.Dts.Design;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.Redshift
{
  /// <summary>
  /// Connection manager for Redshift
  /// </summary>
  [DtsConnection(ConnectionType = "DevartRedshift",
    DisplayName = "Devart Redshift Connection Manager",
    Description = "Devart Connection manager for Redshift connections",
    IconResource = "Devart.SSIS.Redshift.Images.connectionmanager.ico",
    UITypeName = "Devart.SSIS.Redshift.Design.RedshiftConnectionManagerUI,Devart.SSIS.Redshift.120, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701",
    LocalizationType = typeof(RedshiftConnectionManager),
    ConnectionContact = "Devart")]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class RedshiftConnectionManager : CommonConnectionManager
  {
    public RedshiftConnectionManager()
    {
      // Every typed property reads and writes through this builder, so it has to exist before any
      // getter or setter runs; the base class casts it back to this builder type.
      connStrBuilder = new PgSqlConnectionStringBuilder();
      // The field would otherwise start at the enum's default member, so it is set here to agree
      // with the DefaultValue attribute on S3BucketRegion.
      this.m_s3BucketRegion = AmazonS3BucketRegion.US;
    }

    /// <summary>
    /// The user id used to connect to the data source.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("DbConnectionString_UserId")]
    [Category("Security")]
    public string User
    {
      // The cast has no null check, so a builder that returns null for an unset key gives null
      // here rather than an empty string.
      get { return (string)GetPropertyValue("User Id"); }
      set { UpdateProperty("User Id", value); }
    }

    /// <summary>
    /// The password used to connect to the data source.
    /// </summary>
    [PasswordPropertyText(true)]
    [Category("Security")]
    [ResDescription("DbConnectionString_Password")]
    [RefreshProperties(RefreshProperties.All)]
    public string Password
    {
      // There is no getter, so the password never shows in the property grid; it can be read only
      // through SpecConnStrBuilder.
      set { UpdateProperty("Password", value); }
    }

    /// <summary>
    /// Gets or sets the name of the data Host.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Source")]
    [ResDescription("DbConnectionString_Host")]
    public string Server
    {
      get { return (string)GetPropertyValue("Host"); }
      set { UpdateProperty("Host", value); }
    }

    /// <summary>
    /// Gets or sets the Port of the data source connected by this <see cref="PgSqlConnection"/> object.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("DbConnectionString_Port")]
    [Category("Source")]
    public int Port
    {
      // Unboxes straight to int, so the builder must keep this key as an int or the cast throws
      // InvalidCastException.
      get { return (int)GetPropertyValue("Port"); }
      set { UpdateProperty("Port", value); }
    }

    /// <summary>
    /// Gets or sets the name of the current database or the database to be used when a connection is opened.
    /// </summary>
    [ResDescription("DbConnectionString_Database")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Source")]
    public string Database
    {
      get { return (string)GetPropertyValue("Database"); }
      set { UpdateProperty("Database", value); }
    }

    /// <summary>
    /// Gets or sets the Schema of the data source.
    /// </summary>
    [ResDescription("DbConnectionString_InitialSchema")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Source")]
    public string Schema
    {
      get { return (string)GetPropertyValue("Schema"); }
      set { UpdateProperty("Schema", value); }
    }

    /// <summary>
    /// When set to <b>false</b> or <b>no</b> (strongly recommended), 
    /// security-sensitive information, such as the password, is not returned as part of the connection
    /// if the connection is ever persisted. <b>True</b> or <b>yes</b> is not recommended.
    /// </summary>
    [Category("Security")]
    [ResDescription("DbConnectionString_PersistSecurityInfo")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Persist Security Info")]
    public bool PersistSecurityInfo
    {
      // The base class reads this same key when it picks the connection string to persist, so the
      // two must use the same spelling.
      get { return (bool)GetPropertyValue("Persist Security Info"); }
      set { UpdateProperty("Persist Security Info", value); }
    }

    /// <summary>
    /// The AWS values live in fields, not in the builder, so they never appear in ConnectionString
    /// and are saved only through SaveSecurityInfoToXml.
    /// </summary>
    [ResDescription("RedshiftConnectionString_AWSAccessKeyID")]
    [Category("Amazon Web Services")]
    [PasswordPropertyText(true)]
    [DisplayName("AWS Access Key ID")]
    [RefreshProperties(RefreshProperties.All)]
    public string AWSAccessKeyID 
    {
      get { return this.m_accessKeyID; }
      set { this.m_accessKeyID = value; }
    }

    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("AWS Secret Key")]
    [ResDescription("RedshiftConnectionString_AWSSecretKey")]
    [PasswordPropertyText(true)]
    [Category("Amazon Web Services")]
    public string AWSSecretKey 
    {
      get { return this.m_awsSecretKey; }
      set { this.m_awsSecretKey = value; }
    }

    /// <summary>
    /// This value is written to XML only when it is non-empty, so an empty token is not kept across
    /// a save and load.
    /// </summary>
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("RedshiftConnectionString_AWSSecurityToken")]
    [DisplayName("AWS Security Token")]
    [Category("Amazon Web Services")]
    public string AWSSecurityToken 
    {
      get { return this.m_awsSecurityToken; }
      set { this.m_awsSecurityToken = value; }
    }

    [Category("Amazon Web Services")]
    [ResDescription("RedshiftConnectionString_S3Bucket")]
    [DisplayName("S3 Bucket")]
    [RefreshProperties(RefreshProperties.All)]
    public string S3Bucket 
    {
      get { return this.m_s3Bucket; }
      set { this.m_s3Bucket = value; }
    }

    /// <summary>
    /// Both load and save go through the enum's member name, so renaming a member breaks packages
    /// already saved with the old name.
    /// </summary>
    [DisplayName("S3 Bucket Region")]
    [Category("Amazon Web Services")]
    [ResDescription("RedshiftConnectionString_S3BucketRegion")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(AmazonS3BucketRegion.US)]
    public AmazonS3BucketRegion S3BucketRegion
    {
      get { return m_s3BucketRegion; }
      set { this.m_s3BucketRegion = value; }
    }

    #region Protected and internal members
    internal override ComponentHelperBase Helper
    {
      get { return RedshiftComponent.Instance; }
    }

    /// <summary>
    /// LoadFromXML throws unless the root element has this exact name, so changing it makes
    /// packages saved earlier impossible to load.
    /// </summary>
    protected override string PersisitElement
    {
      get { return "RedshiftConnectionManager"; }
    }

    private PgSqlConnectionStringBuilder SpecConnStrBuilder
    {
      get { return (PgSqlConnectionStringBuilder)this.connStrBuilder; }
    }

    /// <summary>
    /// Server is checked before User, so only the first missing value is reported; Port, Database
    /// and the AWS settings are not checked.
    /// </summary>
    public override DTSExecResult Validate(IDTSInfoEvents infoEvents)
    {
      if (string.IsNullOrEmpty(this.Server))
      {
        infoEvents.FireError(0, "RedshiftConnectionManager", "No Server specified.", string.Empty, 0);
        return DTSExecResult.Failure;
      }
      if (string.IsNullOrEmpty(this.User))
      {
        infoEvents.FireError(0, "RedshiftConnectionManager", "No user name specified.", string.Empty, 0);
        return DTSExecResult.Failure;
      }
      return DTSExecResult.Success;
    }

    protected override IDbConnection InitializeConnection()
    {
      // Each call makes a new connection object that is not opened here; ReleaseConnection closes
      // it.
      return new PgSqlConnection(connStrBuilder.ConnectionString);
    }

    protected override void UpdateConnectionString(string value)
    {
      connStrBuilder.ConnectionString = value;
    }

    protected override string GetConnectionString()
    {
      // Works on a copy so that the live builder keeps the secrets, which InitializeConnection and
      // GetPersistableConnectionString still need.
      PgSqlConnectionStringBuilder stringBuilder = new PgSqlConnectionStringBuilder(connStrBuilder.ConnectionString);
      // These keys are removed because SaveSecurityInfoToXml stores them on their own as nodes
      // marked Sensitive.
      stringBuilder.Remove("Password");
      stringBuilder.Remove("Proxy Password");
      return stringBuilder.ConnectionString;
    }

    protected override void LoadSecurityInfoFromXml(System.Xml.XmlElement root)
    {
      // Both attributes are required: if one is missing, GetNamedItem returns null and reading
      // Value throws; an unknown region name makes Enum.Parse throw.
      m_s3Bucket = root.Attributes.GetNamedItem(RedshiftConnectionManager.s3BucketAttr).Value;
      m_s3BucketRegion = (AmazonS3BucketRegion)Enum.Parse(typeof(AmazonS3BucketRegion), root.Attributes.GetNamedItem(RedshiftConnectionManager.s3BucketRegionAttr).Value);
      // Runs after LoadFromXML has set ConnectionString, so a password node here wins over any
      // password held in that string.
      System.Xml.XmlNode node = root.SelectSingleNode("Password");
      if (node != null)
        this.SpecConnStrBuilder.Password = node.InnerText;
      node = root.SelectSingleNode("ProxyPassword");
      if (node != null)
        this.SpecConnStrBuilder.ProxyPassword = node.InnerText;
      node = root.SelectSingleNode(RedshiftConnectionManager.accessKeyNode);
      if (node != null)
        this.AWSAccessKeyID = node.InnerText;

      node = root.SelectSingleNode(RedshiftConnectionManager.secretKeyNode);
      if (node != null)
        this.AWSSecretKey = node.InnerText;

      node = root.SelectSingleNode(RedshiftConnectionManager.securityTokenNode);
      if (node != null)
        this.AWSSecurityToken = node.InnerText;
    }

    protected override void SaveSecurityInfoToXml(System.Xml.XmlDocument doc, System.Xml.XmlElement root)
    {
      // S3Bucket is written even when null, as an empty string, so LoadSecurityInfoFromXml always
      // finds the attribute it needs.
      root.SetAttribute(RedshiftConnectionManager.s3BucketAttr, null, S3Bucket ?? "");
      root.SetAttribute(RedshiftConnectionManager.s3BucketRegionAttr, null, S3BucketRegion.ToString());
      System.Xml.XmlNode node = null;
      // Empty secrets write no node, and loading then leaves the current value as it is.
      if (!string.IsNullOrEmpty(SpecConnStrBuilder.Password))
      {
        node = CreateSecurityXmlNode(doc, "Password", SpecConnStrBuilder.Password);
        root.AppendChild(node);
      }

      if (!string.IsNullOrEmpty(SpecConnStrBuilder.ProxyPassword))
      {
        node = CreateSecurityXmlNode(doc, "ProxyPassword", SpecConnStrBuilder.ProxyPassword);
        root.AppendChild(node);
      }

      if (!string.IsNullOrEmpty(this.AWSAccessKeyID))
      {
        node = this.CreateSecurityXmlNode(doc, accessKeyNode, this.AWSAccessKeyID);
        root.AppendChild(node);
      }

      if (!string.IsNullOrEmpty(this.AWSSecretKey))
      {
        node = this.CreateSecurityXmlNode(doc, secretKeyNode, this.AWSSecretKey);
        root.AppendChild(node);
      }

      if (!string.IsNullOrEmpty(this.AWSSecurityToken))
      {
        node = this.CreateSecurityXmlNode(doc, securityTokenNode, this.AWSSecurityToken);
        root.AppendChild(node);
      }
    }
    #endregion

    private string m_accessKeyID;
    private string m_awsSecretKey;
    private string m_awsSecurityToken;
    private string m_s3Bucket;
    private AmazonS3BucketRegion m_s3BucketRegion;
    internal const string IconResourceName = "Devart.SSIS.Redshift.Images.connectionmanager.ico";
    private const string passwordAttr = "Password";
    private const string proxyPasswordAttr = "ProxyPassword";
    private const string accessKeyNode = "AWSAccessKeyID";
    private const string secretKeyNode = "AWSSecretKey";
    private const string securityTokenNode = "AWSSecurityToken";
    private const string s3BucketAttr = "S3Bucket";
    private const string s3BucketRegionAttr = "S3BucketRegion";
  }
}
