namespace Devart.SytaTor.Security
{
  /// <summary>
  /// The security objects of a connection (logins, users, roles), made by a provider's connection support.
  /// </summary>
  public abstract class DbSecurity
  {
  }
}
