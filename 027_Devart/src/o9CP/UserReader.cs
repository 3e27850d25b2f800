/*
 * Loads one database user, found by name, into a SqlUserModel. GetQuery tests y9NC(), f9NL() and
 * R9NO() in that order, takes the first that matches, and otherwise falls back to dbo.sysusers.
 * Each query returns a different set of columns, so Read tests the same conditions before reading
 * the optional ones. The user's default schema and the finished model are then passed to c9Nl and
 * s9eA.
 */
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace o9CP
{
	internal class UserReader : l9eq
	{
		private string userName;

		public UserReader(string userName) : base("Users")
		{
			this.userName = userName;
		}

		public override string GetQuery(string name)
		{
			string query;
			if (base.y9NC())
			{
				// This variant has no login_name, default_language or authentication_type column,
				// and it returns NULL certificate and key names.
				query = "SELECT\r\n    dp.name AS name,\r\n    CASE WHEN dp.type IN ('U', 'G') THEN 1 ELSE 0 END AS is_windows_user,\r\n    null AS certificate_name,\r\n    null AS asym_key_name,\r\n    dp.default_schema_name AS default_schema\r\nFROM sys.database_principals AS dp WITH (NOLOCK)\r\nWHERE dp.type IN ('U', 'S', 'G', 'C', 'K') AND dp.name = N{0}";
			}
			else if (base.f9NL())
			{
				// Only this variant returns authentication_type and default_language.
				query = "SELECT\r\n    dp.name AS name,\r\n    CASE WHEN dp.type IN ('U', 'G') THEN 1 ELSE 0 END AS is_windows_user,\r\n    suser_sname(dp.sid) AS login_name,\r\n    cert.name AS certificate_name,\r\n    ak.name AS asym_key_name,\r\n    dp.authentication_type AS authentication_type,\r\n    dp.default_schema_name AS default_schema,\r\n    dp.default_language_name AS default_language\r\nFROM sys.database_principals AS dp WITH (NOLOCK)\r\nLEFT JOIN sys.certificates AS cert  WITH (NOLOCK) ON cert.sid = dp.sid\r\nLEFT JOIN sys.asymmetric_keys AS ak  WITH (NOLOCK) ON ak.sid = dp.sid\r\nWHERE dp.type IN ('U', 'S', 'G', 'C', 'K') AND dp.name = N{0}";
			}
			else if (base.R9NO())
			{
				query = "SELECT\r\n    dp.name AS name,\r\n    CASE WHEN dp.type IN ('U', 'G') THEN 1 ELSE 0 END AS is_windows_user,\r\n    suser_sname(dp.sid) AS login_name,\r\n    cert.name AS certificate_name,\r\n    ak.name AS asym_key_name,\r\n    dp.default_schema_name AS default_schema\r\nFROM sys.database_principals AS dp WITH (NOLOCK)\r\nLEFT JOIN sys.certificates AS cert  WITH (NOLOCK) ON cert.sid = dp.sid\r\nLEFT JOIN sys.asymmetric_keys AS ak  WITH (NOLOCK) ON ak.sid = dp.sid\r\nWHERE dp.type IN ('U', 'S', 'G', 'C', 'K') AND dp.name = N{0}";
			}
			else
			{
				// The sysusers fallback detects Windows accounts through isntuser and isntgroup
				// and has no default schema.
				query = "SELECT\r\n    name,\r\n    CASE WHEN isntuser = 1 OR isntgroup = 1 THEN 1 ELSE 0 END AS is_windows_user,\r\n    suser_sname(sid) AS login_name,\r\n    NULL AS certificate_name,\r\n    NULL AS asym_key_name,\r\n    NULL AS default_schema\r\nFROM dbo.sysusers WITH (NOLOCK)\r\nWHERE issqlrole = 0 AND isapprole = 0 AND name = N{0}";
			}
			return string.Format(query, base.K9N2(this.userName));
		}

		public override void Read(IDataReader reader)
		{
			SqlUserModel sqlUserModel = new SqlUserModel(new ObjectModelName(this.Context.NameConverter), base.w9Ss());
			sqlUserModel.Name = reader.GetString(reader.GetOrdinal("name"));
			// In the catalog queries, is_windows_user is 1 for types 'U' and 'G', so a SQL user of
			// type 'S' gets false.
			sqlUserModel.IsWindowUser = reader.GetInt32(reader.GetOrdinal("is_windows_user")) != 0;
			// login_name is read only when the y9NC() query, which lacks that column, was not
			// used.
			if (!base.y9NC())
			{
				sqlUserModel.LoginName = y9SL.j9Sj<string>(reader, "login_name", string.Empty);
			}
			sqlUserModel.CertificateName = y9SL.j9Sj<string>(reader, "certificate_name", string.Empty);
			sqlUserModel.AsymmetricKey = y9SL.j9Sj<string>(reader, "asym_key_name", string.Empty);
			// The !y9NC() test mirrors GetQuery, where y9NC() takes precedence over f9NL().
			// Because of that, authentication_type and default_language are read only when the
			// f9NL() query ran.
			if (base.f9NL() && !base.y9NC())
			{
				sqlUserModel.DefaultLanguage = y9SL.j9Sj<string>(reader, "default_language", string.Empty);
				// Only database authentication (type 2) is recorded as having a password.
				sqlUserModel.HasPassword = (reader.GetInt32(reader.GetOrdinal("authentication_type")) == 2);
			}
			this.c9Nl(sqlUserModel, y9SL.j9Sj<string>(reader, "default_schema", string.Empty));
			this.s9eA(sqlUserModel, null);
		}
	}
}
