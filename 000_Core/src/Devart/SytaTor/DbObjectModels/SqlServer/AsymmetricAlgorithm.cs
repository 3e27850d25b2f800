namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>The algorithms of an asymmetric key, as CREATE ASYMMETRIC KEY writes them.</summary>
  public enum AsymmetricAlgorithm
  {
    RSA_512,
    RSA_1024,
    RSA_2048,
    RSA_3072,
    RSA_4096
  }
}
