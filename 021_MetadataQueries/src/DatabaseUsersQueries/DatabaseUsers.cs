/*
 * Loads the database's users from a catalog query and turns each row into a SqlUserModel attached
 * to the database. GetQuery picks one of four SELECTs from the server checks. Every variant
 * returns name, is_windows_user, certificate_name, asym_key_name and default_schema. login_name,
 * authentication_type and default_language appear only in some variants. Read repeats the same
 * checks to decide which of those optional columns it touches, so the branch conditions in both
 * methods must stay in step whenever a column is added or removed.
 */
#region Using Directives

using System.Data;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using MetadataQueries.Base;

#endregion

namespace DatabaseUsersQueries
{
  internal class DatabaseUsers : DatabaseChildQuery
  {
    public DatabaseUsers()
      : base("Users")
    {
    }

    public override string GetQuery(string databaseName)
    {
      // The Azure check runs first, so it wins even when the 2012 check would also pass. This
      // variant has no login_name, authentication_type or default_language, and Read skips them
      // under the same condition.
      if (CheckSqlServerAzure())
      {
        return
@"SELECT
    dp.name AS name,
    CASE WHEN dp.type IN ('U', 'G') THEN 1 ELSE 0 END AS is_windows_user,
    null AS certificate_name,
    null AS asym_key_name,
    dp.default_schema_name AS default_schema
FROM sys.database_principals AS dp WITH (NOLOCK)
WHERE dp.type IN ('U', 'S', 'G', 'C', 'K')";
      }

      // Only this variant returns authentication_type and default_language, which Read needs for
      // HasPassword and DefaultLanguage.
      if (CheckSqlServer2012())
      {
        return
@"SELECT
    dp.name AS name,
    CASE WHEN dp.type IN ('U', 'G') THEN 1 ELSE 0 END AS is_windows_user,
    suser_sname(dp.sid) AS login_name,
    cert.name AS certificate_name,
    ak.name AS asym_key_name,
    dp.authentication_type AS authentication_type,
    dp.default_schema_name AS default_schema,
    dp.default_language_name AS default_language
FROM sys.database_principals AS dp WITH (NOLOCK)
LEFT JOIN sys.certificates AS cert  WITH (NOLOCK) ON cert.sid = dp.sid
LEFT JOIN sys.asymmetric_keys AS ak  WITH (NOLOCK) ON ak.sid = dp.sid
WHERE dp.type IN ('U', 'S', 'G', 'C', 'K')";
      }

      if (CheckSqlServer2005())
      {
        return
@"SELECT
    dp.name AS name,
    CASE WHEN dp.type IN ('U', 'G') THEN 1 ELSE 0 END AS is_windows_user,
    suser_sname(dp.sid) AS login_name,
    cert.name AS certificate_name,
    ak.name AS asym_key_name,
    dp.default_schema_name AS default_schema
FROM sys.database_principals AS dp WITH (NOLOCK)
LEFT JOIN sys.certificates AS cert  WITH (NOLOCK) ON cert.sid = dp.sid
LEFT JOIN sys.asymmetric_keys AS ak  WITH (NOLOCK) ON ak.sid = dp.sid
WHERE dp.type IN ('U', 'S', 'G', 'C', 'K')";
      }

      // The fallback reads dbo.sysusers and drops SQL roles and application roles. It returns NULL
      // for certificate, key and schema, so Read passes string.Empty as the default for those
      // columns.
      return
@"SELECT
    name,
    CASE WHEN isntuser = 1 OR isntgroup = 1 THEN 1 ELSE 0 END AS is_windows_user,
    suser_sname(sid) AS login_name,
    NULL AS certificate_name,
    NULL AS asym_key_name,
    NULL AS default_schema
FROM dbo.sysusers WITH (NOLOCK)
WHERE issqlrole = 0 AND isapprole = 0";
    }

    public override void Read(IDataReader reader)
    {
      SqlUserModel user = new SqlUserModel(
        new ObjectModelName(Context.NameConverter), GetNextFolderName());

      user.Name = reader.GetString(reader.GetOrdinal("name"));
      // Every variant computes is_windows_user as 1 or 0 in SQL, so GetInt32 works for all of
      // them, and any nonzero value maps to true.
      user.IsWindowUser = reader.GetInt32(reader.GetOrdinal("is_windows_user")) != 0;

      if (!CheckSqlServerAzure())
      {
        user.LoginName = DataReaderHelper.GetValue<string>(reader, "login_name", string.Empty);
      }

      user.CertificateName = DataReaderHelper.GetValue<string>(reader, "certificate_name", string.Empty);
      user.AsymmetricKey = DataReaderHelper.GetValue<string>(reader, "asym_key_name", string.Empty);

      // This mirrors GetQuery: only a non-Azure 2012 connection gets the query that includes these
      // two columns.
      if (CheckSqlServer2012() && !CheckSqlServerAzure())
      {
        user.DefaultLanguage = DataReaderHelper.GetValue<string>(reader, "default_language", string.Empty);
        // Only database authentication (type 2) counts as having a password.
        user.HasPassword = (reader.GetInt32(reader.GetOrdinal("authentication_type")) == 2) ? true : false;
      }

      // default_schema is NULL in the fallback query, so string.Empty is passed as the default.
      SetDefaultSchema(user, DataReaderHelper.GetValue<string>(reader, "default_schema", string.Empty));

      SetDatabaseParent(user, null);
    }
  }
}
