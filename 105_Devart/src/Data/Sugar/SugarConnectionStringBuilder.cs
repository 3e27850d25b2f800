/*
 * Parses and builds Sugar connection strings: server, user id, password and two certificate-check
 * switches, layered on the common SqlShim keywords. A static constructor builds one slot array of
 * canonical names and one alias table that maps every accepted spelling to a slot index. Both are
 * passed to the base, which routes reads, writes and resets to GetAt, SetAt and Reset by that
 * index. Each property setter writes through SetValue as well as its own field, so the parsed
 * string and the typed fields stay in step.
 */
using System.ComponentModel;
using System.Collections;
using System.Data.Common;
using Devart.Common;
using Devart.SSIS;
using Devart.SSIS.Attributes;
using ValueConverter = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter;

namespace Devart.Data.Sugar
{
	internal class SugarConnectionStringBuilder : SqlShimConnectionStringBuilder
	{
		/// <summary>
		/// Slot indices for the keywords this builder adds. They must stay below the 23-slot array
		/// length and must not collide with the slots the common keywords use.
		/// </summary>
		private static class Keywords
		{
			public const int Server = 18;
			public const int UserId = 19;
			public const int Password = 20;
			
			public const int IgnoreUntrusted = 21;
			public const int IgnoreNameMismatch = 22;
		}

		private static readonly string[] validKeywords;
		private static readonly Hashtable keywords;

		private string server;
		private string userId;
		private string password;

		private bool ignoreCertificateUntrusted;
		private bool ignoreCertificateNameMismatch;

		static SugarConnectionStringBuilder()
		{
			// The array has 23 slots. Indices 18 to 22 are filled below, and slots under 18 are
			// not assigned here.
			string[] tmpValidKeywords = new string[23];
			Hashtable tmpKeywords = ConnectionHelper.a(true);
			SqlShimConnectionStringBuilder.AddCommonKeywords(tmpValidKeywords, tmpKeywords);

			tmpValidKeywords[Keywords.Server] = "Server";
			tmpValidKeywords[Keywords.UserId] = "User Id";
			tmpValidKeywords[Keywords.Password] = "Password";
			tmpValidKeywords[Keywords.IgnoreUntrusted] = "Ignore Certificate Untrusted";
			tmpValidKeywords[Keywords.IgnoreNameMismatch] = "Ignore Certificate Name Mismatch";

			// Several aliases share one index, so "Host=x" and "Server=x" both land in slot 18 and
			// set Server. Adding the same alias twice makes Hashtable.Add throw, which fails the
			// type initializer.
			tmpKeywords.Add("Server", Keywords.Server);
			tmpKeywords.Add("Host", Keywords.Server);

			tmpKeywords.Add("User Id", Keywords.UserId);
			tmpKeywords.Add("UserId", Keywords.UserId);
			tmpKeywords.Add("User", Keywords.UserId);
			tmpKeywords.Add("Uid", Keywords.UserId);

			tmpKeywords.Add("Password", Keywords.Password);
			tmpKeywords.Add("Pwd", Keywords.Password);

			tmpKeywords.Add("IgnoreCertificateUntrusted", Keywords.IgnoreUntrusted);
			tmpKeywords.Add("Ignore Certificate Untrusted", Keywords.IgnoreUntrusted);

			tmpKeywords.Add("IgnoreCertificateNameMismatch", Keywords.IgnoreNameMismatch);
			tmpKeywords.Add("Ignore Certificate Name Mismatch", Keywords.IgnoreNameMismatch);

			keywords = tmpKeywords;
			validKeywords = tmpValidKeywords;
		}

		public SugarConnectionStringBuilder()
			: this(null)
		{
		}

		public SugarConnectionStringBuilder(string connectionString)
			: base(validKeywords, keywords)
		{
			// The defaults are empty strings and false, never null, so getters return non-null
			// text even when the keyword is absent.
			server = "";
			userId = "";
			password = "";
			ignoreCertificateUntrusted = false;
			ignoreCertificateNameMismatch = false;

			// A null or empty string skips parsing entirely and keeps the defaults.
			if (connectionString != null && connectionString != "")
				ConnectionString = connectionString;
		}

		#region Server name and login info

		[DisplayName("Server"), Category("Login"), LocalizedDescription("SugarConnectionString_Server")]
		[RefreshProperties(RefreshProperties.All)]
		public string Server
		{
			get { return server; }
			set
			{
				// SetValue goes first, so the base keyword store holds the same value as the
				// field. Assigning only the field would leave ConnectionString stale.
				SetValue("Server", value);
				server = value;
			}
		}

		[DisplayName("User Id"), Category("Login"), LocalizedDescription("SugarConnectionString_User")]
		[RefreshProperties(RefreshProperties.All)]
		public string UserId
		{
			get { return userId; }
			set
			{
				SetValue("User Id", value);
				userId = value;
			}
		}


		[DisplayName("Password"), Category("Login"), global::Devart.Common.Devart.Data.SqlShim1294312.LocalizedDescription("DbConnection_Password")]
		[RefreshProperties(RefreshProperties.All), PasswordPropertyText(true)]
		public string Password
		{
			get { return password; }
			set
			{
				SetValue("Password", value);
				password = value;
			}
		}

		[DisplayName("Ignore Certificate Untrusted"), Category("Login"), LocalizedDescription("SugarConnectionStringBuilder_IgnoreCertificateUntrusted")]
		[RefreshProperties(RefreshProperties.All)]
		public bool IgnoreCertificateUntrusted
		{
			get { return ignoreCertificateUntrusted; }
			set
			{
				SetValue("Ignore Certificate Untrusted", value);
				ignoreCertificateUntrusted = value;
			}
		}

		[DisplayName("Ignore Certificate Name Mismatch"), Category("Login"), LocalizedDescription("SugarConnectionStringBuilder_IgnoreCertificateNameMismatch")]
		[RefreshProperties(RefreshProperties.All)]
		public bool IgnoreCertificateNameMismatch
		{
			get { return ignoreCertificateNameMismatch; }
			set
			{
				SetValue("Ignore Certificate Name Mismatch", value);
				ignoreCertificateNameMismatch = value;
			}
		}

		#endregion

		/// <summary>
		/// With loginOnly set, two builders count as equal only if the password matches exactly and
		/// user, server and both certificate switches agree. User and server are compared through
		/// ConnectionHelper.AreEqual with true. Without loginOnly, the base comparison over the
		/// whole builder decides. A builder of any other type is never equivalent.
		/// </summary>
		public override bool EquivalentTo(ConnectionStringBuilderBase connectionStringBuilder, bool loginOnly)
		{
			SugarConnectionStringBuilder builder = connectionStringBuilder as SugarConnectionStringBuilder;
			if (builder == null)
				return false;

			if (loginOnly)
			{
				return
					Password == builder.Password &&
					ConnectionHelper.AreEqual(UserId, builder.UserId, true) &&
					ConnectionHelper.AreEqual(Server, builder.Server, true) &&
					IgnoreCertificateUntrusted == builder.IgnoreCertificateUntrusted &&
					IgnoreCertificateNameMismatch == builder.IgnoreCertificateNameMismatch;
			}
			else
				return base.EquivalentTo((DbConnectionStringBuilder)connectionStringBuilder);
		}

		#region Protected members

		protected override object GetAt(int index)
		{
			// Returns the typed property for this builder's own slots. Every other index goes to
			// the base.
			switch (index)
			{
				case Keywords.Server:
					return Server;
				case Keywords.UserId:
					return UserId;
				case Keywords.Password:
					return Password;
				case Keywords.IgnoreUntrusted:
					return IgnoreCertificateUntrusted;
				case Keywords.IgnoreNameMismatch:
					return IgnoreCertificateNameMismatch;
				default:
					return base.GetAt(index);
			}
		}

		/// <summary>
		/// Raw values are converted to text or bool and then assigned through the properties. That
		/// way SetValue runs and the keyword store is updated along with the field.
		/// </summary>
		protected override void SetAt(int index, string keyword, object value)
		{
			switch (index)
			{
				case Keywords.Server:
					Server = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
					break;
				case Keywords.UserId:
					UserId = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
					break;
				case Keywords.Password:
					Password = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
					break;
				case Keywords.IgnoreUntrusted:
					IgnoreCertificateUntrusted = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToBool(value);
					break;
				case Keywords.IgnoreNameMismatch:
					IgnoreCertificateNameMismatch = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToBool(value);
					break;
				default:
					base.SetAt(index, keyword, value); break;
			}
		}

		protected override void Reset(int index)
		{
			// Reset writes the fields directly without SetValue. It restores the same defaults as
			// the constructor: empty text and false.
			switch (index)
			{
				case Keywords.Server:
					server = "";
					break;
				case Keywords.UserId:
					userId = "";
					break;
				case Keywords.Password:
					password = "";
					break;
				case Keywords.IgnoreUntrusted:
					ignoreCertificateUntrusted = false;
					break;
				case Keywords.IgnoreNameMismatch:
					ignoreCertificateNameMismatch = false;
					break;
				default:
					base.Reset(index);
					break;
			}
		}

		#endregion
	}
}
