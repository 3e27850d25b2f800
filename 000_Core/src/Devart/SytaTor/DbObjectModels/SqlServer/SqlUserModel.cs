namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A user of a database.</summary>
  public class SqlUserModel : SqlPrincipalModel
  {
    public SqlUserModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.User, name, null, location)
    {
    }

    public string LoginName { get; set; }

    public bool IsWindowUser { get; set; }

    public string CertificateName { get; set; }

    public string AsymmetricKey { get; set; }

    public string DefaultLanguage { get; set; }

    public string Password { get; set; }

    public bool HasPassword { get; set; }

    public string Sid { get; set; }
  }
}
