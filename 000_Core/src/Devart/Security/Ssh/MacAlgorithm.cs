namespace Devart.Security.Ssh
{
  /// <summary>The message authentication codes of an SSH session (the upper-case names are second names).</summary>
  internal enum MacAlgorithm
  {
    HmacSha1,
    HMAC_SHA1 = HmacSha1,
    HmacSha256,
    HMAC_SHA256 = HmacSha256,
    HmacSha512,
    HMAC_SHA512 = HmacSha512
  }
}
