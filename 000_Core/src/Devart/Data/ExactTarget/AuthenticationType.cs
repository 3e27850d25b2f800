namespace Devart.Data.ExactTarget
{
  /// <summary>
  /// How the ExactTarget connection signs in: with a user name and password, or as an App Center
  /// client (client id and secret for a token). The builder reads and writes it by name or as 0/1.
  /// </summary>
  public enum AuthenticationType
  {
    UserNamePassword = 0,
    AppCenterClient = 1
  }
}
