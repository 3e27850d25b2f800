/*
 * Extends a connection-string builder with eight Bigcommerce settings at keyword indices 18 to 25
 * and defines the two login modes they serve. The static constructor builds one keyword array and
 * one name-to-index table, which every instance shares, and passes both to the base class. The
 * base class resolves a keyword to its index and calls the GetAt, SetAt and Reset overrides here
 * for indices 18 to 25. Basic login uses Server, UserId and AuthenticationToken, OAuth uses
 * StoreId, ClientId and AccessToken, and EquivalentTo compares only the set that the current mode
 * selects. Two static helpers turn the mode to and from text.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1293853;
using Devart.SSIS.SqlShim;

namespace Devart.Data.Bigcommerce
{
    /// <summary>
    /// Basic is 0 and OAuth is 1; ConvertToAuthenticationType accepts these integers as "0" and
    /// "1", and the AuthenticationType setter passes them to the base as (int)value.
    /// </summary>
    internal enum AuthenticationType
    {
        Basic,
        OAuth
    }

    internal class BigcommerceConnectionStringBuilder : SqlShimConnectionStringBuilder
    {
        /// <summary>
        /// These constants match the indices used in the static constructor, GetAt, SetAt and
        /// Reset; a new keyword needs the same number in all of them and a longer keyword array.
        /// </summary>
        private static class Keywords
        {
            public const int AuthenticationType = 18;
            public const int Server = 19;
            public const int UserId = 20;
            public const int AuthenticationToken = 21;
            public const int StoreId = 22;
            public const int ClientId = 23;
            public const int AccessToken = 24;
            public const int StoreDates = 25;
        }

        /// <summary>
        /// Display keywords indexed by keyword number, shared by every instance; this class fills
        /// slots 18 to 25.
        /// </summary>
        private static readonly string[] validKeywords;

        /// <summary>
        /// Maps each accepted keyword, display form and alias alike, to its index.
        /// </summary>
        private static readonly System.Collections.Hashtable keywords;

        /// <summary>
        /// Backing fields for the typed properties; the constructor sets their defaults and Reset
        /// restores them one at a time.
        /// </summary>
        private AuthenticationType authenticationType;
        private string server;
        private string userId;
        private string authenticationToken;
        private string storeId;
        private string clientId;
        private string accessToken;
        private bool storeDates;

        static BigcommerceConnectionStringBuilder()
        {
            // Length 26 covers indices 0 to 25; this constructor assigns only 18 to 25, after the
            // array and table have been handed to AddCommonKeywords.
            string[] array = new string[26];
            System.Collections.Hashtable hashtable = ConnectionStringHelpers.a(true);
            AddCommonKeywords(array, hashtable);
            array[18] = "Authentication Type";
            array[19] = "Server";
            array[20] = "User Id";
            array[21] = "Authentication Token";
            array[22] = "Store Id";
            array[23] = "Client Id";
            array[24] = "Access Token";
            array[25] = "Store Dates";
            // Each setting is registered under its display keyword and a spaceless alias, and
            // Server is also reachable as "Host", so "Store Id=5" and "StoreId=5" both reach index
            // 22. Hashtable.Add throws on a duplicate key, so a new alias must not repeat a key
            // already in the table.
            hashtable.Add(array[18], 18);
            hashtable.Add("AuthenticationType", 18);
            hashtable.Add(array[19], 19);
            hashtable.Add("Host", 19);
            hashtable.Add(array[20], 20);
            hashtable.Add("UserId", 20);
            hashtable.Add(array[21], 21);
            hashtable.Add("AuthenticationToken", 21);
            hashtable.Add(array[22], 22);
            hashtable.Add("StoreId", 22);
            hashtable.Add(array[23], 23);
            hashtable.Add("ClientId", 23);
            hashtable.Add(array[24], 24);
            hashtable.Add("AccessToken", 24);
            hashtable.Add(array[25], 25);
            hashtable.Add("StoreDates", 25);
            keywords = hashtable;
            validKeywords = array;
        }

        /// <summary>
        /// Passes null, which the other constructor treats as having no connection string.
        /// </summary>
        public BigcommerceConnectionStringBuilder()
            : this(null)
        { }

        /// <summary>
        /// Defaults are assigned before parsing, so keywords present in connectionString override
        /// them and absent ones keep them. A null or empty string skips parsing and leaves all
        /// eight defaults, for example AuthenticationType Basic and StoreDates false.
        /// </summary>
        public BigcommerceConnectionStringBuilder(string connectionString)
            : base(validKeywords, keywords)
        {
            authenticationType = AuthenticationType.Basic;
            server = "";
            userId = "";
            authenticationToken = "";
            storeId = "";
            clientId = "";
            accessToken = "";
            storeDates = false;
            if (connectionString != null && connectionString != "")
                ConnectionString = connectionString;
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Authentication Type")]
        [b("BigcommerceConnectionString_AuthenticationType")]
        [Category("Login")]
        public AuthenticationType AuthenticationType
        {
            get => authenticationType;
            set
            {
                // The base-class call receives the display keyword and the enum's integer (1 for
                // OAuth) before the field is written.
                this.a("Authentication Type", (int)value);
                authenticationType = value;
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Server")]
        [b("BigcommerceConnectionString_Server")]
        [Category("Login")]
        public string Server
        {
            get => server;
            set
            {
                // Each string setting follows the same order: the base call b with its display
                // keyword first, then the field.
                this.b("Server", value);
                server = value;
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("User Id")]
        [b("BigcommerceConnectionString_UserId")]
        [Category("Login")]
        public string UserId
        {
            get => userId;
            set
            {
                this.b("User Id", value);
                userId = value;
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Authentication Token")]
        [b("BigcommerceConnectionString_AuthenticationToken")]
        [PasswordPropertyText(true)]
        [Category("Login")]
        public string AuthenticationToken
        {
            get => authenticationToken;
            set
            {
                this.b("Authentication Token", value);
                authenticationToken = value;
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Store Id")]
        [b("BigcommerceConnectionString_StoreId")]
        [Category("Login")]
        public string StoreId
        {
            get => storeId;
            set
            {
                this.b("Store Id", value);
                storeId = value;
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Client Id")]
        [b("BigcommerceConnectionString_ClientId")]
        [PasswordPropertyText(true)]
        [Category("Login")]
        public string ClientId
        {
            get => clientId;
            set
            {
                this.b("Client Id", value);
                clientId = value;
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Access Token")]
        [b("BigcommerceConnectionString_AccessToken")]
        [PasswordPropertyText(true)]
        [Category("Login")]
        public string AccessToken
        {
            get => accessToken;
            set
            {
                this.b("Access Token", value);
                accessToken = value;
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Store Dates")]
        [b("BigcommerceConnectionString_StoreDates")]
        [Category("Behavior")]
        public bool StoreDates
        {
            get => storeDates;
            set
            {
                // StoreDates, like AuthenticationType, goes through the a overload rather than b,
                // here with a bool.
                this.a("Store Dates", value);
                storeDates = value;
            }
        }

        public override bool EquivalentTo(CommonConnectionStringBuilder connectionStringBuilder, bool loginOnly)
        {
            // A null argument or one of another builder type fails the cast and returns false.
            var bigcommerceConnectionStringBuilder = connectionStringBuilder as BigcommerceConnectionStringBuilder;
            if (bigcommerceConnectionStringBuilder == null)
                return false;
            // With loginOnly set, both builders must be in the same mode, and only that mode's
            // three login fields are checked, each through ConnectionStringHelpers.c with true;
            // all three must pass. Two Basic builders that differ only in StoreId are therefore
            // equivalent, while a Basic and an OAuth builder never are.
            if (loginOnly)
            {
                if (AuthenticationType == bigcommerceConnectionStringBuilder.AuthenticationType)
                {
                    if (AuthenticationType == AuthenticationType.Basic)
                    {
                        return ConnectionStringHelpers.c(Server, bigcommerceConnectionStringBuilder.Server, true)
                               && ConnectionStringHelpers.c(UserId, bigcommerceConnectionStringBuilder.UserId, true)
                               && ConnectionStringHelpers.c(AuthenticationToken,
                                   bigcommerceConnectionStringBuilder.AuthenticationToken, true);
                    }
                    // Any mode other than Basic, which among the two declared values means OAuth,
                    // compares the store and OAuth credentials.
                    return ConnectionStringHelpers.c(StoreId, bigcommerceConnectionStringBuilder.StoreId, true)
                           && ConnectionStringHelpers.c(ClientId, bigcommerceConnectionStringBuilder.ClientId, true)
                           && ConnectionStringHelpers.c(AccessToken, bigcommerceConnectionStringBuilder.AccessToken, true);
                }
                return false;
            }
            // Without loginOnly, the base overload that takes only the builder decides.
            return base.EquivalentTo(connectionStringBuilder);
        }

        /// <summary>
        /// Returns the typed property value, boxed, for indices 18 to 25 and defers any other index
        /// to the base builder.
        /// </summary>
        protected override object GetAt(int index)
        {
            switch (index)
            {
                default:
                    return base.GetAt(index);
                case 18:
                    return AuthenticationType;
                case 19:
                    return Server;
                case 20:
                    return UserId;
                case 21:
                    return AuthenticationToken;
                case 22:
                    return StoreId;
                case 23:
                    return ClientId;
                case 24:
                    return AccessToken;
                case 25:
                    return StoreDates;
            }
        }

        /// <summary>
        /// Values go through the public setters, so each setter's base call still runs. Strings
        /// pass through ValueConverter.a, StoreDates through ValueConverter.c, and the mode through
        /// ConvertToAuthenticationType, which throws ArgumentException on unknown text. The keyword
        /// argument is forwarded only for indices that the base handles.
        /// </summary>
        protected override void SetAt(int index, string keyword, object value)
        {
            switch (index)
            {
                default:
                    base.SetAt(index, keyword, value);
                    break;
                case 18:
                    AuthenticationType = ConvertToAuthenticationType(value);
                    break;
                case 19:
                    Server = ValueConverter.a(value);
                    break;
                case 20:
                    UserId = ValueConverter.a(value);
                    break;
                case 21:
                    AuthenticationToken = ValueConverter.a(value);
                    break;
                case 22:
                    StoreId = ValueConverter.a(value);
                    break;
                case 23:
                    ClientId = ValueConverter.a(value);
                    break;
                case 24:
                    AccessToken = ValueConverter.a(value);
                    break;
                case 25:
                    StoreDates = ValueConverter.c(value);
                    break;
            }
        }

        /// <summary>
        /// Restores the constructor's defaults by writing the fields directly, so unlike SetAt it
        /// bypasses the setters and their base calls.
        /// </summary>
        protected override void Reset(int index)
        {
            switch (index)
            {
                default:
                    base.Reset(index);
                    break;
                case 18:
                    authenticationType = AuthenticationType.Basic;
                    break;
                case 19:
                    server = "";
                    break;
                case 20:
                    userId = "";
                    break;
                case 21:
                    authenticationToken = "";
                    break;
                case 22:
                    storeId = "";
                    break;
                case 23:
                    clientId = "";
                    break;
                case 24:
                    accessToken = "";
                    break;
                case 25:
                    storeDates = false;
                    break;
            }
        }

        /// <summary>
        /// Returns the name of each declared mode; a value outside the enum, such as
        /// (AuthenticationType)2, throws ArgumentException.
        /// </summary>
        internal static string AuthenticationTypeToString(AuthenticationType value)
        {
            switch (value)
            {
                default:
                    throw new ArgumentException("Invalid authentication type.");
                case AuthenticationType.Basic:
                    return "Basic";
                case AuthenticationType.OAuth:
                    return "OAuth";
            }
        }

        internal static AuthenticationType ConvertToAuthenticationType(object value)
        {
            // An AuthenticationType value is returned unchanged, without checking that it is a
            // declared member.
            if (value is AuthenticationType)
                return (AuthenticationType)value;
            // Other values are turned into text by ValueConverter.a and matched after lowercasing.
            // For example, "OAuth" becomes "oauth" and yields OAuth, "" and "0" yield Basic, and
            // "2" or "token" falls through to the exception below.
            switch (ValueConverter.a(value).ToLowerInvariant())
            {
                case "":
                case "0":
                case "basic":
                    return AuthenticationType.Basic;
                case "1":
                case "oauth":
                    return AuthenticationType.OAuth;
            }
            throw new ArgumentException("Invalid authentication type.");
        }
    }
}
