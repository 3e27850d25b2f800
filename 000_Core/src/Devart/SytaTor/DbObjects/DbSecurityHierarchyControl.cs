using System;
using Devart.SytaTor.UI.Tree;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>The security manager's tree of a connection's users, roles and their objects: a hierarchy control.</summary>
  public class DbSecurityHierarchyControl : HierarchyControl
  {
  }
}
