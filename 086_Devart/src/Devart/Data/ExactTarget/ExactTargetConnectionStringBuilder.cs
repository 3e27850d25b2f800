/*
 * Maps connection-string keywords, including several spelling aliases, to typed settings for
 * user/password or client-id/secret login and to two behavior options. The static constructor
 * builds one shared keyword table and one canonical-name array, both indexed by the constants in
 * Keywords. GetAt, SetAt and Reset switch on those same indices and pass any other index to the
 * base class. Each property keeps its value in a field and also forwards a display name and the
 * value to an inherited call, while Reset writes the fields directly. EquivalentTo compares either
 * the whole string or only the credentials that the chosen authentication type uses.
 */
using System;
using System.Data.Common;
using System.Collections;
using System.ComponentModel;
using Devart.Common;
using Devart.Data.ExactTarget;
using Devart.SSIS.Attributes;
using SqlConvertHelper = Devart.Common.Devart.Data.SqlShim1283177.o;

namespace Devart.Data.ExactTarget {
    internal class ExactTargetConnectionStringBuilder : SqlShimConnectionStringBuilder {
        /// <summary>
        /// Indices 18 to 26 continue the base numbering. Each one must match its slot in the
        /// keyword array and its case in GetAt, SetAt and Reset, or a keyword would read or write a
        /// different setting.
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

        private static readonly string[] _validKeywords;
        private static readonly Hashtable _keywords;

        private string user;
        private string password;
        private string url;
        private AuthenticationType authenticationType;
        private string appClientId;
        private string appClientSecret;
        private bool appSandbox;
        private bool supportExtensionObjects;
        private string clientIDs;

        static ExactTargetConnectionStringBuilder() {
            
            // Sized 27 so that the highest index, 26, fits. AddCommonKeywords runs first, and this
            // class then fills slots 18 to 26 with the canonical names.
            string[] validKeywords = new string[27];
            Hashtable keywords = KeywordTable.a(true);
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

            // Every alias maps to one index, so "Pwd" and "Password" both land on 19.
            // Hashtable.Add throws on a key that is already present, which would fail the type
            // initializer and leave the class unusable, so a new alias must not repeat an existing
            // one.
            keywords.Add("User", Keywords.User);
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
            
            ExactTargetConnectionStringBuilder._keywords = keywords;
            ExactTargetConnectionStringBuilder._validKeywords = validKeywords;
        }

        public ExactTargetConnectionStringBuilder()
            : this(null) {
        }

        /// <summary>
        /// Defaults are set before any parsing, so keywords missing from the string keep them; they
        /// must match Reset and the DefaultValue attributes. A null or empty string skips the
        /// ConnectionString assignment and leaves every default in place.
        /// </summary>
        public ExactTargetConnectionStringBuilder(string connectionString)
            : base(_validKeywords, _keywords) {
            user = "";
            password = "";
            url = "";
            authenticationType = AuthenticationType.UserNamePassword;
            appClientId = "";
            appClientSecret = "";
            appSandbox = false;
            supportExtensionObjects = true;
            clientIDs = String.Empty;
            
            if (connectionString != null && connectionString != "") {
                ConnectionString = connectionString;
            }
        }

        #region Properties

        [DisplayName("User")]
        [Category("Login")]
        [n("ExactTargetConnectionString_User")]
        [RefreshProperties(RefreshProperties.All)]
        public string User {
            get { return user; }
            // The field is written after the inherited call, so if that call throws, the field
            // keeps its old value.
            set {
                b("User", value);
                user = value;
            }
        }

        [DisplayName("Password")]
        [Category("Login")]
        [n("ExactTargetConnectionString_Password")]
        [PasswordPropertyText(true)]
        [RefreshProperties(RefreshProperties.All)]
        public string Password {
            get { return password; }
            set {
                b("Password", value);
                password = value;
            }
        }

        [DisplayName("Url")]
        [Category("Login")]
        [n("ExactTargetConnectionString_Url")]
        [RefreshProperties(RefreshProperties.All)]
        public string Url {
            get { return url; }
            set {
                b("Url", value);
                url = value;
            }
        }

        [DisplayName("Authentication Type")]
        [Category("Login")]
        [n("ExactTargetConnectionString_AuthenticationType")]
        [RefreshProperties(RefreshProperties.All)]
        public AuthenticationType AuthenticationType {
            get { return authenticationType; }
            set {
                a("Authentication Type", (int)value);
                authenticationType = value;
            }
        }

        [DisplayName("AppClient Id")]
        [Category("Login")]
        [n("ExactTargetConnectionString_AppClientId")]
        [RefreshProperties(RefreshProperties.All)]
        public string AppClientId {
            get { return appClientId; }
            set {
                b("AppClient Id", value);
                appClientId = value;
            }
        }

        [DisplayName("AppClient Secret")]
        [Category("Login")]
        [n("ExactTargetConnectionString_AppClientSecret")]
        [PasswordPropertyText(true)]
        [RefreshProperties(RefreshProperties.All)]
        public string AppClientSecret {
            get { return appClientSecret; }
            set {
                b("AppClient Secret", value);
                appClientSecret = value;
            }
        }

        [DisplayName("AppSandbox")]
        [Category("Login")]
        [n("ExactTargetConnectionString_AppSandbox")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(false)]
        public bool AppSandbox {
            get { return appSandbox; }
            set {
                a("App Sandbox", value);
                appSandbox = value;
            }
        }

        [DisplayName("Support Extension Objects")]
        [Category("Behavior")]
        [n("ExactTargetConnectionString_SupportExtensionObjects")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(true)]
        public bool SupportExtensionObjects {
            get { return supportExtensionObjects; }
            set {
                a("Support Extension Objects", value);
                supportExtensionObjects = value;
            }
        }

        [DisplayName("ClientIDs")]
        [Category("Behavior")]
        [n("ExactTargetConnectionString_ClientIDs")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        public string ClientIDs {
            get { return clientIDs; }
            set {
                b("ClientIDs", value);
                clientIDs = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// A builder of another type is never equivalent. With loginOnly false, a builder of this
        /// type is compared key by key through the base DbConnectionStringBuilder.EquivalentTo.
        /// </summary>
        public override bool EquivalentTo(ConnectionStringComparable connectionStringBuilder,
          bool loginOnly) {

            ExactTargetConnectionStringBuilder otherString = connectionStringBuilder as ExactTargetConnectionStringBuilder;
            if (otherString == null)
                return false;

            if (!loginOnly)
                return base.EquivalentTo((DbConnectionStringBuilder)connectionStringBuilder);

            // Builders with different authentication types are never login-equivalent.
            // AppCenterClient compares the client secret, client id and sandbox flag. Any other
            // type compares password, user and URL, with the URL compared through KeywordTable.c.
            // SupportExtensionObjects and ClientIDs take no part in either case.
            if (AuthenticationType != otherString.AuthenticationType)
                return false;

            if (AuthenticationType != AuthenticationType.AppCenterClient) {
                return Password == otherString.Password &&
                       User == otherString.User &&
                       KeywordTable.c(Url, otherString.Url, true);
            }

            return AppClientSecret == otherString.AppClientSecret &&
                   AppClientId == otherString.AppClientId &&
                   AppSandbox == otherString.AppSandbox;
        }

        /// <summary>
        /// Returns typed values, so AuthenticationType comes back as the enum and the two flags
        /// come back as bool rather than as strings.
        /// </summary>
        protected override object GetAt(int index) {
            switch (index) {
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
        /// Assigns through the properties rather than the fields, so each value also passes through
        /// the setter's inherited call. String keywords are converted with SqlConvertHelper.a, the
        /// flags with SqlConvertHelper.c, and the authentication type with
        /// ConvertToAuthenticationType, which can throw ArgumentException.
        /// </summary>
        protected override void SetAt(int index, string keyword, object value) {
            switch (index) {
                case Keywords.User:
                    User = SqlConvertHelper.a(value);
                    break;
                case Keywords.Password:
                    Password = SqlConvertHelper.a(value);
                    break;
                case Keywords.Url:
                    Url = SqlConvertHelper.a(value);
                    break;
                case Keywords.AuthenticationType:
                    AuthenticationType = ConvertToAuthenticationType(value);
                    break;
                case Keywords.AppClientId:
                    AppClientId = SqlConvertHelper.a(value);
                    break;
                case Keywords.AppClientSecret:
                    AppClientSecret = SqlConvertHelper.a(value);
                    break;
                case Keywords.AppSandbox:
                    AppSandbox = SqlConvertHelper.c(value);
                    break;
                case Keywords.SupportExtensionObjects:
                    SupportExtensionObjects = SqlConvertHelper.c(value);
                    break;
                case Keywords.ClientIDs:
                    ClientIDs = SqlConvertHelper.a(value);
                    break;
                default:
                    base.SetAt(index, keyword, value);
                    break;
            }
        }

        /// <summary>
        /// Restores the same defaults the constructor sets, writing the fields directly so that the
        /// property setters' inherited calls are skipped.
        /// </summary>
        protected override void Reset(int index) {
            switch (index) {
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
        /// Both returned names lowercase to inputs that ConvertToAuthenticationType accepts, so the
        /// text round-trips. Any other enum value, such as one cast from an unlisted integer,
        /// throws ArgumentException.
        /// </summary>
        internal static string AuthenticationTypeToString(AuthenticationType value) {
            switch (value) {
                case AuthenticationType.UserNamePassword:
                    return "UserNamePassword";
                case AuthenticationType.AppCenterClient:
                    return "AppCenterClient";
            }
            throw new ArgumentException("Invalid authentication type.");
        }

        /// <summary>
        /// An AuthenticationType value passes through unchanged; anything else is converted to text
        /// first. For example, "AppCenterClient" becomes "appcenterclient" and maps to
        /// AppCenterClient, "0" maps to UserNamePassword, and "2" or "Basic" throws
        /// ArgumentException.
        /// </summary>
        internal static AuthenticationType ConvertToAuthenticationType(object value) {
            if (value is AuthenticationType)
                return (AuthenticationType)value;
            // Lowercasing with the invariant culture makes the match case-insensitive and
            // independent of the current culture.
            string strValue = SqlConvertHelper.a(value).ToLowerInvariant();
            switch (strValue) {
                // An empty value maps to the default instead of failing, so a keyword given with
                // no value acts like an absent one.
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
    }
}
