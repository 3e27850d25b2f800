using System;
using System.ComponentModel;
using System.Data;
using System.Xml;
using Devart.Data.MySql;
using Devart.SSIS.Common;
using Devart.SSIS.Attributes;
using Microsoft.SqlServer.Dts.Runtime;
using DbConnectionManager = Devart.SSIS.Common.CommonConnectionManager;

namespace Devart.SSIS.MySql
{
  /// <summary>
  /// Implementation of Connection Manager for MySql.
  /// </summary>
  [DtsConnection(
    ConnectionType = "DevartMySql",
    DisplayName = "Devart MySql Connection Manager",
    Description = "Devart Connection manager for MySQL connections",
    IconResource = "Devart.SSIS.MySql.Images.mysqlconnmgr.ico",
    UITypeName = "Devart.SSIS.MySql.Design.MySqlConnectionManagerUI,Devart.SSIS.MySql.100, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701",
    LocalizationType = typeof(MySqlConnectionManager),
    ConnectionContact = "Devart")]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class MySqlConnectionManager : DbConnectionManager
  {
    /// <summary>
    /// Password connection string key.
    /// </summary>
    private const string password = "Password";

    /// <summary>
    /// These are the XML element names for secrets saved outside the connection string. The
    /// password constant is also the builder key removed by GetConnectionString.
    /// </summary>
    private const string sshPassword = "SSHPassword";
    private const string sshPassphrase = "SSHPassphrase";
    private const string proxyPassword = "ProxyPassword";
    private const string httpPassword = "HTTPPassword";

    internal const string IconResourceName = "Devart.SSIS.MySql.Images.mysqlconnmgr.ico";

    /// <summary>
    /// Initializes a new instance of the MySqlConnectionManager class.
    /// </summary>
    public MySqlConnectionManager()
      : base()
    {
      // This must be a MySqlConnectionStringBuilder, because SpecConnStrBuilder casts
      // connStrBuilder to that type.
      connStrBuilder = new MySqlConnectionStringBuilder();
    }

    #region Properties

    /// <summary>
    /// Gets or sets User.
    /// </summary>
    [Category("Security")]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("DbConnectionString_UserId")]
    public string User
    {
      get { return (string)GetPropertyValue("User Id"); }
      set { UpdateProperty("User Id", value); }
    }

    /// <summary>
    /// Gets or sets Password.
    /// </summary>
    [ResDescription("DbConnectionString_Password")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Security")]
    [PasswordPropertyText(true)]
    public string Password
    {
      // The property is write-only, so the property grid never shows the stored password.
      set { UpdateProperty(password, value); }
    }

    /// <summary>
    /// Gets or sets Server.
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
    /// Gets or sets Port.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Source")]
    [ResDescription("DbConnectionString_Port")]
    public int Port
    {
      get { return (int)GetPropertyValue("Port"); }
      set { UpdateProperty("Port", value); }
    }

    /// <summary>
    /// Gets or sets database name.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("DbConnectionString_Database")]
    [Category("Source")]
    public string Database
    {
      get { return (string)GetPropertyValue("Database"); }
      set { UpdateProperty("Database", value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to persist the sensitive information in connection string.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Security")]
    [ResDescription("DbConnectionString_PersistSecurityInfo")]
    [DisplayName("Persist Security Info")]
    public bool PersistSecurityInfo
    {
      get { return (bool)GetPropertyValue("Persist Security Info"); }
      set { UpdateProperty("Persist Security Info", value); }
    }

    #endregion

    internal override ComponentHelperBase Helper
    {
      get { return MySqlHelper.Instance; }
    }

    protected override string PersisitElement
    {
      get { return "MySqlConnectionManager"; }
    }

    private MySqlConnectionStringBuilder SpecConnStrBuilder
    {
      get { return (MySqlConnectionStringBuilder)connStrBuilder; }
    }

    /// <summary>
    /// Validates connection.
    /// </summary>
    /// <param name="infoEvents">Interface containing methods that handle error and other events of an executable.</param>
    /// <returns></returns>
    public override DTSExecResult Validate(IDTSInfoEvents infoEvents)
    {
      // Only the user name is checked; a null or empty value fails validation with an error event.
      if (string.IsNullOrEmpty(User))
      {
        infoEvents.FireError(0, "MySqlConnectionManager", "No user name specified.", string.Empty, 0);
        return DTSExecResult.Failure;
      }
      return DTSExecResult.Success;
    }

    /// <summary>
    /// Initialized connection inside connection manager.
    /// </summary>
    /// <returns>Initialized DbConnection object.</returns>
    protected override IDbConnection InitializeConnection()
    {
      // The connection is built from the full builder string, including the password that
      // GetConnectionString removes. It is returned unopened.
      return new MySqlConnection(connStrBuilder.ConnectionString);
    }

    /// <summary>
    /// Sets the property values of this object to the corresponding properties of a connection string, specified in the connStr parameter.
    /// </summary>
    /// <param name="value">The connection string.</param>
    protected override void UpdateConnectionString(string value)
    {
      // Assigning the string replaces every key, so secrets set earlier remain only if the new
      // string contains them.
      connStrBuilder.ConnectionString = value;
    }

    /// <summary>
    /// Returns the connection string without the passwords.
    /// </summary>
    /// <returns>The connection string.</returns>
    protected override string GetConnectionString()
    {
      // A copy is edited, so removing the passwords leaves the stored builder unchanged.
      MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder(connStrBuilder.ConnectionString);
      builder.Remove(password);
      builder.Remove("SSH Password");
      builder.Remove("SSH Passphrase");
      builder.Remove("Proxy Password");
      builder.Remove("HTTP Password");
      return builder.ConnectionString;
    }

    protected override void LoadSecurityInfoFromXml(XmlElement root)
    {
      // Each element is optional; a missing element keeps the value parsed from the connection
      // string.
      XmlNode node = root.SelectSingleNode(password);
      if (node != null)
      {
        SpecConnStrBuilder.Password = node.InnerText;
      }
      node = root.SelectSingleNode(sshPassword);
      if (node != null)
      {
        SpecConnStrBuilder.SshPassword = node.InnerText;
      }
      node = root.SelectSingleNode(sshPassphrase);
      if (node != null)
      {
        SpecConnStrBuilder.SshPassphrase = node.InnerText;
      }
      node = root.SelectSingleNode(proxyPassword);
      if (node != null)
      {
        SpecConnStrBuilder.ProxyPassword = node.InnerText;
      }
      node = root.SelectSingleNode(httpPassword);
      if (node != null)
      {
        SpecConnStrBuilder.HttpPassword = node.InnerText;
      }
    }

    protected override void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root)
    {
      XmlNode node = null;
      // Null or empty secrets are not written, so no element exists for them when the package is
      // loaded.
      if (!String.IsNullOrEmpty(SpecConnStrBuilder.Password))
      {
        node = CreateSecurityXmlNode(doc, password, SpecConnStrBuilder.Password);
        root.AppendChild(node);
      }
      if (!String.IsNullOrEmpty(SpecConnStrBuilder.SshPassword))
      {
        node = CreateSecurityXmlNode(doc, sshPassword, SpecConnStrBuilder.SshPassword);
        root.AppendChild(node);
      }
      if (!String.IsNullOrEmpty(SpecConnStrBuilder.SshPassphrase))
      {
        node = CreateSecurityXmlNode(doc, sshPassphrase, SpecConnStrBuilder.SshPassphrase);
        root.AppendChild(node);
      }
      if (!String.IsNullOrEmpty(SpecConnStrBuilder.ProxyPassword))
      {
        node = CreateSecurityXmlNode(doc, proxyPassword, SpecConnStrBuilder.ProxyPassword);
        root.AppendChild(node);
      }
      if (!String.IsNullOrEmpty(SpecConnStrBuilder.HttpPassword))
      {
        node = CreateSecurityXmlNode(doc, httpPassword, SpecConnStrBuilder.HttpPassword);
        root.AppendChild(node);
      }
    }
  }
}
