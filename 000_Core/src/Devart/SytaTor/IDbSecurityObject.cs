namespace Devart.SytaTor
{
  /// <summary>
  /// The security object of a connection (its logins, users, roles and their privileges), which a
  /// provider registers in its container and the security manager resolves once per connection,
  /// with the connection and its server information.
  /// </summary>
  public interface IDbSecurityObject
  {
    /// <summary>A new, not yet created object of the type (a user, a role) on the connection.</summary>
    IDbObject CreateDbObject(string objectType);
  }
}
