using System;

namespace Devart.Shell.Debugger
{
  /// <summary>The data of IDebuggerService.Break: the debugged program stopped (its listeners read nothing from it).</summary>
  public class DebugBreakEventArgs : EventArgs
  {
  }
}
