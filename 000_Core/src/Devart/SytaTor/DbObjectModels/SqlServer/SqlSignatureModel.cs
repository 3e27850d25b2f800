namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A signature added to a module by a certificate or asymmetric key.</summary>
  public class SqlSignatureModel : DbObjectModel
  {
    public SqlSignatureModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.Signature, name, null, location)
    {
    }

    public bool IsCounter { get; set; }

    public System.Collections.Generic.List<CryptoSpecItem> CryptoList { get; } = new System.Collections.Generic.List<CryptoSpecItem>();
  }
}
