namespace Devart.Data.Bigcommerce
{
  /// <summary>
  /// Where the store runs, told by the connection's authentication type: a store on premises signs in
  /// with user id and token (basic), a hosted store with client id and access token (OAuth).
  /// </summary>
  internal static class HostingPlatform
  {
    public const AuthenticationType OnPremises = AuthenticationType.Basic;

    public const AuthenticationType Hosted = AuthenticationType.OAuth;
  }
}
