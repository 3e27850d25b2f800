/*
 * Maps connection-string keywords for an ExactTarget connection onto typed properties. A static
 * constructor fills a 27-slot keyword-name array and an alias-to-index table, and both are handed
 * to the base class. GetAt, SetAt and Reset then switch on those indices to read, convert-and-set
 * or restore each of nine settings, and pass any other index to the base. Each property setter
 * passes the value to SetValue before caching it in its field. EquivalentTo decides whether two
 * builders describe the same login by comparing only the credentials used by the chosen
 * authentication type.
 */
using System;
using System.Collections;
using System.Data.Common;
using System.ComponentModel;
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1294312;
using Devart.SSIS.Attributes;

namespace Devart.Data.ExactTarget
{
    internal class ExactTargetConnectionStringBuilder : SqlShimConnectionStringBuilder
    {
        private string user;
        private string password;
        private string url;
        private AuthenticationType authenticationType;
        private string appClientId;
        private string appClientSecret;
        private bool appSandbox;
        private bool supportExtensionObjects;
        private string clientIDs;

        public ExactTargetConnectionStringBuilder()
            : this(null)
        {
        }

        /// <summary>
        /// The static constructor has already run here, so validKeywords and keywords are filled
        /// when passed to the base. Defaults go into the fields first. A null or empty string
        /// leaves them untouched; otherwise the ConnectionString assignment that follows can
        /// replace them.
        /// </summary>
        public ExactTargetConnectionStringBuilder(string connectionString)
            : base(validKeywords, keywords)
        {
            user = "";
            password = "";
            url = "";
            authenticationType = AuthenticationType.UserNamePassword;
            appClientId = "";
            appClientSecret = "";
            appSandbox = false;
            supportExtensionObjects = true;
            clientIDs = string.Empty;

            if (connectionString != null && connectionString != "")
                ConnectionString = connectionString;
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Login")]
        [DisplayName("User")]
        [ResDescription("ExactTargetConnectionString_User")]
        public string User
        {
            get { return user; }
            // Each setter in this class calls SetValue with its keyword text before updating the
            // backing field. GetAt reads the property, so it reports the field value.
            set 
            {
                SetValue("User", value);
                user = value;
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Login")]
        [DisplayName("Password")]
        [PasswordPropertyText(true)]
        [ResDescription("ExactTargetConnectionString_Password")]
        public string Password
        {
            get { return password; }
            set 
            {
                SetValue("Password", value);
                password = value;
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Login")]
        [DisplayName("Url")]
        [ResDescription("ExactTargetConnectionString_Url")]
        public string Url
        {
            get { return url; }
            set 
            {
                SetValue("Url", value);
                url = value;
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Login")]
        [DisplayName("Authentication Type")]
        [ResDescription("ExactTargetConnectionString_AuthenticationType")]
        public AuthenticationType AuthenticationType
        {
            get { return authenticationType; }
            set { 
                // The enum is handed to SetValue as its underlying integer rather than as the enum
                // itself. When the value is read back, ConvertToAuthenticationType accepts the
                // numeric text "0" and "1" as well as the names.
                SetValue("Authentication Type", (int)value);
                authenticationType = value; }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Login")]
        [DisplayName("AppClient Id")]
        [ResDescription("ExactTargetConnectionString_AppClientId")]
        public string AppClientId
        {
            get { return appClientId; }
            set 
            {
                SetValue("AppClient Id", value);
                appClientId = value;
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Login")]
        [DisplayName("AppClient Secret")]
        [PasswordPropertyText(true)]
        [ResDescription("ExactTargetConnectionString_AppClientSecret")]
        public string AppClientSecret
        {
            get { return appClientSecret; }
            set 
            {
                SetValue("AppClient Secret", value);
                appClientSecret = value;
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Login")]
        [DisplayName("AppSandbox")]
        [DefaultValue(false)]
        [ResDescription("ExactTargetConnectionString_AppSandbox")]
        public bool AppSandbox
        {
            get { return appSandbox; }
            set 
            {
                // The keyword passed here is "App Sandbox". The alias table maps it to the same
                // index as the "AppSandbox" entry in validKeywords.
                SetValue("App Sandbox", value);
                appSandbox = value;
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Behavior")]
        [DisplayName("Support Extension Objects")]
        [DefaultValue(true)]
        [ResDescription("ExactTargetConnectionString_SupportExtensionObjects")]
        public bool SupportExtensionObjects
        {
            get { return supportExtensionObjects; }
            set 
            {
                SetValue("Support Extension Objects", value);
                supportExtensionObjects = value;
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Behavior")]
        [DisplayName("ClientIDs")]
        [ResDescription("ExactTargetConnectionString_ClientIDs")]
        [DefaultValue("")]
        public string ClientIDs
        {
            get { return clientIDs; }
            set
            {
                SetValue("ClientIDs", value);
                clientIDs = value;
            }
        }

        #region Static members

        /// <summary>
        /// Returns the name text for each of the two authentication types. Any other enum value,
        /// such as one cast from an out-of-range integer, throws ArgumentException.
        /// </summary>
        internal static string AuthenticationTypeToString(AuthenticationType value)
        {
            switch (value)
            {
                case AuthenticationType.UserNamePassword: return "UserNamePassword";
                case AuthenticationType.AppCenterClient: return "AppCenterClient";
                default: throw new ArgumentException("Invalid authentication type.");
            }
        }

        /// <summary>
        /// An enum value passes through unchanged. Anything else is turned into text and
        /// lowercased, so matching ignores case. "AppCenterClient" or "1" gives AppCenterClient,
        /// while empty text, "0" or "UserNamePassword" gives UserNamePassword. Other text, such as
        /// "2", throws ArgumentException.
        /// </summary>
        internal static AuthenticationType ConvertToAuthenticationType(object value)
        {
            if (value is AuthenticationType)
                return (AuthenticationType)value;

            switch (Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value).ToLowerInvariant())
            {
                case "":
                case "0":
                case "usernamepassword":
                    return AuthenticationType.UserNamePassword;
                case "1":
                case "appcenterclient":
                    return AuthenticationType.AppCenterClient;
                default:
                    throw new ArgumentException("Invalid authentication type.");
            }
        }

        #endregion

        #region Overridden members

        /// <summary>
        /// The index comes from the alias table built in the static constructor. Indices 18 through
        /// 26 are answered here, and any other index goes to the base. The authentication type
        /// comes back as the enum, not as the integer that was passed to SetValue.
        /// </summary>
        protected override object GetAt(int index)
        {
            switch (index)
            {
                case Keywords.User:
                    return User;
                case Keywords.Password:
                    return Password;
                case Keywords.Url:
                    return Url;
                case Keywords.AuthenticationType:
                    return AuthenticationType;

                case Keywords.AppClientId:
                    return AppClientId;
                case Keywords.AppClientSecret:
                    return AppClientSecret;
                case Keywords.AppSandbox:
                    return AppSandbox;
                case Keywords.SupportExtensionObjects:
                    return SupportExtensionObjects;
                case Keywords.ClientIDs:
                    return ClientIDs;
                default:
                    return base.GetAt(index);
            }
        }

        /// <summary>
        /// Converts the raw value to the property's type and assigns it through the property, so
        /// SetValue also runs. Text settings use ToText and the two flags use ToBool. The
        /// authentication type goes through ConvertToAuthenticationType, which throws on unknown
        /// text.
        /// </summary>
        protected override void SetAt(int index, string keyword, object value)
        {
            switch (index)
            {
                case Keywords.User:
                    User = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
                    break;
                case Keywords.Password:
                    Password = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
                    break;
                case Keywords.Url:
                    Url = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
                    break;
                case Keywords.AuthenticationType:
                    AuthenticationType = ConvertToAuthenticationType(value);
                    break;

                case Keywords.AppClientId:
                    AppClientId = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
                    break;
                case Keywords.AppClientSecret:
                    AppClientSecret = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
                    break;
                case Keywords.AppSandbox:
                    AppSandbox = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToBool(value);
                    break;
                case Keywords.SupportExtensionObjects:
                    SupportExtensionObjects = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToBool(value);
                    break;
                case Keywords.ClientIDs:
                    ClientIDs = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
                    break;
                default:
                    base.SetAt(index, keyword, value);
                    break;
            }
        }

        /// <summary>
        /// Restores the same defaults the constructor sets. It writes the fields directly rather
        /// than through the properties, so SetValue is not called for these indices. A changed
        /// default must be changed both here and in the constructor.
        /// </summary>
        protected override void Reset(int index)
        {
            switch (index)
            {
                case Keywords.User:
                    user = "";
                    break;
                case Keywords.Password:
                    password = "";
                    break;
                case Keywords.Url:
                    url = "";
                    break;
                case Keywords.AuthenticationType:
                    authenticationType = AuthenticationType.UserNamePassword;
                    break;

                case Keywords.AppClientId:
                    appClientId = "";
                    break;
                case Keywords.AppClientSecret:
                    appClientSecret = "";
                    break;
                case Keywords.AppSandbox:
                    appSandbox = false;
                    break;
                case Keywords.SupportExtensionObjects:
                    supportExtensionObjects = true;
                    break;
                case Keywords.ClientIDs:
                    clientIDs = string.Empty;
                    break;
                default:
                    base.Reset(index);
                    break;
            }
        }

        /// <summary>
        /// A builder that is not an ExactTargetConnectionStringBuilder is never equivalent. With
        /// loginOnly set, both builders must have the same authentication type, and only that
        /// type's credentials are compared: user, password and URL for UserNamePassword, or client
        /// id, secret and sandbox flag for AppCenterClient. Without loginOnly, the
        /// DbConnectionStringBuilder comparison of all keys and values decides.
        /// </summary>
        public override bool EquivalentTo(ConnectionStringBuilderBase connectionStringBuilder, bool loginOnly)
        {
            ExactTargetConnectionStringBuilder src = connectionStringBuilder as ExactTargetConnectionStringBuilder;
            if (src == null)
                return false;

            if (loginOnly)
            {
                if (AuthenticationType != src.AuthenticationType)
                    return false;

                switch (AuthenticationType)
                {
                    case AuthenticationType.UserNamePassword:
                        // Password and user are compared with ordinal string equality, so case
                        // matters. The URL comparison goes through ConnectionHelper.c with its
                        // flag set to true.
                        return Password == src.Password && User == src.User
                            && ConnectionHelper.c(Url, src.Url, true);

                    case AuthenticationType.AppCenterClient:
                        return
                            AppClientSecret == src.AppClientSecret &&
                            AppClientId == src.AppClientId &&
                            AppSandbox == src.AppSandbox;
                }
                // Reached only when the two builders share an authentication type that neither
                // case above covers.
                return false;
            }

            return base.EquivalentTo((DbConnectionStringBuilder)connectionStringBuilder);
        }
        #endregion

        #region Keyword indexes

        static readonly string[] validKeywords;
        static readonly Hashtable keywords;

        /// <summary>
        /// Runs once, before the first instance is created. AddCommonKeywords is called before the
        /// ExactTarget entries are written. Those nine entries use indices 18 through 26, so the
        /// array length of 27 must stay one more than the highest index when a keyword is added.
        /// </summary>
        static ExactTargetConnectionStringBuilder()
        {
            // keywords
            validKeywords = new string[27];
            keywords = ConnectionHelper.a(true);
            AddCommonKeywords(validKeywords, keywords);

            validKeywords[Keywords.User] = "User";
            validKeywords[Keywords.Password] = "Password";
            validKeywords[Keywords.Url] = "Url";
            validKeywords[Keywords.AuthenticationType] = "Authentication Type";

            validKeywords[Keywords.AppClientId] = "AppClient Id";
            validKeywords[Keywords.AppClientSecret] = "AppClient Secret";
            validKeywords[Keywords.AppSandbox] = "AppSandbox";
            validKeywords[Keywords.SupportExtensionObjects] = "Support Extension Objects";
            validKeywords[Keywords.ClientIDs] = "ClientIDs";

            // aliases
            // Do not localize these strings.
            keywords.Add("User", Keywords.User);
            // Several spellings map to one index, so "User", "UserName" and "User Name" all set
            // the same property. Hashtable.Add throws on a duplicate key, so a new alias must not
            // repeat an existing one. Whether keys that differ only in case collide depends on the
            // table that ConnectionHelper.a returns.
            keywords.Add("UserName", Keywords.User);
            keywords.Add("User Name", Keywords.User);

            keywords.Add("Password", Keywords.Password);
            keywords.Add("Pwd", Keywords.Password);

            keywords.Add("Url", Keywords.Url);

            keywords.Add("AuthenticationType", Keywords.AuthenticationType);
            keywords.Add("Authentication Type", Keywords.AuthenticationType);

            keywords.Add("AppClientId", Keywords.AppClientId);
            keywords.Add("App Client Id", Keywords.AppClientId);
            keywords.Add("App ClientId", Keywords.AppClientId);
            keywords.Add("AppClient Id", Keywords.AppClientId);

            keywords.Add("AppClientSecret", Keywords.AppClientSecret);
            keywords.Add("App Client Secret", Keywords.AppClientSecret);
            keywords.Add("App ClientSecret", Keywords.AppClientSecret);
            keywords.Add("AppClient Secret", Keywords.AppClientSecret);

            keywords.Add("AppSandbox", Keywords.AppSandbox);
            keywords.Add("App Sandbox", Keywords.AppSandbox);

            keywords.Add("SupportExtensionObjects", Keywords.SupportExtensionObjects);
            keywords.Add("Support Extension Objects", Keywords.SupportExtensionObjects);

            keywords.Add("ClientIDs", Keywords.ClientIDs);
            keywords.Add("Client IDs", Keywords.ClientIDs);
        }

        /// <summary>
        /// These indices are shared by validKeywords, the alias table and the switches in GetAt,
        /// SetAt and Reset. Changing a value here moves that keyword in all of them.
        /// </summary>
        private static class Keywords
        {
            public const int User = 18;
            public const int Password = 19;
            public const int Url = 20;
            public const int AuthenticationType = 21;
            public const int AppClientId = 22;
            public const int AppClientSecret = 23;
            public const int AppSandbox = 24;
            public const int SupportExtensionObjects = 25;
            public const int ClientIDs = 26;
        }

        #endregion
    }
}
