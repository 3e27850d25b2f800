namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>The algorithms of a symmetric key, as CREATE SYMMETRIC KEY writes them.</summary>
  public enum SymmetricAlgorithm
  {
    DES,
    TRIPLE_DES,
    TRIPLE_DES_3KEY,
    RC2,
    RC4,
    RC4_128,
    DESX,
    AES_128,
    AES_192,
    AES_256
  }
}
