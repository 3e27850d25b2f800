namespace Devart.Security.Ssh
{
  /// <summary>The ciphers of an SSH session and of key files (the upper-case names are second names of the same ciphers).</summary>
  internal enum CipherAlgorithm
  {
    TripleDesCbc,
    TDES = TripleDesCbc,
    BlowfishCbc,
    Blowfish = BlowfishCbc,
    Aes128Cbc,
    AES128CBC = Aes128Cbc,
    Aes192Cbc,
    AES192CBC = Aes192Cbc,
    Aes256Cbc,
    AES256CBC = Aes256Cbc,
    Aes128Ctr,
    AES128CTR = Aes128Ctr,
    Aes192Ctr,
    AES192CTR = Aes192Ctr,
    Aes256Ctr,
    AES256CTR = Aes256Ctr
  }
}
