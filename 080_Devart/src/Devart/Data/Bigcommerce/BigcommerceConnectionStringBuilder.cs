/*
 * Parses and builds BigCommerce connection strings on top of SqlShimConnectionStringBuilder. A
 * static constructor fills one keyword table that maps every accepted spelling to a slot index.
 * The base class then routes each key to GetAt, SetAt and Reset by that index. Each typed property
 * keeps its value in a field and also passes it to SetValue under its display keyword.
 * EquivalentTo decides whether two builders share the same login, and the two static helpers
 * convert the authentication type to and from text.
 */
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1294312;
using System;
using System.Collections;
using System.ComponentModel;
using System.Data.Common;

namespace Devart.Data.Bigcommerce
{
	internal class BigcommerceConnectionStringBuilder : SqlShimConnectionStringBuilder
	{
		#region Nested Types
		/// <summary>
		/// Named copies of the slot indexes that GetAt, SetAt, Reset and the static constructor
		/// write as literals. A change in one place has to be repeated in the others.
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
		#endregion

		static BigcommerceConnectionStringBuilder()
		{
			// Length 26 covers the shared slots below 18 plus the eight BigCommerce slots 18 to
			// 25. Adding a keyword needs a larger array and a new index in every switch.
			var keywords = new string[26];
			var hashtable = ConnectionHelper.a(true);
			AddCommonKeywords(keywords, hashtable);
			keywords[18] = "Authentication Type";
			keywords[19] = "Server";
			keywords[20] = "User Id";
			keywords[21] = "Authentication Token";
			keywords[22] = "Store Id";
			keywords[23] = "Client Id";
			keywords[24] = "Access Token";
			keywords[25] = "Store Dates";
			// Each slot is registered under its spaced and its unspaced spelling, and Server also
			// under Host, so any of these names in a connection string lands on the same index.
			// Hashtable.Add throws on a key that is already present, so a new name must not repeat
			// an existing one.
			hashtable.Add("AuthenticationType", 18);
			hashtable.Add("Authentication Type", 18);
			hashtable.Add("Server", 19);
			hashtable.Add("Host", 19);
			hashtable.Add("User Id", 20);
			hashtable.Add("UserId", 20);
			hashtable.Add("Authentication Token", 21);
			hashtable.Add("AuthenticationToken", 21);
			hashtable.Add("Store Id", 22);
			hashtable.Add("StoreId", 22);
			hashtable.Add("Client Id", 23);
			hashtable.Add("ClientId", 23);
			hashtable.Add("Access Token", 24);
			hashtable.Add("AccessToken", 24);
			hashtable.Add("Store Dates", 25);
			hashtable.Add("StoreDates", 25);
			// Both statics are set only here, before any instance exists, and each instance hands
			// them to the base class.
			BigcommerceConnectionStringBuilder.keywords = hashtable;
			validKeywords = keywords;
		}

		/// <summary>
		/// Canonical name for each slot index, as filled in by the static constructor.
		/// </summary>
		private static readonly string[] validKeywords;
		/// <summary>
		/// Maps every accepted spelling, aliases included, to its slot index.
		/// </summary>
		private static readonly Hashtable keywords;

		private AuthenticationType authenticationType;
		private string server;
		private string userId;
		private string authenticationToken;
		private string storeId;
		private string clientId;
		private string accessToken;
		private bool storeDates;

		public BigcommerceConnectionStringBuilder()
			: this(null)
		{
		}

		/// <summary>
		/// Defaults are assigned before parsing, so keys absent from the string keep them: Basic
		/// authentication, empty texts and StoreDates off. A null or empty string leaves every
		/// value at its default.
		/// </summary>
		public BigcommerceConnectionStringBuilder(string connectionString)
			: base(validKeywords, keywords)
		{
			this.authenticationType = AuthenticationType.Basic;
			this.server = "";
			this.userId = "";
			this.authenticationToken = "";
			this.storeId = "";
			this.clientId = "";
			this.accessToken = "";
			this.storeDates = false;
			if (connectionString != null && connectionString != "")
				this.ConnectionString = connectionString;
		}

		[DisplayName("Authentication Type")]
		[LocalizedDescription("BigcommerceConnectionString_AuthenticationType")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Login")]
		public AuthenticationType AuthenticationType
		{
			get => authenticationType;
			set
			{
				// Every setter here updates the keyword through SetValue before its field, which
				// keeps the builder's key and the property in step. The enum goes in as an int.
				SetValue("Authentication Type", (int)value);
				authenticationType = value;
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[Category("Login")]
		[LocalizedDescription("BigcommerceConnectionString_Server")]
		[DisplayName("Server")]
		public string Server
		{
			get => server;
			set
			{
				SetValue("Server", value);
				server = value;
			}
		}

		[LocalizedDescription("BigcommerceConnectionString_UserId")]
		[Category("Login")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("User Id")]
		public string UserId
		{
			get => userId;
			set
			{
				SetValue("User Id", value);
				userId = value;
			}
		}

		[LocalizedDescription("BigcommerceConnectionString_AuthenticationToken")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Login")]
		[DisplayName("Authentication Token")]
		[PasswordPropertyText(true)]
		public string AuthenticationToken
		{
			get => authenticationToken;
			set
			{
				SetValue("Authentication Token", value);
				authenticationToken = value;
			}
		}

		[Category("Login")]
		[DisplayName("Store Id")]
		[LocalizedDescription("BigcommerceConnectionString_StoreId")]
		[RefreshProperties(RefreshProperties.All)]
		public string StoreId
		{
			get => storeId;
			set
			{
				SetValue("Store Id", value);
				storeId = value;
			}
		}

		[Category("Login")]
		[PasswordPropertyText(true)]
		[DisplayName("Client Id")]
		[RefreshProperties(RefreshProperties.All)]
		[LocalizedDescription("BigcommerceConnectionString_ClientId")]
		public string ClientId
		{
			get => clientId;
			set
			{
				SetValue("Client Id", value);
				clientId = value;
			}
		}

		[LocalizedDescription("BigcommerceConnectionString_AccessToken")]
		[PasswordPropertyText(true)]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Access Token")]
		[Category("Login")]
		public string AccessToken
		{
			get => accessToken;
			set
			{
				SetValue("Access Token", value);

				accessToken = value;
			}
		}

		[LocalizedDescription("BigcommerceConnectionString_StoreDates")]
		[DisplayName("Store Dates")]
		[Category("Behavior")]
		[RefreshProperties(RefreshProperties.All)]
		public bool StoreDates
		{
			get => storeDates;
			set
			{
				SetValue("Store Dates", value);
				storeDates = value;
			}
		}

		/// <summary>
		/// Returns false for a builder of any other type. With loginOnly, both builders must have
		/// the same authentication type, and then only the keys that type logs in with are checked
		/// pairwise through ConnectionHelper.c. For Basic these are Server, UserId and
		/// AuthenticationToken; for any other type they are StoreId, ClientId and AccessToken.
		/// Without loginOnly, the decision goes to the base EquivalentTo.
		/// </summary>
		public override bool EquivalentTo(ConnectionStringBuilderBase connectionStringBuilder, bool loginOnly)
		{
			var dbConnectionStringBuilder = connectionStringBuilder as BigcommerceConnectionStringBuilder;
			if (dbConnectionStringBuilder == null)
				return false;
			if (loginOnly)
			{
				if (AuthenticationType == dbConnectionStringBuilder.AuthenticationType)
				{
					if (AuthenticationType == AuthenticationType.Basic)
					{
						if (ConnectionHelper.c(Server, dbConnectionStringBuilder.Server, true)
							&& ConnectionHelper.c(UserId, dbConnectionStringBuilder.UserId, true))
						{
							return ConnectionHelper.c(AuthenticationToken, dbConnectionStringBuilder.AuthenticationToken, true);
						}
						return false;
					}
					if (ConnectionHelper.c(StoreId, dbConnectionStringBuilder.StoreId, true)
						&& ConnectionHelper.c(ClientId, dbConnectionStringBuilder.ClientId, true))
					{
						return ConnectionHelper.c(AccessToken, dbConnectionStringBuilder.AccessToken, true);
					}
					return false;
				}
				return false;
			}
			return base.EquivalentTo(connectionStringBuilder);
		}

		/// <summary>
		/// Slots 18 to 25 are answered from this class's properties. Any other index belongs to the
		/// base class.
		/// </summary>
		protected override object GetAt(int index)
		{
			switch (index)
			{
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
				default:
					return base.GetAt(index);
			}
		}

		/// <summary>
		/// Text keys go through ValueConverter.ToText and Store Dates through ToBool before the
		/// property setter runs, so each assignment also reaches SetValue. The keyword argument is
		/// used only when the index falls through to the base.
		/// </summary>
		protected override void SetAt(int index, string keyword, object value)
		{
			switch (index)
			{
				case 18:
					AuthenticationType = ConvertToAuthenticationType(value);
					break;
				case 19:
					Server = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
					break;
				case 20:
					UserId = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
					break;
				case 21:
					AuthenticationToken = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
					break;
				case 22:
					StoreId = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
					break;
				case 23:
					ClientId = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
					break;
				case 24:
					AccessToken = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
					break;
				case 25:
					StoreDates = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToBool(value);
					break;
				default:
					base.SetAt(index, keyword, value);
					break;
			}
		}

		/// <summary>
		/// Restores the constructor defaults by writing the fields directly, without the SetValue
		/// call that the property setters make.
		/// </summary>
		protected override void Reset(int index)
		{
			switch (index)
			{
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
				default:
					base.Reset(index);
					break;
			}
		}

		/// <summary>
		/// Only Basic and OAuth have names. Any other enum value, such as one cast from an unlisted
		/// int, throws ArgumentException.
		/// </summary>
		internal static string AuthenticationTypeToString(AuthenticationType value)
		{
			switch (value)
			{
				case AuthenticationType.Basic:
					return "Basic";
				case AuthenticationType.OAuth:
					return "OAuth";
				default:
					throw new ArgumentException("Invalid authentication type.");
			}
		}

		/// <summary>
		/// An enum value passes straight through. Other input is turned into text and lower-cased
		/// before matching, so "OAuth", "OAUTH" and "1" all give OAuth, while an empty string, "0"
		/// or "Basic" give Basic. Anything else, such as "2", throws ArgumentException.
		/// </summary>
		internal static AuthenticationType ConvertToAuthenticationType(object value)
		{
			if (value is AuthenticationType)
				return (AuthenticationType)value;
			var text = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
			switch (text.ToLowerInvariant())
			{
				case "":
				case "0":
				case "basic":
					return AuthenticationType.Basic;
				case "1":
				case "oauth":
					return AuthenticationType.OAuth;
				default:
					throw new ArgumentException("Invalid authentication type.");
			}
		}
	}
}
