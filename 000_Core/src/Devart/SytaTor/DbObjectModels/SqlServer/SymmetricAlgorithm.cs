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
    AES_256,
    Rijndael,
    Unspecified,
    Triple_DES = TRIPLE_DES,
    Triple_DES_3KEY = TRIPLE_DES_3KEY,
    Aes_128 = AES_128,
    Aes_192 = AES_192,
    Aes_256 = AES_256
  }
}
