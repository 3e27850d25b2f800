/*
 * Holds the parsed login settings of a Magento connection. The constructor reads domain, user and
 * api key from the connection string through a synonym table that maps each accepted spelling to
 * one canonical key, and any key that is absent becomes an empty string. Clone and the copy
 * constructor carry all three values over, and Equals and UsersConnectionString build on the base
 * options.
 */
using System;
using System.Collections;
using System.Linq;
using Devart.Common;

namespace Devart.Data.Magento
{
	internal sealed class MagentoConnectionOptions : SqlShimConnectionOptions
	{
		public MagentoConnectionOptions(MagentoConnectionOptions from)
			: base(from)
		{
			user = from.user;
			apiKey = from.apiKey;
			domain = from.domain;
		}

		/// <summary>
		/// parseSynonyms is filled by the static constructor, which C# runs before the first
		/// instance is built, so the table is ready when it is passed to the base.
		/// </summary>
		public MagentoConnectionOptions(string connectionString)
		: base(connectionString, parseSynonyms)
		{
			domain = ConvertValueToString("domain", string.Empty);
			user = ConvertValueToString("user", string.Empty);
			apiKey = ConvertValueToString("api key", string.Empty);
		}

		public override object Clone()
		{
			return new MagentoConnectionOptions(this);
		}

		public string User
		{
			get { return user; }
		}

		public string APIKey
		{
			get { return apiKey; }
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "string")]
		public string Domain
		{
			get { return domain; }
		}

		public override bool Equals(object obj)
		{
			MagentoConnectionOptions options = obj as MagentoConnectionOptions;
			if (options == null) 
				return false;
			else 
				return base.Equals(obj) && user == options.user && domain == options.domain && apiKey == options.apiKey;
		}

		public override string UsersConnectionString(bool hidePassword)
		{
			// When the password may not be kept, the api key is removed from a copy, so the
			// returned string omits it and this instance keeps its value.
			if (hidePassword && !HasPersistablePassword)
			{
				MagentoConnectionOptions options = new MagentoConnectionOptions(this);
				return options.RemoveParameter("api key");
			}
			return base.ToString();
		}

		public override int GetHashCode()
		{
			return base.GetHashCode() | user.GetHashCode() | domain.GetHashCode() | apiKey.GetHashCode();
		}

		static MagentoConnectionOptions()
		{
			parseSynonyms = Utils.CreateHashtable(true);
			SqlShimConnectionOptions.AddCommonSynonyms(parseSynonyms);
			parseSynonyms.Add("domain", "domain");
			parseSynonyms.Add("domainname", "domain");
			parseSynonyms.Add("domain name", "domain");
			parseSynonyms.Add("user", "user");
			parseSynonyms.Add("user name", "user");
			parseSynonyms.Add("username", "user");
			parseSynonyms.Add("apikey", "api key");
			parseSynonyms.Add("api key", "api key");
		}

		static readonly Hashtable parseSynonyms;

		string domain;
		string user;
		string apiKey;
	}
}
