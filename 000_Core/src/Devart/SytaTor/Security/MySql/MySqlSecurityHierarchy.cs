using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor.Security.MySql
{
  /// <summary>
  /// The MySQL security manager's tree of a connection (resolved from the MySQL container with the connection): the
  /// connection's security object, read in the background, is its root.
  /// </summary>
  public class MySqlSecurityHierarchy : DataConnectionHierarchy, ISecurityDataConnectionHierarchy
  {
    public MySqlSecurityHierarchy(IDataConnectionSupport connectionSupport)
      : base(connectionSupport, true)
    {
      SecurityObject = ServiceManager.GetContainer(Constants.MySqlProviderId).Resolve<IDbSecurityObject>(connectionSupport, connectionSupport.ServerInformation);
    }

    public IDbSecurityObject SecurityObject { get; private set; }

    protected override object RootObject
    {
      get { return SecurityObject; }
    }

    public void UpdateNodesAfterApply(IList<INode> nodes)
    {
      foreach (INode node in nodes)
        UpdateNodeStatus(node);
    }
  }
}
