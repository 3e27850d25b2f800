namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A key or certificate that signs a module, and its password.</summary>
  public class CryptoSpecItem
  {
    public IDbObjectReference Encryptor { get; set; }

    public CryptoSpec Specification { get; set; }

    public string Password { get; set; }
  }
}
