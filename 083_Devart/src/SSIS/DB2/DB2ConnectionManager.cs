/*
 * DB2 connection manager built on the common base, which fills the shared builder with a
 * DB2ConnectionStringBuilder. It exposes User, Password, Server, Database and Persist Security
 * Info as designer properties mapped to builder keys. ConnectionString reads back a copy with the
 * password removed. The password itself stays in the builder and is saved to package XML as a
 * separate element flagged sensitive. Validate requires both a user name and a password, and
 * acquiring a connection returns a new DB2Connection built from the full builder string.
 */
using System;
using Devart.Data.DB2;
using Devart.SSIS.Common;
using Devart.SSIS.Attributes;
using System.ComponentModel;
using System.Xml;
using Microsoft.SqlServer.Dts.Runtime;
using System.Data;

namespace Devart.SSIS.DB2
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  [DtsConnection(ConnectionType = "DevartDB2",
    DisplayName = "Devart DB2 Connection Manager", Description = "Devart Connection manager for DB2 connections",
    IconResource = DB2ConnectionManager.IconResourceName,
    UITypeName = "Devart.SSIS.DB2.Design.DB2ConnectionManagerUI,Devart.SSIS.DB2.100, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701",
    LocalizationType = typeof(DB2ConnectionManager),
    ConnectionContact = "Devart")]
  public class DB2ConnectionManager : CommonConnectionManager
  {
    /// <summary>
    /// Serves both as the connection-string key removed on read and as the name of the XML element
    /// for the saved password.
    /// </summary>
    private const string cPassword = "Password";
    internal const string IconResourceName = "Devart.SSIS.DB2.Images.db2connmgr.ico";

    public DB2ConnectionManager()
    {
      // Has to happen before any property access, since the base accessors index this builder.
      this.connStrBuilder = new DB2ConnectionStringBuilder();
    }

    #region Properties

    [ResDescription("DbConnection_User")]
    [Category("Security")]
    [RefreshProperties(RefreshProperties.All)]
    public string User
    {
      get { return (string)GetPropertyValue("User Id"); }
      set { UpdateProperty("User Id", value); }
    }

    [ResDescription("DbConnection_Password")]
    [Category("Security")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    public string Password
    {
      // Write-only, so the property grid never reads the stored password back; code that needs it
      // reads SpecConnStrBuilder.Password.
      set
      {
        UpdateProperty("Password", value);
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [Category("Source")]
    [ResDescription("DB2Connection_Server")]
    public string Server
    {
      get { return (string)GetPropertyValue("Server"); }
      set { UpdateProperty("Server", value); }
    }

    [Category("Source")]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("DB2Connection_Database")]
    public string Database
    {
      get { return (string)GetPropertyValue("Database"); }
      set { UpdateProperty("Database", value); }
    }
    
    [RefreshProperties(RefreshProperties.All)]
    [Category("Security")]
    [DisplayName("Persist Security Info")]
    [ResDescription("DbConnectionString_PersistSecurityInfo")]
    public bool PersistSecurityInfo
    {
      // This flag decides whether GetPersistableConnectionString in the base returns the full
      // string or the password-stripped one.
      get { return (bool)GetPropertyValue("Persist Security Info"); }
      set { UpdateProperty("Persist Security Info", value); }
    }
    
    #endregion Properties
    #region ConnectionManagerBase members

    internal override ComponentHelperBase Helper
    {
      get { return Db2ComponentHelper.Instance; }
    }
    #endregion ConnectionManagerBase members

    #region IDTSComponentPersist members

    protected override string PersisitElement
    {
      get { return "DB2ConnectionManager"; }
    }

    /// <summary>
    /// Typed view of the shared builder; the cast holds because the constructor assigns a
    /// DB2ConnectionStringBuilder.
    /// </summary>
    private DB2ConnectionStringBuilder SpecConnStrBuilder
    {
      get { return (DB2ConnectionStringBuilder)this.connStrBuilder; }
    }
    #endregion IDTSComponentPersist members

    #region ConnectionManagerBase members

    /// <summary>
    /// Checks the user first, so a package missing both values reports only the user error; each
    /// failure is raised through FireError and returns Failure.
    /// </summary>
    public override DTSExecResult Validate(IDTSInfoEvents infoEvents)
    {
      if (string.IsNullOrEmpty(User))
      {
        infoEvents.FireError(0, "DB2ConnectionManager", "No user name specified.", string.Empty, 0);
        return DTSExecResult.Failure;
      }

      if (string.IsNullOrEmpty(SpecConnStrBuilder.Password))
      {
        infoEvents.FireError(0, "DB2ConnectionManager", "No login password specified.", string.Empty, 0);
        return DTSExecResult.Failure;
      }

      return DTSExecResult.Success;
    }
    #endregion ConnectionManagerBase members

    protected override IDbConnection InitializeConnection()
    {
      return new DB2Connection(connStrBuilder.ConnectionString);
    }

    /// <summary>
    /// Replaces the whole builder content, so a string without a password clears any password set
    /// earlier. For this reason LoadFromXML applies the password after this call.
    /// </summary>
    protected override void UpdateConnectionString(string value)
    {
      connStrBuilder.ConnectionString = value;
    }

    /// <summary>
    /// Works on a copy so the stored password stays in connStrBuilder. For example, "Server=h;User
    /// Id=u;Password=p" reads back with the Password entry removed.
    /// </summary>
    protected override string GetConnectionString()
    {
      DB2ConnectionStringBuilder csb = new DB2ConnectionStringBuilder(connStrBuilder.ConnectionString);
      csb.Remove(cPassword);

      return csb.ConnectionString;
    }

    /// <summary>
    /// A missing Password element leaves the current password unchanged.
    /// </summary>
    protected override void LoadSecurityInfoFromXml(XmlElement root)
    {
      XmlNode passwordNode = root.SelectSingleNode(cPassword);
      if (passwordNode != null)
        SpecConnStrBuilder.Password = passwordNode.InnerText;
    }

    /// <summary>
    /// A null or empty password writes no element, so after LoadFromXML the password stays empty.
    /// </summary>
    protected override void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root)
    {
      XmlNode node = null;
      if (!string.IsNullOrEmpty(SpecConnStrBuilder.Password))
      {
        node = CreateSecurityXmlNode(doc, cPassword, SpecConnStrBuilder.Password);
        root.AppendChild(node);
      }
    }
  }
}
