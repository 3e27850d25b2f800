/*
 * Exposes the service connection to the SSIS runtime as a connection manager, built on
 * CommonConnectionManager with a MagentoConnectionStringBuilder as its single store of settings.
 * Each property reads and writes that builder by keyword. Validation checks the fields that the
 * chosen service version requires. Persistence keeps the API key and password in separate
 * Sensitive XML elements beside the connection string. The returned connection string is a copy
 * passed through MagentoHelper.ApplyConnectionOptions, while AcquireConnection in the base uses
 * the builder's own string.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Xml;

using Microsoft.SqlServer.Dts.Runtime;

using Devart.Data.Magento;
using Devart.SSIS.Attributes;
using System.ComponentModel;
using Devart.SSIS.Common;
using System.Resources;
using Devart.SSIS.SqlShim;
using ResDescriptionAttribute = Devart.SSIS.Attributes.ResDescriptionAttribute;

namespace Devart.SSIS.Magento
{
  /// <summary>
  /// The constants named here are also used by MagentoHelper for captions and icons, so changing
  /// one affects both.
  /// </summary>
  [DtsConnection(ConnectionType = MagentoConnectionManager.ConnectionTypeName, DisplayName = MagentoConnectionManager.DisplayNameText, Description = MagentoConnectionManager.DescriptionText, IconResource = MagentoConnectionManager.IconResourceName, UITypeName = "Devart.SSIS.Magento.Design.MagentoConnectionManagerUI, Devart.SSIS.Magento.120, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701", LocalizationType = typeof(Devart.SSIS.Magento.MagentoConnectionManager), ConnectionContact = "Devart")]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class MagentoConnectionManager: Devart.SSIS.SqlShim.CommonConnectionManager
  {
    internal const string ConnectionManagerName = "MagentoConnectionManager";
    internal const string DisplayNameText = "Devart Magento Connection Manager";
    internal const string ConnectionTypeName = "DevartMagento";
    internal const string DescriptionText = "Devart Connection Manager for Magento connections";
    internal const string IconResourceName = "Devart.SSIS.Magento.Images.ConnectionManager.ico";
    /// <summary>
    /// These element names must match between SaveSecurityInfoToXml and LoadSecurityInfoFromXml, or
    /// persisted secrets are not found on load.
    /// </summary>
    internal const string ApiKeyXmlName = "APIKey"; // do not localize
    internal const string PasswordXmlName = "Password"; // do not localize

    public MagentoConnectionManager() : base(new MagentoConnectionStringBuilder())
    {
    }

    #region Properties
    [DisplayName("Domain")]
    [ResDescription("MagentoConnectionString_Domain")]
    [Category("Login")]
    [RefreshProperties(RefreshProperties.All)]
    public string Domain
    {
      get { return (string)GetPropertyValue("Domain"); }
      set { UpdateProperty("Domain", value); }
    }

    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("MagentoConnectionString_User")]
    [Category("Login")]
    [DisplayName("User")]
    public string User
    {
      get { return (string)GetPropertyValue("User"); }
      set { UpdateProperty("User", value); }
    }

    [PasswordPropertyText(true)]
    [Category("Login")]
    [DisplayName("Password")]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("MagentoConnectionString_Password")]
    public string Password
    {
      get { return (string)GetPropertyValue("Password"); }
      set { UpdateProperty("Password", value); }
    }

    [PasswordPropertyText(true)]
    [Category("Login")]
    [DisplayName("API Key")]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("MagentoConnectionString_APIKey")]
    public string APIKey
    {
      // "APIKey" here and "API Key" in the builder are both aliases of index 20 in its keyword
      // table, so either one reaches the same field.
      get { return (string)GetPropertyValue("APIKey"); }
      set { UpdateProperty("APIKey", value); }
    }

    [Category("Behavior")]
    [DisplayName("Service Version")]
    [ResDescription("MagentoConnectionString_ServiceVersion")]
    [RefreshProperties(RefreshProperties.All)]
    public MagentoServiceVersion ServiceVersion
    {
        get { return (MagentoServiceVersion)(GetPropertyValue("Service Version")); }
        set { UpdateProperty("Service Version", value); }
    }
    #endregion Properties

    #region CommonConnectionManager
    protected override string PersistElementName
    {
      get { return MagentoConnectionManager.ConnectionManagerName; }
    }

    protected override string ValidateConnectionString(System.Data.Common.DbConnectionStringBuilder builder)
    {
      // Checks run in order and the first failure wins: domain, then user, then the secret that
      // the version needs. Ver1 requires an API key and Ver2 a password, so Ver2 with only an API
      // key returns the password message. Null means valid; the builder argument is not read.
      if (String.IsNullOrEmpty(Domain))
        return "No domain specified.";

      if (String.IsNullOrEmpty(User))
        return "No user name specified.";

      if (ServiceVersion == MagentoServiceVersion.Ver1 && String.IsNullOrEmpty(APIKey))
        return "No API key specified.";

      if (ServiceVersion == MagentoServiceVersion.Ver2 && String.IsNullOrEmpty(Password))
        return "No login password specified.";

      return null;
    }

    protected override IDbConnection CreateConnection(string connectionString)
    {
      return new Devart.Data.Magento.MagentoConnection(connectionString);
    }

    protected override void UpdateConnectionString(string value)
    {
      // The new string goes to the builder first; any API key or password it carried is then
      // written back through the properties.
      ConnectionStringBuilder.ConnectionString = value;
      if (!String.IsNullOrEmpty(ConnectionStringBuilder.APIKey))
        APIKey = ConnectionStringBuilder.APIKey;
      if (!String.IsNullOrEmpty(ConnectionStringBuilder.Password))
          Password = ConnectionStringBuilder.Password;
    }

    protected override string GetConnectionString()
    {
      // Works on a fresh builder parsed from the current string, so whatever
      // ApplyConnectionOptions changes does not touch the live builder that AcquireConnection
      // uses.
      MagentoConnectionStringBuilder csb = new MagentoConnectionStringBuilder(ConnectionStringBuilder.ConnectionString);
      MagentoHelper.Instance.ApplyConnectionOptions(csb, false);
      return csb.ConnectionString;
    }

    protected override void AddSecurityInfoToConnectionStringBuilder()
    {
      // Fills only empty entries, so a secret already in the builder is not overwritten.
      if (string.IsNullOrEmpty(ConnectionStringBuilder.APIKey))
        ConnectionStringBuilder.APIKey = APIKey;

      if (string.IsNullOrEmpty(ConnectionStringBuilder.Password))
        ConnectionStringBuilder.Password = Password;

    }

    protected override void LoadSecurityInfoFromXml(XmlElement root)
    {
      // An absent element leaves the current value; the Sensitive attribute is not checked on
      // load.
      XmlNode nodeAPIKey = root.SelectSingleNode(MagentoConnectionManager.ApiKeyXmlName);
      if (nodeAPIKey != null)
        APIKey = nodeAPIKey.InnerText;
      XmlNode nodePassword = root.SelectSingleNode(MagentoConnectionManager.PasswordXmlName);
      if (nodePassword != null)
          Password = nodePassword.InnerText;

    }

    protected override void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root)
    {
      XmlNode node = null;

      // Empty secrets are not written, so a later load leaves these values as the connection
      // string set them.
      if (!string.IsNullOrEmpty(APIKey))
      {
        node = CreateSecurityXmlNode(doc, MagentoConnectionManager.ApiKeyXmlName, APIKey);
        root.AppendChild(node);
      }

      if (!string.IsNullOrEmpty(Password))
      {
        node = CreateSecurityXmlNode(doc, MagentoConnectionManager.PasswordXmlName, Password);
        root.AppendChild(node);
      }
    }
    #endregion CommonConnectionManager

    #region Other
    internal MagentoConnectionStringBuilder ConnectionStringBuilder
    {
      // The constructor passes a MagentoConnectionStringBuilder; any other object in builder would
      // make this cast throw.
      get { return (MagentoConnectionStringBuilder)builder; }
    }

    internal override ComponentBase Helper
    {
      get { return MagentoHelper.Instance; }
    }
    #endregion Other
  }
}
