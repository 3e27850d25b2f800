namespace Devart.Data.MailChimp
{
  /// <summary>
  /// The service API a MailChimp connection talks to (the "API Version" setting, v2 by default):
  /// MailChimpProviderFactory opens the Devart.Data.MailChimpV2 connection for value 0 and the
  /// current one for any other.
  /// </summary>
  public enum APIVersion
  {
    v2 = 0,
    v3 = 1
  }
}
