using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.SourceControl.SqlServer;

namespace ServerReaders2
{
  /// <summary>
  /// 021's reader of the server's logins (Queries.Login; on Azure SQL Queries.LoginAzure, the SQL logins): each with
  /// its password hash, SID, default database and language, policy and expiration checks, and the certificate or
  /// asymmetric key a certificate or key login is mapped to; kept under the server.
  /// </summary>
  internal class LoginsReader : CollectionQueryBase
  {
    private IDbObjectModel serverModel;

    public LoginsReader()
      : base("Logins")
    {
    }

    public override string GetQuery(string database)
    {
      return IsAzure() ? Queries.LoginAzure : Queries.Login;
    }

    public override void BeforeFetch()
    {
      base.BeforeFetch();
      serverModel = Context.GetRootModel(DbObjectType.Server);
    }

    public override void Read(IDataReader reader)
    {
      SqlLoginModel login = new SqlLoginModel(new ObjectModelName(Context.NameConverter), GetLocation())
      {
        Name = reader.GetString(reader.GetOrdinal("name")),
        IsHashedPassword = true,
        Password = reader.GetValue(reader.GetOrdinal("password_hash")),
        SID = reader.GetValue(reader.GetOrdinal("sid")),
        DefaultLanguage = DataReaderHelper.GetValueOrDefault<string>(reader, "default_language_name", null),
        CheckPolicy = DataReaderHelper.GetValueOrDefault(reader, "is_policy_checked", false),
        CheckExpiration = DataReaderHelper.GetValueOrDefault(reader, "is_expiration_checked", false)
      };
      string database = DataReaderHelper.GetValueOrDefault<string>(reader, "default_database_name", null);
      if (!string.IsNullOrEmpty(database))
        login.AddReference(CreateLocalReference(database, DbObjectType.Database, "DefaultDatabase"));
      string type = reader.GetString(reader.GetOrdinal("type")).Trim();
      string source = DataReaderHelper.GetValueOrDefault<string>(reader, "sourceName", null);
      if ((type == "C" || type == "K") && !string.IsNullOrEmpty(source))
        login.AddReference(CreateLocalReference(source, type == "C" ? DbObjectType.Certificate : DbObjectType.AsymmetricKey, "Certificate"));
      login.Parent = CreateLocalReference(serverModel.Name, serverModel.Type, "Parent");
      login.RootUID = login.ParentUID = serverModel.UID;
      AddModel(login);
    }
  }
}
