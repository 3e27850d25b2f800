namespace Devart.SytaTor.Security.MySql
{
  /// <summary>
  /// The SSL requirement of a MySQL account (REQUIRE NONE, SSL, X509, or the given cipher, issuer and
  /// subject), in the order of the SSL page's choices.
  /// </summary>
  public enum Authentications
  {
    NotRequired,
    Ssl,
    X509,
    Specified
  }
}
