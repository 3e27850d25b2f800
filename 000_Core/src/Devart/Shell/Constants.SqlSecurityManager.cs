using System;

namespace Devart.Shell
{
  /// <summary>
  /// The ids of the SQL Server security manager's module and tool window, which the SQL Server
  /// provider's object factory asks for (ids of the studio's own: no file of the tree holds that
  /// module, so nothing registers under them yet).
  /// </summary>
  internal static partial class Constants
  {
    internal static readonly Guid SqlSecurityManagerModuleId = new Guid("{3C0F5F0E-6B53-4C21-9E7A-2D6B1C4A8F11}");

    internal static readonly Guid SqlSecurityManagerToolWindowId = new Guid("{3C0F5F0E-6B53-4C21-9E7A-2D6B1C4A8F12}");
  }
}
