/*
 * Exposes the typed builder's settings as SSIS connection-manager properties and supplies the
 * pieces the common base needs: validation for each authentication type, connection creation and
 * handling of the password and client secret. Every property reads or writes the shared builder by
 * keyword. The two secrets have only public setters and are read back through private properties.
 * They survive replacement of the connection string, are added back before a connection is
 * acquired, and are persisted as separate sensitive XML elements beside the connection string.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Xml;
using Microsoft.SqlServer.Dts.Runtime;
using System.Data.Common;
using Devart.Data.ExactTarget;
using Devart.SSIS.Attributes;
using Devart.SSIS.SqlShim;

namespace Devart.SSIS.ExactTarget {
	[DtsConnection(ConnectionType = ExactTargetConnectionManager.ConnectionTypeName,
               DisplayName = ExactTargetConnectionManager.DisplayNameText, 
               Description = ExactTargetConnectionManager.DescriptionText,
                    IconResource = ExactTargetConnectionManager.IconResourcePath,
                    UITypeName = "Devart.SSIS.ExactTarget.Design.ExactTargetConnectionManagerUI, Devart.SSIS.ExactTarget.110, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701",
                    LocalizationType = typeof(ExactTargetConnectionManager),
                    ConnectionContact = "Devart")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ExactTargetConnectionManager : CommonConnectionManager {

        internal const string TypeName = "ExactTargetConnectionManager";
        internal const string DisplayNameText = "Devart ExactTarget Connection Manager";
        internal const string ConnectionTypeName = "DevartExactTarget";
        internal const string DescriptionText = "Devart Connection Manager for ExactTarget connections";
        internal const string IconResourcePath = "Devart.SSIS.ExactTarget.Images.ConnectionManager.ico";
        internal const string PasswordKey = "Password";
        internal const string AppClientSecretKey = "AppClientSecret";

        /// <summary>
        /// Adds TLS 1.2 to the process-wide protocol set each time a manager is constructed.
        /// </summary>
        public ExactTargetConnectionManager() : base(new ExactTargetConnectionStringBuilder()) {
            EnableTls12();
        }

        [ResDescription("ExactTargetConnectionString_User")]
        [Category("Login")]
        [DisplayName("User")]
        [RefreshProperties(RefreshProperties.All)]
        public string User {
            // The getters' casts assume the builder indexer returns each value with its own type;
            // a value of another type would throw InvalidCastException.
            get { return (string)GetPropertyValue("User"); }
            set { UpdateProperty("User", value); }
        }

        [PasswordPropertyText(true)]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Password")]
        [ResDescription("ExactTargetConnectionString_Password")]
        [Category("Login")]
        public string Password {
            // No getter is declared, so the password cannot be read through the public property;
            // code in this class reads it through LocalPassword.
            set { UpdateProperty(PasswordKey, value); }
        }

        [ResDescription("ExactTargetConnectionString_Url")]
        [Category("Login")]
        [DisplayName("Url")]
        [RefreshProperties(RefreshProperties.All)]
        public string Url {
            get { return (string)GetPropertyValue("Url"); }
            set { UpdateProperty("Url", value); }
        }

        [ResDescription("ExactTargetConnectionString_AuthenticationType")]
        [Category("Login")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Authentication Type")]
        public AuthenticationType AuthenticationType {
            get { return (AuthenticationType)GetPropertyValue("AuthenticationType"); }
            set { UpdateProperty("AuthenticationType", value); }
        }

        [DisplayName("AppClient Id")]
        [ResDescription("ExactTargetConnectionString_AppClientId")]
        [Category("Login")]
        [RefreshProperties(RefreshProperties.All)]
        public string AppClientId {
            get { return (string)GetPropertyValue("AppClientId"); }
            set { UpdateProperty("AppClientId", value); }
        }

        [PasswordPropertyText(true)]
        [ResDescription("ExactTargetConnectionString_AppClientSecret")]
        [DisplayName("AppClient Secret")]
        [Category("Login")]
        [RefreshProperties(RefreshProperties.All)]
        public string AppClientSecret {
            set { UpdateProperty(AppClientSecretKey, value); }
        }

        [Category("Login")]
        [DisplayName("AppSandbox")]
        [ResDescription("ExactTargetConnectionString_AppSandbox")]
        [RefreshProperties(RefreshProperties.All)]
        public bool AppSandbox {
            get { return (bool)GetPropertyValue("AppSandbox"); }
            set { UpdateProperty("AppSandbox", value); }
        }

        [ResDescription("ExactTargetConnectionString_SupportExtensionObjects")]
        [Category("Behavior")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(true)]
        [DisplayName("Support Extension Objects")]
        public bool SupportExtensionObjects {
            get { return (bool)GetPropertyValue("SupportExtensionObjects"); }
            set { UpdateProperty("SupportExtensionObjects", value); }
        }

        [Category("Behavior")]
        [ResDescription("ExactTargetConnectionString_ClientIDs")]
        [DisplayName("ClientIDs")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string ClientIDs {
            get { return (string)GetPropertyValue("ClientIDs"); }
            set { UpdateProperty("ClientIDs", value); }
        }


        protected override string PersistElementName { get { return TypeName; } }

        private string LocalPassword {
            get { return (string)GetPropertyValue(PasswordKey); }
        }

        private string LocalAppClientSecret {
            get { return (string)GetPropertyValue(AppClientSecretKey); }
        }

        /// <summary>
        /// The checks read this manager's properties. AppCenterClient requires a client id and a
        /// secret, and every other type requires a user and a password. The message for the first
        /// missing value is returned, and null means valid.
        /// </summary>
        protected override string ValidateConnectionString(DbConnectionStringBuilder builder) {
            if (AuthenticationType == AuthenticationType.AppCenterClient) {
                if (string.IsNullOrEmpty(AppClientId))
                    return "No client id specified.";
                if (string.IsNullOrEmpty(LocalAppClientSecret))
                    return "No client secret specified.";
            } else {
                if (string.IsNullOrEmpty(User))
                    return "No user name specified.";
                if (string.IsNullOrEmpty(LocalPassword))
                    return "No login password specified.";
            }
            return null;
        }

        protected override IDbConnection CreateConnection(string connectionString) {
            return new ExactTargetConnection(connectionString);
        }

        /// <summary>
        /// Assigning the string replaces every value, so a string saved without secrets would leave
        /// them empty; the secrets held before are written back when the incoming string carries none.
        /// </summary>
        protected override void UpdateConnectionString(string value) {
            // Example: with password "p" held and "User=a;Url=u" assigned, the builder's password
            // becomes empty and the check below writes "p" back. A string that carries its own
            // password keeps it.
            string password = LocalPassword;
            string appClientSecret = LocalAppClientSecret;
            ConnectionStringBuilder.ConnectionString = value;
            if (ConnectionStringBuilder.Password == string.Empty)
                Password = password;
            if (ConnectionStringBuilder.AppClientSecret == string.Empty)
                AppClientSecret = appClientSecret;
        }

        protected override string GetConnectionString() {
            // Works on a copy parsed from the current string, so whatever Helper.fw does with the
            // false flag never touches the live builder.
            ExactTargetConnectionStringBuilder builder = new ExactTargetConnectionStringBuilder(ConnectionStringBuilder.ConnectionString);
            Helper.fw(builder, false);
            return builder.ConnectionString;
        }

        /// <summary>
        /// Runs from AcquireConnection just before the connection string is read. It fills each
        /// empty secret in the builder from the value read through the keyword indexer.
        /// </summary>
        protected override void AddSecurityInfoToConnectionStringBuilder() {
            if (ConnectionStringBuilder.Password == string.Empty)
                ConnectionStringBuilder.Password = LocalPassword;
            if (ConnectionStringBuilder.AppClientSecret == string.Empty)
                ConnectionStringBuilder.AppClientSecret = LocalAppClientSecret;
        }

        /// <summary>
        /// A missing element leaves the current secret as it is, while a present element, even an
        /// empty one, overwrites it.
        /// </summary>
        protected override void LoadSecurityInfoFromXml(XmlElement root) {
            XmlNode securityNode = root.SelectSingleNode(PasswordKey);
            if (securityNode != null)
                Password = securityNode.InnerText;
            securityNode = root.SelectSingleNode(AppClientSecretKey);
            if (securityNode != null)
                AppClientSecret = securityNode.InnerText;
        }

        /// <summary>
        /// Each secret is written only when it is non-empty, as its own element marked Sensitive
        /// through CreateSecurityXmlNode. An empty password therefore leaves no element, and a
        /// later load keeps whatever value was there before.
        /// </summary>
        protected override void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root) {
            XmlNode securityNode = null;
            if (!string.IsNullOrEmpty(LocalPassword)) {
                securityNode = CreateSecurityXmlNode(doc, PasswordKey, LocalPassword);
                root.AppendChild(securityNode);
            }
            if (!string.IsNullOrEmpty(LocalAppClientSecret)) {
                securityNode = CreateSecurityXmlNode(doc, AppClientSecretKey, LocalAppClientSecret);
                root.AppendChild(securityNode);
            }
        }


        /// <summary>
        /// Casts the base class's builder field. The constructor always passes an
        /// ExactTargetConnectionStringBuilder, so the cast holds unless the field is reassigned.
        /// </summary>
        internal ExactTargetConnectionStringBuilder ConnectionStringBuilder { get { return (ExactTargetConnectionStringBuilder)builder; } }

        internal override Common.SsisHelper Helper { get { return a.cce; } }

	}
}
