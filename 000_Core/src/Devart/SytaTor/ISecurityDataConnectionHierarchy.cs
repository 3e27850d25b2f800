namespace Devart.SytaTor
{
  /// <summary>
  /// The object tree of a connection's security objects (logins, users, roles) that the security manager shows.
  /// </summary>
  public interface ISecurityDataConnectionHierarchy : IDataConnectionHierarchy
  {
  }
}
