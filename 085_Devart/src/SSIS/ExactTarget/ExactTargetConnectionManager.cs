using System;
using System.ComponentModel;
using System.Data;
using System.Xml;
using System.Data.Common;

using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

using Devart.Data.ExactTarget;

using Devart.SSIS.Common;
using Devart.SSIS.Attributes;

// The names of method parameters in the overridden methods can be different
// in the designer documentation. Please, pay attention to parameters' types and order.

namespace Devart.SSIS.ExactTarget
{
  [DtsConnection(ConnectionType = ExactTargetConnectionManager.ConnectionTypeName,
    DisplayName = ExactTargetConnectionManager.DisplayCaption,
    Description = ExactTargetConnectionManager.DescriptionText,
    // A 16x16 pixels icon for solution explorer.
    // Namespace must be corresponded even if original icon file has different namespace
    IconResource = ExactTargetConnectionManager.IconResourcePath,
    // When these lines are copied from another connection manager
    // a project name and, probably, other attributes should be changed
    UITypeName = 
      "Devart.SSIS.ExactTarget.Design.ExactTargetConnectionManagerUI, " +
        "Devart.SSIS.ExactTarget.100, " +
        "Version=1.0.0.0, " +
        "Culture=Neutral, " +
        "PublicKeyToken=09af7300eec23701",
    LocalizationType = typeof(ExactTargetConnectionManager),
    ConnectionContact = "Devart")]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class ExactTargetConnectionManager: Devart.SSIS.SqlShim.CommonConnectionManager
  {
    #region Constants

    internal const string ManagerTypeName = "ExactTargetConnectionManager";
    internal const string DisplayCaption = "Devart ExactTarget Connection Manager";
    internal const string ConnectionTypeName = "DevartExactTarget";
    internal const string DescriptionText = "Devart Connection Manager for ExactTarget connections";
    internal const string IconResourcePath = "Devart.SSIS.ExactTarget.Images.ConnectionManager.ico";
    
    /// <summary>
    /// The name of "password" connection string keyword.
    /// </summary>
    internal const string PasswordKey = "Password";

    /// <summary>
    /// The name of "Secret" property.
    /// </summary>
    internal const string AppClientSecretKey = "AppClientSecret";

    #endregion

    #region Constructor

    /// <summary>
    /// The builder passed to the base constructor is the one every property reads and writes, so
    /// ConnectionStringBuilder can always cast it back to ExactTargetConnectionStringBuilder.
    /// </summary>
    public ExactTargetConnectionManager()
      : base(new ExactTargetConnectionStringBuilder())
    {
      // A failure to change the process-wide protocol setting must not stop the designer from
      // creating the manager, so any exception is swallowed here as well as inside EnableTls12.
      try
      {
        // Enable TLS 1.2.
        EnableTls12();
      }
      catch { }
    }

    #endregion

    #region Properties

    [Category("Login")]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("ExactTargetConnectionString_User")]
    [DisplayName("User")]
    public string User
    {
      get { return (string)GetPropertyValue("User"); }
      set { UpdateProperty("User", value); }
    }
    
    [Category("Login")]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("ExactTargetConnectionString_Password")]
    [DisplayName("Password")]
    [PasswordPropertyText(true)]
    public string Password
    {
      // The property has no getter, so the secret never appears in the property grid; code that
      // needs the value reads LocalPassword instead.
      set { UpdateProperty(PasswordKey, value); }
    }

    [Category("Login")]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("ExactTargetConnectionString_Url")]
    [DisplayName("Url")]
    public string Url
    {
      get { return (string)GetPropertyValue("Url"); }
      set { UpdateProperty("Url", value); }
    }

    [Category("Login")]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("ExactTargetConnectionString_AuthenticationType")]
    [DisplayName("Authentication Type")]
    public AuthenticationType AuthenticationType
    {
      get { return (AuthenticationType)GetPropertyValue("AuthenticationType"); }
      set { UpdateProperty("AuthenticationType", value); }
    }

    [Category("Login")]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("ExactTargetConnectionString_AppClientId")]
    [DisplayName("AppClient Id")]
    public string AppClientId
    {
      get { return (string)GetPropertyValue("AppClientId"); }
      set { UpdateProperty("AppClientId", value); }
    }

    [Category("Login")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    [ResDescription("ExactTargetConnectionString_AppClientSecret")]
    [DisplayName("AppClient Secret")]
    public string AppClientSecret
    {
      // Write-only for the same reason as Password; read the stored value through
      // LocalAppClientSecret.
      set { UpdateProperty(AppClientSecretKey, value); }
    }

    [Category("Login")]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("ExactTargetConnectionString_AppSandbox")]
    [DisplayName("AppSandbox")]
    public bool AppSandbox
    {
      get { return (bool)GetPropertyValue("AppSandbox"); }
      set { UpdateProperty("AppSandbox", value); }
    }

    [Category("Behavior")]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("ExactTargetConnectionString_SupportExtensionObjects")]
    [DefaultValue(true)]
    [DisplayName("Support Extension Objects")]
    public bool SupportExtensionObjects
    { 
      get { return (bool)GetPropertyValue("SupportExtensionObjects"); } 
      set { UpdateProperty("SupportExtensionObjects", value); }  
    }

    [Category("Behavior")]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("ExactTargetConnectionString_ClientIDs")]
    [DefaultValue("")]
    [DisplayName("ClientIDs")]
    public string ClientIDs
    {
      get { return (string)GetPropertyValue("ClientIDs"); }
      set { UpdateProperty("ClientIDs", value); }
    }

    #endregion

    #region implemented abstract members of CommonConnectionManager

    /// <summary>
    /// Name of the XML element tag.
    /// </summary>
    protected override string PersistElementName
    {
      get { return ManagerTypeName; }
    }

    /// <summary>
    /// Current password.
    /// </summary>
    private string LocalPassword
    {
      get { return (string)GetPropertyValue(PasswordKey); }
    }

    /// <summary>
    /// Current AppClientSecret.
    /// </summary>
    private string LocalAppClientSecret
    {
      get { return (string)GetPropertyValue(AppClientSecretKey); }
    }

    #region Mandatory methods of CommonConnectionManager

    /// <summary>
    /// Checks the specified connection builder for missing connection properties.
    /// </summary>
    protected override string ValidateConnectionString(DbConnectionStringBuilder builder)
    {
      string result = null;

      // Only the pair of fields for the chosen authentication type is checked; the other pair may
      // stay empty without failing validation.
      if (AuthenticationType == AuthenticationType.AppCenterClient)
      {
        // Client id is checked before the secret, so when both are missing only the client id
        // message is reported.
        if (string.IsNullOrEmpty(AppClientId))
        {
          result = "No client id specified.";
        }
        else if (string.IsNullOrEmpty(LocalAppClientSecret))
        {
          result = "No client secret specified.";
        }
      }
      else
      {
        // Every authentication type other than AppCenterClient needs a user name and password.
        if (string.IsNullOrEmpty(User))
        {
          result = "No user name specified.";
        }
        else if (string.IsNullOrEmpty(LocalPassword))
        {
          result = "No login password specified.";
        }
      }

      // Null means the connection string is valid; the base Validate treats null or empty as
      // success.
      return result;
    }

    /// <summary>
    /// Creates an instance of DbConnection class.
    /// </summary>
    /// <param name="connectionString">Connection string to the database.</param>
    protected override IDbConnection CreateConnection(string connectionString)
    {
      return new ExactTargetConnection2(connectionString);
    }

    /// <summary>
    /// Actions When Import Connection String
    /// </summary>
    protected override void UpdateConnectionString(string value)
    {
      // We had to move setting the connection string from the constructor to here,
      // since VS 2008 does not read the persisted ConnectionString property when
      // opening the SSIS Data Flow editor.

      var password = LocalPassword;
      var appClientSecret = LocalAppClientSecret;
      // The builder's connection string may not contain the password and the app client secret
      ConnectionStringBuilder.ConnectionString = value;

      // An incoming string without a password leaves the stored password as it is, so importing a
      // masked or secret-free string never erases a password loaded from the Sensitive XML entry.
      if (ConnectionStringBuilder.Password == string.Empty)
        Password = password;

      // Same rule for the client secret: an empty value in the imported string keeps the current
      // secret.
      if (ConnectionStringBuilder.AppClientSecret == string.Empty)
        AppClientSecret = appClientSecret;
    }

    protected override string GetConnectionString()
    {
      // A copy is masked so that the live builder keeps the real secrets needed by
      // AcquireConnection.
      ExactTargetConnectionStringBuilder builder = new ExactTargetConnectionStringBuilder(ConnectionStringBuilder.ConnectionString);
      // The returned string is what SaveToXML writes into the plain ConnectionString node, so
      // secrets must be masked here; they are saved separately as Sensitive entries.
      ExactTargetConnectionManagerInfo.Instance.ApplyConnectionOptions(builder, false);
      return builder.ConnectionString;
    }
    #endregion // Mandatory methods of CommonConnectionManager

    #region Optional methods of CommonConnectionManager

    /// <summary>
    /// Adds a password to the builder to affect the specified ISqlConnection.
    /// </summary>
    protected override void AddSecurityInfoToConnectionStringBuilder()
    {
      // Fills a secret in only when the builder holds none, so a value already set in the builder
      // wins over the stored one.
      if (ConnectionStringBuilder.Password == string.Empty)
        ConnectionStringBuilder.Password = LocalPassword;

      if (ConnectionStringBuilder.AppClientSecret == string.Empty)
        ConnectionStringBuilder.AppClientSecret = LocalAppClientSecret;
    }

    /// <summary>
    /// Loads password data from the specified XML element if any.
    /// </summary>
    /// <param name="root">An XML element containing connection manager data.</param>
    protected override void LoadSecurityInfoFromXml(XmlElement root)
    {
      XmlNode securityNode;

      // Both entries are optional; an absent node leaves the current value untouched.
      securityNode = root.SelectSingleNode(PasswordKey);
      if (securityNode != null)
        Password = securityNode.InnerText;

      securityNode = root.SelectSingleNode(AppClientSecretKey);
      if (securityNode != null)
        AppClientSecret = securityNode.InnerText;
    }

    /// <summary>
    /// Saves the password as an XML element.
    /// </summary>
    /// <param name="doc">A document to serialize to.</param>
    /// <param name="root">A root element of the serialized connection manager.</param>
    protected override void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root)
    {
      XmlNode securityNode = null;
      // Empty secrets are not written, so a reload finds no node and keeps whatever was set from
      // the connection string.
      if (!string.IsNullOrEmpty(LocalPassword))
      {
        securityNode = CreateSecurityXmlNode(doc, PasswordKey, LocalPassword);
        root.AppendChild(securityNode);
      }
      if (!string.IsNullOrEmpty(LocalAppClientSecret))
      {
        securityNode = CreateSecurityXmlNode(doc, AppClientSecretKey, LocalAppClientSecret);
        root.AppendChild(securityNode);
      }
    }
    #endregion //Optional methods of CommonConnectionManager

    #region Connection Manager members specific to ExactTarget Connection Manager
    /// <summary>
    /// Gets the builder of the connection string of the connection manager.
    /// </summary>
    internal ExactTargetConnectionStringBuilder ConnectionStringBuilder
    {
      // The cast always succeeds because the constructor passes an
      // ExactTargetConnectionStringBuilder to the base.
      get { return (ExactTargetConnectionStringBuilder)this.builder; }
    }

    
    /// <value>
    ///	Returns helper class for ExactTarget connection which contains all product specific stuff
    /// </value>
    internal override Devart.SSIS.Common.ComponentBase Helper
    {
      get { return ExactTargetConnectionManagerInfo.Instance; }
    }

    #endregion  // Connection Manager members specific to ExactTarget Connection Manager
    #endregion
  } // class ExactTargetConnectionManager
} // namespace Devart.SSIS.ExactTarget
