/*
 * Implements the base connection manager for Oracle, with an OracleConnectionStringBuilder as the
 * backing store and selected keys exposed as designer properties that read and write that builder.
 * The ConnectionString property returns the builder's string with the Password key removed. The
 * password is saved separately as a sensitive XML element and is restored after the rest of the
 * string when loading. Validation requires only a non-empty server, and a connection is built from
 * the full builder string, password included.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Microsoft.SqlServer.Dts.Runtime;
using Devart.Data.Oracle;
using System.ComponentModel;
using System.Data;
using Microsoft.SqlServer.Dts.Design;
using Devart.SSIS.Common;
using Devart.SSIS.Attributes;

namespace Devart.SSIS.Oracle
{
  [DtsConnection(ConnectionType = "DevartOracle", DisplayName = "Devart Oracle Connection Manager", Description = "Devart Connection manager for Oracle connections", IconResource = IconResourceName, UITypeName = "Devart.SSIS.Oracle.Design.OracleConnectionManagerUI,Devart.SSIS.Oracle" + ProductInfo.VersionSuffix + ", Version=" + ProductInfo.Version + ", Culture=Neutral, PublicKeyToken=09af7300eec23701", LocalizationType = typeof(OracleConnectionManager), ConnectionContact = "Devart")]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class OracleConnectionManager : CommonConnectionManager
  {
    private const string PasswordKey = "Password";

    internal const string IconResourceName = "Devart.SSIS.Oracle.Images.oracleconnmgr.ico";

    public OracleConnectionManager()
    {
      // This must run before any property access, since every getter and setter goes through
      // connStrBuilder.
      connStrBuilder = new OracleConnectionStringBuilder();
    }

    #region Design properties

    [ResDescription("DbConnectionString_UserId")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Security")]
    public string User
    {
      get { return (string)GetPropertyValue("User Id"); }
      set { UpdateProperty("User Id", value); }
    }

    [ResDescription("DbConnectionString_Password")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Security")]
    public string Password
    {
      // With no getter, the property grid cannot show the value, and saving reads it back through
      // SpecConnStrBuilder instead.
      set { UpdateProperty(PasswordKey, value); }
    }

    [ResDescription("DbConnectionString_Server")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Source")]
    public string Server
    {
      get { return (string)GetPropertyValue("Server"); }
      set { UpdateProperty("Server", value); }
    }

    [ResDescription("DbConnectionString_Port")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Source")]
    public int Port
    {
      get { return (int)GetPropertyValue("Port"); }
      set { UpdateProperty("Port", value); }
    }

    [ResDescription("DbConnectionString_Sid")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Source")]
    public string Sid
    {
      get { return (string)GetPropertyValue("Sid"); }
      set { UpdateProperty("Sid", value); }
    }

    [ResDescription("DbConnectionString_PersistSecurityInfo")]
    [DisplayName("Persist Security Info")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Security")]
    public bool PersistSecurityInfo
    {
      get { return (bool)GetPropertyValue("Persist Security Info"); }
      set { UpdateProperty("Persist Security Info", value); }
    }

    [ResDescription("DbConnectionString_Direct")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Initialization")]
    public bool Direct
    {
      get { return (bool)GetPropertyValue("Direct"); }
      set { UpdateProperty("Direct", value); }
    }

    internal override ComponentHelperBase Helper { get { return OracleComponent.Instance; } }

    protected override string PersisitElement
    {
      get
      {
        return "OracleConnectionManager";
      }
    }

    #endregion

    OracleConnectionStringBuilder SpecConnStrBuilder
    {
      get { return (OracleConnectionStringBuilder)connStrBuilder; }
    }

    public override DTSExecResult Validate(IDTSInfoEvents infoEvents)
    {
      // Server is the only setting checked here, and a null or empty value fires an error and
      // fails validation.
      if (string.IsNullOrEmpty(Server))
      {
        infoEvents.FireError(0, "OracleConnectionManager", "No Server specified.", string.Empty, 0);
        return DTSExecResult.Failure;
      }

      return DTSExecResult.Success;
    }

    protected override IDbConnection InitializeConnection()
    {
      // Uses the unmasked builder string, so a password set through Password or loaded from XML
      // reaches the connection.
      return new OracleConnection(connStrBuilder.ConnectionString);
    }

    protected override void UpdateConnectionString(string value)
    {
      // Assigning the builder's ConnectionString replaces every key, which drops any password set
      // earlier, and this is why the base loader restores security info after the string.
      connStrBuilder.ConnectionString = value;
    }

    protected override string GetConnectionString()
    {
      // The copy goes into a local builder so that removing Password leaves connStrBuilder intact.
      // For example, Server=s;User Id=u;Password=p comes back with only the Server and User Id
      // keys.
      OracleConnectionStringBuilder localBldr = new OracleConnectionStringBuilder(connStrBuilder.ConnectionString);
      localBldr.Remove(PasswordKey);
      return localBldr.ConnectionString;
    }

    protected override void LoadSecurityInfoFromXml(XmlElement root)
    {
      XmlNode element = root.SelectSingleNode(PasswordKey);
      if (element != null)
      {
        Password = element.InnerText;
      }
    }

    protected override void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root)
    {
      XmlNode child = null;

      // A null or empty password writes no element, and on load LoadSecurityInfoFromXml then
      // leaves Password as it is.
      if (!string.IsNullOrEmpty(SpecConnStrBuilder.Password))
      {
        child = CreateSecurityXmlNode(doc, PasswordKey, SpecConnStrBuilder.Password);
        root.AppendChild(child);
      }
    }
  }
}
