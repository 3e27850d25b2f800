namespace Devart.SytaTor.MySql
{
  /// <summary>
  /// The MySQL security pages' messages and predefined role names. The string table was not shipped: each
  /// key answers its own name.
  /// </summary>
  internal static class MySqlSR
  {
    internal static string AuthenticationNotRequired { get { return "AuthenticationNotRequired"; } }
    internal static string AuthenticationSpecified { get { return "AuthenticationSpecified"; } }
    internal static string SslOptionsAreNotSet { get { return "SslOptionsAreNotSet"; } }
  }
}
