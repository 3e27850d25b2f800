namespace Devart.Security.Ssh
{
  /// <summary>The key exchange methods of an SSH session.</summary>
  internal enum KeyExchangeAlgorithm
  {
    DiffieHellGroup1SHA1,
    DiffieHellGroup14SHA1,
    DiffieHellGroupExchangeSHA1,
    DiffieHellGroupExchangeSHA256
  }
}
