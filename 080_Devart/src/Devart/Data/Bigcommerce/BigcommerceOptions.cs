/*
 * Turns a connection string into Bigcommerce settings on top of the shared ConnectionOptions ones.
 * The static constructor builds one keyword table for all instances: it adds the base keywords,
 * then alias pairs that map each spelling (such as "storeid" and "store id") to one canonical key.
 * The parsing constructor reads every value by its canonical key. The copy constructor supports
 * Clone and ToSafeString, which strips secrets from a copy so this instance keeps them.
 */
using Devart.Common;
using System;
using System.Collections;

namespace Devart.Data.Bigcommerce
{
	internal sealed class BigcommerceOptions : ConnectionOptions
	{
		/// <summary>
		/// Maps every accepted keyword spelling to its canonical key; it is filled only once, in
		/// the static constructor.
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

		public AuthenticationType AuthenticationMethod => authenticationType;

		public string Server => server;

		public string UserId => userId;

		public string AuthenticationToken => authenticationToken;

		public string StoreId => storeId;

		public string ClientId => clientId;

		public string AccessToken => accessToken;

		public bool StoreDates => storeDates;

		static BigcommerceOptions()
		{
			keywords = ConnectionHelper.a(true);
			// Base keywords go in first, and Hashtable.Add throws on a repeated key, so no alias
			// below may repeat one that RegisterKeywords already added.
			ConnectionOptions.RegisterKeywords(keywords);
			keywords.Add("authenticationtype", "authenticationtype");
			keywords.Add("authentication type", "authenticationtype");
			keywords.Add("server", "server");
			keywords.Add("host", "server");
			keywords.Add("user id", "user id");
			keywords.Add("userid", "user id");
			keywords.Add("authentication token", "authentication token");
			keywords.Add("authenticationtoken", "authentication token");
			keywords.Add("store id", "store id");
			keywords.Add("storeid", "store id");
			keywords.Add("client id", "client id");
			keywords.Add("clientid", "client id");
			keywords.Add("access token", "access token");
			keywords.Add("accesstoken", "access token");
			keywords.Add("store dates", "store dates");
			keywords.Add("storedates", "store dates");
		}

		public BigcommerceOptions(string connectionString)
			: base(connectionString, BigcommerceOptions.keywords)
		{
			// The fallback goes through AuthenticationTypeToString and back, so a missing key
			// follows the same string conversion as a user-supplied value and ends up as Basic.
			authenticationType = this.ReadAuthenticationType("authenticationtype", AuthenticationType.Basic);
			// A missing server key sends an empty string to the base-URL normalizer.
			server = DataUtilities.NormalizeBaseUrl(eik("server", ""), (string)null);
			userId = eik("user id", "");
			authenticationToken = eik("authentication token", "");
			storeId = eik("store id", "");
			clientId = eik("client id", "");
			accessToken = eik("access token", "");
			storeDates = this.a("store dates", false);
		}

		public BigcommerceOptions(BigcommerceOptions other)
			: base(other)
		{
			authenticationType = other.authenticationType;
			server = other.server;
			userId = other.userId;
			authenticationToken = other.authenticationToken;
			storeId = other.storeId;
			clientId = other.clientId;
			accessToken = other.accessToken;
			storeDates = other.storeDates;
		}

		public override object Clone() => new BigcommerceOptions(this);

		/// <summary>
		/// Reads the raw string, using the string form of defaultValue when the key is absent, and
		/// converts it back to the enum.
		/// </summary>
		private AuthenticationType ReadAuthenticationType(string key, AuthenticationType defaultValue) => BigcommerceConnectionStringBuilder.ConvertToAuthenticationType(eik(key, BigcommerceConnectionStringBuilder.AuthenticationTypeToString(defaultValue)));

		public override bool Equals(object obj)
		{
			BigcommerceOptions other = obj as BigcommerceOptions;
			if (other == null)
			{
				return false;
			}
			// Every field takes part, the secret tokens included, so two option sets that differ
			// only in a token are unequal.
			if (base.Equals(obj) && authenticationType == other.authenticationType && server == other.server && userId == other.userId && authenticationToken == other.authenticationToken && storeId == other.storeId && clientId == other.clientId && accessToken == other.accessToken)
			{
				return storeDates == other.storeDates;
			}
			return false;
		}

		public override string ToSafeString(bool hideSecrets)
		{
			// Secrets are hidden only when the caller asks and the ao() check is false; the copy
			// drops the proxy password key and both tokens, and this instance keeps its values.
			if (hideSecrets && !this.ao())
			{
				BigcommerceOptions copy = new BigcommerceOptions(this);
				copy.c(ProxyOptions.j);
				copy.c("authentication token");
				copy.c("access token");
				return copy.ToString();
			}
			// Otherwise the full string, secrets included, comes from base.ToString.
			return base.ToString();
		}

		/// <summary>
		/// ORs together the hash of each field that Equals compares, so equal option sets always
		/// give equal hashes.
		/// </summary>
		public override int GetHashCode() => base.GetHashCode() | ((object)authenticationType).GetHashCode() | server.GetHashCode() | userId.GetHashCode() | authenticationToken.GetHashCode() | storeId.GetHashCode() | clientId.GetHashCode() | accessToken.GetHashCode() | storeDates.GetHashCode();
	}
}
