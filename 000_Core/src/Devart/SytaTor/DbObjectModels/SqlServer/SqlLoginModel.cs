namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A login of the server: its password or the certificate, key or credential it is mapped to, and its policies.</summary>
  public class SqlLoginModel : DbObjectModel
  {
    public SqlLoginModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.Login, name, null, location)
    {
    }

    public object Password { get; set; }

    public bool IsHashedPassword { get; set; }

    public bool MustChange { get; set; }

    public object SID { get; set; }

    public string DefaultLanguage { get; set; }

    public bool CheckPolicy { get; set; }

    public bool CheckExpiration { get; set; }
  }
}
