/*
 * PostgreSQL connection manager for SSIS that stores every setting in a
 * PgSqlConnectionStringBuilder. It exposes host, port, database, schema, user and password as
 * designer properties mapped to builder keywords. The public ConnectionString never carries the
 * password or proxy password; those are written to and read from separate sensitive XML nodes
 * through the base class persistence hooks. Connections are created from the full builder string,
 * so the secrets held in memory still reach the server. Validation requires only a server and a
 * user name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Xml;
using Devart.Data.PostgreSql;
using Devart.SSIS.Common;
using Devart.SSIS.Attributes;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.PostgreSql
{
  /// <summary>
  /// ConnectionType is the type string SSIS uses to identify this manager. UITypeName names the
  /// designer class together with its assembly name and version.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  [DtsConnection(ConnectionType = "DevartPostgreSql", DisplayName = "Devart PostgreSql Connection Manager",
    Description = "Devart Connection manager for PostgreSQL connections",
    IconResource = ConnectionManagerIconResource, UITypeName = "Devart.SSIS.PostgreSql.Design.PgSqlConnectionManagerUI,Devart.SSIS.PostgreSql.100, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701", LocalizationType = typeof(PgSqlConnectionManager), ConnectionContact = "Devart")]
  public class PgSqlConnectionManager : CommonConnectionManager
  {
    private const String PASSWORD_ATTR = "Password";
    private const String PROXY_PASSWORD_ATTR = "ProxyPassword";
    internal const String ConnectionManagerIconResource = "Devart.SSIS.PostgreSql.Images.pgsqlconnmgr.ico";

    #region Constructors
    public PgSqlConnectionManager()
    {
      // The builder must be a PgSqlConnectionStringBuilder, because SpecConnStrBuilder casts
      // connStrBuilder to that type.
      this.connStrBuilder = new PgSqlConnectionStringBuilder();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Server maps to the builder's Host keyword, and User below maps to User Id, so the property
    /// names differ from the keywords.
    /// </summary>
    [Category("Source")]
    [ResDescription("DbConnectionString_Host")]
    [RefreshProperties(RefreshProperties.All)]
    public String Server
    {
      get
      {
        return (String) GetPropertyValue("Host");
      }
      set
      {
        UpdateProperty("Host", value);
      }
    }

    [Category("Source")]
    [ResDescription("DbConnectionString_Port")]
    [RefreshProperties(RefreshProperties.All)]
    public Int32 Port
    {
      get
      {
        return (Int32) GetPropertyValue("Port");
      }
      set
      {
        UpdateProperty("Port", value);
      }
    }

    [Category("Source")]
    [ResDescription("DbConnectionString_Database")]
    [RefreshProperties(RefreshProperties.All)]
    public String Database
    {
      get
      {
        return (String) GetPropertyValue("Database");
      }
      set
      {
        UpdateProperty("Database", value);
      }
    }

    [Category("Source")]
    [ResDescription("DbConnectionString_InitialSchema")]
    [RefreshProperties(RefreshProperties.All)]
    public string Schema
    {
      get
      {
        return (string)GetPropertyValue("Schema");
      }
      set
      {
        UpdateProperty("Schema", value);
      }
    }

    [Category("Security")]
    [ResDescription("DbConnectionString_UserId")]
    [RefreshProperties(RefreshProperties.All)]
    public String User
    {
      get
      {
        return (String) GetPropertyValue("User Id");
      }
      set
      {
        UpdateProperty("User Id", value);
      }
    }

    [Category("Security")]
    [ResDescription("DbConnectionString_Password")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    public String Password
    {
      // Write-only: the value goes into the builder, but no getter exposes it, and the
      // ConnectionString property omits it.
      set
      {
        UpdateProperty(PASSWORD_ATTR, value);
      }
    }

    [Category("Security")]
    [DisplayName("Persist Security Info")]
    [ResDescription("DbConnectionString_PersistSecurityInfo")]
    [RefreshProperties(RefreshProperties.All)]
    public Boolean PersistSecurityInfo
    {
      get
      {
        return (Boolean) GetPropertyValue("Persist Security Info");
      }
      set
      {
        UpdateProperty("Persist Security Info", value);
      }
    }

    internal override ComponentHelperBase Helper
    {
      get
      {
        return PostgreSqlHelper.Instance;
      }
    }

    protected override string PersisitElement
    {
      get
      {
        return "PostgreSqlConnectionManager";
      }
    }

    private PgSqlConnectionStringBuilder SpecConnStrBuilder
    {
      get
      {
        return (PgSqlConnectionStringBuilder) connStrBuilder;
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Checks run in order and stop at the first failure, so an empty server hides a missing user.
    /// Port, database and schema are not checked.
    /// </summary>
    public override DTSExecResult Validate(IDTSInfoEvents infoEvents)
    {
      if (String.IsNullOrEmpty(Server))
      {
        infoEvents.FireError(0, "PostgreSqlConnectionManager", "No Server specified.", String.Empty, 0);
        return DTSExecResult.Failure;
      }

      if (String.IsNullOrEmpty(User))
      {
        infoEvents.FireError(0, "PostgreSqlConnectionManager", "No user name specified.", String.Empty, 0);
        return DTSExecResult.Failure;
      }

      return DTSExecResult.Success;
    }

    protected override IDbConnection InitializeConnection()
    {
      // Uses the builder's full string, passwords included, instead of the stripped
      // ConnectionString property.
      return new PgSqlConnection(this.connStrBuilder.ConnectionString);
    }

    protected override void UpdateConnectionString(string value)
    {
      // Assigning the builder's ConnectionString replaces all keywords, so a string without a
      // password clears any password set earlier. LoadSecurityInfoFromXml restores it after
      // loading.
      this.connStrBuilder.ConnectionString = value;
    }

    protected override String GetConnectionString()
    {
      // Works on a copy so the stored passwords survive; only the password keywords are removed.
      PgSqlConnectionStringBuilder builder = new PgSqlConnectionStringBuilder(this.connStrBuilder.ConnectionString);
      builder.Remove(PASSWORD_ATTR);
      builder.Remove("Proxy Password");
      return builder.ConnectionString;
    }

    protected override void LoadSecurityInfoFromXml(XmlElement root)
    {
      // Each secret is applied only if its node exists. A package saved with an empty password
      // therefore leaves the builder value as the connection string left it.
      XmlNode node = root.SelectSingleNode(PASSWORD_ATTR);
      if (node != null)
        SpecConnStrBuilder.Password = node.InnerText;

      node = root.SelectSingleNode(PROXY_PASSWORD_ATTR);
      if (node != null)
        SpecConnStrBuilder.ProxyPassword = node.InnerText;
    }

    protected override void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root)
    {
      XmlNode node = null;
      
      // Empty or null secrets produce no node, so only passwords that are set appear in the saved
      // XML, each flagged sensitive.
      if (!String.IsNullOrEmpty(SpecConnStrBuilder.Password))
      {
        node = CreateSecurityXmlNode(doc, PASSWORD_ATTR, SpecConnStrBuilder.Password);
        root.AppendChild(node);
      }

      if (!String.IsNullOrEmpty(SpecConnStrBuilder.ProxyPassword))
      {
        node = CreateSecurityXmlNode(doc, PROXY_PASSWORD_ATTR, SpecConnStrBuilder.ProxyPassword);
        root.AppendChild(node);
      }
    }

    #endregion
  }
}
