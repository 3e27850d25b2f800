namespace Devart.Cryptography.PKI
{
  /// <summary>The public key algorithms of SSH keys.</summary>
  internal enum PublicKeyAlgorithm
  {
    RSA,
    DSA
  }
}
