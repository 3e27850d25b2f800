namespace Devart.Data.Marketo
{
  /// <summary>
  /// An error's "code" as the service answers it (a number in a string). The values are the
  /// service's published codes: 602 access token expired, 606 rate limit exceeded (the server is
  /// busy), 608 API temporarily unavailable, 615 concurrent access limit reached, 1018 the action is
  /// refused while a CRM integration is enabled.
  /// </summary>
  internal enum MarketoErrorCode
  {
    AccessTokenExpired = 602,
    ServerBusy = 606,
    ServiceUnavailable = 608,
    ConcurrencyLimitReached = 615,
    CrmNotEnabled = 1018
  }
}
