namespace Devart.SytaTor
{
  /// <summary>
  /// The object tree of a connection's security objects (logins, users, roles) that the security manager shows.
  /// </summary>
  public interface ISecurityDataConnectionHierarchy : IDataConnectionHierarchy
  {
    /// <summary>The connection's security object, which makes new users and roles.</summary>
    IDbSecurityObject SecurityObject { get; }

    /// <summary>Adds a node for an object created by the manager and answers it.</summary>
    Devart.Shell.INode AddObject(object dbObject);

    /// <summary>Shows the nodes again after their objects' changes were applied on the server.</summary>
    void UpdateNodesAfterApply(System.Collections.Generic.IList<Devart.Shell.INode> nodes);
  }
}
