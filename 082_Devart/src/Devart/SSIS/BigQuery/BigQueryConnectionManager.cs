/*
 * Exposes BigQuery connection settings to SSIS as a connection manager. Each property reads and
 * writes a named keyword through the base class's GetPropertyValue and UpdateProperty, and the
 * overrides supply validation, connection creation and persistence. The client id, client secret
 * and refresh token get special handling: all three must be present to validate, they survive a
 * connection string being replaced, they are copied into the builder when missing there, and they
 * are saved to and loaded from XML as separate elements. Shared option handling comes from the
 * BigQueryConnectionManager2 singleton.
 */
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Xml;
using Devart.Data.BigQuery;
using Devart.SSIS.Attributes;
using Devart.SSIS.Common;
using Devart.SSIS.SqlShim;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.BigQuery
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DtsConnection(ConnectionType = "DevartBigQuery", DisplayName = "Devart BigQuery Connection Manager", Description = "Devart Connection Manager for BigQuery connections", IconResource = "Devart.SSIS.BigQuery.Images.ConnectionManager.ico", UITypeName = "Devart.SSIS.BigQuery.Design.BigQueryConnectionManagerUI, Devart.SSIS.BigQuery.110, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701", LocalizationType = typeof(BigQueryConnectionManager), ConnectionContact = "Devart")]
    public class BigQueryConnectionManager : Devart.SSIS.SqlShim.CommonConnectionManager
    {
        internal const string PersistName = "BigQueryConnectionManager";
        internal const string ConnectionDisplayName = "Devart BigQuery Connection Manager";
        internal const string ConnectionType = "DevartBigQuery";
        internal const string ConnectionDescription = "Devart Connection Manager for BigQuery connections";
        internal const string IconResourceName = "Devart.SSIS.BigQuery.Images.ConnectionManager.ico";
        /// <summary>
        /// These three keys serve both as property keywords for GetPropertyValue and UpdateProperty
        /// and as XML element names in LoadSecurityInfoFromXml and SaveSecurityInfoToXml, so
        /// changing one changes both.
        /// </summary>
        internal const string ClientIdKey = "ClientId";
        internal const string ClientSecretKey = "ClientSecret";
        internal const string RefreshTokenKey = "RefreshToken";

        /// <summary>
        /// The base class receives a BigQueryConnectionStringBuilder, which the
        /// ConnectionStringBuilder property later casts back to; a builder of any other type would
        /// make that cast fail.
        /// </summary>
        public BigQueryConnectionManager() : base(new BigQueryConnectionStringBuilder())
        {
        }

        [Category("Login")]
        [ResDescription("BigQueryConnectionString_ProjectId")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Project Id")]
        public string ProjectId
        {
            // The string is a connection string keyword written inline rather than a constant. The
            // other non-credential properties use their own keyword names the same way, such as
            // Default Cloud Storage Bucket for CloudStorageBucketName.
            get { return (string)GetPropertyValue("Project Id"); }
            set { UpdateProperty("Project Id", value); }
        }

        [ResDescription("BigQueryConnectionString_DataSetId")]
        [Category("Login")]
        [DisplayName("DataSet Id")]
        [RefreshProperties(RefreshProperties.All)]
        public string DataSetId
        {
            get { return (string)GetPropertyValue("DataSet Id"); }
            set { UpdateProperty("DataSet Id", value); }
        }

        [ResDescription("BigQueryConnectionString_PrimaryKeyColumn")]
        [Category("Behavior")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Primary Key Column")]
        public string PrimaryKeyColumn
        {
            get { return (string)GetPropertyValue("Primary Key Column"); }
            set { UpdateProperty("Primary Key Column", value); }
        }

        [DisplayName("Refresh Token")]
        [RefreshProperties(RefreshProperties.All)]
        [ResDescription("BigQueryConnectionString_RefreshToken")]
        [Category("Login")]
        [PasswordPropertyText(true)]
        public string RefreshToken
        {
            get { return (string)GetPropertyValue(RefreshTokenKey); }
            set { UpdateProperty(RefreshTokenKey, value); }
        }

        [DisplayName("Client Id")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Login")]
        [PasswordPropertyText(true)]
        [ResDescription("BigQueryConnectionString_ClientId")]
        public string ClientId
        {
            get { return (string)GetPropertyValue(ClientIdKey); }
            set { UpdateProperty(ClientIdKey, value); }
        }

        [ResDescription("BigQueryConnectionString_ClientSecret")]
        [DisplayName("Client Secret")]
        [RefreshProperties(RefreshProperties.All)]
        [PasswordPropertyText(true)]
        [Category("Login")]
        public string ClientSecret
        {
            get { return (string)GetPropertyValue(ClientSecretKey); }
            set { UpdateProperty(ClientSecretKey, value); }
        }

        [DisplayName("Cloud Storage Bucket Name")]
        [Category("Google Cloud Storage")]
        [RefreshProperties(RefreshProperties.All)]
        [ResDescription("BigQueryConnectionString_CloudStorageBucketName")]
        public string CloudStorageBucketName
        {
            get { return (string)GetPropertyValue("Default Cloud Storage Bucket"); }
            set { UpdateProperty("Default Cloud Storage Bucket", value); }
        }

        protected override string PersistElementName
        {
            get { return PersistName; }
        }

        protected override string ValidateConnectionString(DbConnectionStringBuilder builder)
        {
            // Checks run in the order client id, client secret, refresh token, and the message for
            // the first missing one is returned. Null means all three are present. The builder
            // argument is not consulted.
            if (string.IsNullOrEmpty(ClientId))
                return "No client id specified.";
            if (string.IsNullOrEmpty(ClientSecret))
                return "No client secret specified.";
            if (string.IsNullOrEmpty(RefreshToken))
                return "No refresh token specified.";
            return null;
        }

        protected override IDbConnection CreateConnection(string connectionString)
        {
            return new BigQueryConnection(connectionString);
        }

        protected override void UpdateConnectionString(string value)
        {
            // Credentials are captured first because the assignment below replaces the builder's
            // whole keyword set. Any credential the new string leaves empty is then written back,
            // so assigning a string without secrets keeps the ones already held.
            var clientId = ClientId;
            var clientSecret = ClientSecret;
            var refreshToken = RefreshToken;
            ConnectionStringBuilder.ConnectionString = value;
            if (ConnectionStringBuilder.ClientId == string.Empty)
                ClientId = clientId;
            if (ConnectionStringBuilder.ClientSecret == string.Empty)
                ClientSecret = clientSecret;
            if (ConnectionStringBuilder.RefreshToken == string.Empty)
                RefreshToken = refreshToken;
        }

        protected override string GetConnectionString()
        {
            // Works on a separate builder parsed from the current string, so
            // ApplyConnectionOptions with false affects only the returned string, not the stored
            // builder.
            BigQueryConnectionStringBuilder maskedBuilder = new BigQueryConnectionStringBuilder(ConnectionStringBuilder.ConnectionString);
            BigQueryConnectionManager2.Instance.ApplyConnectionOptions(maskedBuilder, false);
            return maskedBuilder.ConnectionString;
        }

        protected override void AddSecurityInfoToConnectionStringBuilder()
        {
            // Fills only the credentials that are empty in the builder, taking them from the
            // properties; values already present in the builder are kept.
            if (ConnectionStringBuilder.ClientId == string.Empty)
                ConnectionStringBuilder.ClientId = ClientId;
            if (ConnectionStringBuilder.ClientSecret == string.Empty)
                ConnectionStringBuilder.ClientSecret = ClientSecret;
            if (ConnectionStringBuilder.RefreshToken == string.Empty)
                ConnectionStringBuilder.RefreshToken = RefreshToken;
        }

        protected override void LoadSecurityInfoFromXml(XmlElement root)
        {
            // Child elements are looked up by the key names, and a missing element leaves that
            // property at its current value.
            XmlNode node = root.SelectSingleNode(ClientIdKey);
            if (node != null)
                ClientId = node.InnerText;
            node = root.SelectSingleNode(ClientSecretKey);
            if (node != null)
                ClientSecret = node.InnerText;
            node = root.SelectSingleNode(RefreshTokenKey);
            if (node != null)
                RefreshToken = node.InnerText;
        }

        protected override void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root)
        {
            // Only non-empty credentials are written. An empty one therefore produces no element,
            // and on load the property is left as it was rather than cleared.
            XmlNode node = null;
            if (!string.IsNullOrEmpty(ClientId))
            {
                node = CreateSecurityXmlNode(doc, ClientIdKey, ClientId);
                root.AppendChild(node);
            }
            if (!string.IsNullOrEmpty(ClientSecret))
            {
                node = CreateSecurityXmlNode(doc, ClientSecretKey, ClientSecret);
                root.AppendChild(node);
            }
            if (!string.IsNullOrEmpty(RefreshToken))
            {
                node = CreateSecurityXmlNode(doc, RefreshTokenKey, RefreshToken);
                root.AppendChild(node);
            }
        }

        internal BigQueryConnectionStringBuilder ConnectionStringBuilder
        {
            // Casts the base class's builder field through object; the constructor determines the
            // type it holds.
            get { return (BigQueryConnectionStringBuilder)(object)builder; }
        }

        internal override ComponentBase Helper
        {
            // Every instance shares the BigQueryConnectionManager2 singleton, which
            // GetConnectionString also uses.
            get { return BigQueryConnectionManager2.Instance; }
        }
    }
}
