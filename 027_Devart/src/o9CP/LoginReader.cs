/*
 * Loads one login, found by name, into a SqlLoginModel under the server model. When y9NC() is
 * true, GetQuery reads sys.sql_logins alone. Otherwise it requires R9NO() and reads
 * sys.server_principals joined to sql_logins, certificates and asymmetric keys. Read builds the
 * model from the matching row and adds references to the default database and, for certificate or
 * key logins, to the source object. It then parents the model to the server model that BeforeFetch
 * stored.
 */
using System;
using System.Data;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace o9CP
{
	internal class LoginReader : M9Ni
	{
		private IDbObjectModel serverModel;

		private string loginName;

		public LoginReader(string loginName) : base("Login")
		{
			this.loginName = loginName;
		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			// Read uses this model for the Parent reference, so BeforeFetch must run first.
			this.serverModel = this.Context.GetRootModel(global::Devart.SytaTor.DbObjectType.Server);
		}

		public override string GetQuery(string name)
		{
			string query;
			if (base.y9NC())
			{
				// COALESCE turns NULL policy and expiration flags into 0 so that Read's GetBoolean
				// calls get a value. sourceName is a constant empty string in this variant.
				query = "SELECT\r\n  logins.name,\r\n  logins.principal_id,\r\n  logins.sid,\r\n  logins.type,\r\n  logins.type_desc,\r\n  logins.is_disabled,\r\n  logins.create_date,\r\n  logins.modify_date,\r\n  logins.default_database_name,\r\n  logins.default_language_name,\r\n  COALESCE(logins.is_policy_checked, 0) as is_policy_checked,\r\n  COALESCE(logins.is_expiration_checked, 0) as is_expiration_checked,\r\n  logins.password_hash,\r\n  '' as sourceName\r\nFROM\r\n  sys.sql_logins logins WITH (NOLOCK)\r\nWHERE logins.name = N{0}\r\nORDER BY\r\n  logins.name";
			}
			else
			{
				if (!base.R9NO())
				{
					throw new NotSupportedException();
				}
				// Windows groups ('G') and server roles ('R') are excluded. sourceName is the
				// certificate name for type 'C', the asymmetric key name for 'K', and ''
				// otherwise.
				query = "SELECT\r\n  princ.name,\r\n  princ.sid,\r\n  princ.type,\r\n  princ.default_database_name,\r\n  princ.default_language_name,\r\n  COALESCE(logins.is_policy_checked, 0) as is_policy_checked,\r\n  COALESCE(logins.is_expiration_checked, 0) as is_expiration_checked,\r\n  logins.password_hash,\r\n  princ.is_disabled,\r\n  CASE princ.type\r\n  WHEN 'C' THEN certs.name\r\n  WHEN 'K' THEN asm_keys.name\r\n   ELSE ''\r\nEND as sourceName\r\nFROM\r\n  sys.server_principals princ WITH (NOLOCK)\r\nLEFT JOIN\r\n  sys.sql_logins logins WITH (NOLOCK)\r\nON\r\n  princ.principal_id = logins.principal_id\r\nLEFT JOIN\r\n  sys.asymmetric_keys asm_keys WITH (NOLOCK)\r\nON \r\n  princ.sid = asm_keys.sid\r\nLEFT JOIN\r\n  sys.certificates certs WITH (NOLOCK)\r\nON \r\n  princ.sid = certs.sid\r\nWHERE\r\n  princ.type <> 'G' AND princ.type <> 'R'\r\n  AND princ.name = N{0}\r\nORDER BY\r\n  princ.name";
			}
			// Both templates place {0} after an N prefix, and the value inserted is K9N2 applied
			// to the login name.
			return string.Format(query, base.K9N2(this.loginName));
		}

		public override void Read(IDataReader reader)
		{
			// IsHashedPassword is set because Password holds the password_hash column rather than
			// clear text.
			SqlLoginModel sqlLoginModel = new SqlLoginModel(new ObjectModelName(this.Context.NameConverter), base.w9Ss())
			{
				IsHashedPassword = true,
				Password = reader.GetValue(reader.GetOrdinal("password_hash")),
				SID = reader.GetValue(reader.GetOrdinal("sid")),
				DefaultLanguage = reader.GetString(reader.GetOrdinal("default_language_name")),
				CheckPolicy = reader.GetBoolean(reader.GetOrdinal("is_policy_checked")),
				CheckExpiration = reader.GetBoolean(reader.GetOrdinal("is_expiration_checked"))
			};
			sqlLoginModel.AddReference(base.y9SM(reader.GetString(reader.GetOrdinal("default_database_name")), global::Devart.SytaTor.DbObjectType.Database, "DefaultDatabase", base.w9Ss()));
			string loginType = reader.GetString(reader.GetOrdinal("type"));
			// Only certificate ('C') and asymmetric key ('K') logins get a source reference, and
			// an empty sourceName adds none. Both kinds use the reference name "Certificate".
			if (loginType == "C" || loginType == "K")
			{
				string sourceName = reader.GetString(reader.GetOrdinal("sourceName"));
				if (!string.IsNullOrEmpty(sourceName))
				{
					sqlLoginModel.AddReference(base.y9SM(sourceName, (loginType == "C") ? global::Devart.SytaTor.DbObjectType.Certificate : global::Devart.SytaTor.DbObjectType.AsymmetricKey, "Certificate", base.w9Ss()));
				}
			}
			sqlLoginModel.Parent = base.G9SX(this.serverModel.Name, this.serverModel.Type, "Parent");
			base.e9SK(sqlLoginModel, null);
		}
	}
}
