/*
 * Exposes Bigcommerce settings as an SSIS connection manager whose state lives in the
 * BigcommerceConnectionStringBuilder held by the base class. Its properties read and write that
 * builder by display keyword through GetPropertyValue and UpdateProperty. The authentication
 * token, client id and access token have setters only. The class reads them through private Local
 * properties, saves each as a separate Sensitive XML node, and reloads them after the connection
 * string. Assigning ConnectionString keeps any secret that ends up empty at its previous value,
 * and validation checks the fields of the selected authentication mode.
 */
using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.Xml;
using System.Drawing.Design;
using Devart.Common;
using Devart.Data.Bigcommerce;
using Devart.SSIS.Common;
using Devart.SSIS.SqlShim;
using Devart.SSIS.Attributes;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.Bigcommerce
{
    /// <summary>
    /// Registers the type with SSIS. The connection type, display name, description and icon
    /// resource come from the constants below, and UITypeName names the designer type by its
    /// assembly-qualified name.
    /// </summary>
    [DtsConnection(ConnectionType = BigcommerceConnectionManager.ConnectionTypeName, DisplayName = BigcommerceConnectionManager.ConnectionDisplayName, Description = BigcommerceConnectionManager.ConnectionDescription, IconResource = BigcommerceConnectionManager.IconResourceName,
 UITypeName = "Devart.SSIS.Bigcommerce.Design.BigcommerceConnectionManagerUI, Devart.SSIS.Bigcommerce.100, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701", LocalizationType = typeof(BigcommerceConnectionManager), ConnectionContact = "Devart")]

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class BigcommerceConnectionManager : CommonConnectionManager
    {
        /// <summary>
        /// Root element name for persistence; the base LoadFromXML rejects an element with any
        /// other name.
        /// </summary>
        internal const string PersistElementNameValue = "BigCommerceConnectionManager";
        internal const string ConnectionTypeName = "DevartBigCommerce";
        internal const string ConnectionDisplayName = "Devart BigCommerce Connection Manager";
        internal const string ConnectionDescription = "Devart Connection Manager for BigCommerce connections";
        internal const string IconResourceName = "Devart.SSIS.Bigcommerce.Images.ConnectionManager.ico";
        /// <summary>
        /// Child element names for the three secrets, written by SaveSecurityInfoToXml and looked
        /// up by LoadSecurityInfoFromXml.
        /// </summary>
        internal const string AuthenticationTokenNodeName = "AuthenticationToken";
        internal const string ClientIdNodeName = "ClientId";
        internal const string AccessTokenNodeName = "AccessToken";

        /// <summary>
        /// Gives the base a new, empty builder and resets the process-wide TLS protocol set each
        /// time an instance is created.
        /// </summary>
        public BigcommerceConnectionManager()
            : base(new BigcommerceConnectionStringBuilder())
        {
            EnableTls11And12();
        }

        #region Connection manager properties

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Authentication Type")]
        [ResDescription("BigcommerceConnectionString_AuthenticationType")]
        [Category("Login")]
        public AuthenticationType AuthenticationType
        {
            get => (AuthenticationType)GetPropertyValue("Authentication Type");
            set => UpdateProperty("Authentication Type", value);
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Server")]
        [ResDescription("BigcommerceConnectionString_AccountUrl")]
        [Category("Login")]
        public string Server
        {
            get => (string)GetPropertyValue("Server");
            set => UpdateProperty("Server", value);
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("User Id")]
        [ResDescription("BigcommerceConnectionString_CompanyId")]
        [Category("Login")]
        public string UserId
        {
            get => (string)GetPropertyValue("User Id");
            set => UpdateProperty("User Id", value);
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Authentication Token")]
        [ResDescription("BigcommerceConnectionString_AuthenticationToken")]
        [PasswordPropertyText(true)]
        [Category("Login")]
        public string AuthenticationToken
        {
            // There is no getter; this class reads the value through LocalAuthenticationToken, and
            // the same pattern applies to ClientId and AccessToken.
            set => UpdateProperty("Authentication Token", value);
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Store Id")]
        [ResDescription("BigcommerceConnectionString_StoreId")]
        [Category("Login")]
        public string StoreId
        {
            get => (string)GetPropertyValue("Store Id");
            set => UpdateProperty("Store Id", value);
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Client Id")]
        [ResDescription("BigcommerceConnectionString_ClientId")]
        [PasswordPropertyText(true)]
        [Category("Login")]
        public string ClientId
        {
            set => UpdateProperty("Client Id", value);
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Access Token")]
        [ResDescription("BigcommerceConnectionString_AccessToken")]
        [PasswordPropertyText(true)]
        [Category("Login")]
        public string AccessToken
        {
            set => UpdateProperty("Access Token", value);
        }

        #endregion

        protected override string PersistElementName => PersistElementNameValue;

        /// <summary>
        /// The constructor passes a BigcommerceConnectionStringBuilder to the base, so this cast
        /// holds as long as the protected field is not replaced.
        /// </summary>
        internal BigcommerceConnectionStringBuilder ConnectionStringBuilder => (BigcommerceConnectionStringBuilder)builder;

        /// <summary>
        /// Supplies the helper that the base uses for the license check and in its product error
        /// messages.
        /// </summary>
        internal override ComponentHelperBase Helper => BigcommerceComponentHelper.csr;

        /// <summary>
        /// These three read the secrets from the builder for use inside this class, because their
        /// public properties cannot be read.
        /// </summary>
        private string LocalAuthenticationToken => (string)GetPropertyValue("Authentication Token");

        private string LocalAccessToken => (string)GetPropertyValue("Access Token");

        private string LocalClientId => (string)GetPropertyValue("Client Id");

        /// <summary>
        /// The first missing field of the selected mode determines the message, and null means
        /// valid. Basic requires Server, UserId and the token; any other mode requires ClientId,
        /// AccessToken and StoreId, in that order.
        /// </summary>
        protected override string ValidateConnectionString(DbConnectionStringBuilder builder)
        {
            if (AuthenticationType == AuthenticationType.Basic)
            {
                if (string.IsNullOrEmpty(Server)) return "No Server URL (Host) specified.";
                if (string.IsNullOrEmpty(UserId)) return "No user name specified.";
                if (string.IsNullOrEmpty(LocalAuthenticationToken)) return "No authentication token specified.";
            }
            else
            {
                if (string.IsNullOrEmpty(LocalClientId)) return "No client id specified.";
                if (string.IsNullOrEmpty(LocalAccessToken)) return "No access token specified.";
                if (string.IsNullOrEmpty(StoreId)) return "No Store id specified.";
            }
            return null;
        }

        protected override IDbConnection CreateConnection(string connectionString) => new BigcommerceConnection(connectionString);

        protected override void UpdateConnectionString(string value)
        {
            // The secrets are captured before assigning the new text. Afterwards, any secret that
            // is empty is set back to the captured value. For example, with a stored token "abc"
            // and new text that has no token, the token stays "abc", while new text with its own
            // token keeps the new one.
            var authenticationToken = LocalAuthenticationToken;
            var clientId = LocalClientId;
            var accessToken = LocalAccessToken;
            ConnectionStringBuilder.ConnectionString = value;
            if (ConnectionStringBuilder.AuthenticationToken == string.Empty)
                AuthenticationToken = authenticationToken;
            if (ConnectionStringBuilder.ClientId == string.Empty)
                ClientId = clientId;
            if (ConnectionStringBuilder.AccessToken == string.Empty)
                AccessToken = accessToken;
        }

        protected override string GetConnectionString()
        {
            // Works on a fresh builder parsed from the current text, so whatever fx(..., false)
            // changes affects only the copy and not the stored builder. This result is what the
            // ConnectionString getter returns and what SaveToXML writes.
            var bigcommerceConnectionStringBuilder = new BigcommerceConnectionStringBuilder(ConnectionStringBuilder.ConnectionString);
            BigcommerceComponentHelper.csr.fx(bigcommerceConnectionStringBuilder, false);
            return bigcommerceConnectionStringBuilder.ConnectionString;
        }

        /// <summary>
        /// Called by AcquireConnection before the builder text is read; each secret that the
        /// builder holds as empty is set from the corresponding Local property.
        /// </summary>
        protected override void AddSecurityInfoToConnectionStringBuilder()
        {
            if (ConnectionStringBuilder.AuthenticationToken == string.Empty)
                ConnectionStringBuilder.AuthenticationToken = LocalAuthenticationToken;
            if (ConnectionStringBuilder.ClientId == string.Empty)
                ConnectionStringBuilder.ClientId = LocalClientId;
            if (ConnectionStringBuilder.AccessToken == string.Empty)
                ConnectionStringBuilder.AccessToken = LocalAccessToken;
        }

        /// <summary>
        /// LoadFromXML calls this after setting ConnectionString, so secrets found as nodes
        /// override those in the text; a missing node leaves its secret unchanged.
        /// </summary>
        protected override void LoadSecurityInfoFromXml(XmlElement root)
        {
            XmlNode xmlNode = root.SelectSingleNode(AuthenticationTokenNodeName);
            if (xmlNode != null)
                AuthenticationToken = xmlNode.InnerText;

            xmlNode = root.SelectSingleNode(ClientIdNodeName);
            if (xmlNode != null)
                ClientId = xmlNode.InnerText;

            xmlNode = root.SelectSingleNode(AccessTokenNodeName);
            if (xmlNode != null)
                AccessToken = xmlNode.InnerText;
        }

        protected override void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root)
        {
            // Only non-empty secrets are written, each as a child flagged Sensitive by
            // CreateSecurityXmlNode; node is reused for each append.
            XmlNode node = null;
            if (!string.IsNullOrEmpty(LocalAuthenticationToken))
            {
                node = CreateSecurityXmlNode(doc, AuthenticationTokenNodeName, LocalAuthenticationToken);
                root.AppendChild(node);
            }
            if (!string.IsNullOrEmpty(LocalClientId))
            {
                node = CreateSecurityXmlNode(doc, ClientIdNodeName, LocalClientId);
                root.AppendChild(node);
            }
            if (!string.IsNullOrEmpty(LocalAccessToken))
            {
                node = CreateSecurityXmlNode(doc, AccessTokenNodeName, LocalAccessToken);
                root.AppendChild(node);
            }
        }
    }
}
