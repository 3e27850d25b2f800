using System;

namespace Devart.Shell
{
  /// <summary>
  /// The id of the MySQL security manager's tool window, which its module and ISecurityManager
  /// wrapper (019) show: the id its control (019's MySqlSecurityManagerControl) is registered under.
  /// </summary>
  internal static partial class Constants
  {
    internal static readonly Guid MySqlSecurityManagerToolWindowGuid = new Guid("{74861448-8EBF-4F36-964E-9D5C287B437F}");
  }
}
