/*
 * Exposes Salesforce login and proxy settings to SSIS as a connection manager whose state lives in
 * the SalesforceConnectionStringBuilder handed to the base class. Ordinary settings go through
 * GetPropertyValue and UpdateProperty, while passwords, tokens and client credentials have setters
 * only and are read back through private Local accessors. Those secret values are carried
 * separately: UpdateConnectionString and AddSecurityInfoToConnectionStringBuilder fill empty
 * builder fields from the stored values, and LoadSecurityInfoFromXml and SaveSecurityInfoToXml
 * move them as their own XML child elements. ValidateConnectionString checks the credentials the
 * chosen authentication type needs, CreateConnection builds SalesforceConnection2 objects, and
 * GetConnectionString returns a copy adjusted by the shared SalesforceConnectionManagerInfo
 * instance.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Xml;

using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

using Devart.Data.Salesforce;
using Devart.SSIS.Attributes;
using Devart.SSIS.Salesforce;
using Devart.SSIS.SqlShim;
using Devart.SSIS.Common;

namespace Devart.SSIS.Salesforce
{
    /// <summary>
    /// Registers the manager with SSIS under the QuadeNiaalesforce connection type; the UI type
    /// string must name the assembly that holds the editor.
    /// </summary>
    [DtsConnectionAttribute(
    ConnectionType = SalesforceConnectionManager.ConnectionTypeName
    , DisplayName = SalesforceConnectionManager.DisplayName
    , Description = SalesforceConnectionManager.Description
    , IconResource = SalesforceConnectionManager.IconResourceName
    , UITypeName = "Devart.SSIS.Salesforce.Design.SalesforceConnectionManagerUI, Devart.SSIS.Salesforce.110, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701"
    , LocalizationType = typeof(Devart.SSIS.Salesforce.SalesforceConnectionManager)
    , ConnectionContact = "Devart")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class SalesforceConnectionManager : Devart.SSIS.SqlShim.CommonConnectionManager
    {
        #region fields
        /// <summary>
        /// Returned by PersistElementName, so changing it changes the element name the base class
        /// receives for persistence.
        /// </summary>
        internal const string ElementName = "SalesforceConnectionManager";
        /// <summary>
        /// Used as ConnectionType in the registration attribute above, so it is the type string
        /// under which SSIS knows this manager; keep it as it stands.
        /// </summary>
        internal const string ConnectionTypeName = "QuadeNiaalesforce";
        internal const string DisplayName = "Devart Salesforce Connection Manager";
        internal const string Description = "Devart Connection Manager for Salesforce connections";
        internal const string IconResourceName = "Devart.SSIS.Salesforce.Images.ConnectionManager.ico";


        #region property keys
        /// <summary>
        /// XML element names for the secrets written by SaveSecurityInfoToXml and read by
        /// LoadSecurityInfoFromXml; they differ from the property keys with spaces, such as
        /// "Security Token", that the setters pass to UpdateProperty.
        /// </summary>
        internal const string PasswordKey = "Password";
        internal const string SecurityTokenKey = "SecurityToken";
        internal const string ProxyPasswordKey = "ProxyPassword";
        internal const string ClientIdKey = "ClientId";
        internal const string ClientSecretKey = "ClientSecret";
        internal const string RefreshTokenKey = "RefreshToken";
        #endregion
        #endregion

        #region properties

        #region login
        /// <summary>
        /// Getter and setter both go through the base property store under the key "Host";
        /// RefreshProperties.All makes the property grid re-read every property after a change.
        /// </summary>
        [ResDescription("Login_Host")]
        [Category("Login Information")]
        [RefreshProperties(RefreshProperties.All)]
        public string Host
        {
            get
            {
                return (string)GetPropertyValue("Host");
            }
            set
            {
                UpdateProperty("Host", value);
            }
        }

        /// <summary>
        /// Shown as User but stored under the key "UserId", which ValidateConnectionString checks
        /// through this getter for user-name/password login.
        /// </summary>
        [ResDescription("Login_User")]
        [Category("Login Information")]
        [RefreshProperties(RefreshProperties.All)]
        public string User
        {
            get
            {
                return (string)GetPropertyValue("UserId");
            }
            set
            {
                UpdateProperty("UserId", value);
            }
        }

        /// <summary>
        /// Write-only: with no getter, the value cannot be read through this property; the class
        /// reads it back through LocalPassword, and PasswordPropertyText masks it in the grid.
        /// </summary>
        [ResDescription("Login_Password")]
        [Category("Login Information")]
        [PasswordPropertyText(true)]
        [RefreshProperties(RefreshProperties.All)]
        public string Password
        {
            set
            {
                UpdateProperty("Password", value);
            }
        }

        /// <summary>
        /// Stored under "Security Token" with a space, the same key LocalSecurityToken reads, while
        /// its XML element name, SecurityTokenKey, has none.
        /// </summary>
        [ResDescription("Login_SecurityToken")]
        [Category("Login Information")]
        [RefreshProperties(RefreshProperties.All)]
        [PasswordPropertyText(true)]
        public string SecurityToken
        {
            set
            {
                UpdateProperty("Security Token", value);
            }
        }

        /// <summary>
        /// Picks which credentials ValidateConnectionString demands: UserNamePassword needs User
        /// and Password, any other value needs RefreshToken and ClientId. The getter casts the
        /// stored value, so it must be an AuthenticationType.
        /// </summary>
        [ResDescription("SalesforceConnectionString_AuthenticationType")]
        [Category("Login Information")]
        [RefreshProperties(RefreshProperties.All)]
        public AuthenticationType Authentication
        {
            get
            {
                return (AuthenticationType)GetPropertyValue("Authentication Type");
            }
            set
            {
                UpdateProperty("Authentication Type", value);
            }
        }

        [ResDescription("SalesforceConnectionString_ClientId")]
        [Category("Login Information")]
        [RefreshProperties(RefreshProperties.All)]
        [PasswordPropertyText(true)]
        public string ClientId
        {
            set
            {
                UpdateProperty("Client Id", value);
            }
        }

        [ResDescription("SalesforceConnectionString_ClientSecret")]
        [Category("Login Information")]
        [RefreshProperties(RefreshProperties.All)]
        [PasswordPropertyText(true)]
        public string ClientSecret
        {
            set
            {
                UpdateProperty("Client Secret", value);
            }
        }

        [ResDescription("SalesforceConnectionString_RefreshToken")]
        [Category("Login Information")]
        [RefreshProperties(RefreshProperties.All)]
        [PasswordPropertyText(true)]
        public string RefreshToken
        {
            set
            {
                UpdateProperty("Refresh Token", value);
            }
        }
        #endregion

        #region proxy
        [ResDescription("Proxy_Host")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Proxy Information")]
        public string ProxyHost
        {
            get
            {
                return (string)GetPropertyValue("Proxy Host");
            }
            set
            {
                UpdateProperty("Proxy Host", value);
            }
        }

        /// <summary>
        /// The getter unboxes the stored value as int, so it must have been stored as an int.
        /// </summary>
        [ResDescription("Proxy_Port")]
        [Category("Proxy Information")]
        [RefreshProperties(RefreshProperties.All)]
        public int ProxyPort
        {
            get
            {
                return (int)GetPropertyValue("Proxy Port");
            }
            set
            {
                UpdateProperty("Proxy Port", value);
            }
        }

        [ResDescription("Proxy_User")]
        [Category("Proxy Information")]
        [RefreshProperties(RefreshProperties.All)]
        public string ProxyUser
        {
            get
            {
                return (string)GetPropertyValue("Proxy User");
            }
            set
            {
                UpdateProperty("Proxy User", value);
            }
        }

        [ResDescription("Proxy_Password")]
        [Category("Proxy Information")]
        [RefreshProperties(RefreshProperties.All)]
        [PasswordPropertyText(true)]
        public string ProxyPassword
        {
            set
            {
                UpdateProperty("Proxy Password", value);
            }
        }
        #endregion

        protected override string PersistElementName =>
            SalesforceConnectionManager.ElementName;

        /// <summary>
        /// Private readers for the write-only secret properties; each uses the same key string as
        /// its matching setter, so a key changed in one place must be changed in the other.
        /// </summary>
        private string LocalPassword { get { return (string)GetPropertyValue("Password"); } }

        private string LocalSecurityToken { get { return (string)GetPropertyValue("Security Token"); } }

        private string LocalClientId { get { return (string)GetPropertyValue("Client Id"); } }

        private string LocalClientSecret { get { return (string)GetPropertyValue("Client Secret"); } }

        private string LocalRefreshToken { get { return (string)GetPropertyValue("Refresh Token"); } }

        private string LocalProxyPassword { get { return (string)GetPropertyValue("Proxy Password"); } }

        #endregion

        #region methods

        /// <summary>
        /// The builder created here is the one ConnectionStringBuilder casts back, and
        /// EnableTls11And12 runs once per new instance.
        /// </summary>
        public SalesforceConnectionManager() : base(new SalesforceConnectionStringBuilder())
        {
            EnableTls11And12();
        }

        /// <summary>
        /// Returns the first missing-credential message, or null when the credentials
        /// Authentication requires are present. For example, UserNamePassword with User "a" and an
        /// empty password yields "No login password specified."; in the other branch a missing
        /// refresh token is reported before a missing client id. The builder argument is not read.
        /// </summary>
        protected override string ValidateConnectionString(DbConnectionStringBuilder builder)
        {
            if (Authentication == AuthenticationType.UserNamePassword)
            {
                if (string.IsNullOrEmpty(User))
                    return "No user name specified.";
                if (string.IsNullOrEmpty(LocalPassword))
                    return "No login password specified.";
            }
            else
            {
                if (string.IsNullOrEmpty(LocalRefreshToken))
                    return "No refresh token specified.";
                if (string.IsNullOrEmpty(LocalClientId))
                    return "No client id specified.";
            }
            return null;
        }

        /// <summary>
        /// Each call builds a new SalesforceConnection2 from the given string; this method does not
        /// open it.
        /// </summary>
        protected override IDbConnection CreateConnection(string connectionString)
        {
            return new SalesforceConnection2(connectionString);
        }

        /// <summary>
        /// Replaces the builder's contents with value while keeping secrets the new string leaves
        /// out. All six secrets are captured before the assignment, since assigning
        /// ConnectionString replaces every value in the builder.
        /// </summary>
        protected override void UpdateConnectionString(string value)
        {
            var password = LocalPassword;
            var securityToken = LocalSecurityToken;
            var proxyPassword = LocalProxyPassword;
            var clientId = LocalClientId;
            var clientSecret = LocalClientSecret;
            var refreshToken = LocalRefreshToken;
            ConnectionStringBuilder.ConnectionString = value;
            // Restores a secret only when the new string has none: a string without a password
            // leaves Password empty after parsing, so the saved "p" is put back, while a string
            // carrying its own password keeps that one.
            if (ConnectionStringBuilder.Password == string.Empty)
                Password = password;
            if (ConnectionStringBuilder.SecurityToken == string.Empty)
                SecurityToken = securityToken;
            if (ConnectionStringBuilder.ProxyPassword == string.Empty)
                ProxyPassword = proxyPassword;
            if (ConnectionStringBuilder.ClientId == string.Empty)
                ClientId = clientId;
            if (ConnectionStringBuilder.ClientSecret == string.Empty)
                ClientSecret = clientSecret;
            if (ConnectionStringBuilder.RefreshToken == string.Empty)
                RefreshToken = refreshToken;
        }

        /// <summary>
        /// Works on a copy, so the options applied below never change the stored builder.
        /// </summary>
        protected override string GetConnectionString()
        {
            var builder = new SalesforceConnectionStringBuilder(ConnectionStringBuilder.ConnectionString);
            // Options come from the shared SalesforceConnectionManagerInfo instance, the same
            // object Helper returns.
            SalesforceConnectionManagerInfo.Instance.ApplyConnectionOptions(builder, false);
            return builder.ConnectionString;
        }

        /// <summary>
        /// Fills each empty secret in the builder from the stored value and leaves secrets already
        /// present untouched, so the builder's ConnectionString then carries the credentials.
        /// </summary>
        protected override void AddSecurityInfoToConnectionStringBuilder()
        {
            if (ConnectionStringBuilder.Password == string.Empty)
                ConnectionStringBuilder.Password = LocalPassword;
            if (ConnectionStringBuilder.SecurityToken == string.Empty)
                ConnectionStringBuilder.SecurityToken = LocalSecurityToken;
            if (ConnectionStringBuilder.ProxyPassword == string.Empty)
                ConnectionStringBuilder.ProxyPassword = LocalProxyPassword;
            if (ConnectionStringBuilder.ClientId == string.Empty)
                ConnectionStringBuilder.ClientId = LocalClientId;
            if (ConnectionStringBuilder.ClientSecret == string.Empty)
                ConnectionStringBuilder.ClientSecret = LocalClientSecret;
            if (ConnectionStringBuilder.RefreshToken == string.Empty)
                ConnectionStringBuilder.RefreshToken = LocalRefreshToken;
        }

        /// <summary>
        /// Reads each secret from a child element named by its key constant; a missing element
        /// leaves the current value, and a present empty element sets an empty one. Values go
        /// through the public setters, so they land under the same keys the Local accessors read.
        /// </summary>
        protected override void LoadSecurityInfoFromXml(System.Xml.XmlElement root)
        {
            XmlNode n = root.SelectSingleNode(PasswordKey);
            if (n != null)
                Password = n.InnerText;

            n = root.SelectSingleNode(SecurityTokenKey);
            if (n != null)
                SecurityToken = n.InnerText;

            n = root.SelectSingleNode(ProxyPasswordKey);
            if (n != null)
                ProxyPassword = n.InnerText;

            n = root.SelectSingleNode(ClientIdKey);
            if (n != null)
                ClientId = n.InnerText;

            n = root.SelectSingleNode(ClientSecretKey);
            if (n != null)
                ClientSecret = n.InnerText;

            n = root.SelectSingleNode(RefreshTokenKey);
            if (n != null)
                RefreshToken = n.InnerText;
        }

        /// <summary>
        /// Writes one child element per non-empty secret through CreateSecurityXmlNode; empty
        /// secrets get no element, so reloading keeps whatever value the manager already had for
        /// them.
        /// </summary>
        protected override void SaveSecurityInfoToXml(System.Xml.XmlDocument doc, System.Xml.XmlElement root)
        {
            XmlNode n = null;
            if (!string.IsNullOrEmpty(LocalPassword))
            {
                n = CreateSecurityXmlNode(doc, PasswordKey, LocalPassword);
                root.AppendChild(n);
            }

            if (!string.IsNullOrEmpty(LocalSecurityToken))
            {
                n = CreateSecurityXmlNode(doc, SecurityTokenKey, LocalSecurityToken);
                root.AppendChild(n);
            }

            if (!string.IsNullOrEmpty(LocalProxyPassword))
            {
                n = CreateSecurityXmlNode(doc, ProxyPasswordKey, LocalProxyPassword);
                root.AppendChild(n);
            }

            if (!string.IsNullOrEmpty(LocalClientId))
            {
                n = CreateSecurityXmlNode(doc, ClientIdKey, LocalClientId);
                root.AppendChild(n);
            }

            if (!string.IsNullOrEmpty(LocalClientSecret))
            {
                n = CreateSecurityXmlNode(doc, ClientSecretKey, LocalClientSecret);
                root.AppendChild(n);
            }

            if (!string.IsNullOrEmpty(LocalRefreshToken))
            {
                n = CreateSecurityXmlNode(doc, RefreshTokenKey, LocalRefreshToken);
                root.AppendChild(n);
            }
        }

        /// <summary>
        /// Typed view of the base class's builder field; the cast relies on that field holding the
        /// SalesforceConnectionStringBuilder passed by the constructor.
        /// </summary>
        internal SalesforceConnectionStringBuilder ConnectionStringBuilder => (SalesforceConnectionStringBuilder)builder;

        /// <summary>
        /// Exposes the shared SalesforceConnectionManagerInfo singleton that GetConnectionString
        /// also uses.
        /// </summary>
        internal override ComponentBase Helper => SalesforceConnectionManagerInfo.Instance;
        #endregion
    }
}
