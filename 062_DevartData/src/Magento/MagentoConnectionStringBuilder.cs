/*
 * Exposes Magento login settings as a connection string builder. Each of User, API Key and Domain
 * owns one slot in a keyword array, and every accepted alias maps to that slot's index. GetAt,
 * SetAt and Reset handle these three indices and pass any other index to the base.
 */
using Devart.Common;
using System;
using System.Collections;
using System.ComponentModel;

namespace Devart.Data.Magento
{
	[System.Reflection.Obfuscation]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1010:CollectionsShouldImplementGenericInterface")]
	public class MagentoConnectionStringBuilder : SqlShimConnectionStringBuilder
	{
		/// <summary>
		/// Indices 15 to 17 are the last three slots of the 18-entry keyword array, which is handed
		/// to AddCommonKeywords before these entries are set.
		/// </summary>
		private static class Keywords
		{
			public const int User = 15;
			public const int APIKey = 16;
			public const int Domain = 17;
		}

		static readonly string[] validKeywords;
		static readonly Hashtable keywords;

		static MagentoConnectionStringBuilder()
		{
			String[] tmpKeywords = new String[18];
			Hashtable tmpHashtable = Utils.CreateHashtable(true);

			AddCommonKeywords(tmpKeywords, tmpHashtable);

			tmpKeywords[Keywords.User] = "User";
			tmpKeywords[Keywords.APIKey] = "API Key";
			tmpKeywords[Keywords.Domain] = "Domain";

			// All aliases resolve to the same index, so "User Name" and "UserName" both reach the
			// User property.
			tmpHashtable["User"] = Keywords.User;
			tmpHashtable["UserName"] = Keywords.User;
			tmpHashtable["User Name"] = Keywords.User;

			tmpHashtable["APIKey"] = Keywords.APIKey;
			tmpHashtable["API Key"] = Keywords.APIKey;

			tmpHashtable["Domain"] = Keywords.Domain;
			tmpHashtable["DomainName"] = Keywords.Domain;
			tmpHashtable["Domain Name"] = Keywords.Domain;

			keywords = tmpHashtable;
			validKeywords = tmpKeywords;
		}
		
		public MagentoConnectionStringBuilder() 
			: this(null)
		{
		}

		public MagentoConnectionStringBuilder(string connectionString) 
			: base(validKeywords, keywords)
		{
			user = string.Empty;
			apiKey = string.Empty;
			domain = string.Empty;

			// Null or empty input keeps the three fields empty; any other string is assigned
			// through ConnectionString.
			if (connectionString != null && connectionString != "")
				ConnectionString = connectionString;
		}

		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Domain")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "string")]
		[Category("Login")]
		[ResDescription("MagentoConnectionString_Domain")]
		public string Domain
		{
			get { return domain; }
			set
			{
				// SetValue runs before the field is written, so if it throws, the field keeps its
				// old value.
				SetValue("Domain", value);
				domain = value;
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("User")]
		[Category("Login")]
		[ResDescription("MagentoConnectionString_User")]
		public string User
		{
			get { return user; }
			set
			{
				SetValue("User", value);
				user = value;
			}
		}

		[DisplayName("API Key")]
		[ResDescription("MagentoConnectionString_APIKey")]
		[RefreshProperties(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		[Category("Login")]
		public string APIKey
		{
			get { return apiKey; }
			set
			{
				SetValue("API Key", value);
				apiKey = value;
			}
		}

		public override bool EquivalentTo(Devart.Common.DbConnectionStringBuilder connectionStringBuilder, bool loginOnly)
		{
			MagentoConnectionStringBuilder connectionStringBase = connectionStringBuilder as MagentoConnectionStringBuilder;
			if (connectionStringBase == null) 
				return false;
			// With loginOnly, only the three login values count: the API key must match exactly
			// with ==, while User and Domain go through Utils.Compare with its flag set to true.
			if (loginOnly) 
				return APIKey == connectionStringBase.APIKey && Utils.Compare(User, connectionStringBase.User, true) && Utils.Compare(Domain, connectionStringBase.Domain, true);
			// Without loginOnly, the comparison is left to the base overload that takes no flag.
			return base.EquivalentTo(connectionStringBuilder);
		}

		protected override object GetAt(int index)
		{
			switch (index)
			{
				case Keywords.User: return User;
				case Keywords.APIKey: return APIKey;
				case Keywords.Domain: return Domain;
				default: return base.GetAt(index);
			}
		}

		protected override void SetAt(int index, string keyword, object value)
		{
			switch (index)
			{
				// The value is converted to a string and goes through the property setter, so
				// SetValue is called as well.
				case Keywords.User: User = ap.ConvertToString(value); break;
				case Keywords.APIKey: APIKey = ap.ConvertToString(value); break;
				case Keywords.Domain: Domain = ap.ConvertToString(value); break;
				default: base.SetAt(index, keyword, value); break;
			}
		}

		protected override void Reset(int index)
		{
			switch (index)
			{
				// Reset clears the field directly, without calling SetValue.
				case Keywords.User: user = string.Empty; break;
				case Keywords.APIKey: apiKey = string.Empty; break;
				case Keywords.Domain: domain = string.Empty; break;
				default: base.Reset(index); break;
			}
		}

		string user;
		string apiKey;
		string domain;
	}
}
