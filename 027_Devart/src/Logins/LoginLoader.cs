/*
 * Loads one login, selected by name, as a SqlLoginModel placed under the root server model.
 * GetQuery picks one of two catalog queries through the compatibility checks and inserts the
 * escaped name. Read then builds the login with its settings and a default-database reference, and
 * adds a certificate or asymmetric key reference for type C or K logins. BeforeFetch must precede
 * Read, which uses the cached server model as the parent.
 */
using System;
using System.Data;

using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace Logins
{
	
	internal class LoginLoader : ObjectLoaderBase
	{
		/// <summary>
		/// Root server model set by BeforeFetch; Read uses its name and type for each login's
		/// Parent reference.
		/// </summary>
		private IDbObjectModel serverModel;
		private string loginName;
		
		public LoginLoader(string loginName)
			: base("Login")
		{
			this.loginName = loginName;
		}

		
		public override void BeforeFetch()
		{
			base.BeforeFetch();
			serverModel = Context.GetRootModel(DbObjectType.Server);
		}

		public override string GetQuery(string connectionString)
		{
			string query;
			if (IsZeroCompat())
			{
				// Reads sys.sql_logins alone and returns an empty sourceName, so Read never adds a
				// certificate or key reference for rows from this query.
				query = @"SELECT 
  logins.name,
  logins.principal_id,
  logins.sid,
  logins.type,
  logins.type_desc,
  logins.is_disabled,
  logins.create_date,
  logins.modify_date,
  logins.default_database_name,
  logins.default_language_name,
  COALESCE(logins.is_policy_checked, 0) as is_policy_checked,
  COALESCE(logins.is_expiration_checked, 0) as is_expiration_checked,
  logins.password_hash,
  '' as sourceName
FROM 
  sys.sql_logins logins
WHERE
  logins.name = N{0}
ORDER BY
  logins.name";
			}

			else if (Is80Compat())
				
			{
				// Reads server principals other than types G and R, left-joined by principal_id or
				// sid; sourceName holds the certificate name for type C, the key name for K,
				// otherwise empty.
				query = @"SELECT
  princ.name,
  princ.sid,
  princ.type,
  princ.default_database_name,
  princ.default_language_name,
  COALESCE(logins.is_policy_checked, 0) as is_policy_checked,
  COALESCE(logins.is_expiration_checked, 0) as is_expiration_checked,
 
  logins.password_hash,
  princ.is_disabled,
  CASE princ.type
  WHEN 'C' THEN certs.name
  WHEN 'K' THEN asm_keys.name
   ELSE ''
END as sourceName
FROM 
  sys.server_principals princ
LEFT JOIN
  sys.sql_logins logins
ON
  princ.principal_id = logins.principal_id
LEFT JOIN 
  sys.asymmetric_keys asm_keys
ON 
  princ.sid = asm_keys.sid
LEFT JOIN 
  sys.certificates certs
ON 
  princ.sid = certs.sid
WHERE 
  princ.type <> 'G' AND princ.type <> 'R'
  AND princ.name = N{0}
ORDER BY
  princ.name";
			}			
			else
			{
				throw new NotSupportedException();
			}
			// The escaped name fills the N{0} slot, forming an nvarchar literal in the WHERE
			// clause.
			return string.Format(query, EscapeString(loginName));
		}

		
		public override void Read(IDataReader dataReader)
		{
			// The password column holds a hash, hence IsHashedPassword. COALESCE in both queries
			// keeps the policy and expiration flags non-NULL for GetBoolean.
			var iModel = new SqlLoginModel(new ObjectModelName(Context.NameConverter), GetLocation())
			             	{
			             		IsHashedPassword = true,
			             		Password = dataReader.GetValue(dataReader.GetOrdinal("password_hash")),
			             		SID = dataReader.GetValue(dataReader.GetOrdinal("sid")),
			             		DefaultLanguage = dataReader.GetString(dataReader.GetOrdinal("default_language_name")),
			             		CheckPolicy = dataReader.GetBoolean(dataReader.GetOrdinal("is_policy_checked")),
			             		CheckExpiration = dataReader.GetBoolean(dataReader.GetOrdinal("is_expiration_checked"))
			             	};

			iModel.AddReference(CreateReference(dataReader.GetString(dataReader.GetOrdinal("default_database_name")), DbObjectType.Database, "DefaultDatabase", GetLocation()));

			var loginType = dataReader.GetString(dataReader.GetOrdinal("type"));
			// Type C maps to a Certificate reference and K to an AsymmetricKey reference, both
			// under the reference name "Certificate"; a NULL or empty sourceName adds nothing.
			if (loginType == "C" || loginType == "K")
			{
				var sourceOrdinal = dataReader.GetOrdinal("sourceName");
				var sourceName = dataReader.IsDBNull(sourceOrdinal) ? null : dataReader.GetString(sourceOrdinal);
				if (!string.IsNullOrEmpty(sourceName))
				{
					iModel.AddReference(CreateReference(sourceName, (loginType == "C" ? DbObjectType.Certificate : DbObjectType.AsymmetricKey),
					                               "Certificate", GetLocation()));
				}

			}
			iModel.Parent = CreateLocalReference(serverModel.Name, serverModel.Type, "Parent");
			AddModel(iModel, null);
		}
		
	}
}
