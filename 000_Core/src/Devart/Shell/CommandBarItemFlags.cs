using System;

namespace Devart.Shell
{
  /// <summary>
  /// Flags of a control added to a command bar.
  /// </summary>
  [Flags]
  public enum CommandBarItemFlags
  {
    None = 0,
    /// <summary>A separator stands before the control: it begins a group.</summary>
    BeginGroup = 1,
    BeginAGroup = BeginGroup,
    /// <summary>The control is put first on the bar.</summary>
    First = 2
  }
}
