using System;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// A provider's security manager: the tool window of a connection's users, roles and their
  /// privileges.
  /// </summary>
  public interface ISecurityManager
  {
    /// <summary>The connection whose users and privileges are shown.</summary>
    IDataConnectionSupport ConnectionSupport { get; set; }

    /// <summary>The manager's tool window.</summary>
    IToolWindow Window { get; }

    /// <summary>Shows the privileges on the object (a user's or role's own, for a principal).</summary>
    void ShowObjectPrivileges(IDbObject dbObject);
  }
}
